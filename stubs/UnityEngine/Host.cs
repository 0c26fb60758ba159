// Stand-in for Unity's player loop (not a Unity class): Host keeps the scene, the prefabs, the
// resources and the build list of levels, feeds input and screen size, and runs frames:
// Start for new behaviours; audio, movies and particles advance; the physics step; Update;
// coroutines resume; LateUpdate; queued Destroy calls; a requested level load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>Every GameObject made (scene objects and prefabs), in creation order.</summary>
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<Level> _levels = new List<Level>();
        private static bool _levelRequested;
        private static string _requestedLevel;
        /// <summary>While a level is being built, Awake and OnEnable wait until it is all made (as in a scene load).</summary>
        private static bool _building;

        /// <summary>Exceptions thrown by script messages and coroutines (logged and caught, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // ================= Public API =================

        /// <summary>Empty scene, assets, resources and levels; time 0, timeScale 1; input cleared;
        /// physics, lighting and audio back to defaults; screen 1280x720; Random seeded.</summary>
        public static void Reset(int seed = 1)
        {
            _objects.ForEach(MarkDestroyed);
            _objects.Clear();
            _pendingDestroy.Clear();
            _levels.Clear();
            _levelRequested = false;
            _building = false;
            Exceptions.Clear();

            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Cursor.Reset();
            Application._loadedLevelName = "";
            Resources._assets.Clear();
            Random.InitState(seed);
            Physics.ResetAll();
            RenderSettings.ResetDefaults();
            AudioSource.ResetAll();
        }

        /// <summary>A new prefab: an asset GameObject (with these components) that is not in the
        /// scene, gets no messages and is not found. Objects parented under it are part of it.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            return new GameObject(name, true, components);
        }

        /// <summary>Makes asset loadable with Resources.LoadAll (path like "Folder/Name").</summary>
        public static void AddResource(string path, Object asset)
        {
            Resources._assets.Add(new KeyValuePair<string, Object>(path, asset));
        }

        /// <summary>Adds a level to the build list (its index is its order); build makes its objects.</summary>
        public static void AddLevel(string name, Action build)
        {
            _levels.Add(new Level { Name = name, Build = build });
        }

        /// <summary>Loads a level now (as a requested load does at the end of a frame).</summary>
        public static void LoadLevel(string name)
        {
            foreach (GameObject go in Snapshot())
            {
                if ((object)go._transform._parent == null && IsInScene(go))
                {
                    DestroyGameObject(go);
                }
            }
            _pendingDestroy.Clear();

            RenderSettings.ResetDefaults();
            Application._loadedLevelName = name ?? "";
            Time._timeSinceLevelLoad = 0;
            int index = _levels.FindIndex(l => l.Name == name);
            if (index >= 0 && _levels[index].Build != null)
            {
                _building = true;
                _levels[index].Build();
                _building = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    SyncComponent(mb);
                }
            }
        }

        /// <summary>Runs one frame of deltaTime (unscaled) seconds.</summary>
        public static void Step(float deltaTime = 1f / 60)
        {
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            float dt = Time.deltaTime;

            RunStarts();
            // Sound and movies play in real time: the unscaled frame time.
            AudioSource.AdvanceAll(deltaTime);
            MovieTexture.AdvanceAll(deltaTime);
            ParticleSystem.AdvanceAll(dt);
            Physics.Simulate(dt);
            Broadcast("Update");
            foreach (MonoBehaviour mb in Behaviours())
            {
                foreach (Coroutine co in mb._coroutines.ToArray())
                {
                    AdvanceCoroutine(co, false);
                }
            }
            Broadcast("LateUpdate");
            while (_pendingDestroy.Count > 0)
            {
                Object[] batch = _pendingDestroy.ToArray();
                _pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            if (_levelRequested)
            {
                _levelRequested = false;
                LoadLevel(_requestedLevel);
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
            Input._pendingPress.Add(key);
        }

        /// <summary>Holds key down from the next frame (GetKeyDown on that frame) until released.</summary>
        public static void Hold(KeyCode key, bool held)
        {
            Input._pendingHold[key] = held;
        }

        /// <summary>GetButtonDown(name) is true on the next frame.</summary>
        public static void PressButton(string name)
        {
            Input._pendingButtons.Add(name);
        }

        /// <summary>GetAxis(name) gives value from now on.</summary>
        public static void SetAxis(string name, float value)
        {
            Input._axes[name] = value;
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

        private static GameObject[] Snapshot()
        {
            _objects.RemoveAll(g => g._destroyed);
            return _objects.ToArray();
        }

        internal static bool IsInScene(GameObject go)
        {
            if (go._destroyed)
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
            return new List<GameObject>(Snapshot()).FindAll(IsLive);
        }

        internal static List<Object> FindLive(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in LiveObjects())
            {
                if (type == typeof(GameObject))
                {
                    result.Add(go);
                    continue;
                }
                foreach (Component c in go._components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        /// <summary>The behaviours of the scene's active objects, in creation order; each object is
        /// checked when it is reached, so the phases see what earlier calls changed.</summary>
        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return BehavioursOf(Snapshot().Where(IsLive)).Where(mb => !mb._destroyed);
        }

        /// <summary>The behaviours on these objects, in their order; each object's components are
        /// read when it is reached.</summary>
        private static IEnumerable<MonoBehaviour> BehavioursOf(IEnumerable<GameObject> objects)
        {
            foreach (GameObject go in objects)
            {
                foreach (Component c in go._components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if ((object)mb != null)
                    {
                        yield return mb;
                    }
                }
            }
        }

        /// <summary>go and its descendants, parents first.</summary>
        private static List<GameObject> Tree(GameObject go)
        {
            var result = new List<GameObject> { go };
            foreach (Transform child in go._transform._children)
            {
                result.AddRange(Tree(child._gameObject));
            }
            return result;
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            foreach (Component c in go._components)
            {
                c._destroyed = true;
            }
        }

        // ================= Awake / OnEnable / OnDisable =================

        /// <summary>Brings a subtree's behaviours up to date with their objects' state: Awake on first
        /// activation in the scene, OnEnable/OnDisable as they become live or stop being live.</summary>
        internal static void SyncTree(GameObject root)
        {
            foreach (MonoBehaviour mb in BehavioursOf(Tree(root)))
            {
                SyncComponent(mb);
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
                if (_building)
                {
                    return;
                }
                mb._awoken = true;
                Call(mb, "Awake");
                if (mb._destroyed)
                {
                    return;
                }
                objectLive = IsLive(mb._gameObject);
            }
            bool shouldBeLive = objectLive && mb._awoken && mb.enabled;
            if (shouldBeLive && !mb._live)
            {
                if (_building)
                {
                    return;
                }
                mb._live = true;
                Call(mb, "OnEnable");
            }
            else if (!shouldBeLive && mb._live)
            {
                mb._live = false;
                Call(mb, "OnDisable");
            }
            if (!objectLive)
            {
                // Deactivating the object stops its coroutines (disabling the behaviour does not).
                mb.StopAllCoroutines();
            }
        }

        // ================= Messages =================

        /// <summary>Calls method (any access level, with arg if it takes one parameter) on every MonoBehaviour of go.</summary>
        internal static void Send(GameObject go, string method, object arg)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour && !c._destroyed)
                {
                    Call((MonoBehaviour)c, method, arg);
                }
            }
        }

        /// <summary>Calls a message on mb by reflection (the most derived declaration; the one-parameter
        /// form when arg fits it); an IEnumerator result runs as a coroutine; exceptions are logged and
        /// kept in Exceptions.</summary>
        private static void Call(MonoBehaviour mb, string method, object arg = null)
        {
            MethodInfo none = null;
            MethodInfo one = null;
            for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != method || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = m.GetParameters().Length;
                    if (count == 0 && none == null)
                    {
                        none = m;
                    }
                    else if (count == 1 && one == null)
                    {
                        one = m;
                    }
                }
            }
            object[] args = null;
            if (arg != null && one != null && one.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
            {
                none = one;
                args = new[] { arg };
            }
            if (none == null)
            {
                return;
            }
            object result;
            try
            {
                result = none.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, mb, method);
                return;
            }
            var routine = result as IEnumerator;
            if (routine != null)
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
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb._live && !mb._started)
                    {
                        mb._started = true;
                        any = true;
                        Call(mb, "Start");
                    }
                }
            }
        }

        private static void Broadcast(string method)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb._live && mb._started)
                {
                    Call(mb, method);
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
            else if (current is IEnumerator)
            {
                co._waitFor = co._owner.StartCoroutine((IEnumerator)current);
            }
        }

        // ================= Destroy =================

        internal static void QueueDestroy(Object obj)
        {
            if (obj)
            {
                _pendingDestroy.Add(obj);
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
            var mb = obj as MonoBehaviour;
            if ((object)mb != null)
            {
                EndBehaviour(mb);
            }
            obj._destroyed = true;
            var c = obj as Component;
            if ((object)c != null)
            {
                c._gameObject._components.Remove(c);
            }
        }

        private static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb._live)
            {
                mb._live = false;
                Call(mb, "OnDisable");
            }
            if (mb._awoken)
            {
                mb._awoken = false;
                Call(mb, "OnDestroy");
            }
            mb.StopAllCoroutines();
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = Tree(go);
            foreach (MonoBehaviour mb in BehavioursOf(all))
            {
                EndBehaviour(mb);
            }
            go._transform.AttachTo(null);
            all.ForEach(MarkDestroyed);
        }

        // ================= Levels =================

        /// <summary>Asks for a level load at the end of the frame (by name, or by build index).</summary>
        internal static void RequestLevel(string name)
        {
            _levelRequested = true;
            _requestedLevel = name;
        }

        internal static void RequestLevel(int index)
        {
            if (index < 0 || index >= _levels.Count)
            {
                Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            RequestLevel(_levels[index].Name);
        }
    }
}
