// Stand-in for Unity's player services: Time, Input (with KeyCode and Event), Screen, Cursor,
// Application (level loading), Debug (console logging), LayerMask (names from
// ProjectSettings/TagManager.asset), Resources (assets added by Host.AddResource),
// ScriptableObject, TextAsset, and the coroutine yield types. Host drives their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // ---- Time ----

    public static class Time
    {
        internal static double _time;
        internal static double _timeSinceLevelLoad;
        internal static float _deltaTime;
        internal static float _timeScale = 1f;
        internal static int _frameCount;

        internal static void Reset()
        {
            _time = 0;
            _timeSinceLevelLoad = 0;
            _deltaTime = 0f;
            _timeScale = 1f;
            _frameCount = 0;
        }

        internal static void BeginFrame(float dt)
        {
            _frameCount++;
            _deltaTime = dt * _timeScale;
            _time += _deltaTime;
            _timeSinceLevelLoad += _deltaTime;
        }

        /// <summary>This frame's time times timeScale.</summary>
        public static float deltaTime
        {
            get { return _deltaTime; }
        }

        /// <summary>Scaled game time since Host.Reset.</summary>
        public static float time
        {
            get { return (float)_time; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)_timeSinceLevelLoad; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }
    }

    // ---- Input ----

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        LeftBracket = 91,
        RightBracket = 93,
        D = 100,
        M = 109,
        N = 110,
        R = 114,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323,
    }

    /// <summary>
    /// Input as Host sets it: keys and buttons pressed with Host.Press/PressButton are down on the
    /// next frame only; held keys stay down until released; axes keep their value (unset: 0).
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> _pendingPress = new HashSet<KeyCode>();
        internal static readonly Dictionary<KeyCode, bool> _pendingHold = new Dictionary<KeyCode, bool>();
        private static readonly HashSet<string> _buttonsDown = new HashSet<string>();
        internal static readonly HashSet<string> _pendingButtons = new HashSet<string>();
        internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static Vector3 _mousePosition;

        internal static void Reset()
        {
            _held.Clear();
            _down.Clear();
            _pendingPress.Clear();
            _pendingHold.Clear();
            _buttonsDown.Clear();
            _pendingButtons.Clear();
            _axes.Clear();
            _mousePosition = Vector3.zero;
        }

        /// <summary>Start of a frame: what was pressed or held since the last frame takes effect.</summary>
        internal static void BeginFrame()
        {
            foreach (KeyCode key in _pendingPress)
            {
                if (!_held.Contains(key))
                {
                    _down.Add(key);
                }
            }
            _pendingPress.Clear();
            foreach (var hold in _pendingHold)
            {
                if (!hold.Value)
                {
                    _held.Remove(hold.Key);
                }
                else if (_held.Add(hold.Key))
                {
                    _down.Add(hold.Key);
                }
            }
            _pendingHold.Clear();
            _buttonsDown.UnionWith(_pendingButtons);
            _pendingButtons.Clear();
        }

        /// <summary>End of a frame: one-frame presses are over.</summary>
        internal static void EndFrame()
        {
            _down.Clear();
            _buttonsDown.Clear();
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return _down.Contains(key) || _held.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return _buttonsDown.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return _axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>Pixels from the bottom left of the screen.</summary>
        public static Vector3 mousePosition
        {
            get { return _mousePosition; }
        }
    }

    /// <summary>A GUI event; only the mouse position (GUI space: y down from the top) is kept.</summary>
    public class Event
    {
        public Vector2 mousePosition;

        /// <summary>The event being handled, made from the current mouse position.</summary>
        public static Event current
        {
            get
            {
                Vector3 mouse = Input.mousePosition;
                return new Event { mousePosition = new Vector2(mouse.x, Screen.height - mouse.y) };
            }
        }
    }

    // ---- Screen and cursor ----

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
        LandscapeRight = 4,
    }

    public static class Screen
    {
        internal static int _width = 1280;
        internal static int _height = 720;

        internal static void Reset()
        {
            _width = 1280;
            _height = 720;
            fullScreen = false;
        }

        public static int width
        {
            get { return _width; }
        }

        public static int height
        {
            get { return _height; }
        }

        /// <summary>LandscapeLeft when the screen is at least as wide as tall, else Portrait.</summary>
        public static ScreenOrientation orientation
        {
            get { return _width >= _height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait; }
        }

        public static bool fullScreen { get; set; }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
    }

    public static class Cursor
    {
        internal static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
        }

        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }

    // ---- Application ----

    /// <summary>The player: always playing; levels are those added with Host.AddLevel, loaded at the end of the frame.</summary>
    public static class Application
    {
        internal static string _loadedLevelName = "";

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string loadedLevelName
        {
            get { return _loadedLevelName; }
        }

        public static void LoadLevel(string name)
        {
            Host.RequestLevel(name);
        }

        public static void LoadLevelAsync(string name)
        {
            Host.RequestLevel(name);
        }

        public static void LoadLevelAsync(int index)
        {
            Host.RequestLevel(index);
        }
    }

    // ---- Debug ----

    /// <summary>Writes to the console; never throws.</summary>
    public static class Debug
    {
        private static void Write(string level, object message)
        {
            try
            {
                string text = message == null ? "Null" : message.ToString();
                Console.WriteLine(level == null ? text : level + ": " + text);
            }
            catch (Exception)
            {
            }
        }

        public static void Log(object message)
        {
            Write(null, message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }
    }

    // ---- Layers ----

    /// <summary>A layer bit mask; layer names come from ProjectSettings/TagManager.asset.</summary>
    public struct LayerMask
    {
        private int m_Mask;
        private static readonly string[] _names = LoadNames();

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>The layer's index, -1 for a name the project does not have.</summary>
        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(_names, layerName);
        }

        /// <summary>Reads the "layers:" list of the first ProjectSettings/TagManager.asset above the program's folder.</summary>
        private static string[] LoadNames()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "ProjectSettings", "TagManager.asset")))
            {
                dir = dir.Parent;
            }
            var names = new string[32];
            int index = -1;
            foreach (string raw in File.ReadAllLines(Path.Combine(dir.FullName, "ProjectSettings", "TagManager.asset")))
            {
                string line = raw.Trim();
                if (index < 0)
                {
                    if (line == "layers:")
                    {
                        index = 0;
                    }
                    continue;
                }
                if (!line.StartsWith("-") || index >= 32)
                {
                    break;
                }
                names[index] = line.Substring(1).Trim();
                index++;
            }
            return names;
        }
    }

    // ---- Assets ----

    /// <summary>Assets added with Host.AddResource, found by their path.</summary>
    public static class Resources
    {
        internal static readonly List<KeyValuePair<string, Object>> _assets = new List<KeyValuePair<string, Object>>();

        /// <summary>The assets of type T added at path or under that folder, in the order added.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var result = new List<T>();
            foreach (var entry in _assets)
            {
                bool under = string.Equals(entry.Key, path, StringComparison.OrdinalIgnoreCase)
                    || entry.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase);
                if (under && entry.Value is T && entry.Value)
                {
                    result.Add((T)entry.Value);
                }
            }
            return result.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
    }

    /// <summary>A text file asset.</summary>
    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }

    // ---- Coroutines ----

    /// <summary>Suspends a coroutine for this many seconds of scaled game time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>A running coroutine (from MonoBehaviour.StartCoroutine); yield it to wait for it to finish.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal bool _done;
        internal int _resumeFrame;
        internal double _resumeTime;
        internal Coroutine _waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        internal void Finish()
        {
            _done = true;
            _waitFor = null;
            _owner._coroutines.Remove(this);
        }
    }
}
