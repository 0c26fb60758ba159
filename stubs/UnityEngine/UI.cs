// Stand-in for Unity's UI graphics (UnityEngine.UI: Graphic, Text, Image, RawImage): their state
// only, nothing drawn. RectTransform is the core's (Transform.cs).
using System;

namespace UnityEngine.UI
{
    /// <summary>Base of the UI graphics: a tint colour (white by default).</summary>
    public class Graphic : MonoBehaviour
    {
        private Color _color = new Color(1f, 1f, 1f, 1f);

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    /// <summary>A UI label.</summary>
    public class Text : Graphic
    {
        private string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value; }
        }
    }

    /// <summary>A UI image (its sprite is not modelled: only its colour is used).</summary>
    public class Image : Graphic
    {
    }

    /// <summary>A UI image showing a texture.</summary>
    public class RawImage : Graphic
    {
        private Texture _texture;

        public Texture texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
    }
}
