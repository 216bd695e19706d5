// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode). There are no scene files:
// loading a scene (applied at the end of the frame, as Unity does) destroys the objects of the one before it
// (except DontDestroyOnLoad ones) and raises sceneLoaded, where the host builds the new scene's objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal string m_Name;
        internal int m_BuildIndex;

        public string name { get { return m_Name ?? ""; } }
        public int buildIndex { get { return m_BuildIndex; } }
    }

    public static class SceneManager
    {
        sealed class Load
        {
            public Scene scene;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        static Scene active = new Scene { m_Name = "", m_BuildIndex = 0 };
        static readonly List<Scene> loaded = new List<Scene> { active };
        static readonly List<Load> pending = new List<Load>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// A scene loaded by name gets buildIndex -1 and one loaded by index an empty name, while
        /// Unity's Scene carries both; any name or index is accepted, where Unity reports a scene
        /// not in the build.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Request(new Scene { m_Name = sceneName, m_BuildIndex = -1 }, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Request(new Scene { m_Name = "", m_BuildIndex = sceneBuildIndex }, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Request(new Scene { m_Name = "", m_BuildIndex = sceneBuildIndex }, mode); }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            // Only the list entry is dropped and no objects are destroyed, unlike Unity, which
            // unloads the scene's objects.
            int i = loaded.FindIndex(s => s.name == sceneName);
            if (i < 0) return false;
            loaded.RemoveAt(i);
            return true;
        }

        static AsyncOperation Request(Scene scene, LoadSceneMode mode)
        {
            var load = new Load { scene = scene, mode = mode, operation = new AsyncOperation() };
            load.operation.m_Progress = 0.9f;
            pending.Add(load);
            return load.operation;
        }

        // Called by the Host at the end of a frame.
        internal static void ProcessPending()
        {
            foreach (Load load in pending.ToArray())
            {
                if (!load.operation.allowSceneActivation) continue;
                pending.Remove(load);
                if (load.mode == LoadSceneMode.Single)
                {
                    foreach (GameObject go in Host.AllGameObjects())
                        if (go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) Host.DestroyNow(go);
                    loaded.Clear();
                    active = load.scene;
                    Time.LevelLoaded();
                }
                loaded.Add(load.scene);
                Action<Scene, LoadSceneMode> handler = sceneLoaded;
                if (handler != null) handler(load.scene, load.mode);
                load.operation.Complete();
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            active = new Scene { m_Name = "", m_BuildIndex = 0 };
            loaded.Clear();
            loaded.Add(active);
            sceneLoaded = null;
        }
    }
}
