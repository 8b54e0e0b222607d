// Stand-in for UnityEngine.SceneManagement's SceneManager (the engine is not rebuilt): scenes are builder callbacks registered through EngineLoop.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.sceneLoads.Add(new System.Collections.Generic.KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }
    }
}
