// The scene's intro, menus, lobby and dialogs.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the intro: a background and three logos. The publisher and product logos start
    /// inactive, and the product logo carries a tap prompt. A button on the whole intro calls
    /// ContinueClicked.
    /// </summary>
    private static void BuildIntro(GameObject canvas)
    {
        var intro = Child(canvas, "Intro");
        var manager = intro.AddComponent<IXSIntroManager>();
        // Transition time 0.5 and wait time 1 are written into the manager's fields by name.
        Set(manager, "TransitionTime", 0.5f);
        Set(manager, "WaitTime", 1f);
        Set(manager, "Background", Child<CanvasGroup>(intro, "IntroBackground"));
        Set(manager, "DigiLogo", Child<CanvasGroup>(intro, "StudioLogo", "Studio"));
        var publisher = Child<CanvasGroup>(intro, "PublisherLogo", "Publisher");
        publisher.gameObject.SetActive(false);
        Set(manager, "LookoutLogo", publisher);
        var product = Child<CanvasGroup>(intro, "ProductLogo", "The tile auction game");
        product.gameObject.SetActive(false);
        Child(product.gameObject, "TapToContinue", "Tap to continue");
        Set(manager, "ProductLogo", product);
        intro.AddComponent<Button>().onClick.AddListener(manager.ContinueClicked);
    }

    /// <summary>
    /// Builds the main menu, the play menu, the lobby and the options, and registers their
    /// transition queues. The match and loading tweeners are used only in ExitSideBars. Returns the
    /// menu's fade tweener.
    /// </summary>
    private static zfCanvasGroupTweener BuildMenu(GameObject safeArea, zfTransitionQueueManager queues, ITweener match, ITweener loading)
    {
        var menuObject = Child(safeArea, "Menu");
        var menu = menuObject.AddComponent<MenuManager>();
        var menuFade = Fade(menuObject, false);

        var main = Child(menuObject, "MainMenu");
        var mainSlide = Slide(main, false);
        Button(main, "PlayButton", "Play", menu.PlayClicked);
        // Options is built before its button so the lambda can call Init and then play
        // MenuToOptions. Init runs on every opening.
        var options = BuildOptions(menuObject, queues);
        Button(main, "OptionsButton", "Options", () =>
        {
            options.Init();
            queues.Play("MenuToOptions");
        });
        Child(main, "ExitButton", "Quit").AddComponent<ExitGameButton>();
        // The exit object is found again by its name, so Find depends on the "ExitButton" string
        // above. Its button then calls the ExitGameButton's OnClick.
        var exit = main.transform.Find("ExitButton").gameObject;
        exit.AddComponent<Button>().onClick.AddListener(exit.GetComponent<ExitGameButton>().OnClick);

        var play = Child(menuObject, "PlayMenu");
        var playSlide = Slide(play, false);
        var lobby = Child(menuObject, "Lobby");
        var lobbySlide = Slide(lobby, false);
        // The lobby is built before the play buttons because they bind to its manager's handlers.
        var newGame = BuildLobby(lobby, menu);
        Button(play, "LocalButton", "Local game", newGame.LocalClicked);
        Button(play, "CustomButton", "Custom game", newGame.CustomClicked);
        Button(play, "ContinueButton", "Continue the saved game", menu.ContinueLocalGameClicked);

        // Queue names are the strings that queues.Play and BuildOnline look up, so renaming one
        // breaks those callers. Each Group lists its tweeners as pairs of tweener and transition
        // name.
        queues.Queues.Add(Queue("EnterMenu", Group("MainIn", mainSlide, "Enter")));
        queues.Queues.Add(Queue("MenuToPlay", Group("MainOut", mainSlide, "Exit"), Group("PlayIn", playSlide, "Enter")));
        // The play slide exits, then the lobby enters while its CustomPanel enters and its
        // PlayPanel exits. Both panels are found by name and have tweeners only because BuildLobby
        // slid them.
        queues.Queues.Add(Queue("MenuToLocal", Group("PlayOut", playSlide, "Exit"), Group("LobbyIn", lobbySlide, "Enter", lobby.transform.Find("CustomPanel").GetComponent<zfUGUITweener>(), "Enter", lobby.transform.Find("PlayPanel").GetComponent<zfUGUITweener>(), "Exit")));
        queues.Queues.Add(Queue("MenuToOptions", Group("MainOut", mainSlide, "Exit"), Group("OptionsIn", options.GetComponent<zfUGUITweener>(), "Enter")));
        queues.Queues.Add(Queue("OptionsToMenu", Group("OptionsOut", options.GetComponent<zfUGUITweener>(), "Exit"), Group("MainIn", mainSlide, "Enter")));
        // The first group exits the loading, match, play and lobby screens together, then the menu
        // fades in. BuildOnline later adds the running-games slide to this first group.
        queues.Queues.Add(Queue("ExitSideBars", Group("ScreensOut", loading, "Exit", match, "Exit", playSlide, "Exit", lobbySlide, "Exit"), Group("MenuIn", menuFade, "Enter")));
        return menuFade;
    }

    /// <summary>
    /// Builds the two player card prefabs, five seats and the scoring selection, and returns the
    /// new-game manager that the play buttons use.
    /// </summary>
    private static IXSNewGameManager BuildLobby(GameObject lobby, MenuManager menu)
    {
        var newGame = lobby.AddComponent<IXSNewGameManager>();
        var players = Child(lobby, "Players");
        newGame.PlayerContainer = players.transform;
        newGame.MenuPlayerDragPrefab = PlayerCard("PlayerCard", typeof(PlayerDragHandler));
        newGame.MenuPlayerCopyDragPrefab = PlayerCard("PlayerCopyCard", typeof(PlayerCopyDragHandler));
        newGame.DropHandlers = new GameObject[5];
        // Seats Seat1 to Seat5 get SlotIndex 0 to 4. They throw cards back to the Players
        // container and get an empty help-image array.
        for (int i = 0; i < 5; i++)
        {
            var seat = Child<PlayerDropHandler>(lobby, "Seat" + (i + 1));
            seat.SlotIndex = i;
            seat.ThrowbackList = players.transform;
            seat.HelpImage = new GameObject[0];
            newGame.DropHandlers[i] = seat.gameObject;
        }

        var scoring = lobby.AddComponent<ScoringSelectionController>();
        Set(scoring, "manager", newGame);
        var custom = Child(lobby, "CustomPanel");
        var slots = new RectTransform[4];
        var markers = new RectTransform[4];
        for (int i = 0; i < 4; i++)
        {
            // slot is a per-iteration copy, so each of the four slot buttons selects its own index
            // instead of 4.
            int slot = i;
            slots[i] = (RectTransform)Button(custom, "ScoringSlot" + (i + 1), "Scoring card " + (i + 1), () => scoring.SelectSlot(slot)).transform;
            markers[i] = (RectTransform)Child(slots[i].gameObject, "Marker").transform;
        }
        Set(scoring, "scoreSlots", slots);
        Set(scoring, "slotMarker", markers);
        var selection = Child(lobby, "ScoringSelection");
        Set(scoring, "selectionTween", Slide(selection, false));
        var list = Child(selection, "ScoringList");
        Set(scoring, "selectionContent", list.transform);
        // "Draw at random" passes -1 to SelectScoring; the sixteen entries pass 0 to 15.
        Button(list, "NoScoring", "Draw at random", () => scoring.SelectScoring(-1)).gameObject.AddComponent<Image>();
        for (int i = 0; i < 16; i++)
        {
            int id = i;
            Button(list, "Scoring" + i, "Scoring card " + i, () => scoring.SelectScoring(id)).gameObject.AddComponent<Image>();
        }
        Button(selection, "CloseButton", "Close", scoring.Close);
        Set(scoring, "customTween", Slide(custom, true));
        Button(custom, "ContinueButton", "Continue", scoring.Continue);
        var start = Child(lobby, "PlayPanel");
        Set(scoring, "playTween", Slide(start, false));
        Button(start, "StartButton", "Start", menu.StartGameClicked);
        return newGame;
    }

    /// <summary>A player card prefab: name, picture, and the drag handler that moves or copies it.</summary>
    private static GameObject PlayerCard(string name, System.Type dragHandler)
    {
        var card = Host.Prefab(name);
        var player = card.AddComponent<MenuPlayer>();
        player.NameText = Child<Text>(card, "Name");
        player.Image = Child<RawImage>(card, "Picture");
        card.AddComponent<Button>();
        card.AddComponent<CanvasGroup>();
        // The handler type is added from a System.Type, and its DragTriggerDir is then set by
        // name. Any type passed here needs that field.
        Set(card.AddComponent(dragHandler), "DragTriggerDir", DragTriggerDir.Horizontal);
        return card;
    }

    /// <summary>
    /// Builds two language toggles in one ToggleGroup, a speed button per entry of options.Speeds,
    /// and a Back button that plays OptionsToMenu.
    /// </summary>
    private static IXSOptionsManager BuildOptions(GameObject menu, zfTransitionQueueManager queues)
    {
        var panel = Child(menu, "Options");
        Slide(panel, false);
        var options = panel.AddComponent<IXSOptionsManager>();
        var languages = panel.AddComponent<ToggleGroup>();
        foreach (var language in new[] { "English", "German" })
        {
            var toggle = Child<Toggle>(panel, language, language);
            // Sharing one ToggleGroup keeps at most one language toggle on at a time.
            toggle.group = languages;
            var setLanguage = toggle.gameObject.AddComponent<SetLanguage>();
            setLanguage.Language = language;
            // ApplyLanguage receives the toggle's new bool value on every change, both on and off.
            toggle.onValueChanged.AddListener(setLanguage.ApplyLanguage);
        }
        for (int i = 0; i < options.Speeds.Length; i++)
        {
            int speed = i;
            // The label shows the speed value while the handler gets the index. If Speeds[0] were
            // 2, the button would read "Speed x2" and call SetSpeed(0).
            Button(panel, "Speed" + (i + 1), "Speed x" + options.Speeds[i], () => options.SetSpeed(speed));
        }
        Button(panel, "BackButton", "Back", () => queues.Play("OptionsToMenu"));
        return options;
    }

    /// <summary>
    /// Adds the top panel, tab select and loading blocker components, then builds the yes/no
    /// dialog, the login panel and the parental lock.
    /// </summary>
    private static void BuildDialogs(GameObject canvas)
    {
        foreach (var type in new[] { typeof(TopPanelManager), typeof(TabSelect), typeof(LoadingBlockerManager) })
            Child(canvas, type.Name).AddComponent(type);

        var yesNo = Child(canvas, "YesNoPanel");
        Slide(yesNo, false, 1920f);
        yesNo.AddComponent<Image>();
        var dialog = yesNo.AddComponent<YesNoActionPanelManager>();
        dialog.ContentText = Child<Text>(yesNo, "Question");
        Button(yesNo, "YesButton", "Yes", dialog.DoAction1);
        Button(yesNo, "NoButton", "No", dialog.DoAction2);

        var login = Child<LoginPanel>(canvas, "LoginPanel");
        login.Panel = Child(login.gameObject, "Panel");
        // The login's inner panel starts inactive. Only the Register button is kept on the login
        // object.
        login.Panel.SetActive(false);
        Child(login.Panel, "Title", "Sign in");
        login.Email = Child<InputField>(login.Panel, "Email");
        login.Password = Child<InputField>(login.Panel, "Password");
        login.ErrorText = Child<Text>(login.Panel, "Error");
        Button(login.Panel, "LoginButton", "Sign in", login.LoginClicked);
        login.RegisterButton = Button(login.Panel, "RegisterButton", "Register", login.RegisterClicked);
        Button(login.Panel, "CancelButton", "Cancel", login.CancelClicked);

        var parental = Child(canvas, "ParentalLock");
        Slide(parental, false, 1920f);
        var parentalLock = parental.AddComponent<ParentalLockManager>();
        Child(parental, "Question", "Solve to go on:");
        parentalLock.LeftDigit = Child<Text>(parental, "LeftDigit");
        Child(parental, "Plus", "+");
        parentalLock.RightDigit = Child<Text>(parental, "RightDigit");
        parentalLock.Input = Child<InputField>(parental, "Answer");
        // Both Ok buttons call TryPass: false for a single pass, true for "never ask again".
        Button(parental, "PassButton", "Ok", () => parentalLock.TryPass(false));
        Button(parental, "AlwaysButton", "Ok, never ask again", () => parentalLock.TryPass(true));
        Button(parental, "CloseButton", "Close", parentalLock.HideClicked);
    }
}
