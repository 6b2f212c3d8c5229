// Stand-in for the Unity engine's immediate-mode GUI (OnGUI): labels drawn this frame are kept for the
// host's screen print; a button shown in the last frame takes a person's click (Click) in the next OnGUI.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text) { labels.Add(text); }

        private static string clicked;

        public static bool Button(Rect position, string text)
        {
            labels.Add("[" + text + "]");
            if (clicked != text) return false;
            clicked = null;
            return true;
        }

        /// <summary>A click on the button with this text, if one was drawn in the last frame.</summary>
        public static bool Click(string text)
        {
            if (!labels.Contains("[" + text + "]")) return false;
            clicked = text;
            return true;
        }
    }
}
