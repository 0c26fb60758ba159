// Stand-in for Unity's rendering types (Renderer, Material, textures, movie textures, GUITexture,
// GUIText, Light, RenderSettings, Camera): their state only, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Draws its object with a material (here: only holds it). `material` gives the renderer its
    /// own copy of the shared material the first time it is read, as Unity does.
    /// </summary>
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _sharedMaterial;

        /// <summary>The copy this renderer made for itself; not copied by Instantiate (the copy makes its own).</summary>
        [NonSerialized] private Material _ownMaterial;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>Enabled and on an active object (every camera is taken to see everything).</summary>
        public bool isVisible
        {
            get { return _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        /// <summary>The material as assigned, shared with every renderer that uses it.</summary>
        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set { _sharedMaterial = value; }
        }

        /// <summary>
        /// This renderer's own material: on first use a copy of sharedMaterial (a default white
        /// material when there is none) that then becomes the shared one of this renderer.
        /// </summary>
        public Material material
        {
            get
            {
                if ((object)_ownMaterial == null || !ReferenceEquals(_ownMaterial, _sharedMaterial))
                {
                    Material copy;
                    if (_sharedMaterial != null)
                    {
                        copy = new Material(_sharedMaterial);
                        copy.name = _sharedMaterial.name + " (Instance)";
                    }
                    else
                    {
                        copy = new Material();
                        copy.name = "Default-Material (Instance)";
                    }
                    _ownMaterial = copy;
                    _sharedMaterial = copy;
                }
                return _ownMaterial;
            }
            set
            {
                _ownMaterial = value;
                _sharedMaterial = value;
            }
        }
    }

    /// <summary>A renderer for a mesh (the voxel frames).</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Shader properties by name; `color` is "_Color".</summary>
    public class Material : Object
    {
        private const string ColorProperty = "_Color";

        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        /// <summary>A default material: white "_Color".</summary>
        public Material()
        {
            name = "Default-Material";
            _colors[ColorProperty] = new Color(1f, 1f, 1f, 1f);
        }

        /// <summary>A copy of source's name and properties.</summary>
        public Material(Material source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public Color color
        {
            get { return GetColor(ColorProperty); }
            set { SetColor(ColorProperty, value); }
        }

        /// <summary>The named colour; all zero when the material has no such property.</summary>
        public Color GetColor(string propertyName)
        {
            Color c;
            if (propertyName != null && _colors.TryGetValue(propertyName, out c))
            {
                return c;
            }
            return new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color color)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            _colors[propertyName] = color;
        }
    }

    /// <summary>Base of the texture assets: a size in pixels.</summary>
    public class Texture : Object
    {
        protected int _width;
        protected int _height;

        public virtual int width
        {
            get { return _width; }
        }

        public virtual int height
        {
            get { return _height; }
        }
    }

    /// <summary>A texture with pixels the scripts read and write (colour ramps, overlays).</summary>
    public class Texture2D : Texture
    {
        private Color[] _pixels;

        /// <summary>A width x height texture, every pixel starting all zero.</summary>
        public Texture2D(int width, int height)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Texture2D size must not be negative");
            }
            _width = width;
            _height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>The pixel at (x, y), y up from the bottom row; coordinates outside repeat (Unity's default wrap).</summary>
        public Color GetPixel(int x, int y)
        {
            if (_width == 0 || _height == 0)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            return _pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (_width == 0 || _height == 0)
            {
                return;
            }
            _pixels[Index(x, y)] = color;
        }

        private int Index(int x, int y)
        {
            x = ((x % _width) + _width) % _width;
            y = ((y % _height) + _height) % _height;
            return y * _width + x;
        }
    }

    /// <summary>
    /// A video texture: plays for its duration in game time (Host.Step calls AdvanceAll), again
    /// and again when loop is set; isPlaying falls to false at the end otherwise.
    /// </summary>
    public class MovieTexture : Texture
    {
        private static readonly List<MovieTexture> s_playing = new List<MovieTexture>();

        private float _duration;
        private bool _loop;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _time;

        /// <summary>An empty movie (duration 0: it ends on the first frame it plays).</summary>
        public MovieTexture() : this(0f)
        {
        }

        /// <summary>A movie of the given length in seconds.</summary>
        public MovieTexture(float duration, int width = 0, int height = 0)
        {
            _duration = Math.Max(0f, duration);
            _width = width;
            _height = height;
        }

        /// <summary>Length in seconds.</summary>
        public float duration
        {
            get { return _duration; }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool isPlaying
        {
            get { return _playing; }
        }

        /// <summary>Starts playing (from where it is: the start unless it was already playing).</summary>
        public void Play()
        {
            _playing = true;
            if (!s_playing.Contains(this))
            {
                s_playing.Add(this);
            }
        }

        /// <summary>Stops and rewinds to the start.</summary>
        public void Stop()
        {
            _playing = false;
            _time = 0f;
            s_playing.Remove(this);
        }

        /// <summary>Host.Step: advances every playing movie by dt of game time.</summary>
        internal static void AdvanceAll(float dt)
        {
            foreach (var movie in s_playing.ToArray())
            {
                if (!movie._playing)
                {
                    s_playing.Remove(movie);
                    continue;
                }
                movie._time += dt;
                if (movie._time >= movie._duration)
                {
                    if (movie._loop && movie._duration > 0f)
                    {
                        movie._time %= movie._duration;
                    }
                    else
                    {
                        movie.Stop();
                    }
                }
            }
        }

        /// <summary>Stops every movie (called when the host resets the scene).</summary>
        internal static void ResetAll()
        {
            foreach (var movie in s_playing.ToArray())
            {
                movie.Stop();
            }
            s_playing.Clear();
        }
    }

    /// <summary>A flat image on the screen (old GUI layer).</summary>
    public class GUITexture : Behaviour
    {
        // Unity's neutral GUITexture tint is half grey and half alpha.
        private Color _color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        private Texture _texture;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public Texture texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
    }

    /// <summary>A line of text on the screen (old GUI layer).</summary>
    public class GUIText : Behaviour
    {
        private string _text = "";

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }
    }

    /// <summary>A light's settings.</summary>
    public class Light : Behaviour
    {
        private Color _color = new Color(1f, 1f, 1f, 1f);
        private float _intensity = 1f;
        private float _range = 10f;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public float intensity
        {
            get { return _intensity; }
            set { _intensity = value; }
        }

        public float range
        {
            get { return _range; }
            set { _range = value; }
        }
    }

    /// <summary>Scene-wide lighting settings.</summary>
    public static class RenderSettings
    {
        private static readonly Color DefaultAmbientLight = new Color(0.2f, 0.2f, 0.2f, 1f);

        public static Color ambientLight = DefaultAmbientLight;

        /// <summary>Host.Reset: lighting back to a new scene's, and every movie stopped.</summary>
        internal static void ResetDefaults()
        {
            ambientLight = DefaultAmbientLight;
            MovieTexture.ResetAll();
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    /// <summary>
    /// A perspective camera: viewport rect (normalized, default the whole screen), depth, clear
    /// settings and field of view; rays through screen points from its transform.
    /// </summary>
    public class Camera : Behaviour
    {
        private Rect _rect = new Rect(0f, 0f, 1f, 1f);
        private float _depth;
        private CameraClearFlags _clearFlags = CameraClearFlags.Skybox;
        private Color _backgroundColor = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);
        private int _cullingMask = -1;
        private float _fieldOfView = 60f;
        private float _nearClipPlane = 0.3f;
        private float _farClipPlane = 1000f;
        [NonSerialized] private bool _aspectSet;
        [NonSerialized] private float _aspect;

        /// <summary>The enabled camera on an active scene object tagged "MainCamera" (null when none).</summary>
        public static Camera main
        {
            get
            {
                foreach (var cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam != null && cam.enabled && cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        /// <summary>Where on the screen it draws, in 0..1 of the screen (each edge clamped to 0..1).</summary>
        public Rect rect
        {
            get { return _rect; }
            set
            {
                float xMin = Mathf.Clamp01(value.x);
                float yMin = Mathf.Clamp01(value.y);
                float xMax = Mathf.Clamp01(value.x + value.width);
                float yMax = Mathf.Clamp01(value.y + value.height);
                _rect = new Rect(xMin, yMin, Math.Max(0f, xMax - xMin), Math.Max(0f, yMax - yMin));
            }
        }

        /// <summary>Width in pixels: rect width times Screen.width.</summary>
        public int pixelWidth
        {
            get { return (int)Math.Floor(_rect.width * Screen.width + 0.5f); }
        }

        /// <summary>Height in pixels: rect height times Screen.height.</summary>
        public int pixelHeight
        {
            get { return (int)Math.Floor(_rect.height * Screen.height + 0.5f); }
        }

        public float depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return _clearFlags; }
            set { _clearFlags = value; }
        }

        public Color backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        public int cullingMask
        {
            get { return _cullingMask; }
            set { _cullingMask = value; }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        /// <summary>Width over height: of the pixel rect unless set.</summary>
        public float aspect
        {
            get
            {
                if (_aspectSet)
                {
                    return _aspect;
                }
                float w = _rect.width * Screen.width;
                float h = _rect.height * Screen.height;
                return h > 0f ? w / h : 1f;
            }
            set
            {
                _aspect = value;
                _aspectSet = true;
            }
        }

        /// <summary>
        /// The ray from the near plane through a screen point (pixels from the bottom left of the
        /// screen; z ignored), for a perspective camera at the transform's position and rotation.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float px = _rect.x * Screen.width;
            float py = _rect.y * Screen.height;
            float pw = _rect.width * Screen.width;
            float ph = _rect.height * Screen.height;
            Quaternion rotation = transform.rotation;
            Vector3 origin = transform.position;
            if (pw <= 0f || ph <= 0f)
            {
                return new Ray(origin, rotation * new Vector3(0f, 0f, 1f));
            }

            float vx = (position.x - px) / pw;
            float vy = (position.y - py) / ph;
            float tanHalf = (float)Math.Tan(_fieldOfView * 0.5f * Math.PI / 180.0);
            var local = new Vector3((vx * 2f - 1f) * tanHalf * aspect, (vy * 2f - 1f) * tanHalf, 1f);
            Vector3 nearPoint = origin + rotation * (local * _nearClipPlane);
            Vector3 direction = (rotation * local).normalized;
            return new Ray(nearPoint, direction);
        }
    }
}
