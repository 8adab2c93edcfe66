// Stands in for UnityEngine.SceneManagement (Scene, SceneManager): one open scene held in memory; new game objects join it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        private readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        internal int HandleInternal => handle;

        public string name
        {
            get => SceneManager.Data(this)?.Name;
            set
            {
                var data = SceneManager.Data(this);
                if (data != null) data.Name = value;
            }
        }

        public string path => SceneManager.Data(this)?.Path ?? "";

        public bool isLoaded => SceneManager.Data(this) != null;

        public bool isDirty => SceneManager.Data(this)?.Dirty ?? false;

        /// <summary>
        /// Always -1 in this stub, the value Unity gives only to scenes that are not in the build
        /// settings.
        /// </summary>
        public int buildIndex => -1;

        public int rootCount => SceneManager.Data(this)?.Roots.Count ?? 0;

        public bool IsValid() => SceneManager.Data(this) != null;

        public GameObject[] GetRootGameObjects() => SceneManager.Data(this)?.Roots.Where(go => go).ToArray() ?? Array.Empty<GameObject>();

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;

        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            internal string Name;
            internal string Path;
            internal bool Dirty;
            internal readonly List<GameObject> Roots = new List<GameObject>();
        }

        private static readonly object Lock = new object();
        private static readonly Dictionary<int, SceneData> Scenes = new Dictionary<int, SceneData>();
        private static int activeHandle;
        private static int nextHandle = 1;

        static SceneManager()
        {
            activeHandle = OpenNewScene("Untitled", "").HandleInternal;
        }

        internal static SceneData Data(Scene scene)
        {
            lock (Lock)
            {
                return Scenes.TryGetValue(scene.HandleInternal, out var data) ? data : null;
            }
        }

        /// <summary>For the host: closes every scene and opens an empty one with that name and asset path (e.g. "Assets/Scenes/Main.unity").</summary>
        internal static Scene OpenNewScene(string name, string path)
        {
            lock (Lock)
            {
                foreach (var data in Scenes.Values)
                {
                    foreach (var go in data.Roots.ToArray()) Object.DestroyImmediate(go);
                }
                Scenes.Clear();
                var handle = nextHandle++;
                Scenes[handle] = new SceneData {Name = name, Path = path};
                activeHandle = handle;
                return new Scene(handle);
            }
        }

        public static int sceneCount
        {
            get
            {
                lock (Lock)
                {
                    return Scenes.Count;
                }
            }
        }

        public static int loadedSceneCount => sceneCount;

        public static Scene GetActiveScene() => new Scene(activeHandle);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) return false;
            activeHandle = scene.HandleInternal;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            lock (Lock)
            {
                if (index < 0 || index >= Scenes.Count) throw new ArgumentException("Invalid scene index " + index);
                return new Scene(Scenes.Keys.OrderBy(k => k).ElementAt(index));
            }
        }

        public static Scene GetSceneByName(string name)
        {
            lock (Lock)
            {
                foreach (var pair in Scenes)
                {
                    if (pair.Value.Name == name) return new Scene(pair.Key);
                }
                return default;
            }
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            RemoveFromScene(go);
            // If scene is not open, AddToScene returns without adding, so the object is left in no
            // scene's roots and FindObjectsOfType no longer finds it. Unity throws an
            // ArgumentException for an invalid scene instead.
            AddToScene(go, scene);
        }

        internal static void AddToActiveScene(GameObject go) => AddToScene(go, GetActiveScene());

        internal static void AddToScene(GameObject go, Scene scene)
        {
            lock (Lock)
            {
                var data = Data(scene);
                if (data == null) return;
                go.sceneInternal = scene;
                if (!data.Roots.Contains(go)) data.Roots.Add(go);
                data.Dirty = true;
            }
        }

        internal static void RemoveFromScene(GameObject go)
        {
            lock (Lock)
            {
                var data = Data(go.sceneInternal);
                if (data == null) return;
                data.Roots.Remove(go);
                data.Dirty = true;
            }
        }

        /// <summary>Every game object of every open scene, roots and children.</summary>
        internal static List<GameObject> AllSceneGameObjects()
        {
            var result = new List<GameObject>();
            lock (Lock)
            {
                foreach (var data in Scenes.Values)
                {
                    foreach (var root in data.Roots) Collect(root, result);
                }
            }
            return result;
        }

        private static void Collect(GameObject go, List<GameObject> result)
        {
            if (!go) return;
            result.Add(go);
            foreach (var child in go.transform.ChildrenInternal) Collect(child.gameObject, result);
        }
    }
}
