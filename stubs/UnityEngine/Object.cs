// Stand-in for Unity's UnityEngine.Object: the base of every engine object. A destroyed object
// compares equal to null and is false as a bool; Instantiate copies a hierarchy as Unity
// serializes it; Destroy takes effect at the end of the frame; the Find calls see active scene
// objects only (never prefabs or other assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] private string _name = "";
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] internal int _instanceId;
        private static int _nextInstanceId;

        public Object()
        {
            _instanceId = ++_nextInstanceId;
        }

        public virtual string name
        {
            // In this stub, reading the name of a destroyed object still returns the stored
            // string, whereas Unity throws an exception.
            get { return _name; }
            set { _name = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // ---- Unity's equality: a destroyed object equals null ----

        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null)
            {
                return !a && !b;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object exists)
        {
            return (object)exists != null && !exists._destroyed;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && !this);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, true, position, rotation);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the frame (a component alone, or a GameObject with its children).</summary>
        public static void Destroy(Object obj)
        {
            Host.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Host.DestroyNow(obj);
        }

        // ---- Find ----

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>Components (or GameObjects) of type on active scene objects, in creation order.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            return Host.FindLive(type).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }
    }

    /// <summary>
    /// Instantiate's copying. Engine types (this assembly): all instance fields but [NonSerialized]
    /// ones. Script types: public or [SerializeField] fields of serializable types, not static,
    /// readonly, delegates or [NonSerialized]. Lists, arrays and [Serializable] values are copied
    /// deep; references to objects inside the copied hierarchy point at their copies.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, bool setPose, Vector3 position, Quaternion rotation)
        {
            // Clone handles only GameObjects and components. A null original fails here with a
            // NullReferenceException, where Unity throws an ArgumentException. Any other object,
            // such as a ScriptableObject, fails the cast to Component, though Unity copies it.
            GameObject sourceGo = original as GameObject ?? ((Component)original)._gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject rootCopy = CopyTree(sourceGo, null, map, pairs);
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            rootCopy.name = sourceGo.name + "(Clone)";

            Transform copy = rootCopy._transform;
            copy._localPosition = setPose ? position : sourceGo._transform.position;
            copy._localRotation = setPose ? rotation : sourceGo._transform.rotation;
            Host.SyncTree(rootCopy);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parentCopy, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, false, source._transform.GetType());
            copy._tag = source._tag;
            copy._layer = source._layer;
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            map[source._transform] = copy._transform;
            pairs.Add(new KeyValuePair<Component, Component>(source._transform, copy._transform));
            if ((object)parentCopy != null)
            {
                copy._transform.AttachTo(parentCopy);
            }

            foreach (Component c in source._components)
            {
                if (c._destroyed || c is Transform)
                {
                    continue;
                }
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._gameObject = copy;
                copy._components.Add(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }

            foreach (Transform child in source._transform._children)
            {
                if (!child._gameObject._destroyed)
                {
                    CopyTree(child._gameObject, copy._transform, map, pairs);
                }
            }
            return copy;
        }

        /// <summary>Fields Instantiate copies, each with whether it is an engine type's (all but [NonSerialized]).</summary>
        private static IEnumerable<KeyValuePair<FieldInfo, bool>> Fields(Type type)
        {
            for (Type t = type; t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsNonSerialized(f) && (engine || IsSerializedScriptField(f)))
                    {
                        yield return new KeyValuePair<FieldInfo, bool>(f, engine);
                    }
                }
            }
        }

        /// <summary>As Unity's serializer does for a new script component: serialized arrays, lists and
        /// strings left null become empty, and [Serializable] class values are made.</summary>
        internal static void FillDefaults(Component component)
        {
            foreach (var rule in Fields(component.GetType()))
            {
                Type t = rule.Key.FieldType;
                if (rule.Value || rule.Key.GetValue(component) != null)
                {
                    continue;
                }
                if (t.IsArray)
                {
                    rule.Key.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t == typeof(string))
                {
                    rule.Key.SetValue(component, string.Empty);
                }
                else if (IsListType(t) || (IsSerializableMarked(t) && t.IsClass && !typeof(Object).IsAssignableFrom(t)))
                {
                    rule.Key.SetValue(component, Activator.CreateInstance(t, true));
                }
            }
        }

        private static bool IsSerializedScriptField(FieldInfo f)
        {
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
        }

        private static bool IsNonSerialized(FieldInfo f)
        {
            return ((int)f.Attributes & 0x0080) != 0; // FieldAttributes.NotSerialized: [NonSerialized]
        }

        private static bool IsSerializableMarked(Type t)
        {
            return ((int)t.Attributes & 0x2000) != 0; // TypeAttributes.Serializable: [Serializable]
        }

        private static bool IsListType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>The field types Unity serializes.</summary>
        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object))
            {
                return false;
            }
            if (t.IsArray || IsListType(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return !e.IsArray && !IsListType(e) && IsSerializableType(e);
            }
            if (t.IsGenericType || t.IsAbstract || t.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return IsSerializableMarked(t) || (t.IsValueType && t.Assembly == EngineAssembly);
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var rule in Fields(source.GetType()))
            {
                rule.Key.SetValue(target, CopyValue(rule.Key.GetValue(source), map, !rule.Value));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, bool scriptRules)
        {
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if ((object)unityObject != null)
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            Type t = value.GetType();
            if (t.IsArray)
            {
                var source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), map, scriptRules), i);
                }
                return copy;
            }
            if (IsListType(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map, scriptRules));
                }
                return copy;
            }
            if (!scriptRules || t.IsPrimitive || t.IsEnum || t == typeof(string) || t.Assembly == EngineAssembly)
            {
                return value;
            }
            if (!IsSerializableMarked(t))
            {
                return t.IsValueType ? value : null;
            }
            // A [Serializable] class or struct of the scripts: copied field by field.
            object result = t.IsValueType ? value : Activator.CreateInstance(t, true);
            for (Type s = t; s != typeof(object) && s != typeof(ValueType); s = s.BaseType)
            {
                foreach (FieldInfo f in s.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsNonSerialized(f) && IsSerializedScriptField(f))
                    {
                        f.SetValue(result, CopyValue(f.GetValue(value), map, true));
                    }
                }
            }
            return result;
        }
    }
}
