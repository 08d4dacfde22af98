using UnityEngine;

// The background music, playing while Global.isBGM.
public class MainSound : MonoBehaviour
{
    public static AudioSource BGM;

    void Awake()
    {
        BGM = gameObject.AddComponent<AudioSource>();
        BGM.enabled = Global.isBGM;
    }
}
