/*
 * Runs local games with the computer in every seat and checks rules, scoring and the screen
 * against the live game data. StartAIGame fills the seats through the lobby script and starts the
 * game. Current then reads the holder's game data, which the tests compare with the text dump of
 * the screen. One test calls the AI and scoring code directly on a game built by
 * GameLogicController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AIBehaveRuntime;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;
using ddNet.Logic.IXS.AI;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using Newtonsoft.Json;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// Read anew on each use, so it gives the most recently started game, or null before any has
    /// started.
    /// </summary>
    private static GameData<Game, Player, Statistics> Current
    {
        get { return GameHolder.Instance.GetCurrentGameData(); }
    }

    /// <summary>A local game from the lobby with the computer in every seat, by AI card name.</summary>
    public static string StartAIGame(params string[] cards)
    {
        MenuTests.ToLobby();
        var lines = new System.Collections.Generic.List<string> { "click Seat1/PlayerCard(Clone)" };
        for (int i = 0; i < cards.Length; i++)
            lines.AddRange(new[] { "drag \"" + cards[i] + "\" Seat" + (i + 1), "wait 1" });
        lines.AddRange(new[] { "click ScoringSelectionController.Continue", "wait 1", "click MenuManager.StartGameClicked", "wait 10" });
        return StartTests.Type(lines.ToArray());
    }

    [Fact]
    public void ARoundPlaysItsPhasesOnScreenWithTheComputerInEverySeat()
    {
        StartAIGame("Easy AI", "Medium AI");
        var game = Current.Data;
        var output = StartTests.Type("wait 20", "screen");
        // The labels follow the rules through the display queue; frames run until they have caught up.
        for (int i = 0; i < 20 && !game.Players.Values.All(p => output.Contains("gold \"" + p.Gold + " gold\"")); i++)
            output = StartTests.Type("wait 0.5", "screen");
        Assert.True(game.CurrentRoundIndex >= 1);
        // With two players the starting seat alternates: round 1 must start with the second sorted
        // player, and round 2 with the first.
        Assert.Equal(game.PlayerGuidsSorted[game.CurrentRoundIndex % 2], game.PlayerOrder[0]);
        Assert.All(game.Players.Values, p => Assert.True(p.Statistics.TilesPlaced >= 1));
        Assert.DoesNotContain("\"To the menu\"", output);
        foreach (var player in game.Players.Values)
            Assert.Contains("gold \"" + player.Gold + " gold\"", output);
        // Spectating, the first player's board is shown and another's is a tap away.
        Assert.Equal(game.PlayerGuidsSorted[0], MapController.Instance.ViewPlayer);
        StartTests.Type("click PlayerPanel2/ShowBoard", "wait 2");
        Assert.Equal(game.PlayerGuidsSorted[1], MapController.Instance.ViewPlayer);
    }

    [Fact]
    public void AGameLeftDuringThePlayersIntroStartsNoRulesAndShowsNothingMore()
    {
        MenuTests.ToLobby();
        StartTests.Type("click Seat1/PlayerCard(Clone)", "drag \"Easy AI\" Seat1", "wait 1", "drag \"Medium AI\" Seat2", "wait 1",
            "click ScoringSelectionController.Continue", "wait 1", "click MenuManager.StartGameClicked", "wait 3");
        var game = Current.Data;
        var output = StartTests.Type("click MenuButton", "wait 0.3", "click ToMainMenuButton", "wait 8");
        // Leaving three seconds after the start keeps the game in MatchterStarts, so no phase of
        // play has begun.
        Assert.Equal(GamePhase.MatchterStarts, game.GamePhase);
        Assert.DoesNotContain("Exception:", output);
    }

    [Fact]
    public void TheHardAIPlacesForMoreOfTheScoringCardsPointsThanTheMediumAI()
    {
        StartTests.Load();
        // Prefabs one and two are compared; the assertion below requires the second of them to
        // score more.
        var ais = AIHolder.Instance.AIPrefabs.Skip(1).Take(2).Select(p => p.GetComponent<IXSAIObject>()).ToList();
        ais.ForEach(ai => ai.Init(0));
        var seats = new[] { "a", "b" }.Select(name => new PlayerIdNamePic { Id = Guid.NewGuid(), Name = name }).ToList();
        var game = GameLogicController.CreateNewGame(GameType.Local, Guid.NewGuid(), 60, seats, false, new List<int> { 14, 4, 5, 9 }, 5, false, false, false);
        // Seat a is handed every unplaced tile so the AI may be asked about any of them.
        game.Players[seats[0].Id].TilesToPlace.AddRange(game.UnplacedTiles);
        var points = ais.Select(ai => game.UnplacedTiles.Take(30).Sum(tile =>
        {
            // A JSON round trip gives each trial its own game, so each of the first 30 tiles is
            // placed on the untouched starting board and placements never add up.
            var copy = JsonConvert.DeserializeObject<Game>(JsonConvert.SerializeObject(game));
            var player = copy.Players[seats[0].Id];
            var place = ((SimpleAI)ai.AI).ChoosePlacement(copy, player, tile);
            // A null placement leaves the copy as it was, and that board is still scored.
            if (place != null)
                TileController.PlaceTile(copy, player, tile, place[0], place[1], place[2], new IXSDummyMessageManager());
            // Each trial counts the player's score on every round scoring card.
            return copy.RoundScorings.Sum(card => ActionController.ScoreCard(card.Id, player, copy, null));
        })).ToList();
        Assert.True(points[1] > points[0]);
        // A holder with an AI per seat makes a fresh one once it has cleared them.
        AIHolder.Instance.CreateAIInstances = true;
        AIHolder.Instance.SelectedAI(1, game, false);
        AIHolder.Instance.ClearAIInstances();
        StartTests.Type("wait 0.1");
        Assert.True((IXSAIObject)AIHolder.Instance.SelectedAI(1, game, false) != null);
    }

    [Fact]
    public void AScoringCardScoresTheBoardByItsRule()
    {
        var player = new Player();
        int n = Player.BoardSize;
        // Six cells are marked 1: offsets 18, 19 and 20 within the 18th and 19th blocks of n
        // cells, two runs of three lying n apart.
        foreach (var cell in new[] { 18 * n + 18, 18 * n + 19, 19 * n + 18, 19 * n + 19, 19 * n + 20, 18 * n + 20 })
            player.Tiles[cell] = 1;
        // No game is passed, and card 0 must still give 4 for these six cells.
        Assert.Equal(4, ActionController.ScoreCard(0, player, null, null));
    }

    [Fact]
    public void AfterTheLastRoundThePlayersAreRankedByScoreThenGoldOnTheGameOverScreen()
    {
        StartAIGame("Easy AI", "Medium AI", "Hard AI", "Easy AI", "Medium AI");
        // Four hundred seconds of frames give the five AI seats time to play all five rounds.
        var output = StartTests.Type("wait 400", "screen");
        var game = Current.Data;
        Assert.True(game.MetaGameInfos.GameEnded);
        Assert.Equal(5, game.Rounds.Count);
        // Ties on score are broken by gold rounded down to a multiple of five: 23 and 21 gold both
        // count as 20, so those two stay tied.
        var ranked = game.Players.Values.OrderByDescending(p => p.Score).ThenByDescending(p => p.Gold - p.Gold % 5).ToList();
        Assert.Contains("title \"" + ranked[0].Name + " wins!\"", output);
        Assert.Contains("1. " + ranked[0].Name + "  " + ranked[0].Score + " points", output);
        foreach (var player in game.Players.Values)
            Assert.Contains("score \"" + player.Score + " points\"", output);
    }

    [Fact]
    public void ARequestThatBreaksARuleChangesNeitherTheGameNorTheScreen()
    {
        StartAIGame("Easy AI", "Medium AI");
        var game = Current.Data;
        // The whole game is serialized and the screen dumped before the requests, so any change to
        // either fails the comparisons at the end.
        var before = JsonConvert.SerializeObject(game);
        var screen = StartTests.Type("screen");
        var player = game.PlayerGuidsSorted[0];
        var held = game.Players[player].AvailableTiles;
        // A tile the player does not hold, so placing it breaks a rule.
        var other = game.UnplacedTiles.First(id => !held.Contains(id));
        MessageManager.Instance.RequestPlaceTile(player, other, 18, 17, 0);
        // Buying from oneself and a price list holding -1 are the other two requests that must be
        // refused.
        MessageManager.Instance.RequestPurchase(player, player, held.First());
        MessageManager.Instance.RequestSetPrice(player, new System.Collections.Generic.List<int> { 100, 100, -1 });
        Assert.Equal(before, JsonConvert.SerializeObject(game));
        Assert.Equal(screen, StartTests.Type("screen"));
    }
}
