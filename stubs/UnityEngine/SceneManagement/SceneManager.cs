// Stand-in for UnityEngine.SceneManagement: scenes are built in code by builders the host registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int handleField;
        internal string nameField;
        public string name => nameField;
        public GameObject[] GetRootGameObjects() { var h = handleField; return EngineLoop.gameObjects.Where(g => g.transform.parent == null && g.scene.handleField == h).ToArray(); }
        public bool Equals(Scene o) => handleField == o.handleField;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handleField;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        static Scene active;
        static int nextHandle = 1;
        static readonly Queue<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new Queue<(string, LoadSceneMode, AsyncOperation)>();
        internal static readonly Scene DontDestroyOnLoadScene = new Scene { handleField = -1, nameField = "DontDestroyOnLoad" };

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// Registers the code that builds a scene's objects (the host's stand-in for a scene file).
        public static void RegisterBuilder(string name, Action build)
        {
            builders.RemoveAll(b => b.name == name);
            builders.Add((name, build));
        }

        internal static int BuildIndexOf(string name) => builders.FindIndex(b => b.name == name);
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => Queue(name, mode);
        public static AsyncOperation LoadSceneAsync(string name) => Queue(name, LoadSceneMode.Single);

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            // An unregistered name throws here; Unity instead logs an error, and its
            // LoadSceneAsync then returns null.
            if (BuildIndexOf(name) < 0) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            var op = new AsyncOperation();
            pending.Enqueue((name, mode, op));
            return op;
        }


        static void Unload(Scene s)
        {
            var roots = s.GetRootGameObjects();
            foreach (var go in roots) if (go.activeInHierarchy) go.Sleep();
            foreach (var go in roots) Object.DestroyNow(go);
            loaded.Remove(s);
        }

        /// Performs the scene loads asked for since the last frame (Unity finishes a load at the next frame).
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (name, mode, op) = pending.Dequeue();
                if (!op.allowSceneActivation) { pending.Enqueue((name, mode, op)); return; }
                if (mode == LoadSceneMode.Single)
                {
                    EngineLoop.ProcessDestroys();
                    foreach (var s in loaded.ToArray()) Unload(s);
                }
                var scene = new Scene { handleField = nextHandle++, nameField = name };
                loaded.Add(scene);
                if (mode == LoadSceneMode.Single) active = scene;
                var prev = active;
                active = scene;
                using (EngineLoop.Defer()) builders[BuildIndexOf(name)].build();
                active = mode == LoadSceneMode.Single ? scene : prev;
                EngineLoop.Raise(sceneLoaded, h => h(scene, mode));
                op.Complete();
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            loaded.Clear();
            active = default;
        }
    }
}
