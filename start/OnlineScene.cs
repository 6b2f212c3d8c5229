// The scene's online parts: the running-games panel with its row prefab, ranked matchmaking, the
// next game that waits, the match chat's input, the connection light in the top bar, and the menu
// buttons that open them.
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Finds objects built earlier by name and path, so it must run after the menu, the match
    /// screen and the dialogs. A renamed object makes Find return null and the following calls
    /// fail.
    /// </summary>
    private static void BuildOnline(GameObject canvas, GameObject safeArea, zfTransitionQueueManager queues)
    {
        var menuObject = safeArea.transform.Find("Menu").gameObject;
        var menu = menuObject.GetComponent<MenuManager>();
        // These are name lookups in toActivate; List.Find returns null when no object has that
        // name.
        var online = toActivate.Find(g => g.name == "IXSOnlinePlayManager").GetComponent<IXSOnlinePlayManager>();
        var main = menuObject.transform.Find("MainMenu").gameObject;
        var mainSlide = main.GetComponent<zfUGUITweener>();

        var running = Child(menuObject, "RunningGames");
        var runningSlide = Slide(running, false);
        Child(running, "Title", "Running games");
        online.RunningGamesContainer = Child(running, "List").transform;
        online.RunningGamePrefab = RunningGameRow();
        online.OpenGamesText = Child<Text>(main, "OpenGames");
        Button(running, "BackButton", "Back", () => queues.Play("RunningToMenu"));
        Button(main, "RunningButton", "Running games", menu.RunningClicked);
        // Leaving for running games exits the main menu and the lobby together, then slides the
        // running list in.
        queues.Queues.Add(Queue("MenuToRunning", Group("MainOut", mainSlide, "Exit", menuObject.transform.Find("Lobby").GetComponent<zfUGUITweener>(), "Exit"), Group("RunningIn", runningSlide, "Enter")));
        queues.Queues.Add(Queue("RunningToMenu", Group("RunningOut", runningSlide, "Exit"), Group("MainIn", mainSlide, "Enter")));
        // Adds the running-games slide to the first group of ExitSideBars, so leaving the side
        // bars also hides it. ExitSideBars must already be registered.
        var back = queues.Queues.Find(q => q.Name == "ExitSideBars").TransitionGroups[0];
        back.TransitionGroupMembers.Add(new zfTransitionGroupMember { Tweener = runningSlide, TransitionName = "Exit", ObjectName = running.name });

        var next = toActivate.Find(g => g.name == "GoToNextGameManager");
        next.AddComponent<Button>().onClick.AddListener(next.GetComponent<GoToNextGameManager>().Clicked);

        var matchmaking = Root("IXSMatchmakingManager").AddComponent<IXSMatchmakingManager>();
        var play = menuObject.transform.Find("PlayMenu").gameObject;
        Button(play, "RankedButton", "Ranked game", matchmaking.JoinQueueClicked);
        var waiting = Child(play, "RankedWaiting", "Looking for an opponent...");
        // The waiting panel starts hidden. The lobby's manager receives it as RankedWaiting, and
        // its button cancels the queue.
        waiting.SetActive(false);
        Button(waiting, "CancelSearchButton", "Cancel search", matchmaking.CancelQueueClicked);
        menuObject.transform.Find("Lobby").GetComponent<NewGameManager>().RankedWaiting = waiting;

        var chat = safeArea.transform.Find("MainGameScreen/Chat").GetComponent<GameChatManager>();
        Set(chat, "input", Child<InputField>(chat.gameObject, "ChatInput"));
        Button(chat.gameObject, "SendButton", "Send", chat.SendClicked);

        // The connection image becomes a child of the TopPanelManager object and is stored in that
        // manager's connectivityImage field.
        Set(canvas.transform.Find("TopPanelManager").GetComponent<TopPanelManager>(), "connectivityImage", Child<Image>(canvas.transform.Find("TopPanelManager").gameObject, "Connection"));
    }

    /// <summary>A row of the running-games list: game type, round, turn state, countdown, five seats and its buttons.</summary>
    private static IXSRunningGame RunningGameRow()
    {
        // Builds the running-game row prefab: the row itself is a button, it has four action
        // buttons, and its seats Seat1 to Seat5 are stored in order.
        var row = Host.Prefab("RunningGame");
        var game = row.AddComponent<IXSRunningGame>();
        game.RowButton = row.AddComponent<Button>();
        game.AcceptButton = Child<Button>(row, "AcceptButton", "Accept");
        game.RejectButton = Child<Button>(row, "RejectButton", "Reject");
        game.SurrenderButton = Child<Button>(row, "SurrenderButton", "Surrender");
        game.VictoryButton = Child<Button>(row, "VictoryButton", "Claim victory");
        var seats = new RunningGamePlayer[5];
        for (int i = 0; i < seats.Length; i++)
            seats[i] = Child<RunningGamePlayer>(row, "Seat" + (i + 1));
        Set(game, "runningGamePlayers", seats);
        return game;
    }
}
