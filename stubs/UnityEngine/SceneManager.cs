// Stand-in for the engine's scene manager: the scene is built by the code the host registered.
namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>Next frame: destroys the scene's root objects but those kept across loads, then builds the scene.</summary>
        public static void LoadScene(string sceneName) {
            Host.LoadScene(sceneName);
        }
    }
}
