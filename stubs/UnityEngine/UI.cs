// Stand-in for Unity's UI graphics (UnityEngine.UI: Graphic, Text, Image, RawImage): their state
// only, nothing drawn. RectTransform is the core's (Transform.cs).

namespace UnityEngine.UI
{
    /// <summary>Base of the UI graphics: a tint colour (white by default).</summary>
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>A UI label.</summary>
    public class Text : Graphic
    {
        public string text = "";
    }

    /// <summary>A UI image (its sprite is not modelled: only its colour is used).</summary>
    public class Image : Graphic
    {
    }

    /// <summary>A UI image showing a texture.</summary>
    public class RawImage : Graphic
    {
    }
}
