// Stand-in for UnityEngine's immediate-mode GUI, GUIStyle and GUIStyleState (the engine is not rebuilt): nothing is drawn and no button is ever pressed.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text, GUIStyle style) => false;

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }
}
