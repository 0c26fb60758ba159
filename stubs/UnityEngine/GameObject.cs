// Stand-in for Unity's GameObject: a named, tagged, layered holder of components with a
// Transform (a RectTransform when made with typeof(RectTransform)), active state, AddComponent
// (honouring [RequireComponent]) and the GetComponent and tag lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal string _name;
        internal string _tag = "Untagged";
        internal int _layer;
        internal bool _activeSelf = true;
        /// <summary>Made by Host.Prefab: an asset, with everything under it.</summary>
        internal bool _isAsset;
        internal bool _dontDestroyOnLoad;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
            : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            bool rect = false;
            foreach (Type t in components)
            {
                if (t == typeof(RectTransform))
                {
                    rect = true;
                }
            }
            Init(name, rect ? typeof(RectTransform) : typeof(Transform));
            Host.Register(this);
            foreach (Type t in components)
            {
                if (t != typeof(Transform) && t != typeof(RectTransform))
                {
                    AddComponent(t);
                }
            }
        }

        /// <summary>A bare object (not registered, no messages), for Instantiate and Host.Prefab.</summary>
        internal GameObject(string name, Type transformType, bool isAsset)
        {
            _isAsset = isAsset;
            Init(name, transformType);
        }

        private void Init(string name, Type transformType)
        {
            _name = name ?? "";
            _transform = (Transform)Cloner.CreateInstance(transformType);
            _transform._gameObject = this;
            _components.Add(_transform);
        }

        internal override string GetObjectName()
        {
            return _name;
        }

        internal override void SetObjectName(string value)
        {
            _name = value ?? "";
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
            set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public int layer
        {
            get { return _layer; }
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
                for (Transform t = _transform; (object)t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Host.SyncTree(this);
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        // ---- AddComponent ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: " + componentType + " is not a component type that can be added.");
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return _transform;
            }
            if (componentType == typeof(RectTransform))
            {
                if (!(_transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return _transform;
            }

            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && needed != componentType && GetComponent(needed) == null && !needed.IsAbstract)
                    {
                        AddComponent(needed);
                    }
                }
            }

            var component = (Component)Cloner.CreateInstance(componentType);
            component._gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour)
            {
                Cloner.FillDefaults(component);
                Host.SyncComponent((MonoBehaviour)component);
            }
            return component;
        }

        private void ReplaceTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement._gameObject = this;
            replacement._localPosition = old._localPosition;
            replacement._localRotation = old._localRotation;
            replacement._localScale = old._localScale;
            replacement._parent = old._parent;
            if ((object)old._parent != null)
            {
                int index = old._parent._children.IndexOf(old);
                old._parent._children[index] = replacement;
            }
            foreach (Transform child in old._children)
            {
                child._parent = replacement;
                replacement._children.Add(child);
            }
            old._children.Clear();
            old._destroyed = true;
            _components[0] = replacement;
            _transform = replacement;
        }

        // ---- GetComponent ----

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T && !c._destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
            {
                if (c.GetType().Name == type && !c._destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T && !c._destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
            return result.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            var result = new List<Component>();
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            foreach (Component c in ComponentsInChildren(typeof(T), includeInactive))
            {
                result.Add((T)(object)c);
            }
            return result.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return ComponentsInChildren(type, includeInactive).ToArray();
        }

        private List<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            if (!includeInactive && !activeInHierarchy)
            {
                return result;
            }
            CollectInChildren(this, type, includeInactive, result);
            return result;
        }

        private static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            foreach (Component c in go._components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed)
                {
                    result.Add(c);
                }
            }
            foreach (Transform child in go._transform._children)
            {
                GameObject cg = child._gameObject;
                if (cg._destroyed || (!includeInactive && !cg._activeSelf))
                {
                    continue;
                }
                CollectInChildren(cg, type, includeInactive, result);
            }
        }

        // ---- Finding scene objects ----

        /// <summary>The first active scene object with this name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.LiveObjects())
            {
                if (go._name == name)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>The first active scene object with this tag, or null.</summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Host.LiveObjects())
            {
                if (go._tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }
    }
}
