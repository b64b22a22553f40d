/*
 * Menu helper: Escape loads the Start Menu scene, and public methods load a named scene, quit the
 * application, or show and hide an optional panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class loadScene : MonoBehaviour
{
    public GameObject _panel;

    void Update ()
    {
        if (Input.GetKeyDown("escape"))
        {
            LoadGameScene("Start Menu");
        }
    }

	public void LoadGameScene(string scene)
    {
        SceneManager.LoadScene(scene, LoadSceneMode.Single);
    }
    public void QuiteGame()
    {
        Application.Quit();
    }
    public void OpenPanel()
    {
        // Both panel methods do nothing when no panel is assigned.
        if (_panel)
        {
            _panel.SetActive(true);
        }
    }

    public void ClosePanel()
    {
        if (_panel)
        {
            _panel.SetActive(false);
        }
    }
}
