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
        public bool enabled = true;

        /// <summary>The material as assigned, shared with every renderer that uses it.</summary>
        public Material sharedMaterial;

        /// <summary>The copy this renderer made for itself; not copied by Instantiate (the copy makes its own).</summary>
        [NonSerialized] private Material _ownMaterial;

        /// <summary>Enabled and on an active object (every camera is taken to see everything).</summary>
        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        /// <summary>
        /// This renderer's own material: on first use a copy of sharedMaterial (a default white
        /// material when there is none) that then becomes the shared one of this renderer.
        /// </summary>
        public Material material
        {
            get
            {
                if ((object)_ownMaterial == null || !ReferenceEquals(_ownMaterial, sharedMaterial))
                {
                    Material copy = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    copy.name += " (Instance)";
                    _ownMaterial = copy;
                    sharedMaterial = copy;
                }
                return _ownMaterial;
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
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        /// <summary>A default material: white "_Color".</summary>
        public Material()
        {
            name = "Default-Material";
            _colors["_Color"] = new Color(1f, 1f, 1f, 1f);
        }

        /// <summary>A copy of source's name and properties.</summary>
        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        /// <summary>The named colour; all zero when the material has no such property.</summary>
        public Color GetColor(string propertyName)
        {
            Color c;
            return _colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color color)
        {
            _colors[propertyName] = color;
        }
    }

    /// <summary>Base of the texture assets: a size in pixels.</summary>
    public class Texture : Object
    {
        protected int _width;
        protected int _height;
    }

    /// <summary>A texture with pixels the scripts read and write (colour ramps, overlays).</summary>
    public class Texture2D : Texture
    {
        private Color[] _pixels;

        /// <summary>A width x height texture, every pixel starting all zero.</summary>
        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>The pixel at (x, y), y up from the bottom row; coordinates outside repeat (Unity's default wrap).</summary>
        public Color GetPixel(int x, int y)
        {
            return _pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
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
    /// A video texture: plays for its duration in real time (Host.Step calls AdvanceAll), again
    /// and again when loop is set; isPlaying falls to false at the end otherwise.
    /// </summary>
    public class MovieTexture : Texture
    {
        internal static readonly List<MovieTexture> s_playing = new List<MovieTexture>();

        private float _duration;
        public bool loop;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _time;

        /// <summary>A movie of the given length in seconds.</summary>
        public MovieTexture(float duration)
        {
            _duration = duration;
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
                movie._time += dt;
                if (movie._time >= movie._duration)
                {
                    if (movie.loop)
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
    }

    /// <summary>A flat image on the screen (old GUI layer).</summary>
    public class GUITexture : Behaviour
    {
        // Unity's neutral GUITexture tint is half grey and half alpha.
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture;
    }

    /// <summary>A line of text on the screen (old GUI layer).</summary>
    public class GUIText : Behaviour
    {
        public string text = "";
    }

    /// <summary>A light's settings.</summary>
    public class Light : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public float intensity = 1f;
        public float range = 10f;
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
            foreach (var movie in MovieTexture.s_playing.ToArray())
            {
                movie.Stop();
            }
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
        public float depth;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);
        public int cullingMask = -1;

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView = 60f;

        /// <summary>The enabled camera on an active scene object tagged "MainCamera" (null when none).</summary>
        public static Camera main
        {
            get
            {
                foreach (var cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.CompareTag("MainCamera"))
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

        /// <summary>
        /// The ray from the near plane (0.3) through a screen point (pixels from the bottom left of
        /// the screen; z ignored), for a perspective camera at the transform's position and rotation.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float pw = _rect.width * Screen.width;
            float ph = _rect.height * Screen.height;
            float vx = (position.x - _rect.x * Screen.width) / pw;
            float vy = (position.y - _rect.y * Screen.height) / ph;
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            var local = new Vector3((vx * 2f - 1f) * tanHalf * (pw / ph), (vy * 2f - 1f) * tanHalf, 1f);
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * (local * 0.3f), (rotation * local).normalized);
        }
    }
}
