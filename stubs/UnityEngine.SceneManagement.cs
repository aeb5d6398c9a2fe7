// Stand-in for Unity's scene loading (namespace UnityEngine.SceneManagement): a plain stand-in so the
// project's code runs without the real engine. A load takes effect at the end of the frame (see Host).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Host.RequestScene(sceneBuildIndex, null, mode == LoadSceneMode.Additive);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Host.RequestScene(-1, sceneName, mode == LoadSceneMode.Additive);
        }
    }
}
