using UnityEngine;
using UnityEngine.SceneManagement;

// The level select scene's manager.
public class LevelManager : MonoBehaviour
{
    public static LevelManager levelManager;
    public GameObject LoadingPanel;

    void Awake()
    {
        levelManager = this;
    }

    public void StartLoading()
    {
        LoadingPanel.SetActive(true);
    }

    public void CancelLoading()
    {
        LoadingPanel.SetActive(false);
    }

    // Shows Global.activeLevel before it is played
    public void ScenePreview()
    {
        SceneManager.LoadScene("Preview");
    }
}
