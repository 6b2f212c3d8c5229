/*
 * Walks the menus and the local lobby through StartTests scripts and checks the resulting setup,
 * game and screen. ToLobby is the shared entry point for the lobby tests here and in MatchTests.
 * Afterwards the tests read NewGameManager's seats, the game held by GameHolder, or the text dump
 * of the screen.
 */
using System.Linq;
using Assets.Scripts.AIBehaveRuntime;
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Null until a game has started, which the too-few-players test relies on.
    /// </summary>
    private static GameData<Game, Player, Statistics> CurrentGame
    {
        get { return GameHolder.Instance.GetCurrentGameData(); }
    }

    /// <summary>From the main menu into the local lobby.</summary>
    public static void ToLobby()
    {
        StartTests.ToMenu();
        // Each menu step is followed by a 1.5-second wait before the next button is clicked.
        StartTests.Type("click MenuManager.PlayClicked", "wait 1.5", "click IXSNewGameManager.LocalClicked", "wait 1.5");
    }

    [Fact]
    public void TheIntroShowsTheLogosAndOpensTheMainMenuOnContinue()
    {
        StartTests.Load();
        var output = StartTests.Type("wait 1.2", "click Intro", "wait 0.3", "click Intro", "wait 3", "screen");
        Assert.Contains("TapToContinue", output);
        // The theme must be logged exactly once, so the taps on the intro do not start it again.
        Assert.Single(output.Split('\n'), line => line == "Sound: Theme");
        // A third tap leaves the intro for the main menu, where Play shows.
        Assert.Contains("PlayButton \"Play\"", StartTests.Type("click Intro", "wait 2", "screen"));
    }

    [Fact]
    public void PlayersDraggedIntoSeatsStartALocalGameWithTheirAILevels()
    {
        ToLobby();
        var output = StartTests.Type("drag \"Medium AI\" Seat2", "wait 1", "drag \"Local Player\" Seat1", "wait 1",
            "click ScoringSelectionController.Continue", "wait 1", "click MenuManager.StartGameClicked", "wait 15", "screen");
        var game = CurrentGame;
        // Players are listed in seat order, so the local player comes first because it sits in
        // Seat1, although it was dropped second.
        Assert.Equal(new[] { "Local Player", "Medium AI" }, game.Data.PlayerGuidsSorted.Select(id => game.Data.Players[id].Name));
        Assert.Equal(game.Data.PlayerGuidsSorted[1], game.AiPlayers.Single());
        // Seat 2's entry must be 1 after Medium AI was dropped there.
        Assert.Equal(1, AIHolder.Instance.SelectedAIIndex[1]);
        Assert.Equal(4, game.Data.RoundScorings.Select(card => card.Id).Distinct().Count());
        Assert.Contains("playerName \"Medium AI\"", output);
        // Searching only after TileHolder requires Tile8 to appear there, not elsewhere in the
        // dump.
        Assert.Contains("Tile8", output.Substring(output.IndexOf("TileHolder")));
        Assert.Contains("promptText \"Set the prices", output);
    }

    [Fact]
    public void AStartWithTooFewPlayersStartsNothing()
    {
        ToLobby();
        StartTests.Type("click ScoringSelectionController.Continue", "wait 1", "click MenuManager.StartGameClicked", "wait 3");
        Assert.Null(CurrentGame);
    }

    [Fact]
    public void TheChosenScoringCardsAreTheGamesCards()
    {
        ToLobby();
        // Scoring12 clicked for slot 2 after Scoring3 must leave slot 2 at 3, since the cards must
        // start 12, 3.
        var output = StartTests.Type("click ScoringSlot1", "wait 1", "click Scoring12", "click ScoringSlot2", "click Scoring3", "click Scoring12", "click CloseButton", "wait 1",
            "drag \"Easy AI\" Seat2", "wait 1", "click ScoringSelectionController.Continue", "wait 1", "click ScoringSlot1", "click MenuManager.StartGameClicked", "wait 2");
        // After Continue the cards are fixed: the slots have gone with the panel.
        Assert.Contains("nothing clickable: ScoringSlot1", output);
        var cards = CurrentGame.Data.RoundScorings.Select(card => card.Id).ToList();
        Assert.Equal(new[] { 12, 3 }, cards.Take(2));
        Assert.Equal(4, cards.Distinct().Count());
    }

    [Fact]
    public void ATappedPlayerCardTakesOneSeat()
    {
        ToLobby();
        StartTests.Type("click \"Easy AI\"", "wait 1");
        // Empty seats are null; the tapped card fills exactly one seat beside the local player.
        Assert.Equal(new[] { "Local Player", "Easy AI" }, NewGameManager.Instance.Players.Where(p => p != null).Select(p => p.Name));
    }

    [Fact]
    public void ACardDroppedBackOnItsOwnSeatStaysThere()
    {
        ToLobby();
        StartTests.Type("drag \"Local Player\" Seat1", "wait 1");
        Assert.Equal("Local Player", NewGameManager.Instance.Players[0].Name);
        // The seat still holds the dropped card as its content.
        Assert.NotNull(Host.FindByPath("Seat1", false).GetComponent<PlayerDropHandler>().Content);
    }

    [Fact]
    public void ACopyCardDraggedOutOfItsSeatOrTappedThereLeavesTheSetup()
    {
        ToLobby();
        // Dragging the seat's copy out to the player list empties seat 2.
        StartTests.Type("drag \"Easy AI\" Seat2", "wait 1", "drag Seat2/PlayerCopyCard(Clone)(Clone) Players", "wait 1");
        Assert.Null(NewGameManager.Instance.Players[1]);
        // A later drag that ends outside a seat clears the dragged copy; the seat's copy still answers its tap.
        var output = StartTests.Type("drag \"Medium AI\" Seat3", "wait 1", "drag \"Hard AI\" Players", "wait 1", "click Seat3/PlayerCopyCard(Clone)(Clone)", "wait 1");
        Assert.DoesNotContain("Exception:", output);
        Assert.Null(NewGameManager.Instance.Players[2]);
    }

    [Fact]
    public void TheParentalGateRefusesAWrongSumPassesARightOneAndCanBeSwitchedOff()
    {
        StartTests.ToMenu();
        StartTests.Type("click MenuManager.PlayClicked", "wait 1.5");
        var gate = ParentalLockManager.Instance;
        StartTests.Type("click IXSNewGameManager.CustomClicked", "wait 1");
        // The sum of the two shown digits; the first try types one more, so digits 3 and 4 give 7
        // and 8 is typed.
        var answer = int.Parse(gate.LeftDigit.text) + int.Parse(gate.RightDigit.text);
        StartTests.Type("type Answer " + (answer + 1), "click PassButton", "wait 1");
        // A wrong sum keeps the local mode.
        Assert.Equal(GameManagerMode.Local, NewGameManager.Instance.mode);
        StartTests.Type("click IXSNewGameManager.CustomClicked", "wait 1");
        answer = int.Parse(gate.LeftDigit.text) + int.Parse(gate.RightDigit.text);
        StartTests.Type("type Answer " + answer, "click AlwaysButton", "wait 1");
        // A right sum with Always opens the online mode and turns the lock off, saved as 0 in
        // PlayerPrefs.
        Assert.Equal(GameManagerMode.Online, NewGameManager.Instance.mode);
        Assert.False(ParameterHolder.Instance.ParentalLockOn);
        Assert.Equal(0, PlayerPrefs.GetInt("ParentalLockOn", 0));
    }

    [Fact]
    public void OptionsSwitchLanguageAndSpeedTabMovesFocusAndEscapeAsksBeforeQuitting()
    {
        StartTests.ToMenu();
        StartTests.Type("click OptionsButton", "wait 1.5", "click German", "click Speed3", "click BackButton", "wait 1.5");
        // With Speed3 chosen the time scale becomes 2.
        Assert.Equal(2f, Time.timeScale);
        StartTests.Type("click PlayButton", "wait 1", "click LocalButton", "wait 1");
        // The seat's default name, now in German, shows the language switch took effect.
        Assert.Equal("Lokaler Spieler", NewGameManager.Instance.Players[0].Name);
        StartTests.Type("key Tab");
        Assert.NotNull(EventSystem.current.currentSelectedGameObject);
        var output = StartTests.Type("key Escape", "wait 1", "screen");
        Assert.Contains("Willst du das Spiel wirklich beenden?", output);
        // Escape only asks; quitting starts on Yes.
        Assert.False(Application.isQuitting);
        StartTests.Type("click YesButton", "wait 1");
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void TheLanguageTogglesAreOneChoice()
    {
        StartTests.ToMenu();
        // German then English: the later choice wins and German shows as off, so the two toggles
        // act as one choice.
        var output = StartTests.Type("click OptionsButton", "wait 1.5", "click German", "click English", "screen");
        Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Contains("German \"German\" (off)", output);
    }
}
