// The scene's end screen of an online game: the two players' names, scores and ratings before and
// after, their rank badges, and the rate-us, show-board, keep-replay and exit controls.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the end-game panel, fills EndGameScreenManager's references by field name, and
    /// returns the panel's slide tweener to the caller.
    /// </summary>
    private static zfUGUITweener BuildEndGameScreen(GameObject canvas)
    {
        var panel = Child(canvas, "EndGameScreen");
        var slide = Slide(panel, false, 1920f);
        var screen = panel.AddComponent<EndGameScreenManager>();
        // Only non-public instance fields are read, so public fields of the manager get nothing
        // here. Each matching field gets a child object named exactly like the field, so renaming
        // a field renames its object.
        var fields = typeof(EndGameScreenManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (var field in fields.Where(f => f.FieldType == typeof(Text)))
            Set(screen, field.Name, Child(panel, field.Name, "").GetComponent<Text>());
        foreach (var field in fields.Where(f => f.FieldType == typeof(Image)))
            Set(screen, field.Name, Child<Image>(panel, field.Name));
        // Every Image[] field gets ten images named after the field with "Images" cut out, plus an
        // index. A field named XImages gets children X0 through X9, and those ten are stored in
        // that order.
        foreach (var field in fields.Where(f => f.FieldType == typeof(Image[])))
            Set(screen, field.Name, Enumerable.Range(0, 10).Select(i => Child<Image>(panel, field.Name.Replace("Images", "") + i)).ToArray());
        Set(screen, "Background", Child(panel, "Background"));
        Set(screen, "endButton", Child<Button>(panel, "EndButton", "Continue"));
        Set(screen, "RateButton", Button(panel, "RateButton", "Rate us", screen.RateUsClicked));
        Set(screen, "ShowBoardButton", Button(panel, "ShowBoardButton", "Show board", screen.ShowBoardClicked));
        Set(screen, "HideBoardButton", Button(panel, "HideBoardButton", "Hide board", screen.HideBoardClicked));
        Set(screen, "ReplayToggle", Child<Toggle>(panel, "ReplayToggle", "Keep replay"));
        return slide;
    }
}
