// Stand-in for Unity's UnityEngine.Object: the base of every engine object. A destroyed object
// compares equal to null and is false as a bool; Instantiate copies a hierarchy as Unity
// serializes it; Destroy takes effect at the end of the frame; the Find calls see active scene
// objects only (never prefabs or other assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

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
            _instanceId = NewInstanceId();
        }

        internal static int NewInstanceId()
        {
            return ++_nextInstanceId;
        }

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName()
        {
            return _name;
        }

        internal virtual void SetObjectName(string value)
        {
            _name = value ?? "";
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // ---- Unity's equality: a destroyed object equals null ----

        private static bool IsAlive(Object o)
        {
            return (object)o != null && !o._destroyed;
        }

        private static bool CompareObjects(Object a, Object b)
        {
            bool aNull = (object)a == null;
            bool bNull = (object)b == null;
            if (aNull && bNull)
            {
                return true;
            }
            if (bNull)
            {
                return !IsAlive(a);
            }
            if (aNull)
            {
                return !IsAlive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b)
        {
            return CompareObjects(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !CompareObjects(a, b);
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return CompareObjects(this, o);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity, true);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation, true);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, true, position, rotation, true);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the frame (a component alone, or a GameObject with its children).</summary>
        public static void Destroy(Object obj)
        {
            Host.QueueDestroy(obj, 0f);
        }

        /// <summary>Destroys the object after t seconds of game time (at the end of that frame).</summary>
        public static void Destroy(Object obj, float t)
        {
            Host.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Host.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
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
            List<Object> found = Host.FindLive(type);
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> found = Host.FindLive(typeof(T));
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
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
        private struct FieldRule
        {
            public FieldInfo Field;
            public bool Engine;
        }

        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldRule>> FieldCache = new Dictionary<Type, List<FieldRule>>();
        private const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation, bool worldSpace)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            GameObject sourceGo = original as GameObject;
            if ((object)sourceGo == null && original is Component)
            {
                sourceGo = ((Component)original)._gameObject;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if ((object)sourceGo == null)
            {
                Object plain = CreateInstance(original.GetType());
                CopyFields(original, plain, map);
                plain.name = original.name + "(Clone)";
                return plain;
            }

            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject rootCopy = CopyTree(sourceGo, null, map, pairs);
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            rootCopy.name = sourceGo.name + "(Clone)";

            Transform source = sourceGo._transform;
            Transform copy = rootCopy._transform;
            if ((object)parent != null && !worldSpace)
            {
                // Local pose as the original's, under the new parent.
                copy.AttachTo(parent);
            }
            else
            {
                copy._localPosition = source.position;
                copy._localRotation = source.rotation;
                if ((object)parent != null)
                {
                    copy.AttachTo(parent);
                    copy.position = source.position;
                    copy.rotation = source.rotation;
                }
            }
            if (setPose)
            {
                copy.position = position;
                copy.rotation = rotation;
            }

            var created = new List<GameObject>();
            Host.CollectTree(rootCopy, created, true);
            foreach (GameObject go in created)
            {
                Host.Register(go);
            }
            Host.SyncTree(rootCopy);

            if (original is GameObject)
            {
                return rootCopy;
            }
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parentCopy, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, source._transform.GetType(), false);
            copy._tag = source._tag;
            copy._layer = source._layer;
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            map[source._transform] = copy._transform;
            pairs.Add(new KeyValuePair<Component, Component>(source._transform, copy._transform));
            if ((object)parentCopy != null)
            {
                copy._transform._parent = parentCopy;
                parentCopy._children.Add(copy._transform);
            }

            foreach (Component c in source._components.ToArray())
            {
                if (c._destroyed || c is Transform)
                {
                    continue;
                }
                var nc = (Component)CreateInstance(c.GetType());
                nc._gameObject = copy;
                copy._components.Add(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }

            foreach (Transform child in source._transform._children.ToArray())
            {
                if (!child._gameObject._destroyed)
                {
                    CopyTree(child._gameObject, copy._transform, map, pairs);
                }
            }
            return copy;
        }

        internal static Object CreateInstance(Type type)
        {
            try
            {
                return (Object)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                var o = (Object)RuntimeHelpers.GetUninitializedObject(type);
                o._instanceId = Object.NewInstanceId();
                return o;
            }
        }

        private static List<FieldRule> RulesFor(Type type)
        {
            List<FieldRule> rules;
            if (FieldCache.TryGetValue(type, out rules))
            {
                return rules;
            }
            rules = new List<FieldRule>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == EngineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsNonSerialized(f) || f.IsLiteral)
                    {
                        continue;
                    }
                    if (!engine && !IsSerializedScriptField(f))
                    {
                        continue;
                    }
                    rules.Add(new FieldRule { Field = f, Engine = engine });
                }
            }
            FieldCache[type] = rules;
            return rules;
        }

        /// <summary>As Unity's serializer does for a new script component: serialized arrays, lists and
        /// strings left null become empty, and [Serializable] class values are made.</summary>
        internal static void FillDefaults(Component component)
        {
            foreach (FieldRule rule in RulesFor(component.GetType()))
            {
                Type t = rule.Field.FieldType;
                if (rule.Engine || rule.Field.GetValue(component) != null)
                {
                    continue;
                }
                if (t.IsArray)
                {
                    rule.Field.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t == typeof(string))
                {
                    rule.Field.SetValue(component, string.Empty);
                }
                else if (IsListType(t) || (IsSerializableMarked(t) && t.IsClass && !typeof(Object).IsAssignableFrom(t)))
                {
                    rule.Field.SetValue(component, Activator.CreateInstance(t, true));
                }
            }
        }

        private static bool IsSerializedScriptField(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsStatic)
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(f.FieldType, 0);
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
        private static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 2)
            {
                return false;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t == typeof(object))
            {
                return false;
            }
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                return t.GetArrayRank() == 1 && !e.IsArray && !IsListType(e) && IsSerializableType(e, depth + 1);
            }
            if (IsListType(t))
            {
                Type e = t.GetGenericArguments()[0];
                return !e.IsArray && !IsListType(e) && IsSerializableType(e, depth + 1);
            }
            if (t.IsGenericType || t.IsAbstract)
            {
                return false;
            }
            if (t.Assembly == EngineAssembly)
            {
                return t.IsValueType || IsSerializableMarked(t);
            }
            if (t.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return IsSerializableMarked(t);
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldRule rule in RulesFor(source.GetType()))
            {
                object value = rule.Field.GetValue(source);
                rule.Field.SetValue(target, CopyValue(value, map, !rule.Engine, 0));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, bool scriptRules, int depth)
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
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return value;
            }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                var source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), map, scriptRules, depth + 1), i);
                }
                return copy;
            }
            if (IsListType(t))
            {
                var source = (IList)value;
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in source)
                {
                    copy.Add(CopyValue(item, map, scriptRules, depth + 1));
                }
                return copy;
            }
            if (!scriptRules || t.Assembly == EngineAssembly)
            {
                return value;
            }
            if (depth > MaxDepth || !IsSerializableMarked(t))
            {
                return t.IsValueType ? value : null;
            }
            // A [Serializable] class or struct of the scripts: copied field by field.
            object result;
            if (t.IsValueType)
            {
                result = value; // GetValue already boxed a copy
            }
            else
            {
                try
                {
                    result = Activator.CreateInstance(t, true);
                }
                catch (MissingMethodException)
                {
                    result = RuntimeHelpers.GetUninitializedObject(t);
                }
            }
            for (Type s = t; s != null && s != typeof(object) && s != typeof(ValueType); s = s.BaseType)
            {
                foreach (FieldInfo f in s.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsNonSerialized(f) || !IsSerializedScriptField(f))
                    {
                        continue;
                    }
                    f.SetValue(result, CopyValue(f.GetValue(value), map, true, depth + 1));
                }
            }
            return result;
        }
    }
}
