// Stand-in for the Unity engine's immediate-mode GUI (OnGUI): labels drawn this frame are kept for the
// host's screen print; its buttons take no clicks.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text) { labels.Add(text); }

        public static bool Button(Rect position, string text) { labels.Add("[" + text + "]"); return false; }
    }
}
