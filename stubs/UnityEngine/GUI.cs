// A plain stand-in for the Unity engine's immediate-mode GUI, written from this project's calls.
// Nothing is drawn: the Repaint pass records each item (kind, rectangle through GUI.matrix, text or
// texture name) in GUI.Drawn, which stays readable until the next frame's Repaint pass.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the Unity GUI calls this project makes. Styles measure text by counting characters.
    /// A skin holds only a label style and a text field style. TextField alone reads Event.current:
    /// a mouse down inside its mapped rectangle gives it focus, and a key down while it is focused
    /// edits its text.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }

    public enum EventType
    {
        MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout,
        DragUpdated, DragPerform, DragExited, Ignore, Used, ValidateCommand, ExecuteCommand, ContextClick
    }

    public class Event
    {
        public static Event current = new Event { type = EventType.Layout };

        public EventType type;
        public KeyCode keyCode;
        public char character;
        // GUI coordinates: y from the top of the screen.
        public Vector2 mousePosition;
        public int button;
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUIStyle
    {
        /// <summary>
        /// A new style has size 16 here, while in Unity a new GUIStyle has fontSize 0, which means
        /// the font's own size.
        /// </summary>
        public int fontSize = 16;
        public TextAnchor alignment;

        // A fixed-width font: each character is half the font size wide, a line 1.2 times its height.
        float CharWidth { get { return 0.5f * fontSize; } }

        public float CalcHeight(GUIContent content, float width)
        {
            int perLine = Math.Max(1, (int)(width / CharWidth));
            int lines = 0;
            foreach (string line in GUI.StripTags(content.text).Split('\n'))
                lines += WrappedLines(line, perLine);
            return lines * 1.2f * fontSize;
        }

        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
        {
            int longestWord = 0, longestLine = 0;
            foreach (string line in GUI.StripTags(content.text).Split('\n'))
            {
                longestLine = Math.Max(longestLine, line.Length);
                foreach (string word in line.Split(' '))
                    longestWord = Math.Max(longestWord, word.Length);
            }
            minWidth = longestWord * CharWidth;
            maxWidth = longestLine * CharWidth;
        }

        // Greedy word wrap; a word longer than a line is broken over as many lines as it needs.
        static int WrappedLines(string line, int perLine)
        {
            int lines = 1;
            int used = -1;
            foreach (string word in line.Split(' '))
            {
                if (used >= 0 && used + 1 + word.Length <= perLine)
                {
                    used += 1 + word.Length;
                    continue;
                }
                if (used >= 0)
                    lines++;
                lines += Math.Max(0, word.Length - 1) / perLine;
                used = word.Length == 0 ? 0 : (word.Length - 1) % perLine + 1;
            }
            return lines;
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle textField = new GUIStyle();

        public GUIStyle GetStyle(string styleName)
        {
            switch (styleName.ToLowerInvariant())
            {
                case "label": return label;
                case "textfield": return textField;
                default: return null;
            }
        }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            GUI.matrix = GUI.matrix
                * Matrix4x4.TRS(pivot, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one);
        }
    }

    public static class GUI
    {
        public class DrawnItem
        {
            public string Kind;
            public Rect Rect;
            public string Text;
            public string Texture;
        }

        // What the last Repaint pass drew.
        public static List<DrawnItem> Drawn = new List<DrawnItem>();

        public static GUISkin skin;
        public static Color color = Color.white;
        public static Color contentColor = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        static readonly GUISkin defaultSkin = new GUISkin();
        static string nextControlName;
        static string focusedControl;
        static int unnamedFields;

        static GUI()
        {
            skin = defaultSkin;
        }

        internal static void BeginRepaint()
        {
            Drawn.Clear();
        }

        // Called before each script's OnGUI.
        internal static void ResetState()
        {
            matrix = Matrix4x4.identity;
            color = Color.white;
            contentColor = Color.white;
            skin = defaultSkin;
            nextControlName = null;
            unnamedFields = 0;
        }

        public static void Label(Rect position, string text)
        {
            Record("Label", position, text, null);
        }

        /// <summary>
        /// This stub ignores the style argument, so alignment and font size do not change what is
        /// recorded; Unity draws the label with the given style.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("Label", position, text, null);
        }

        public static void Box(Rect position, string text)
        {
            Record("Box", position, text, null);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("Texture", position, null, image.name);
        }

        public static void SetNextControlName(string name)
        {
            nextControlName = name;
        }

        public static void FocusControl(string name)
        {
            focusedControl = name;
        }

        public static string TextField(Rect position, string text, GUIStyle style)
        {
            // A field without a name is known by its order among the unnamed fields of this OnGUI.
            string id = nextControlName ?? "#" + unnamedFields++;
            nextControlName = null;
            Event e = Event.current;
            Rect area = Map(position);
            if (e.type == EventType.MouseDown && area.Contains(e.mousePosition))
            {
                focusedControl = id;
            }
            else if (e.type == EventType.KeyDown && e.character != '\0' && focusedControl == id)
            {
                if (e.character == '\b')
                    text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
                else
                    text += e.character;
                e.type = EventType.Used;
            }
            Record("TextField", position, text, null);
            return text;
        }

        internal static string StripTags(string text)
        {
            return Regex.Replace(text ?? "", "</?(b|i|size|color)(=[^>]*)?>", "");
        }

        static void Record(string kind, Rect position, string text, string texture)
        {
            if (Event.current.type != EventType.Repaint)
                return;
            Drawn.Add(new DrawnItem { Kind = kind, Rect = Map(position), Text = text == null ? null : StripTags(text), Texture = texture });
        }

        // The rectangle's two corners through the matrix, as a rectangle again.
        static Rect Map(Rect r)
        {
            Vector3 a = matrix.MultiplyPoint(new Vector3(r.x, r.y, 0f));
            Vector3 b = matrix.MultiplyPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            float x = Math.Min(a.x, b.x), y = Math.Min(a.y, b.y);
            return new Rect(x, y, Math.Max(a.x, b.x) - x, Math.Max(a.y, b.y) - y);
        }
    }
}
