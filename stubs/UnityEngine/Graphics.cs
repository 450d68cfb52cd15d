// Stand-in for the Unity engine's textures, sprites, immediate-mode GUI, materials, renderers and UI
// Image. Nothing is rendered: Texture2D keeps its pixels (PNG decoding through StbImageSharp), and GUI
// records each call of the frame so that the host can show what the screen holds.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    /// <summary>Pixels are stored bottom row first, as in the engine.</summary>
    public sealed class Texture2D : Texture
    {
        private Color32[] pixels;
        /// <summary>
        /// This stub ignores textureFormat and mipChain; Unity's texture takes its pixel format and
        /// mipmap levels from them.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; pixels = new Color32[width * height];
        }
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); } catch (Exception) { return false; }
            width = image.Width; height = image.Height; pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) {
                    int source = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(image.Data[source], image.Data[source + 1], image.Data[source + 2], image.Data[source + 3]);
                }
            return true;
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public Color GetPixel(int x, int y)
        {
            x = wrapMode == TextureWrapMode.Clamp ? Math.Clamp(x, 0, width - 1) : ((x % width) + width) % width;
            y = wrapMode == TextureWrapMode.Clamp ? Math.Clamp(y, 0, height - 1) : ((y % height) + height) % height;
            return pixels[y * width + x];
        }
        /// <summary>u and v run from 0 to 1, v from the bottom row; texel centres lie at half-texel offsets.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - .5f, fy = v * height - .5f;
            int x = (int)Math.Floor(fx), y = (int)Math.Floor(fy); float tx = fx - x, ty = fy - y;
            Color a = GetPixel(x, y), b = GetPixel(x + 1, y), c = GetPixel(x, y + 1), d = GetPixel(x + 1, y + 1);
            Color Mix(Color p, Color q, float t) => new Color(p.r + (q.r - p.r) * t, p.g + (q.g - p.g) * t, p.b + (q.b - p.b) * t, p.a + (q.a - p.a) * t);
            return Mix(Mix(a, b, tx), Mix(c, d, tx), ty);
        }
        public void SetPixels(Color[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }
        /// <summary>
        /// Apply does nothing in this stub, unlike Unity, where it uploads the changed pixels to
        /// the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// This stub keeps only the texture and ignores rect, pivot and pixelsPerUnit, which
        /// Unity's sprite uses for its region, pivot and size.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
    }

    public sealed class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public enum TextAnchor { UpperLeft, MiddleCenter = 4 }
    public enum FontStyle { Normal, Bold }
    public enum TextClipping { Overflow, Clip }
    public enum ScaleMode { StretchToFill, ScaleToFit = 2 }
    public enum EventType { Repaint = 7, Layout = 8 }

    public sealed class GUIStyleState { public Color textColor = Color.white; }

    public sealed class GUIStyle
    {
        public TextAnchor alignment;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public bool wordWrap;
        public TextClipping clipping;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle;
            wordWrap = other.wordWrap; clipping = other.clipping; normal = new GUIStyleState { textColor = other.normal.textColor };
        }
    }

    public sealed class GUISkin : Object
    {
        public Font font;
        public GUIStyle label = new GUIStyle();
    }

    public sealed class Event
    {
        public static Event current { get; internal set; } = new Event();
        public EventType type;
    }

    public static class GUI
    {
        /// <summary>One drawing call of the frame: a texture or a label, with its rectangle and colour.</summary>
        public sealed class Record
        {
            public Rect Rect; public Texture Texture; public string Text; public Color Color;
        }
        /// <summary>The calls of the last frame's repaint, in order.</summary>
        public static readonly List<Record> Drawn = new List<Record>();
        private static GUISkin defaultSkin;
        public static GUISkin skin => defaultSkin ? defaultSkin : defaultSkin = new GUISkin { name = "DefaultSkin", font = new Font("Arial") };
        public static Color color { get; set; } = Color.white;
        public static void DrawTexture(Rect position, Texture image) => DrawTexture(position, image, ScaleMode.StretchToFill, true);
        /// <summary>
        /// This stub draws nothing and ignores scaleMode and alphaBlend, unlike Unity. It only
        /// records the call, and only while the current event is Repaint.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            if (Event.current.type == EventType.Repaint && image) Drawn.Add(new Record { Rect = position, Texture = image, Color = color });
        }
        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (Event.current.type == EventType.Repaint) Drawn.Add(new Record { Rect = position, Text = text, Color = color });
        }
    }

    public sealed class Shader : Object
    {
        private static readonly string[] Known = { "Standard", "Sprites/Default" };
        public static Shader Find(string name) => Array.IndexOf(Known, name) >= 0 ? new Shader { name = name } : null;
    }

    public sealed class Material : Object
    {
        public Shader shader { get; private set; }
        public Color color { get; set; } = Color.white;
        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// This stub returns the shared material itself. Unity's Renderer.material copies the
        /// shared material on first access, so changes made through it do not reach other
        /// renderers.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];
        public bool useWorldSpace = true;
        public float startWidth, endWidth;
        public int numCapVertices;
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.UI
{
    public sealed class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
    }
}
