// Stand-in for Unity's player services: Time, Input (with KeyCode and Event), Screen, Cursor,
// Application (level loading), Debug (console logging), LayerMask (names from
// ProjectSettings/TagManager.asset), Resources (assets added by Host.AddResource),
// ScriptableObject, TextAsset, and the coroutine yield types. Host drives their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message)
            : base(message)
        {
        }
    }

    // ---- Time ----

    public static class Time
    {
        internal static double _time;
        internal static double _unscaledTime;
        internal static double _timeSinceLevelLoad;
        internal static float _deltaTime;
        internal static float _unscaledDeltaTime;
        internal static float _timeScale = 1f;
        internal static int _frameCount;

        internal static void Reset()
        {
            _time = 0;
            _unscaledTime = 0;
            _timeSinceLevelLoad = 0;
            _deltaTime = 0f;
            _unscaledDeltaTime = 0f;
            _timeScale = 1f;
            _frameCount = 0;
        }

        internal static void BeginFrame(float dt)
        {
            _frameCount++;
            _unscaledDeltaTime = dt;
            _deltaTime = dt * _timeScale;
            _unscaledTime += dt;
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
            set { _timeScale = value < 0f ? 0f : value; }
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
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _pressedLastFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _pendingPress = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, bool> _pendingHold = new Dictionary<KeyCode, bool>();
        private static readonly HashSet<string> _buttonsDown = new HashSet<string>();
        private static readonly HashSet<string> _pendingButtons = new HashSet<string>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static Vector3 _mousePosition;

        internal static void Reset()
        {
            _held.Clear();
            _down.Clear();
            _up.Clear();
            _pressedLastFrame.Clear();
            _pendingPress.Clear();
            _pendingHold.Clear();
            _buttonsDown.Clear();
            _pendingButtons.Clear();
            _axes.Clear();
            _mousePosition = Vector3.zero;
        }

        internal static void Press(KeyCode key)
        {
            _pendingPress.Add(key);
        }

        internal static void Hold(KeyCode key, bool held)
        {
            _pendingHold[key] = held;
        }

        internal static void PressButton(string name)
        {
            _pendingButtons.Add(name);
        }

        internal static void SetAxis(string name, float value)
        {
            _axes[name] = value;
        }

        internal static void SetMousePosition(Vector3 position)
        {
            _mousePosition = position;
        }

        /// <summary>Start of a frame: what was pressed or held since the last frame takes effect.</summary>
        internal static void BeginFrame()
        {
            _down.Clear();
            _up.Clear();
            foreach (KeyCode key in _pressedLastFrame)
            {
                if (!_held.Contains(key))
                {
                    _up.Add(key);
                }
            }
            _pressedLastFrame.Clear();
            foreach (KeyCode key in _pendingPress)
            {
                if (!_held.Contains(key))
                {
                    _down.Add(key);
                    _pressedLastFrame.Add(key);
                }
            }
            _pendingPress.Clear();
            foreach (var hold in _pendingHold)
            {
                if (hold.Value && _held.Add(hold.Key))
                {
                    _down.Add(hold.Key);
                }
                else if (!hold.Value && _held.Remove(hold.Key))
                {
                    _up.Add(hold.Key);
                }
            }
            _pendingHold.Clear();
            _buttonsDown.Clear();
            foreach (string button in _pendingButtons)
            {
                _buttonsDown.Add(button);
            }
            _pendingButtons.Clear();
        }

        /// <summary>End of a frame: one-frame presses are over.</summary>
        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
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
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }

    public static class Screen
    {
        internal static int _width = 1280;
        internal static int _height = 720;
        internal static bool _fullScreen;

        internal static void Reset()
        {
            _width = 1280;
            _height = 720;
            _fullScreen = false;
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

        public static bool fullScreen
        {
            get { return _fullScreen; }
            set { _fullScreen = value; }
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2,
    }

    public static class Cursor
    {
        private static bool _visible = true;
        private static CursorLockMode _lockState = CursorLockMode.None;

        internal static void Reset()
        {
            _visible = true;
            _lockState = CursorLockMode.None;
        }

        public static bool visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public static CursorLockMode lockState
        {
            get { return _lockState; }
            set { _lockState = value; }
        }
    }

    // ---- Application ----

    /// <summary>The player: always playing; levels are those added with Host.AddLevel, loaded at the end of the frame.</summary>
    public static class Application
    {
        internal static string _loadedLevelName = "";
        internal static int _loadedLevel = -1;

        internal static void Reset()
        {
            _loadedLevelName = "";
            _loadedLevel = -1;
        }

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

        public static void LoadLevel(int index)
        {
            Host.RequestLevel(index);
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

        public static void Log(object message, Object context)
        {
            Write(null, message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error", message);
        }

        private static string SafeFormat(string format, object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch (Exception)
            {
                return format;
            }
        }
    }

    // ---- Layers ----

    /// <summary>A layer bit mask; layer names come from ProjectSettings/TagManager.asset.</summary>
    public struct LayerMask
    {
        private int m_Mask;
        private static string[] _names;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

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
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            string[] names = Names();
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        private static string[] Names()
        {
            if (_names == null)
            {
                _names = LoadNames();
            }
            return _names;
        }

        /// <summary>Reads the "layers:" list of the first ProjectSettings/TagManager.asset above the program's folder or the current one.</summary>
        private static string[] LoadNames()
        {
            var names = new string[32];
            string file = FindTagManager();
            if (file == null)
            {
                Debug.LogWarning("LayerMask: ProjectSettings/TagManager.asset not found; only built-in layers are known.");
                names[0] = "Default";
                names[1] = "TransparentFX";
                names[2] = "Ignore Raycast";
                names[4] = "Water";
                names[5] = "UI";
                return names;
            }
            string[] lines = File.ReadAllLines(file);
            int index = -1;
            foreach (string raw in lines)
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

        private static string FindTagManager()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (DirectoryInfo dir = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "ProjectSettings", "TagManager.asset");
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return null;
        }
    }

    // ---- Assets ----

    /// <summary>Assets added with Host.AddResource, found by their path.</summary>
    public static class Resources
    {
        private static readonly List<KeyValuePair<string, Object>> _assets = new List<KeyValuePair<string, Object>>();

        internal static void Reset()
        {
            _assets.Clear();
        }

        internal static void Add(string path, Object asset)
        {
            _assets.Add(new KeyValuePair<string, Object>(Normalize(path), asset));
        }

        private static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/');
        }

        private static bool IsUnder(string assetPath, string folder)
        {
            return folder.Length == 0
                || string.Equals(assetPath, folder, StringComparison.OrdinalIgnoreCase)
                || assetPath.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The assets of systemTypeInstance added at path or under that folder, in the order added.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Normalize(path);
            var result = new List<Object>();
            foreach (var entry in _assets)
            {
                if (IsUnder(entry.Key, folder) && entry.Value && systemTypeInstance.IsInstanceOfType(entry.Value))
                {
                    result.Add(entry.Value);
                }
            }
            return result.ToArray();
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            var result = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                result[i] = (T)all[i];
            }
            return result;
        }
    }

    /// <summary>A data asset made by script; CreateInstance sends it Awake and OnEnable.</summary>
    public class ScriptableObject : Object
    {
    }

    /// <summary>A text file asset.</summary>
    public class TextAsset : Object
    {
        private string _text = "";

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            _text = text ?? "";
        }

        public string text
        {
            get { return _text; }
        }

        public override string ToString()
        {
            return _text;
        }
    }

    // ---- Coroutines ----

    public class YieldInstruction
    {
    }

    /// <summary>Suspends a coroutine for this many seconds of scaled game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>A running coroutine (from MonoBehaviour.StartCoroutine); yield it to wait for it to finish.</summary>
    public sealed class Coroutine : YieldInstruction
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
