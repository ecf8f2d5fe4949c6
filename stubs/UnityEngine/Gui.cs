// Stand-in for the Unity engine's immediate-mode GUI (namespace UnityEngine). Nothing is
// rendered: on the repaint pass each label and button is written to Host.drawn, and a button is
// pressed when the host's click falls in its rect on the mouse-up pass.
using System.Linq;

namespace UnityEngine
{
    public enum EventType { MouseUp = 1, Repaint = 7, Layout = 8 }

    public class Event
    {
        public static Event current = new Event();
        public EventType type;
        public Vector2 mousePosition;
    }

    public static class Screen
    {
        public static int width { get { return 800; } }
        public static int height { get { return 480; } }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public string name;

        // A plain width of 8 pixels per character, 20 pixels high.
        public Vector2 CalcSize(GUIContent content) { return new Vector2(content.text.Length * 8, 20); }

        public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle { name = "label" };
        public GUIStyle button = new GUIStyle { name = "button" };
        public GUIStyle box = new GUIStyle { name = "box" };

        public GUIStyle GetStyle(string name)
        {
            return new[] { label, button, box }.FirstOrDefault(s => s.name == name.ToLower()) ?? label;
        }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();

        public static void Label(Rect position, string text) { Label(position, text, skin.label); }
        public static void Label(Rect position, string text, GUIStyle style) { Draw(position, text); }

        public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Draw(position, text);
            return Event.current.type == EventType.MouseUp && position.Contains(Event.current.mousePosition);
        }

        static void Draw(Rect position, string text)
        {
            if (Event.current.type == EventType.Repaint)
                Host.drawn.Add(new Host.Drawn { text = text, rect = position, color = color });
        }
    }
}
