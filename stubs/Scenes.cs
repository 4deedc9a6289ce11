// Stand-in for the Unity engine: SceneManager and Scene, over the scenes the host registers. Not the
// engine's code.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string ActiveName = "";

        public static Scene GetActiveScene() => new Scene { name = ActiveName };

        // At once: every root not kept by DontDestroyOnLoad goes, then the scene is built and awoken.
        public static void LoadScene(string sceneName)
        {
            if (!EngineLoop.Scenes.TryGetValue(sceneName, out Action build))
            {
                throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            }

            foreach (GameObject root in EngineLoop.Objects.Where(o => o.transform.Parent is null && !o.KeepOnLoad).ToList())
            {
                EngineLoop.DestroyNow(root);
            }

            ActiveName = sceneName;
            EngineLoop.BuildScene(build);
        }
    }
}
