// Stand-in for Unity's UnityEngine.SceneManagement: no scene is built for this platform (the game is one scene the
// Player makes), so loading one fails as Unity does for a scene it does not know.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>Logs the error and answers null: there is no scene of that name to load.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return null;
        }
    }
}
