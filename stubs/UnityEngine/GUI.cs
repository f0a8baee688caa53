// Plain stand-in for the Unity engine: immediate-mode GUI that records what each frame draws and answers clicks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState { public Color textColor = new Color(0.9f, 0.9f, 0.9f); }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public bool wordWrap;
        public bool richText = true;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment; fontSize = other.fontSize; wordWrap = other.wordWrap; richText = other.richText;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
        // "" (and any unknown name) is a style that draws nothing of its own
        public static implicit operator GUIStyle(string name) => name == "label" ? GUI.skin.label : name == "button" ? GUI.skin.button : new GUIStyle();
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle { wordWrap = true };
        public GUIStyle button = new GUIStyle { alignment = TextAnchor.MiddleCenter };
    }

    // One drawn thing: Kind is "label", "button", "texture", "mesh" (a renderer the camera sees) or "uitext" (a
    // UnityEngine.UI.Text); Rect is in screen GUI coordinates (y down) after scroll views and GUI.matrix (the bounding box).
    public sealed class DrawnItem
    {
        public string Kind, Text, TextureName, Hash;
        public Rect Rect;
        public int TextureWidth, TextureHeight, Depth;
        public Color Color;

        public override string ToString()
        {
            var inv = CultureInfo.InvariantCulture;
            string s = Kind == "uitext" ? Kind : string.Format(inv, "{0,-7} {1:F0},{2:F0} {3:F0}x{4:F0}", Kind, Rect.x, Rect.y, Rect.width, Rect.height);
            if (Text != null) s += " \"" + Text.Replace("\n", "\\n") + "\"";
            if (TextureName != null) s += string.Format(" {0} {1}x{2} #{3}", TextureName, TextureWidth, TextureHeight, Hash);
            if (Color.r != 1 || Color.g != 1 || Color.b != 1 || Color.a != 1) s += " color " + Hex(Color);
            return s;
        }
        internal DrawnItem With(Texture t)
        {
            TextureName = t == null ? "(null)" : t.name == "" ? "(unnamed)" : t.name;
            TextureWidth = t?.width ?? 0; TextureHeight = t?.height ?? 0; Hash = (t as Texture2D)?.Hash ?? "00000000";
            return this;
        }
        internal static string Hex(Color c) { Color32 k = c; return string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", k.r, k.g, k.b, k.a); }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static GUISkin skin = new GUISkin();

        public static void Label(Rect position, string text) => Label(position, text, skin.label);
        public static void Label(Rect position, string text, GUIStyle style) => Draw("label", position, text ?? "", null);
        public static bool Button(Rect position, string text) => Button(position, text, skin.button);
        public static bool Button(Rect position, string text, GUIStyle style) => Draw("button", position, text ?? "", null);
        public static void DrawTexture(Rect position, Texture image) => Draw("texture", position, null, image);
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) => Draw("texture", position, null, image);

        // children are drawn at position - scrollPosition - viewRect.position, clipped to position; scrollPosition is kept in range
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Math.Max(0, viewRect.width - position.width));
            scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Math.Max(0, viewRect.height - position.height));
            Rect clip = ToScreen(position);
            if (clips.Count > 0) clip = Intersect(clip, clips.Peek().clip);
            clips.Push((offset, clip));
            offset += new Vector2(position.x - scrollPosition.x - viewRect.x, position.y - scrollPosition.y - viewRect.y);
            return scrollPosition;
        }
        public static void EndScrollView() { if (clips.Count > 0) offset = clips.Pop().offset; }

        static readonly Stack<(Vector2 offset, Rect clip)> clips = new Stack<(Vector2, Rect)>();
        static Vector2 offset;
        static Vector2? press, click;   // this frame's mouse-down and click release, as GUI points, until a button takes it
        static int buttons;             // buttons drawn so far this frame
        static (int n, string text)? hot;   // the button the mouse (or first finger) went down on: only it can be clicked
        static List<DrawnItem> items = new List<DrawnItem>();

        static Rect ToScreen(Rect r)
        {
            var p = new[] { new Vector2(r.x, r.y), new Vector2(r.x + r.width, r.y), new Vector2(r.x, r.y + r.height), new Vector2(r.x + r.width, r.y + r.height) }
                .Select(v => (Vector2)matrix.MultiplyPoint(v + offset)).ToArray();
            float x0 = p.Min(v => v.x), y0 = p.Min(v => v.y);
            return new Rect(x0, y0, p.Max(v => v.x) - x0, p.Max(v => v.y) - y0);
        }
        static Rect Intersect(Rect a, Rect b)
        {
            float x = Math.Max(a.x, b.x), y = Math.Max(a.y, b.y);
            return new Rect(x, y, Math.Max(0, Math.Min(a.x + a.width, b.x + b.width) - x), Math.Max(0, Math.Min(a.y + a.height, b.y + b.height) - y));
        }

        static bool Draw(string kind, Rect position, string text, Texture image)
        {
            Rect r = ToScreen(position);
            bool clipped = clips.Count > 0;
            Rect clip = clipped ? clips.Peek().clip : default;
            Rect vis = clipped ? Intersect(r, clip) : r;
            if (vis.width * vis.height <= 0 && r.width * r.height > 0) return false;   // scrolled out of sight
            var item = new DrawnItem { Kind = kind, Rect = r, Text = text, Color = color, Depth = depth };
            if (kind == "texture") item.With(image);
            items.Add(item);
            if (kind != "button") return false;
            bool In(Vector2? p) => p != null && r.Contains(p.Value) && (!clipped || clip.Contains(p.Value));
            var id = (buttons++, text);
            if (In(press)) { hot = id; press = null; }
            if (!In(click) || hot != id) return false;
            click = null;
            return true;
        }

        internal static void BeginFrame()
        {
            items = new List<DrawnItem>();
            clips.Clear(); offset = Vector2.zero;
            var at = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            press = Input.GetMouseButtonDown(0) ? at : (Vector2?)null;
            if (press != null) hot = null;
            click = Input.GetMouseButtonUp(0) ? at : (Vector2?)null;
            buttons = 0;
        }
        internal static void BeginBehaviour() { color = Color.white; matrix = Matrix4x4.identity; depth = 0; clips.Clear(); offset = Vector2.zero; }
        internal static List<DrawnItem> EndFrame() => items;
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            float a = angle * Mathf.PI / 180, c = Mathf.Cos(a), s = Mathf.Sin(a);
            GUI.matrix = Matrix4x4.Translate(pivotPoint) * new Matrix4x4 { m00 = c, m01 = -s, m10 = s, m11 = c } * Matrix4x4.Translate(-pivotPoint) * GUI.matrix;
        }
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            GUI.matrix = Matrix4x4.Translate(pivotPoint) * new Matrix4x4 { m00 = scale.x, m11 = scale.y } * Matrix4x4.Translate(-pivotPoint) * GUI.matrix;
        }
    }
}
