// Stands in for UnityEngine.Object: the base of every engine object (name, instance id, destroyed-is-null semantics).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int nextInstanceId = 1;

        private int instanceId;
        private string objectName = "";
        internal bool destroyed;

        private static readonly Dictionary<int, WeakReference<Object>> Registry = new Dictionary<int, WeakReference<Object>>();

        public Object()
        {
            instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
            Register(this);
        }

        private static void Register(Object o)
        {
            lock (Registry)
            {
                Registry[o.instanceId] = new WeakReference<Object>(o);
            }
        }

        /// <summary>The live object with that instance id, or null (EditorUtility.InstanceIDToObject, JsonUtility references).</summary>
        internal static Object FindByInstanceIdInternal(int id)
        {
            lock (Registry)
            {
                return Registry.TryGetValue(id, out var reference) && reference.TryGetTarget(out var o) && IsAlive(o) ? o : null;
            }
        }

        public string name
        {
            get => NameInternal;
            set => NameInternal = value ?? "";
        }

        /// <summary>A component's name is its game object's name.</summary>
        internal virtual string NameInternal
        {
            get => objectName;
            set => objectName = value;
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => instanceId;

        public override int GetHashCode() => instanceId;

        public override bool Equals(object other)
        {
            if (other is Object otherObject) return CompareBaseObjects(this, otherObject);
            return other == null && !IsAlive(this);
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        private static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        private static bool CompareBaseObjects(Object a, Object b)
        {
            var aAlive = IsAlive(a);
            var bAlive = IsAlive(b);
            if (!aAlive && !bAlive) return true;
            if (!aAlive || !bAlive) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);

        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        // ---------------- lifetime
        public static void Destroy(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// The delay t is ignored here and the object is destroyed at once, whereas Unity destroys
        /// it only after t seconds.
        /// </summary>
        public static void Destroy(Object obj, float t) => DestroyImmediate(obj, false);

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored here, so assets are destroyed like any other object.
        /// Unity refuses to destroy an asset unless this is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            obj.OnDestroyInternal();
        }

        /// <summary>Marks the object destroyed; game objects and components also leave their owner.</summary>
        internal virtual void OnDestroyInternal()
        {
            destroyed = true;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity moves the object into a scene that survives
        /// scene loads. Here it stays a root of the open scene, so OpenNewScene destroys it with
        /// every other root.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // ---------------- copies
        public static T Instantiate<T>(T original) where T : Object => (T) Instantiate((Object) original);

        public static Object Instantiate(Object original)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var copy = original.CloneInternal();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal virtual Object CloneInternal()
        {
            var copy = (Object) MemberwiseClone();
            copy.ResetIdentity();
            return copy;
        }

        private void ResetIdentity()
        {
            instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
            destroyed = false;
            Register(this);
        }

        // ---------------- finding (objects of the open scene)
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T), false).Cast<T>().ToArray();

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (var go in SceneManagement.SceneManager.AllSceneGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var component in go.ComponentsInternal)
                {
                    if (type.IsInstanceOfType(component)) result.Add(component);
                }
            }
            return result.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
    }
}
