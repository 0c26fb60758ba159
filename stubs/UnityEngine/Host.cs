// Stand-in for Unity's player loop (not a Unity class): Host keeps the scene, the prefabs, the
// resources and the build list of levels, feeds input and screen size, and runs frames:
// Start for new behaviours; audio, movies and particles advance; the physics step; Update;
// coroutines resume; LateUpdate; queued Destroy calls; a requested level load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private struct Level
        {
            public string Name;
            public Action Build;
        }

        private struct DelayedDestroy
        {
            public Object Target;
            public double Time;
        }

        /// <summary>Every GameObject made (scene objects and prefabs), in creation order.</summary>
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static bool _needsCompact;
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<DelayedDestroy> _delayedDestroy = new List<DelayedDestroy>();
        private static readonly List<Level> _levels = new List<Level>();
        private static bool _levelRequested;
        private static string _requestedLevel;
        /// <summary>While a level is being built, Awake and OnEnable wait until it is all made (as in a scene load).</summary>
        private static int _deferDepth;

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> _methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        /// <summary>Exceptions thrown by script messages and coroutines (logged and caught, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // ================= Public API =================

        /// <summary>Empty scene, assets, resources and levels; time 0, timeScale 1; input cleared;
        /// physics, lighting and audio back to defaults; screen 1280x720; Random seeded.</summary>
        public static void Reset(int seed = 1)
        {
            foreach (GameObject go in _objects)
            {
                go._destroyed = true;
                foreach (Component c in go._components)
                {
                    c._destroyed = true;
                    var mb = c as MonoBehaviour;
                    if ((object)mb != null)
                    {
                        foreach (Coroutine co in mb._coroutines)
                        {
                            co._done = true;
                        }
                        mb._coroutines.Clear();
                        mb._live = false;
                    }
                }
            }
            _objects.Clear();
            _needsCompact = false;
            _pendingDestroy.Clear();
            _delayedDestroy.Clear();
            _levels.Clear();
            _levelRequested = false;
            _requestedLevel = null;
            _deferDepth = 0;
            Exceptions.Clear();

            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Cursor.Reset();
            Application.Reset();
            Resources.Reset();
            Random.InitState(seed);
            Physics.ResetAll();
            RenderSettings.ResetDefaults();
            AudioSource.ResetAll();
        }

        /// <summary>A new prefab: an asset GameObject (with these components) that is not in the
        /// scene, gets no messages and is not found. Objects parented under it are part of it.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            var go = new GameObject(name, rect ? typeof(RectTransform) : typeof(Transform), true);
            Register(go);
            foreach (Type t in components)
            {
                if (t != typeof(Transform) && t != typeof(RectTransform))
                {
                    go.AddComponent(t);
                }
            }
            return go;
        }

        /// <summary>Makes asset loadable with Resources.Load/LoadAll (path like "Folder/Name").</summary>
        public static void AddResource(string path, Object asset)
        {
            Resources.Add(path, asset);
        }

        /// <summary>Adds a level to the build list (its index is its order); build makes its objects.</summary>
        public static void AddLevel(string name, Action build)
        {
            _levels.Add(new Level { Name = name, Build = build });
        }

        /// <summary>Loads a level now (as a requested load does at the end of a frame).</summary>
        public static void LoadLevel(string name)
        {
            LoadLevelNow(name);
        }

        /// <summary>Runs one frame of deltaTime (unscaled) seconds.</summary>
        public static void Step(float deltaTime = 1f / 60)
        {
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            float dt = Time.deltaTime;

            RunStarts();
            AudioSource.AdvanceAll(dt);
            MovieTexture.AdvanceAll(dt);
            ParticleSystem.AdvanceAll(dt);
            Physics.Simulate(dt);
            Broadcast("Update");
            RunCoroutines();
            Broadcast("LateUpdate");
            RunDestroys();
            if (_levelRequested)
            {
                _levelRequested = false;
                LoadLevelNow(_requestedLevel);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames of deltaTime for that many seconds.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        /// <summary>GetKeyDown and GetKey are true for key on the next frame.</summary>
        public static void Press(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>Holds key down from the next frame (GetKeyDown on that frame) until released.</summary>
        public static void Hold(KeyCode key, bool held)
        {
            Input.Hold(key, held);
        }

        /// <summary>GetButtonDown(name) is true on the next frame.</summary>
        public static void PressButton(string name)
        {
            Input.PressButton(name);
        }

        /// <summary>GetAxis(name) gives value from now on.</summary>
        public static void SetAxis(string name, float value)
        {
            Input.SetAxis(name, value);
        }

        public static void SetScreen(int width, int height)
        {
            Screen._width = width;
            Screen._height = height;
        }

        // ================= Scene registry =================

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        private static void Compact()
        {
            if (_needsCompact)
            {
                _objects.RemoveAll(g => g._destroyed);
                _needsCompact = false;
            }
        }

        private static GameObject[] Snapshot()
        {
            Compact();
            return _objects.ToArray();
        }

        internal static bool IsInScene(GameObject go)
        {
            if ((object)go == null || go._destroyed)
            {
                return false;
            }
            for (Transform t = go._transform; (object)t != null; t = t._parent)
            {
                if (t._gameObject._isAsset)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>An active object of the scene (not destroyed, not part of a prefab).</summary>
        internal static bool IsLive(GameObject go)
        {
            return IsInScene(go) && go.activeInHierarchy;
        }

        internal static List<GameObject> LiveObjects()
        {
            var result = new List<GameObject>();
            foreach (GameObject go in Snapshot())
            {
                if (IsLive(go))
                {
                    result.Add(go);
                }
            }
            return result;
        }

        internal static List<Object> FindLive(Type type)
        {
            var result = new List<Object>();
            bool wantsObjects = typeof(GameObject).IsAssignableFrom(type);
            foreach (GameObject go in Snapshot())
            {
                if (!IsLive(go))
                {
                    continue;
                }
                if (wantsObjects)
                {
                    result.Add(go);
                    continue;
                }
                foreach (Component c in go._components)
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        /// <summary>go and its descendants, parents first.</summary>
        internal static void CollectTree(GameObject go, List<GameObject> result, bool includeDestroyed = false)
        {
            if (go._destroyed && !includeDestroyed)
            {
                return;
            }
            result.Add(go);
            foreach (Transform child in go._transform._children.ToArray())
            {
                CollectTree(child._gameObject, result, includeDestroyed);
            }
        }

        // ================= Awake / OnEnable / OnDisable =================

        /// <summary>Brings a subtree's behaviours up to date with their objects' state: Awake on first
        /// activation in the scene, OnEnable/OnDisable as they become live or stop being live.</summary>
        internal static void SyncTree(GameObject root)
        {
            var all = new List<GameObject>();
            CollectTree(root, all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go._components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if ((object)mb != null)
                    {
                        SyncComponent(mb);
                    }
                }
            }
        }

        internal static void SyncComponent(MonoBehaviour mb)
        {
            if (mb._destroyed)
            {
                return;
            }
            bool objectLive = IsLive(mb._gameObject);
            if (objectLive && !mb._awoken)
            {
                if (_deferDepth > 0)
                {
                    return;
                }
                mb._awoken = true;
                Call(mb, "Awake", null, false);
                if (mb._destroyed)
                {
                    return;
                }
                objectLive = IsLive(mb._gameObject);
            }
            bool shouldBeLive = objectLive && mb._awoken && mb.enabled;
            if (shouldBeLive && !mb._live)
            {
                if (_deferDepth > 0)
                {
                    return;
                }
                mb._live = true;
                Call(mb, "OnEnable", null, false);
            }
            else if (!shouldBeLive && mb._live)
            {
                mb._live = false;
                Call(mb, "OnDisable", null, false);
            }
            if (!objectLive && mb._coroutines.Count > 0)
            {
                // Deactivating the object stops its coroutines (disabling the behaviour does not).
                mb.StopAllCoroutines();
            }
        }

        // ================= Messages =================

        /// <summary>Calls method (any access level, with arg if it takes one parameter) on every MonoBehaviour of go.</summary>
        internal static void Send(GameObject go, string method, object arg)
        {
            Send(go, method, arg, true);
        }

        internal static void Send(GameObject go, string method, object arg, bool hasArg)
        {
            if ((object)go == null || go._destroyed)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour && !c._destroyed)
                {
                    Call(c, method, arg, hasArg);
                }
            }
        }

        private static MethodInfo[] FindMessage(Type type, string method)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!_methodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                _methodCache[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(method, out found))
            {
                return found;
            }
            // [0]: no parameters, [1]: one parameter; the most derived declaration wins.
            found = new MethodInfo[2];
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != method || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = m.GetParameters().Length;
                    if (count < 2 && found[count] == null)
                    {
                        found[count] = m;
                    }
                }
            }
            byName[method] = found;
            return found;
        }

        /// <summary>Calls a message on target by reflection; an IEnumerator result on a MonoBehaviour
        /// runs as a coroutine; exceptions are logged and kept in Exceptions.</summary>
        internal static void Call(object target, string method, object arg, bool hasArg)
        {
            MethodInfo[] found = FindMessage(target.GetType(), method);
            MethodInfo chosen = null;
            object[] args = null;
            if (hasArg && found[1] != null)
            {
                Type p = found[1].GetParameters()[0].ParameterType;
                if (arg == null ? !p.IsValueType : p.IsInstanceOfType(arg))
                {
                    chosen = found[1];
                    args = new[] { arg };
                }
            }
            if (chosen == null)
            {
                chosen = found[0];
            }
            if (chosen == null)
            {
                return;
            }
            object result;
            try
            {
                result = chosen.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e, target, method);
                return;
            }
            var routine = result as IEnumerator;
            var mb = target as MonoBehaviour;
            if (routine != null && (object)mb != null && !mb._destroyed)
            {
                mb.StartCoroutine(routine);
            }
        }

        private static void Report(Exception e, object target, string where)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + " in " + target.GetType().Name + "." + where + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ================= Frame phases =================

        private static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (GameObject go in Snapshot())
                {
                    if (!IsLive(go))
                    {
                        continue;
                    }
                    foreach (Component c in go._components.ToArray())
                    {
                        var mb = c as MonoBehaviour;
                        if ((object)mb != null && !mb._destroyed && mb._live && !mb._started)
                        {
                            mb._started = true;
                            any = true;
                            Call(mb, "Start", null, false);
                        }
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        private static void Broadcast(string method)
        {
            foreach (GameObject go in Snapshot())
            {
                if (!IsLive(go))
                {
                    continue;
                }
                foreach (Component c in go._components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if ((object)mb != null && !mb._destroyed && mb._live && mb._started)
                    {
                        Call(mb, method, null, false);
                    }
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (GameObject go in Snapshot())
            {
                if (!IsLive(go))
                {
                    continue;
                }
                foreach (Component c in go._components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if ((object)mb == null || mb._destroyed || mb._coroutines.Count == 0)
                    {
                        continue;
                    }
                    foreach (Coroutine co in mb._coroutines.ToArray())
                    {
                        AdvanceCoroutine(co, false);
                    }
                }
            }
        }

        /// <summary>Resumes the coroutine if what it waits for is over (always when first), up to its next yield.</summary>
        internal static void AdvanceCoroutine(Coroutine co, bool first)
        {
            if (co._done)
            {
                return;
            }
            if (!first)
            {
                if ((object)co._waitFor != null && !co._waitFor._done)
                {
                    return;
                }
                if (Time._frameCount < co._resumeFrame || Time._time + 1e-6 < co._resumeTime)
                {
                    return;
                }
            }
            co._waitFor = null;
            co._resumeTime = 0;
            co._resumeFrame = 0;
            bool more;
            try
            {
                more = co._routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e, co._owner, "coroutine");
                co.Finish();
                return;
            }
            if (co._done)
            {
                return; // stopped from inside
            }
            if (!more)
            {
                co.Finish();
                return;
            }
            object current = co._routine.Current;
            co._resumeFrame = Time._frameCount + 1;
            if (current is WaitForSeconds)
            {
                co._resumeTime = Time._time + ((WaitForSeconds)current)._seconds;
            }
            else if (current is Coroutine)
            {
                co._waitFor = (Coroutine)current;
            }
            else if (current is IEnumerator && !co._owner._destroyed)
            {
                co._waitFor = co._owner.StartCoroutine((IEnumerator)current);
            }
        }

        // ================= Destroy =================

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!obj)
            {
                return;
            }
            if (delay > 0f)
            {
                _delayedDestroy.Add(new DelayedDestroy { Target = obj, Time = Time._time + delay });
            }
            else if (!_pendingDestroy.Contains(obj))
            {
                _pendingDestroy.Add(obj);
            }
        }

        private static void RunDestroys()
        {
            for (int i = 0; i < _delayedDestroy.Count; i++)
            {
                if (_delayedDestroy[i].Time <= Time._time + 1e-6)
                {
                    _pendingDestroy.Add(_delayedDestroy[i].Target);
                    _delayedDestroy.RemoveAt(i);
                    i--;
                }
            }
            while (_pendingDestroy.Count > 0)
            {
                Object[] batch = _pendingDestroy.ToArray();
                _pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            var go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            var c = obj as Component;
            if ((object)c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the Transform component of '" + c.name + "' is not allowed; destroy the GameObject instead.");
                    return;
                }
                var mb = c as MonoBehaviour;
                if ((object)mb != null)
                {
                    EndBehaviour(mb);
                }
                c._destroyed = true;
                if ((object)c._gameObject != null)
                {
                    c._gameObject._components.Remove(c);
                }
                return;
            }
            obj._destroyed = true;
        }

        private static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb._live)
            {
                mb._live = false;
                Call(mb, "OnDisable", null, false);
            }
            if (mb._awoken)
            {
                mb._awoken = false;
                Call(mb, "OnDestroy", null, false);
            }
            mb.StopAllCoroutines();
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if ((object)mb != null && !mb._destroyed)
                    {
                        EndBehaviour(mb);
                    }
                }
            }
            go._transform.AttachTo(null);
            foreach (GameObject g in all)
            {
                g._destroyed = true;
                foreach (Component c in g._components)
                {
                    c._destroyed = true;
                }
            }
            _needsCompact = true;
        }

        // ================= Levels =================

        internal static int LevelCount
        {
            get { return _levels.Count; }
        }

        internal static void RequestLevel(string name)
        {
            _levelRequested = true;
            _requestedLevel = name;
        }

        internal static void RequestLevel(int index)
        {
            if (index < 0 || index >= _levels.Count)
            {
                Debug.LogError("Application.LoadLevel: level " + index + " is not in the build list (" + _levels.Count + " levels).");
                return;
            }
            RequestLevel(_levels[index].Name);
        }

        /// <summary>Destroys every scene object (but those kept with DontDestroyOnLoad), then makes the level's objects.</summary>
        private static void LoadLevelNow(string name)
        {
            foreach (GameObject go in Snapshot())
            {
                if (!go._destroyed && (object)go._transform._parent == null && !go._dontDestroyOnLoad && IsInScene(go))
                {
                    DestroyGameObject(go);
                }
            }
            _pendingDestroy.Clear();
            _delayedDestroy.Clear();

            int index = -1;
            for (int i = 0; i < _levels.Count; i++)
            {
                if (_levels[i].Name == name)
                {
                    index = i;
                    break;
                }
            }
            Application._loadedLevelName = name ?? "";
            Application._loadedLevel = index;
            Time._timeSinceLevelLoad = 0;

            if (index >= 0 && _levels[index].Build != null)
            {
                _deferDepth++;
                try
                {
                    _levels[index].Build();
                }
                finally
                {
                    _deferDepth--;
                }
                foreach (GameObject go in Snapshot())
                {
                    if (IsLive(go))
                    {
                        foreach (Component c in go._components.ToArray())
                        {
                            var mb = c as MonoBehaviour;
                            if ((object)mb != null)
                            {
                                SyncComponent(mb);
                            }
                        }
                    }
                }
            }
        }
    }
}
