// Stand-in of Unity's scene loading (UnityEngine.SceneManagement), written from the game's calls.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame: the host builds the scene registered under name.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
