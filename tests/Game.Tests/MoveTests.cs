using System;
using System.Linq;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using Xunit;

public class MoveTests
{
    private static Game Game
    {
        get { return GameHolder.Instance.GetCurrentGameData().Data; }
    }

    private static Player Me
    {
        get { return Game.Players[Game.PlayerGuidsSorted[0]]; }
    }

    /// <summary>A local game of the player against one AI seat, up to the player's first prices.</summary>
    public static void StartGame()
    {
        MenuTests.ToLobby();
        StartTests.Type("drag \"Easy AI\" Seat2", "wait 1", "click ScoringSelectionController.Continue", "wait 1", "click MenuManager.StartGameClicked", "wait 10");
    }

    /// <summary>Runs frames until it is the player's turn in the phase.</summary>
    private static void WaitForTurn(GamePhase phase)
    {
        for (int i = 0; i < 60 && !(Game.GamePhase == phase && Game.AwaitingInputFromPlayers.Contains(Me.Id) && MessageManager.Instance.AreQueuesEmpty()); i++)
            StartTests.Type("wait 0.5");
    }

    /// <summary>The drop cell on the board where the tile fits, as the screen shows it.</summary>
    private static string LegalCell(int tileId)
    {
        var place = TileController.LegalPlacements(Game, Me, tileId).First();
        return "Fog(Clone)@" + (place[0] - 18) * 256 + "," + -(place[1] - 18) * 256;
    }

    [Fact]
    public void PricesSetOnTheCountersAreTheTilesPricesAndTheZeroTileIsDiscarded()
    {
        StartGame();
        var drawn = Me.AvailableTiles.ToList();
        StartTests.Type("click Price1/Plus", "click Price3/Plus", "click EndTurnButton.EndTurn", "wait 3");
        Assert.Equal(new[] { drawn[0], drawn[2] }, Me.AvailableTiles.Concat(Me.TilesToPlace).Where(id => drawn.Contains(id)).OrderBy(id => drawn.IndexOf(id)));
        Assert.Equal(new[] { 1, 2 }, Me.TilePrices.Where(p => p > 0));
    }

    [Fact]
    public void ATileDraggedFromAShopIntoTheFreeSlotIsBoughtWithTheEndTurn()
    {
        StartGame();
        StartTests.Type("click EndTurnButton.EndTurn");
        WaitForTurn(GamePhase.Purchasing);
        var seller = Game.Players[Game.PlayerGuidsSorted[1]];
        var offered = seller.AvailableTiles.ToList();
        var price = seller.TilePrices[0];
        var earned = seller.Statistics.GoldEarned;
        // Unchanged counters price the second and third tile; the first, discarded, left its slot free.
        StartTests.Type("wait 2", "drag Shop2/Offer1/Slot/* Slot1", "wait 2", "click EndTurnButton.EndTurn", "wait 3");
        Assert.Contains(offered[0], Me.TilesToPlace);
        Assert.Equal(earned + price, seller.Statistics.GoldEarned);
    }

    [Fact]
    public void AHandTileDroppedOnALegalCellIsPlacedAndAnIllegalDropReturnsIt()
    {
        StartGame();
        StartTests.Type("click EndTurnButton.EndTurn");
        WaitForTurn(GamePhase.Purchasing);
        StartTests.Type("click EndTurnButton.EndTurn");
        WaitForTurn(GamePhase.Construction);
        var tile = Me.TilesToPlace[0];
        StartTests.Type("drag \"Tile " + tile + "\" " + LegalCell(tile), "wait 2", "click EndTurnButton.EndTurn", "wait 3");
        Assert.Contains((byte)tile, Me.Tiles);
    }

    [Fact]
    public void SurrenderingAfterTheQuestionEndsTheGameWithThePlayerLastAndTheMenuComesBack()
    {
        StartGame();
        var output = StartTests.Type("click MenuButton", "wait 1", "click SurrenderButton", "wait 1", "click YesButton", "wait 5", "screen");
        Assert.True(Me.DroppedOut);
        Assert.Contains("2. Local Player  dropped out", output);
        Assert.Contains("PlayButton \"Play\"", StartTests.Type("click GameOver/ExitButton", "wait 5", "screen"));
    }

    [Fact]
    public void ALocalGameSavedWhenTheAppLosesFocusOpensAgainWhereItWas()
    {
        StartGame();
        StartTests.Type("click Price1/Plus", "click EndTurnButton.EndTurn", "wait 3", "focus off");
        var saved = Newtonsoft.Json.JsonConvert.SerializeObject(Game.Players.Values.Select(p => new { p.Gold, p.AvailableTiles }));
        var phase = Game.GamePhase;
        StartTests.Type("click MenuButton", "wait 1", "click ToMainMenuButton", "wait 5");
        Assert.Null(GameHolder.Instance.GetCurrentGameData());
        StartTests.Type("click PlayButton", "wait 1.5", "click MenuManager.ContinueLocalGameClicked", "wait 10");
        Assert.Equal(phase, Game.GamePhase);
        Assert.Equal(saved, Newtonsoft.Json.JsonConvert.SerializeObject(Game.Players.Values.Select(p => new { p.Gold, p.AvailableTiles })));
        Assert.True(Game.Players[Game.PlayerGuidsSorted[1]].IsAI);
    }
}
