// The start: loads the scene, runs its frames and takes a person's input, one command a line, from the
// keyboard or from a file given with --script FILE.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The script file is used only when there are at least two arguments and the first is exactly
    /// "--script". A lone "--script" or any other arguments fall back to the console, and extra
    /// arguments are ignored.
    /// </summary>
    public static void Main(string[] args)
    {
        var input = args.Length > 1 && args[0] == "--script" ? new StreamReader(args[1]) : Console.In;
        // The scene is built before the first line is read, so the first command already finds its
        // objects.
        Scene.Build();
        string line;
        // The loop stops when something sets Application.isQuitting (checked before each read),
        // when input ends (ReadLine gives null), or when Command returns false.
        while (!Application.isQuitting && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without an echo and without
            // running a frame.
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            if (!Command(line))
                break;
        }
    }

    /// <summary>Runs one typed command; false on quit.</summary>
    public static bool Command(string line)
    {
        // A token is either a double-quoted run or a run of non-spaces, with the quotes stripped:
        // menu Board "Reset map" size=3 gives menu, Board, Reset map, size=3. Main never passes an
        // empty line; an empty line would leave parts empty, and parts[0] would throw.
        var parts = System.Text.RegularExpressions.Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
        // arg rejoins the tokens with single spaces, so click "a  b" and click a b both give "a
        // b".
        var arg = string.Join(" ", parts.Skip(1));
        switch (parts[0])
        {
            case "quit":
                return false;
            // screen and wait return here, so they skip the frame run at the end of Command.
            case "screen":
                Console.Write(Host.Screenshot());
                return true;
            case "wait":
                // The invariant culture reads a dot decimal the same on any system locale. Text
                // that is not a number throws FormatException, which nothing here catches.
                Host.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                return true;
            case "click":
                // A path is used when arg has a slash or no dot: "Menu/MainMenu/ProfileButton" and
                // "Quit" are paths, while "IXSProfileManager.ProfileClicked" goes to
                // FindButtonFor. A dotted name with no slash is always read as Class.Method.
                var target = arg.Contains("/") || !arg.Contains(".") ? Host.FindByPath(arg, false) : Host.FindButtonFor(arg)?.gameObject;
                // GUI.Click is tried only when Host.Click fails, and the message appears only if
                // both fail; either way the frame at the end still runs.
                if (!Host.Click(target) && !GUI.Click(arg))
                    Console.WriteLine("nothing clickable: " + arg);
                break;
            case "drag":
                // The two paths come from separate tokens, so quoted paths may hold spaces. With
                // fewer than three tokens, FindByPath is never called.
                if (parts.Length < 3 || !Host.Drag(Host.FindByPath(parts[1], false), Host.FindByPath(parts[2], false)))
                    Console.WriteLine("nothing draggable: " + arg);
                break;
            case "type":
                // With no field token the path is "". Only the third token becomes the text, so
                // type Name Red Fox enters "Red"; quote the text to keep its spaces.
                var field = Host.FindByPath(parts.Length > 1 ? parts[1] : "", false)?.GetComponent<UnityEngine.UI.InputField>();
                if (field == null)
                    Console.WriteLine("no input field: " + arg);
                else
                {
                    field.Select();
                    field.text = parts.Length > 2 ? parts[2] : "";
                    // onEndEdit is invoked by hand with the new text, so its listeners run as if
                    // the user had finished typing.
                    field.onEndEdit.Invoke(field.text);
                }
                break;
            case "focus":
                // Only the exact word "on" turns focus on; "ON", "yes" or nothing at all turns it
                // off.
                Host.Focus(arg == "on");
                break;
            case "key":
                // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name:
                // "key Escape" works, but "key escape" throws.
                Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                break;
            case "scroll":
                // The wheel delta holds for one frame only and is cleared before the frame at the
                // end of Command, so that second frame sees no scroll.
                Input.mouseScrollDelta = new Vector2(0, float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                Host.RunFrame();
                Input.mouseScrollDelta = Vector2.zero;
                break;
            case "menu":
                // The object is found with FindByPath(parts[1], true), and every MonoBehaviour on
                // it is searched, public and non-public, for an instance method whose ContextMenu
                // item equals parts[2]; the first match wins. A missing object or item token
                // throws IndexOutOfRangeException.
                var item = Host.FindByPath(parts[1], true)?.GetComponents<MonoBehaviour>().SelectMany(c => c.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .Where(m => m.GetCustomAttributes(typeof(ContextMenu), true).Cast<ContextMenu>().Any(a => a.menuItem == parts[2])).Select(m => (c, m))).FirstOrDefault();
                // item is null when FindByPath finds nothing, because ?. short-circuits the whole
                // chain. When the object exists but no method carries that item, FirstOrDefault
                // gives the default tuple, whose m is null, so this one test covers both cases.
                if (item?.m == null)
                    Console.WriteLine("no context menu: " + arg);
                else
                {
                    // Split with a count of 2 lets a value hold '=': size=3 sets the public field
                    // size to 3 after Convert.ChangeType. An unknown field name gives null from
                    // GetField, and a token without '=' has no pair[1]; both throw.
                    foreach (var pair in parts.Skip(3).Select(p => p.Split('=', 2)))
                        item.Value.c.GetType().GetField(pair[0]).SetValue(item.Value.c, Convert.ChangeType(pair[1], item.Value.c.GetType().GetField(pair[0]).FieldType));
                    // Reflection wraps whatever the menu method throws in
                    // TargetInvocationException. Only the inner exception is logged, so a failing
                    // item does not end the input loop.
                    try { item.Value.m.Invoke(item.Value.c, null); }
                    catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
                break;
            case "push":
                OneSignal.Open(new System.Collections.Generic.Dictionary<string, object> { { "Id", parts.Length > 1 ? parts[1] : Guid.Empty.ToString() } });
                break;
            case "resize":
                Host.Resize(int.Parse(parts[1]), int.Parse(parts[2]));
                break;
            default:
                // Unknown commands print the help and return before running a frame.
                Console.WriteLine("commands: click Class.Method | click path/to/object | drag from to | type field text | key Name | scroll wheel | menu object \"item\" [field=value] | focus on/off | push [gameid] | resize W H | wait seconds | screen | quit");
                return true;
        }
        // Every other command ends with exactly one frame, even after printing a failure message.
        Host.RunFrame();
        return true;
    }
}
