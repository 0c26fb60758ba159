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
        internal string _tag = "Untagged";
        internal int _layer;
        internal bool _activeSelf = true;
        /// <summary>Made by Host.Prefab: an asset, with everything under it.</summary>
        internal bool _isAsset;

        public GameObject(string name, params Type[] components)
            : this(name, false, components)
        {
        }

        internal GameObject(string name, bool isAsset, params Type[] components)
        {
            this.name = name;
            _isAsset = isAsset;
            _transform = (Transform)Activator.CreateInstance(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform));
            _transform._gameObject = this;
            _components.Add(_transform);
            Host.Register(this);
            foreach (Type t in components)
            {
                AddComponent(t);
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
            // Any string is stored here, unlike Unity, which throws when the tag is not defined in
            // its tag list.
            set { _tag = value; }
        }

        public int layer
        {
            get { return _layer; }
            // Any int is stored here, while Unity logs an error for a layer outside 0 to 31.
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

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return _transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour)
            {
                Cloner.FillDefaults(component);
                Host.SyncComponent((MonoBehaviour)component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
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

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(this, includeInactive, result);
            }
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            foreach (Component c in go._components)
            {
                if (c is T && !c._destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
            foreach (Transform child in go._transform._children)
            {
                GameObject cg = child._gameObject;
                if (!cg._destroyed && (includeInactive || cg._activeSelf))
                {
                    CollectInChildren(cg, includeInactive, result);
                }
            }
        }

        /// <summary>The first active scene object with this name.</summary>
        public static GameObject Find(string name)
        {
            // A name holding '/' is compared whole against each object's name here, while Unity
            // reads it as a path through the hierarchy.
            foreach (GameObject go in Host.LiveObjects())
            {
                if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>The first active scene object with this tag, or null.</summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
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
