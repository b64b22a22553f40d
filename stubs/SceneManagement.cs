// Stand-in for the Unity engine's scene loading, and for TextMeshPro's text and the engine's rendering
// namespace that two scripts import.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
    }

    public static class SceneManager
    {
        /// <summary>
        /// At the end of the frame every object of the scene is destroyed and the named scene is built.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Host.pendingScene = sceneName;
    }
}

namespace UnityEngine.Rendering
{
    enum Unused
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;

        public void SetText(string sourceText) => text = sourceText;
    }
}
