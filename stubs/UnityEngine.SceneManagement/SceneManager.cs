// Stand-in for the engine's scene loading: the start registers how each scene is built; a load
// asked for is done at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// For the start: what the scene's file would hold, built by code.
        /// </summary>
        public static void Register(string sceneName, Action build)
        {
            builders[sceneName] = build;
        }

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        public static void LoadSceneAsync(string sceneName)
        {
            pending = sceneName;
        }

        internal static void Reset()
        {
            pending = null;
            sceneLoaded = null;
        }

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, builds the scene, wakes its active
        /// objects, then tells sceneLoaded, so its listeners run before the scripts' Start.
        /// </summary>
        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            string sceneName = pending;
            pending = null;
            foreach (GameObject go in Engine.objects.Where(g => g.transform.parent is null && !g.kept).ToList())
            {
                Engine.Kill(go);
            }
            Engine.building = true;
            try
            {
                builders[sceneName]();
            }
            finally
            {
                Engine.building = false;
            }
            foreach (GameObject go in Engine.objects.Where(g => g.transform.parent is null).ToList())
            {
                Engine.Refresh(go);
            }
            if (sceneLoaded != null)
            {
                Engine.Invoke(() => sceneLoaded(new Scene { name = sceneName }, LoadSceneMode.Single));
            }
        }
    }
}
