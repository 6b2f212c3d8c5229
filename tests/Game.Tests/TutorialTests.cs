/*
 * Tests play each tutorial chapter by sending scripted UI commands (click, drag, wait in seconds,
 * screen) through StartTests.Type. Each test then checks the returned text for dialog keys and
 * element layout, and checks game and menu state held by the singleton managers. StartChapter
 * always runs first, so every chapter begins from the main menu. Taps and DropOnBoard only build
 * command arrays, and Dialogs turns the collected output into the list of dialog keys shown. The
 * last test skips the UI and drives GameLogicController directly.
 */
using System.Collections.Generic;
using System.Linq;
using ddNet.BaseLogic.MatchMaking;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using Xunit;

public class TutorialTests
{
    /// <summary>Opens the tutorial menu from the main menu and starts a chapter (0 to 3).</summary>
    private static string StartChapter(int chapter)
    {
        // Returning to the menu first makes TutorialButton reachable, whatever screen an earlier
        // test left open.
        StartTests.ToMenu();
        // The chapter number is appended to the button name, so chapter 2 clicks
        // TutorialMenuManager.StartTutorial2. The first screen dump is taken only after a
        // 12-second wait.
        return StartTests.Type("click TutorialButton", "wait 1.5", "click TutorialMenuManager.StartTutorial" + chapter, "wait 12", "screen");
    }

    /// <summary>Taps the tutorial dialog the given number of times, looking at the next one each time.</summary>
    private static string[] Taps(int count, float wait = 8)
    {
        // Repeat yields the same three-command array count times and SelectMany flattens it, so
        // Taps(3) gives nine commands: click, wait 8, screen, three times over.
        return Enumerable.Repeat(new[] { "click Tutorial", "wait " + wait, "screen" }, count).SelectMany(l => l).ToArray();
    }

    /// <summary>Drags a hand tile onto each open board cell in turn; the first that fits takes it.</summary>
    private static string[] DropOnBoard(int tile)
    {
        // Yields 24 commands covering cells #1 to #12, e.g. for tile 31 "drag Tile31(Clone)
        // Fog(Clone)#1" then "wait 1". Cells after the one that took the tile still get a drag
        // attempt.
        return Enumerable.Range(1, 12).SelectMany(i => new[] { "drag Tile" + tile + "(Clone) Fog(Clone)#" + i, "wait 1" }).ToArray();
    }

    /// <summary>
    /// Keeps lines holding a Tutorial_ text, trims them and cuts the 12 characters after the
    /// 6-character prefix Text ". So Text "Tutorial_005" gives Tutorial_005, assuming the trimmed
    /// line starts with Text. Distinct keeps each key once, in order of first appearance.
    /// </summary>
    private static List<string> Dialogs(string output)
    {
        return output.Split('\n').Where(l => l.Contains("Text \"Tutorial_")).Select(l => l.Trim().Substring(6, 12)).Distinct().ToList();
    }

    [Fact]
    public void ChapterOneShowsTheBoardStepByStepAndOffersTheNextChapter()
    {
        var output = StartChapter(0);
        output += StartTests.Type(Taps(3).Concat(new[] { "click ZoomInButton", "wait 5", "screen", "drag MapScroll MapScroll", "wait 5", "screen" }).ToArray());
        output += StartTests.Type(Taps(15));
        var dialogs = Dialogs(output);
        // Sorting and comparing with Tutorial_000 to Tutorial_026 requires all 27 keys to appear
        // and no others. Repeats of a key are already removed by Dialogs.
        Assert.Equal(Enumerable.Range(0, 27).Select(i => "Tutorial_0" + i.ToString("00")), dialogs.OrderBy(d => d));
        // IndexOf finds first appearances, so 006 must be the next new dialog after 005.
        Assert.True(dialogs.IndexOf("Tutorial_006") == dialogs.IndexOf("Tutorial_005") + 1, "the zoom advanced the step");
        Assert.Contains("Tile41(Clone)", output);
        // Step 015 pulses its four tiles alone, without the copies of the pulses before.
        Assert.Equal(5, output.Split("\nEventSystem\n").First(screen => screen.Contains("Text \"Tutorial_015\"")).Split("(Clone)(Clone)").Length);
        Assert.Contains("Question \"Continue the tutorial?\"", output);
        // Yes starts the next chapter, whose first dialog is Tutorial_100.
        output = StartTests.Type("click YesButton", "wait 10", "screen");
        Assert.Contains("Text \"Tutorial_100\"", output);
        Assert.Equal(1, MainGameScreenManager.Instance.Tutorial);
    }

    [Fact]
    public void ChapterTwoRehearsesPlacingTilesAndReturnsToTheMenuAfterwards()
    {
        var output = StartChapter(1) + StartTests.Type(Taps(2));
        output += StartTests.Type(DropOnBoard(31).Concat(new[] { "wait 4", "screen", "click Tile31(Clone)", "wait 6", "screen" }).Concat(Taps(2)).ToArray());
        output += StartTests.Type(DropOnBoard(17).Concat(new[] { "click Tile17(Clone)", "wait 8", "screen" }).Concat(DropOnBoard(72)).Concat(new[] { "screen" }).ToArray());
        output += StartTests.Type(Taps(7, 6));
        // The 15 keys Tutorial_100 to Tutorial_114 must all appear, with nothing extra.
        Assert.Equal(Enumerable.Range(100, 15).Select(i => "Tutorial_" + i), Dialogs(output).OrderBy(d => d));
        Assert.Contains("MapPreview\n          Tile31(Clone)", output);
        // Tile72(Clone) must be followed by any number of lines indented twelve spaces and then
        // NewTileMarker at that indent, so the marker sits in the dump right after the tile.
        Assert.Matches("Tile72\\(Clone\\).*\n(            .*\n)*            NewTileMarker", output);
        // After the drops, no player has any tile left in TilesToPlace.
        Assert.Empty(GameHolder.Instance.GetCurrentGameData().Data.Players.Values.SelectMany(p => p.TilesToPlace));
        // No declines the offer to continue, which brings back the main menu and sets Tutorial to
        // -1.
        output = StartTests.Type("click NoButton", "wait 8", "screen");
        Assert.Contains("TutorialButton \"Tutorial\"", output);
        Assert.Equal(-1, MainGameScreenManager.Instance.Tutorial);
        StartTests.Type("click TutorialButton", "wait 1.5");
        Assert.Equal(new UnityEngine.Color(0.5f, 0.5f, 0.5f), TutorialMenuManager.Instance.TutorialImage1.color);
    }

    [Fact]
    public void ChapterThreePlaysARoundWithItsPricesAndShowsEveryStep()
    {
        // The three batches differ only in wait times: 6 seconds, then 16 for one tap, then the
        // default 8.
        var output = StartChapter(2) + StartTests.Type(Taps(3, 6)) + StartTests.Type(Taps(1, 16)) + StartTests.Type(Taps(7));
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        // Once the taps are done, the round must be in its pricing phase, at round index 1.
        Assert.Equal(GamePhase.SetPrice, game.GamePhase);
        Assert.Equal(1, game.CurrentRoundIndex);
        var priced = StartTests.Type("click Commerce/Price3/Minus", "wait 1", "click Commerce/Price1/Plus", "wait 1", "click Commerce/Price2/Plus", "wait 5", "screen");
        Assert.Contains("Text \"Tutorial_216\"", priced);
        output += priced + StartTests.Type("click EndTurn", "wait 6", "screen");
        // The computer's two scripted purchases come first; then the player buys from MacLeod's shop.
        output += StartTests.Type(Taps(7)) + StartTests.Type("drag Shop1/Offer1/Slot/* Slot1", "wait 2", "click EndTurn", "wait 8", "screen");
        output += StartTests.Type(Taps(7));
        // Each player's statistics must record exactly one bought tile.
        Assert.All(game.Players.Values, p => Assert.Equal(1, p.Statistics.BoughtTiles));
        // Covers 31 keys, Tutorial_200 to Tutorial_230.
        Assert.Equal(Enumerable.Range(200, 31).Select(i => "Tutorial_" + i), Dialogs(output).OrderBy(d => d));
        Assert.Contains("Question \"Continue the tutorial?\"", output);
    }

    [Fact]
    public void ChapterFourExplainsTheScoringCardsAndEndsAtTheMainMenu()
    {
        var output = StartChapter(3) + StartTests.Type(Taps(2, 6));
        // Four scoring cards are clicked in turn before the 10-second wait and the dump.
        output += StartTests.Type("click ScoringCard1(Clone)", "wait 1", "click ScoringCard5(Clone)", "wait 1", "click ScoringCard7(Clone)", "wait 1", "click ScoringCard12(Clone)", "wait 10", "screen");
        output += StartTests.Type(Taps(1).Concat(new[] { "screen", "click Round1", "wait 1", "click Round1", "wait 8", "screen" }).ToArray());
        output += StartTests.Type(Taps(14));
        // Covers 23 keys, Tutorial_300 to Tutorial_322.
        Assert.Equal(Enumerable.Range(300, 23).Select(i => "Tutorial_" + i), Dialogs(output).OrderBy(d => d));
        Assert.True(MainGameScreenManager.Instance.TutorialDone);
        // The last chapter leaves TutorialDone set and stores 1 in the Tutorial3 preference.
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("Tutorial3"));
        Assert.Contains("TutorialButton \"Tutorial\"", output);
    }

    [Fact]
    public void TheBackButtonShowsTheStepBeforeAndExitLeavesForTheMenu()
    {
        StartChapter(0);
        StartTests.Type(Taps(3));
        // After three taps, the dump taken right after Back must show Tutorial_003, and the step
        // must equal Step_Tutorial1_IceCream.
        Assert.Contains("Text \"Tutorial_003\"", StartTests.Type("click TutorialBackButton", "wait 8", "screen"));
        Assert.Equal(TutorialHelper.Step_Tutorial1_IceCream, MainGameScreenManager.Instance.TutorialStep);
        var output = StartTests.Type("click ExitTutorialButton", "wait 1", "click YesButton", "wait 8", "screen");
        Assert.Contains("TutorialButton \"Tutorial\"", output);
        Assert.Equal(-1, MainGameScreenManager.Instance.Tutorial);
        // Continuing a local game after exiting must find no current game data, so the tutorial
        // game is not left as the current game.
        StartTests.Type("click PlayButton", "wait 1.5", "click MenuManager.ContinueLocalGameClicked", "wait 3");
        Assert.Null(GameHolder.Instance.GetCurrentGameData());
    }

    [Fact]
    public void ATutorialTileDroppedWhereItDoesNotFitStaysInItsSlot()
    {
        StartChapter(1);
        StartTests.Type(Taps(2));
        // Map is not a board cell, so the drop fails and the tile stays under Slot1 with dialog
        // 103 still shown.
        var output = StartTests.Type("drag Tile31(Clone) Map", "wait 3", "screen");
        Assert.Contains("Slot1\n          Tile31(Clone)", output);
        Assert.Contains("Text \"Tutorial_103\"", output);
        // The checkpoint after the last chapter leaves for the menu and settles; one past it fails.
        Assert.Equal(Promises.PromiseState.Resolved, new Assets.Scripts.Commands.DisplayStartTutorialCommand(4).Execute().State);
        Assert.Equal(Promises.PromiseState.Rejected, new Assets.Scripts.Commands.DisplayStartTutorialCommand(5).Execute().State);
    }

    [Fact]
    public void AConstructionBoardWithEveryTilePlacedEndsItsRoundWhenStarted()
    {
        var players = new List<PlayerIdNamePic> { new PlayerIdNamePic { Id = System.Guid.NewGuid(), Name = "A" }, new PlayerIdNamePic { Id = System.Guid.NewGuid(), Name = "B" } };
        // Builds a Tutorial-type game for players A and B. The phase is then forced to
        // Construction before StartGame runs with a dummy message manager.
        var game = GameLogicController.CreateNewGame(ddNet.BaseLogic.BaseModel.GameType.Tutorial, System.Guid.NewGuid(), 900000, players, false, new List<int> { 0, 1, 2, 3 }, 1, false, false, false);
        game.GamePhase = GamePhase.Construction;
        new GameLogicController().StartGame(game, new IXSDummyMessageManager());
        Assert.Equal(1, game.CurrentRoundIndex);
        Assert.Equal(GamePhase.SetPrice, game.GamePhase);
        // Starting the game moves it to round 1 in SetPrice, with the second player first in
        // PlayerOrder.
        Assert.Equal(players[1].Id, game.PlayerOrder[0]);
    }
}
