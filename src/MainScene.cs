/*
 * Each Awake stores its instance in static mainScene, replacing any earlier one.
 */
using UnityEngine;

// The main scene's menu.
public class MainScene : MonoBehaviour
{
    public static MainScene mainScene;
    public GameObject FreeSolution_Button;

    void Awake()
    {
        mainScene = this;
    }
}
