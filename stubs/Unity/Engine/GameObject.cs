// Stands in for UnityEngine.GameObject, Component, Transform, Behaviour, MonoBehaviour and ScriptableObject: an in-memory object/component hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private bool active = true;
        internal Scene sceneInternal;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var type in components) AddComponent(type);
        }

        /// <summary>inScene false makes an object that belongs to no scene (a prefab asset loaded from disk).</summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            var transform = new Transform();
            transform.gameObjectInternal = this;
            components.Add(transform);
            if (inScene) SceneManager.AddToActiveScene(this);
        }

        internal IEnumerable<Component> ComponentsInternal => components;

        public Transform transform => (Transform) components[0];

        public GameObject gameObject => this;

        public Scene scene => transform.root.gameObject.sceneInternal;

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.active) return false;
                }
                return true;
            }
        }

        public bool isStatic { get; set; }

        /// <summary>
        /// Any string can be stored or compared here; Unity rejects setting a tag that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is accepted here; Unity requires a layer in the range 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// Only the flag changes here; Unity also sends Awake (on first activation) and OnEnable or
        /// OnDisable to the object's enabled scripts when their active-in-hierarchy state changes.
        /// </summary>
        public void SetActive(bool value) => active = value;

        // ---------------- components
        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException(nameof(componentType));
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType.FullName);
                return null;
            }
            if (componentType == typeof(Transform)) return transform;
            // A RequireComponent attribute on the class is ignored here, whereas Unity adds the
            // required components along with the requested one.
            var component = (Component) Activator.CreateInstance(componentType, true);
            component.gameObjectInternal = this;
            components.Add(component);
            component.OnAddedInternal();
            return component;
        }

        public T GetComponent<T>() => (T) (object) GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);

        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && (!(component is Object o) || o);
        }

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && c).ToArray();

        public void GetComponents(Type type, List<Component> results)
        {
            results.Clear();
            results.AddRange(GetComponents(type));
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type, false).FirstOrDefault();

        public Component GetComponentInChildren(Type type, bool includeInactive) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            CollectInChildren(this, type, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.ChildrenInternal) CollectInChildren(child.gameObject, type, includeInactive, result);
        }

        public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();

        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public Component GetComponentInParent(Type type) => GetComponentsInParent(type, false).FirstOrDefault();

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive) => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                result.AddRange(t.gameObject.GetComponents(type));
            }
            return result.ToArray();
        }

        internal void RemoveComponentInternal(Component component) => components.Remove(component);

        // ---------------- finding
        public static GameObject Find(string name) => SceneManager.AllSceneGameObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        // ---------------- lifetime
        internal override void OnDestroyInternal()
        {
            foreach (var child in transform.ChildrenInternal.ToArray()) child.gameObject.OnDestroyInternal();
            foreach (var component in components.ToArray()) component.MarkDestroyedInternal();
            if (transform.parent != null) transform.parent.RemoveChildInternal(transform);
            SceneManager.RemoveFromScene(this);
            base.OnDestroyInternal();
        }

        internal override Object CloneInternal()
        {
            var copy = new GameObject(name, true);
            copy.active = active;
            copy.tag = tag;
            copy.layer = layer;
            // Component 0, the Transform, is skipped, so this method leaves the copy and each
            // child copy with the default local position, rotation and scale from the constructor,
            // and isStatic is not copied either; Unity's Instantiate copies the original's
            // transform values and static flag.
            foreach (var component in components.Skip(1))
            {
                var clone = component.CloneComponentInternal();
                clone.gameObjectInternal = copy;
                copy.components.Add(clone);
            }
            foreach (var child in transform.ChildrenInternal.ToArray())
            {
                var childCopy = (GameObject) child.gameObject.CloneInternal();
                SceneManager.RemoveFromScene(childCopy);
                childCopy.transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectInternal;

        public GameObject gameObject => gameObjectInternal;

        public Transform transform => gameObjectInternal?.transform;

        internal override string NameInternal
        {
            get => gameObjectInternal != null ? gameObjectInternal.name : base.NameInternal;
            set
            {
                if (gameObjectInternal != null) gameObjectInternal.name = value;
                else base.NameInternal = value;
            }
        }

        public string tag
        {
            get => gameObjectInternal.tag;
            set => gameObjectInternal.tag = value;
        }

        public bool CompareTag(string tag) => gameObjectInternal.CompareTag(tag);

        public T GetComponent<T>() => gameObjectInternal.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectInternal.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObjectInternal.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObjectInternal.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObjectInternal.GetComponents(results);
        public Component[] GetComponents(Type type) => gameObjectInternal.GetComponents(type);
        public T GetComponentInChildren<T>() => gameObjectInternal.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectInternal.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => gameObjectInternal.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => gameObjectInternal.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectInternal.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObjectInternal.GetComponentsInChildren(includeInactive, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObjectInternal.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => gameObjectInternal.GetComponentInParent<T>();
        public Component GetComponentInParent(Type type) => gameObjectInternal.GetComponentInParent(type);
        public T[] GetComponentsInParent<T>() => gameObjectInternal.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => gameObjectInternal.GetComponentsInParent<T>(includeInactive);

        /// <summary>Called once the component sits on its game object (AddComponent).</summary>
        internal virtual void OnAddedInternal()
        {
        }

        internal void MarkDestroyedInternal() => base.OnDestroyInternal();

        internal override void OnDestroyInternal()
        {
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'.");
                return;
            }
            gameObjectInternal?.RemoveComponentInternal(this);
            base.OnDestroyInternal();
        }

        internal Component CloneComponentInternal() => (Component) CloneInternal();

    }

    public class Transform : Component, IEnumerable<Transform>
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        internal IEnumerable<Transform> ChildrenInternal => children;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // World position is only the sum of local positions up the parent chain, ignoring the
            // parents' rotation and scale that Unity applies; with a parent at (1,0,0) scaled by 2
            // and a local position of (1,0,0), this gives (2,0,0) where Unity gives (3,0,0).
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// worldPositionStays keeps only the world position here; Unity also keeps the world
        /// rotation and scale by adjusting the local ones.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentTransform)) return;
            for (var t = newParent; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, this)) throw new InvalidOperationException("A transform can not be the parent of itself");
            }
            var worldPosition = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else SceneManager.RemoveFromScene(gameObject);
            var oldScene = gameObject.sceneInternal;
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else if (oldScene.IsValid()) SceneManager.AddToScene(gameObject, oldScene);
            if (worldPositionStays) position = worldPosition;
        }

        internal void RemoveChildInternal(Transform child)
        {
            children.Remove(child);
            child.parentTransform = null;
        }

        public Transform Find(string n)
        {
            var current = this;
            foreach (var part in n.Split('/'))
            {
                current = current?.children.FirstOrDefault(c => c.name == part);
            }
            return current;
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, parent)) return true;
            }
            return false;
        }

        public IEnumerator<Transform> GetEnumerator() => children.ToList().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (!RunsInEditModeInternal() || gameObject == null || !gameObject.activeInHierarchy) return;
                ScriptableObject.InvokeMessage(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy;

        internal virtual bool RunsInEditModeInternal() => false;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        /// <summary>In the editor, script messages (Awake, OnEnable) only run for [ExecuteInEditMode]/[ExecuteAlways] scripts.</summary>
        internal override bool RunsInEditModeInternal() =>
            Application.isPlaying || GetType().IsDefined(typeof(ExecuteInEditMode), true) || GetType().IsDefined(typeof(ExecuteAlways), true);

        internal override void OnAddedInternal()
        {
            // the editor resets a component when it is added
            ScriptableObject.InvokeMessage(this, "Reset");
            if (!RunsInEditModeInternal()) return;
            ScriptableObject.InvokeMessage(this, "Awake");
            if (enabled && gameObject.activeInHierarchy) ScriptableObject.InvokeMessage(this, "OnEnable");
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T) CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(string className)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className, false) ?? SafeTypes(a).FirstOrDefault(t => t.Name == className))
                .FirstOrDefault(t => t != null && typeof(ScriptableObject).IsAssignableFrom(t));
            if (type == null)
            {
                Debug.LogWarning("Instance of " + className + " couldn't be created because there is no script with that name.");
                return null;
            }
            return CreateInstance(type);
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>Creates the object, then runs its Awake and OnEnable, as the engine does.</summary>
        public static ScriptableObject CreateInstance(Type type) => CreateInstance(type, null);

        /// <summary>For the host: beforeEnable runs between construction and Awake/OnEnable (e.g. to set an inspector's targets).</summary>
        internal static ScriptableObject CreateInstance(Type type, Action<ScriptableObject> beforeEnable)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type.FullName + " couldn't be created because it is not a ScriptableObject or is abstract.");
                return null;
            }
            var instance = (ScriptableObject) Activator.CreateInstance(type, true);
            beforeEnable?.Invoke(instance);
            InvokeMessage(instance, "Awake");
            InvokeMessage(instance, "OnEnable");
            return instance;
        }

        internal override void OnDestroyInternal()
        {
            InvokeMessage(this, "OnDisable");
            InvokeMessage(this, "OnDestroy");
            base.OnDestroyInternal();
        }

        /// <summary>Calls a parameterless script message (Awake, OnEnable...) declared anywhere in the object's class hierarchy.</summary>
        internal static void InvokeMessage(object target, string message)
        {
            for (var type = target.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try
                {
                    method.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return;
            }
        }
    }
}
