// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI, recorded as the screen (what
// each item is, its rect, text and style), with GUILayout placing items top to bottom in an area
// (left to right in a horizontal group), and touch and key input queued by the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter, LowerRight }
    public enum FontStyle { Normal, Bold }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public TextAnchor alignment;
        public FontStyle fontStyle;
        public float fixedWidth;
        public GUIStyleState normal = new GUIStyleState();

        public static implicit operator GUIStyle(string name) => GUI.skin.customStyles.FirstOrDefault(s => s.name == name) ?? new GUIStyle { name = name };
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle { name = "label" }, box = new GUIStyle { name = "box" }, button = new GUIStyle { name = "button" };
        public GUIStyle horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" };
        public GUIStyle[] customStyles = new GUIStyle[0];
    }

    public static class GUI
    {
        static readonly GUISkin defaultSkin = new GUISkin();
        static GUISkin current = defaultSkin;
        /// <summary>Null sets the default skin back.</summary>
        public static GUISkin skin { get => current; set => current = value ?? defaultSkin; }
        /// <summary>
        /// Never read when drawing, unlike Unity, which tints controls with it.
        /// </summary>
        public static Color color = Color.white;
        /// <summary>
        /// Kept but never read, so it does not order drawing, unlike Unity, where depth orders GUI
        /// between scripts.
        /// </summary>
        public static int depth;

        internal static void Draw(string kind, Rect rect, string text, string style) =>
            Host.drawing.Add(new ScreenItem { kind = kind, rect = rect, text = text, style = style });

        /// <summary>A touch that began in the rect this frame, and that no button took before.</summary>
        internal static bool Pressed(Rect rect)
        {
            foreach (Touch t in Input.touches)
                if (t.phase == TouchPhase.Began && rect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)) && Input.used.Add(t.fingerId)) return true;
            return false;
        }

        public static void Box(Rect rect, string text) => Box(rect, text, skin.box);
        public static void Box(Rect rect, string text, GUIStyle style) => Draw("Box", rect, text, style.name);
        public static void Label(Rect rect, string text) => Label(rect, text, skin.label);
        public static void Label(Rect rect, string text, GUIStyle style) => Draw("Label", rect, text, style.name);
        public static bool Button(Rect rect, string text) => Button(rect, text, skin.button);

        public static bool Button(Rect rect, string text, GUIStyle style)
        {
            Draw("Button", rect, text, style.name);
            // True on the frame a touch begins inside the rect, whereas Unity's button answers on
            // release.
            return Pressed(rect);
        }

        public static void DrawTexture(Rect rect, Texture texture) => Draw("Texture", rect, "", texture?.name);
    }

    public class GUILayoutOption
    {
        internal bool isWidth;
        internal float value;
    }

    public static class GUILayout
    {
        class Area
        {
            public Rect rect;
            public float x, y, rowHeight;
            public bool horizontal;
        }

        static Stack<Area> areas = new Stack<Area>();
        internal static Rect last;

        internal static void BeginFrame()
        {
            areas.Clear();
            areas.Push(new Area { rect = new Rect(0, 0, Screen.width, Screen.height) });
        }

        public static GUILayoutOption Width(float w) => new GUILayoutOption { isWidth = true, value = w };
        public static GUILayoutOption Height(float h) => new GUILayoutOption { value = h };
        public static void BeginArea(Rect rect) => areas.Push(new Area { rect = rect });
        public static void EndArea() => areas.Pop();

        /// <summary>
        /// The options are ignored, unlike Unity, which applies them to the group's size.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            areas.Peek().horizontal = true;
            areas.Peek().rowHeight = 0;
        }

        public static void EndHorizontal()
        {
            Area a = areas.Peek();
            a.horizontal = false;
            a.x = 0;
            a.y += a.rowHeight;
        }

        public static void Space(float pixels)
        {
            if (areas.Peek().horizontal) areas.Peek().x += pixels;
            else areas.Peek().y += pixels;
        }

        static Rect Next(GUILayoutOption[] options)
        {
            Area a = areas.Peek();
            // Unless given, width fills the area and height is 20, unlike Unity, which sizes items
            // by their content and style.
            float w = options.LastOrDefault(o => o.isWidth)?.value ?? a.rect.width, h = options.LastOrDefault(o => !o.isWidth)?.value ?? 20;
            last = new Rect(a.rect.x + a.x, a.rect.y + a.y, w, h);
            if (a.horizontal) { a.x += w; a.rowHeight = Math.Max(a.rowHeight, h); }
            else a.y += h;
            return last;
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Button(Next(options), text, style);
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Box(Next(options), text, style);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Label(Next(options), text, style);
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() => GUILayout.last;
    }

    public static class GUIUtility
    {
        /// <summary>
        /// Rotates nothing, unlike Unity, which turns the GUI matrix around the pivot.
        /// </summary>
        public static void RotateAroundPivot(float angle, Vector2 pivot) { }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public enum KeyCode { None, Space, K }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static List<(int frame, Touch touch)> queued = new List<(int, Touch)>();
        static Dictionary<int, Vector2> held = new Dictionary<int, Vector2>();
        static Touch[] current = new Touch[0];
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysQueued = new HashSet<KeyCode>();
        internal static HashSet<int> used = new HashSet<int>();
        static int frame;

        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
        public static bool GetMouseButtonDown(int button) => button == 0 && current.Any(t => t.phase == TouchPhase.Began);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        internal static void Queue(Touch t, int framesLater) => queued.Add((frame + framesLater, t));

        internal static void BeginFrame()
        {
            List<Touch> now = queued.Where(q => q.frame <= frame).Select(q => q.touch).ToList();
            queued.RemoveAll(q => q.frame <= frame);
            foreach (var h in held.Where(h => !now.Any(t => t.fingerId == h.Key)))
                now.Add(new Touch { fingerId = h.Key, position = h.Value, phase = TouchPhase.Stationary });
            foreach (Touch t in now)
                if (t.phase == TouchPhase.Ended) held.Remove(t.fingerId);
                else held[t.fingerId] = t.position;
            current = now.ToArray();
            keys = keysQueued;
            keysQueued = new HashSet<KeyCode>();
        }

        internal static void EndFrame()
        {
            current = new Touch[0];
            keys.Clear();
            used.Clear();
            frame++;
        }

        internal static void Clear()
        {
            queued.Clear();
            held.Clear();
            keysQueued.Clear();
            EndFrame();
        }
    }
}
