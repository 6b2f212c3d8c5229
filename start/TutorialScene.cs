// The scene's tutorial: the tutorial menu with its chapter buttons and scoring-info panel, the main
// menu's button to it, and the tutorial dialogs' tap area, back, exit and highlighted buttons.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Needs an ExitSideBars queue already in queues.Queues, with at least one group, and a
    /// TopPanelManager under the safe area's parent; Single throws when there are no matching
    /// queues or more than one.
    /// </summary>
    private static void BuildTutorial(GameObject safeArea, zfTransitionQueueManager queues)
    {
        var menuObject = safeArea.transform.Find("Menu").gameObject;
        var mainSlide = menuObject.transform.Find("MainMenu").GetComponent<zfUGUITweener>();
        var panel = Child(menuObject, "TutorialMenu");
        var slide = Slide(panel, false);
        var menu = panel.AddComponent<TutorialMenuManager>();
        var chapters = new[] { "Chapter 1: the basics", "Chapter 2: placing tiles", "Chapter 3: scoring and trade", "Chapter 4: the end of a game", "The scoring cards" };
        // Chapters and starts pair by index, and chapters.Length bounds the loop, so starts must
        // be at least as long. For i = 2 the button is "Tutorial2Button", labelled with chapter 3,
        // calls StartTutorial2 and sets TutorialImage2.
        var starts = new System.Action[] { menu.StartTutorial0, menu.StartTutorial1, menu.StartTutorial2, menu.StartTutorial3, menu.StartTutorial4 };
        for (int i = 0; i < chapters.Length; i++)
        {
            var button = Button(panel, "Tutorial" + i + "Button", chapters[i], starts[i]);
            // The Image is added to the button's own object, and the first button is also kept as
            // FocusButton0.
            Set(menu, "TutorialImage" + i, button.gameObject.AddComponent<Image>());
            if (i == 0)
                menu.FocusButton0 = button;
        }
        var info = Child(panel, "ScoringInfo", "Each game scores four of the sixteen scoring cards, one pair after each round.");
        menu.scoringInfo = Slide(info, false, 1920f);
        Button(info, "CloseButton", "Close", menu.CloseScoringInfo);
        Button(panel, "BackButton", "Back", () => queues.Play("TutorialToMenu"));
        // Init runs on every press of the Tutorial button, before MenuToTutorial starts.
        Button(mainSlide.gameObject, "TutorialButton", "Tutorial", () =>
        {
            menu.Init();
            queues.Play("MenuToTutorial");
        });
        queues.Queues.Add(Queue("MenuToTutorial", Group("MainOut", mainSlide, "Exit"), Group("TutorialIn", slide, "Enter")));
        queues.Queues.Add(Queue("TutorialToMenu", Group("TutorialOut", slide, "Exit"), Group("MainIn", mainSlide, "Enter")));
        // The tutorial menu's exit is added to the first group of ExitSideBars, so whatever plays
        // that queue also slides this panel out.
        queues.Queues.Single(q => q.Name == "ExitSideBars").TransitionGroups[0].TransitionGroupMembers.Add(new zfTransitionGroupMember { Tweener = slide, TransitionName = "Exit", ObjectName = panel.name });

        // The top panel is looked up next to the safe area, under its parent, rather than inside
        // it.
        var topPanel = safeArea.transform.parent.Find("TopPanelManager").GetComponent<TopPanelManager>();
        // Slide gets the button's own object, so the stored SkipButton and VictoryButton objects
        // are the buttons themselves.
        Set(topPanel, "SkipButton", Slide(Button(topPanel.gameObject, "SkipButton", "Skip", topPanel.SkipClicked).gameObject, false, 1920f).gameObject);
        Set(topPanel, "VictoryButton", Slide(Button(topPanel.gameObject, "VictoryButton", "Victory", topPanel.VictoryClicked).gameObject, false, 1920f).gameObject);

        var match = safeArea.transform.Find("MainGameScreen").gameObject;
        var tutorial = match.transform.Find("Tutorial").GetComponent<TutorialHelper>();
        // A tap anywhere on the Tutorial object itself advances the tutorial, always with false.
        tutorial.gameObject.AddComponent<Button>().onClick.AddListener(() => tutorial.AdvanceTutorial(false));
        Set(tutorial, "exitButton", Button(match, "ExitTutorialButton", "Exit tutorial", tutorial.ExitTutorialClicked));
        Set(tutorial, "backButton", Child<Button>(match, "TutorialBackButton", "Back"));
        var queue = Child<Button>(match, "MatchmakingButton", "Queue");
        // The same Queue button is set twice under names that differ only in case:
        // matchMakingButton gets the Button and matchmakingButton gets its RectTransform. The cast
        // throws if that transform is not a RectTransform.
        Set(tutorial, "matchMakingButton", queue);
        Set(tutorial, "matchmakingButton", (RectTransform)queue.transform);
        Set(tutorial, "historyButton", (RectTransform)Child<Button>(match, "HistoryButton", "History").transform);
        var zoom = match.transform.Find("MapZoom").GetComponent<MapZoom>();
        Button(match, "ZoomInButton", "+", () => zoom.ZoomIn());
        Button(match, "ZoomOutButton", "-", () => zoom.ZoomOut());
        Set(match.transform.Find("Map").GetComponent<MapController>(), "MapScroll", Child<ScrollRect>(match, "MapScroll"));
        // MenuButton is expected to exist already and is not created here. If Find gives null, the
        // cast stays null and Set receives null without an error.
        Set(tutorial, "settingButton", (RectTransform)match.transform.Find("MenuButton"));
    }
}
