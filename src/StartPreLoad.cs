using UnityEngine;
using UnityEngine.SceneManagement;

// The loading scene.
public class StartPreLoad : MonoBehaviour
{
    // Loading is done: on to the game scene
    public static void FinishedLoading()
    {
        SceneManager.LoadScene("GameScene");
    }
}
