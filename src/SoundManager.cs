using UnityEngine;

// The game's sound effects, and the source Global.SFX plays them on.
public class SoundManager : MonoBehaviour
{
    public static AudioClip[] audioResource = new AudioClip[47];

    void Awake()
    {
        for (int i = 0; i < audioResource.Length; i++)
        {
            audioResource[i] = Resources.Load<AudioClip>("Sounds/SFX_" + i);
        }
        Global.SFX = gameObject.AddComponent<AudioSource>();
    }
}
