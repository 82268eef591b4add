// Stand-in for Unity's UnityEngine.GameObject (not Unity's code): name, tag, layer, active flags with
// OnEnable/OnDisable cascading, components (AddComponent/GetComponent*), Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool isAsset;      // part of a loaded prefab: not in the live world
        internal bool keepOnLoad;   // DontDestroyOnLoad on this root
        private string _tag = "Untagged";
        private int _layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            _transform = new Transform();
            _transform._gameObject = this;
            components.Add(_transform);
            if (!asset)
            {
                World.Register(this);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is stored as the tag here, unlike Unity, which throws a UnityException
            // when the tag has not been defined in the tag manager.
            set { _tag = value; }
        }

        public int layer
        {
            get { return _layer; }
            // Any int is stored here, unlike Unity, which accepts only layers 0 to 31 and logs an
            // error for a value outside that range.
            set { _layer = value; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf)
                {
                    return false;
                }
                Transform p = _transform._parent;
                return p == null || p._gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now && !isAsset)
            {
                World.PropagateActive(this, now);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return ReplaceTransform(componentType);
            }
            // Only the requested type is created here, unlike Unity, whose AddComponent also adds
            // the components named by the type's RequireComponent attributes.
            Component c = (Component)Activator.CreateInstance(componentType, true);
            if (c is MonoBehaviour)
            {
                Cloner.FillSerializedDefaults(c);
            }
            c._gameObject = this;
            components.Add(c);
            if (!isAsset)
            {
                World.ComponentAdded(c);
            }
            return c;
        }

        private Transform ReplaceTransform(Type type)
        {
            if (_transform.GetType() == type)
            {
                return _transform;
            }
            Transform old = _transform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t._gameObject = this;
            t._localPosition = old._localPosition;
            t._localRotation = old._localRotation;
            t._localScale = old._localScale;
            t._parent = old._parent;
            t._children.AddRange(old._children);
            foreach (Transform child in t._children)
            {
                child._parent = t;
            }
            if (t._parent != null)
            {
                int i = t._parent._children.IndexOf(old);
                t._parent._children[i] = t;
            }
            components[components.IndexOf(old)] = t;
            _transform = t;
            old.destroyed = true;
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c is T t ? t : default(T);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !isAsset && !activeInHierarchy)
            {
                return null;
            }
            Component own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in _transform._children)
            {
                Component c = child._gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive, true);
            return found.ToArray();
        }

        // As in Unity, the object asked is always searched; includeInactive decides which children are.
        private void CollectInChildren<T>(List<T> found, bool includeInactive, bool asked = false)
        {
            if (!asked && !includeInactive && !isAsset && !_activeSelf)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in _transform._children)
            {
                child._gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!isAsset && !t._gameObject.activeInHierarchy)
                {
                    continue;
                }
                T c = t._gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        // ---- messages ----

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Messages.Send(mb, methodName, value);
                }
            }
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            foreach (GameObject go in World.Objects)
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                string path = PathOf(go);
                bool match = name.Contains("/")
                    ? path == name.TrimStart('/') || (!name.StartsWith("/") && path.EndsWith("/" + name))
                    : go.name == name;
                if (match)
                {
                    return go;
                }
            }
            return null;
        }

        private static string PathOf(GameObject go)
        {
            Transform p = go._transform._parent;
            return p == null ? go.name : PathOf(p._gameObject) + "/" + go.name;
        }
    }
}
