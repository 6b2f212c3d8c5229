/*
 * Drives a local game through scripted input and checks the game model after each step. StartGame
 * and HotSeatGame reach the lobby through MenuTests.ToLobby, seat the opponents and start a match.
 * Each test then types commands through StartTests.Type (clicks, drags, waits, screen dumps) and
 * asserts on the model read back through GameHolder. WaitForTurn polls between phases because AI
 * seats and queued messages advance on their own. Placement tests pick tiles and cells from
 * TileController's legal placements, try moves on serialized copies through Placed, and turn board
 * cells into drop targets with Cell.
 */
using System;
using System.Linq;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using Xunit;

public class MoveTests
{
    /// <summary>
    /// Read through GameHolder on every access instead of cached, so a game that was left and
    /// continued from the menu is seen in its reloaded form; if GetCurrentGameData returns null,
    /// reading Data throws.
    /// </summary>
    private static Game Game
    {
        get { return GameHolder.Instance.GetCurrentGameData().Data; }
    }

    /// <summary>
    /// The seat at index 0 of PlayerGuidsSorted; the tests use it as the local player and index 1
    /// as the first opponent.
    /// </summary>
    private static Player Me
    {
        get { return Game.Players[Game.PlayerGuidsSorted[0]]; }
    }

    /// <summary>A local game of the player against one AI seat, up to the player's first prices.</summary>
    public static void StartGame()
    {
        MenuTests.ToLobby();
        // Dragging the Easy AI into Seat2 gives a two-seat game; the final ten-second wait lets
        // the match load before a test reads the hand.
        StartTests.Type("drag \"Easy AI\" Seat2", "wait 1", "click ScoringSelectionController.Continue", "wait 1", "click MenuManager.StartGameClicked", "wait 10");
    }

    /// <summary>Runs frames until it is the player's turn in the phase.</summary>
    private static void WaitForTurn(GamePhase phase)
    {
        // Polls in half-second steps, at most 60 times (about 30 seconds of waits), until the
        // phase matches, the local player is among those awaited and no messages are queued. On
        // timeout it returns without error, so the caller's next assertion is what fails.
        for (int i = 0; i < 60 && !(Game.GamePhase == phase && Game.AwaitingInputFromPlayers.Contains(Me.Id) && MessageManager.Instance.AreQueuesEmpty()); i++)
            StartTests.Type("wait 0.5");
    }

    [Fact]
    public void PricesSetOnTheCountersAreTheTilesPricesAndTheZeroTileIsDiscarded()
    {
        StartGame();
        // The hand is copied before pricing so its order can be compared after the turn.
        var drawn = Me.AvailableTiles.ToList();
        // Price1 and Price3 get one Plus each and Price2 none, so the tile at index 1 is the one
        // left unpriced.
        StartTests.Type("click Price1/Plus", "click Price3/Plus", "click EndTurnButton.EndTurn", "wait 3");
        // Keeps only tiles from the copied hand, whether still available or moved to TilesToPlace,
        // in their original order; with tiles 0 and 2 priced, drawn[1] must be gone.
        Assert.Equal(new[] { drawn[0], drawn[2] }, Me.AvailableTiles.Concat(Me.TilesToPlace).Where(id => drawn.Contains(id)).OrderBy(id => drawn.IndexOf(id)));
        // Only nonzero prices are compared, so any zero entry left by the discarded tile does not
        // affect the check.
        Assert.Equal(new[] { 1, 2 }, Me.TilePrices.Where(p => p > 0));
    }

    [Fact]
    public void ATileDraggedFromAShopIntoTheFreeSlotIsBoughtWithTheEndTurn()
    {
        StartGame();
        // Ends the pricing turn with the hand unpriced; WaitForTurn then waits until the
        // purchasing phase reaches the local player.
        StartTests.Type("click EndTurnButton.EndTurn");
        WaitForTurn(GamePhase.Purchasing);
        // The seller is the seat at sorted index 1; its offer, first price and gold earned are
        // captured before buying so the changes can be checked.
        var seller = Game.Players[Game.PlayerGuidsSorted[1]];
        var offered = seller.AvailableTiles.ToList();
        var price = seller.TilePrices[0];
        var earned = seller.Statistics.GoldEarned;
        // A shop tile dropped on the board stays in the shop.
        StartTests.Type("wait 2", "drag Shop2/Offer1/Slot/* " + Cell(19, 18), "wait 2");
        // The tile's holder must still hang under an object named Slot, so it went back to the
        // shop instead of staying on cell (19, 18).
        Assert.Equal("Slot", TileObject(offered[0]).parent.name);
        // Unchanged counters price the second and third tile; the first, discarded, left its slot free.
        StartTests.Type("wait 2", "drag Shop2/Offer1/Slot/* Slot1", "wait 2", "click EndTurnButton.EndTurn", "wait 3");
        // After the end turn the bought tile is in the local hand to place, and the seller's
        // earnings rose by exactly the captured first price.
        Assert.Contains(offered[0], Me.TilesToPlace);
        Assert.Equal(earned + price, seller.Statistics.GoldEarned);
    }

    /// <summary>Two seats on this device and an Easy AI, up to the second seat's end of pricing.</summary>
    private static void HotSeatGame()
    {
        MenuTests.ToLobby();
        // Seat2 gets a second local player and Seat3 an Easy AI. The first EndTurn ends seat one's
        // pricing, HotSeatBlend reveals the next seat's screen, and the last EndTurn ends that
        // seat's pricing.
        StartTests.Type("drag \"Local Player\" Seat2", "wait 1", "drag \"Easy AI\" Seat3", "wait 1", "click ScoringSelectionController.Continue", "wait 1",
            "click MenuManager.StartGameClicked", "wait 10", "click EndTurnButton.EndTurn", "wait 3", "click HotSeatBlend", "wait 1", "click EndTurnButton.EndTurn");
    }

    /// <summary>Whether the hand shown is the current player's tiles on offer.</summary>
    private static bool BuyersHandShown()
    {
        // Reads the three hand slots 0 to 2, drops ids below zero and sorts, so the comparison
        // ignores which slot holds which tile.
        var hand = Enumerable.Range(0, 3).Select(TileSlotController.Instance.GetTileId).Where(id => id >= 0).OrderBy(id => id);
        // Compared as sorted sequences with the current player's AvailableTiles, so a hand with
        // tiles in slots 0 and 2 and slot 1 empty still matches.
        return Game.Players[Game.CurrentPlayer].AvailableTiles.OrderBy(id => id).SequenceEqual(hand);
    }

    [Fact]
    public void OnASharedDeviceEachBuyerSeesHisOwnHandAndEndsHisTurn()
    {
        HotSeatGame();
        StartTests.Type("wait 5");
        // Both local seats buy in turn: each lifts the blend, must see its own offer and ends its
        // turn; after the second, the game must be in construction.
        for (int buyer = 0; buyer < 2; buyer++)
        {
            StartTests.Type("click HotSeatBlend", "wait 2");
            Assert.True(BuyersHandShown());
            StartTests.Type("click EndTurnButton.EndTurn", "wait 5");
        }
        Assert.Equal(GamePhase.Construction, Game.GamePhase);
    }

    [Fact]
    public void EndTurnPressedEveryFrameComesOnForEachBuyerOnlyWithHisHand()
    {
        HotSeatGame();
        // Clicks EndTurn on every pass, at most 300 times, until construction starts. Before each
        // click, during purchasing an active button must go with the current player's hand on
        // screen, so no seat can end a turn while another seat's hand is shown.
        for (int i = 0; i < 300 && Game.GamePhase != GamePhase.Construction; i++)
        {
            Assert.True(Game.GamePhase != GamePhase.Purchasing || !EndTurnButton.Instance.Active || BuyersHandShown());
            StartTests.Type("click EndTurnButton.EndTurn");
        }
        Assert.Equal(GamePhase.Construction, Game.GamePhase);
    }

    /// <summary>The drop cell at board cell x, y, as the screen shows it.</summary>
    private static string Cell(int x, int y)
    {
        // Offsets are taken from (18, 18) in steps of 256, with y negated: Cell(19, 18) gives
        // "Fog(Clone)@256,0" and Cell(18, 19) gives "Fog(Clone)@0,-256".
        return "Fog(Clone)@" + (x - 18) * 256 + "," + -(y - 18) * 256;
    }

    private static UnityEngine.Transform TileObject(int tileId)
    {
        // Finds the object named "Tile " plus the id and returns its parent; the tests read that
        // parent's own parent name to tell whether the tile sits in a slot.
        return UnityEngine.Host.FindByPath("Tile " + tileId, false).transform.parent;
    }

    [Fact]
    public void AHandTileSnapsToALegalCellTurnsOnATapGoesBackWhenDraggedAwayAndIsPlacedWithTheEndTurn()
    {
        StartGame();
        StartTests.Type("click EndTurnButton.EndTurn");
        WaitForTurn(GamePhase.Purchasing);
        StartTests.Type("click EndTurnButton.EndTurn");
        WaitForTurn(GamePhase.Construction);
        // The four cells orthogonally next to (18, 18).
        var cells = new[] { new[] { 19, 18 }, new[] { 17, 18 }, new[] { 18, 17 }, new[] { 18, 19 } };
        // Pairs every hand tile with each of those cells and takes the first pair not among
        // LegalPlacements, whose entries are read as x, y, orientation; First throws if every pair
        // is legal.
        var illegal = Me.TilesToPlace.SelectMany(t => cells.Select(c => new[] { t, c[0], c[1] }))
            .First(p => !TileController.LegalPlacements(Game, Me, p[0]).Any(l => l[0] == p[1] && l[1] == p[2]));
        StartTests.Type("drag \"Tile " + illegal[0] + "\" " + Cell(illegal[1], illegal[2]), "wait 2");
        // Dropped on an illegal cell, the tile must be back under a parent whose name starts with
        // Slot.
        Assert.StartsWith("Slot", TileObject(illegal[0]).parent.name);

        var tile = Me.TilesToPlace[0];
        // Groups legal placements by cell with the key x * 100 + y (cell (19, 18) gives 1918) and
        // takes the cell allowing the most orientations; place lists every legal x, y, orientation
        // for that cell.
        var place = TileController.LegalPlacements(Game, Me, tile).GroupBy(l => l[0] * 100 + l[1]).OrderByDescending(g => g.Count()).First().ToList();
        StartTests.Type("drag \"Tile " + tile + "\" " + Cell(place[0][0], place[0][1]), "wait 2");
        // Dragged straight from its slot, the tile is drawn where it snapped.
        Assert.True((UnityEngine.Host.ScreenPoint(TileObject(tile).gameObject) - UnityEngine.Host.ScreenPoint(UnityEngine.Host.FindByPath(Cell(place[0][0], place[0][1]), false))).magnitude < 1);
        var dragger = TileObject(tile).GetComponent<TileDragController>();
        Assert.False(TileObject(tile).parent.name.StartsWith("Slot"));
        // The orientation before the tap: the tap must give a legal orientation for this cell, and
        // a different one unless the cell allows only one.
        var turned = dragger.GetOrientation();
        StartTests.Type("click \"Tile " + tile + "\"", "wait 2");
        Assert.Contains(dragger.GetOrientation(), place.Select(l => l[2]));
        Assert.True(place.Count == 1 || dragger.GetOrientation() != turned);

        // Dragged onto the slot area the tile returns to a slot; the scroll that follows checks
        // that the wheel still zooms after a drag.
        StartTests.Type("drag \"Tile " + tile + "\" TileSlots", "wait 2");
        Assert.StartsWith("Slot", TileObject(tile).parent.name);
        var zoom = MapZoom.Instance.GetZoom();
        StartTests.Type("scroll 1");
        Assert.True(MapZoom.Instance.GetZoom() > zoom);
        // Dropped on the same cell again and confirmed, the tile id must appear among Me.Tiles,
        // the board cells stored as bytes.
        StartTests.Type("drag \"Tile " + tile + "\" " + Cell(place[0][0], place[0][1]), "wait 2", "click EndTurnButton.EndTurn", "wait 3");
        Assert.Contains((byte)tile, Me.Tiles);
    }

    [Fact]
    public void ATileTurnedAsItSnapsLeavesTheTileThatFitsNoMoreToBeDiscardedWithTheEndTurn()
    {
        StartGame();
        StartTests.Type("click EndTurnButton.EndTurn");
        WaitForTurn(GamePhase.Purchasing);
        StartTests.Type("click EndTurnButton.EndTurn");
        WaitForTurn(GamePhase.Construction);
        // A hand of a tile that fits beside the castle only turned, and one that would fit only beside it unturned.
        Func<Game, int, bool> fitsSomewhere = (board, b) => Enumerable.Range(15, 7).Any(x => Enumerable.Range(15, 7).Any(y => Enumerable.Range(0, 4).Any(r => TileController.Fits(board, board.Players[Me.Id], b, x, y, r))));
        // For each unplaced tile a and adjacent cell c, legal lists the orientations 0 to 3 that
        // fit; legal[0] > 0 keeps only cells where orientation 0 does not fit. Tile b must fit
        // somewhere on the board with a placed at orientation 0 but nowhere with a at its first
        // legal orientation, so the turn taken on snapping is what leaves b unplaceable.
        var plan = (from a in Game.UnplacedTiles from c in new[] { new[] { 19, 18 }, new[] { 17, 18 }, new[] { 18, 17 }, new[] { 18, 19 } }
                    let legal = Enumerable.Range(0, 4).Where(o => TileController.Fits(Game, Me, a, c[0], c[1], o)).ToList()
                    where legal.Count > 0 && legal[0] > 0
                    let unturned = Placed(a, new[] { c[0], c[1], 0 })
                    let turned = Placed(a, new[] { c[0], c[1], legal[0] })
                    from b in Game.UnplacedTiles
                    where b != a && fitsSomewhere(unturned, b) && !fitsSomewhere(turned, b)
                    select new { a, b, c }).First();
        // The game, saved with that hand, opens again from the menu.
        Me.TilesToPlace = new System.Collections.Generic.List<int> { plan.a, plan.b };
        // Focus is lost first, the step that saves a local game, before the game is left for the
        // main menu and continued; Game and Me then read the reloaded data.
        StartTests.Type("focus off", "click MenuButton", "wait 1", "click ToMainMenuButton", "wait 5", "click PlayButton", "wait 1.5", "click MenuManager.ContinueLocalGameClicked", "wait 5");
        WaitForTurn(GamePhase.Construction);
        StartTests.Type("drag \"Tile " + plan.a + "\" " + Cell(plan.c[0], plan.c[1]), "wait 2", "click EndTurnButton.EndTurn", "wait 3");
        // Board cells are stored row by row at y * Player.BoardSize + x; tile a must be there, and
        // b must have been discarded instead of kept to place.
        Assert.Equal((byte)plan.a, Me.Tiles[plan.c[1] * Player.BoardSize + plan.c[0]]);
        Assert.DoesNotContain(plan.b, Me.TilesToPlace);
    }

    /// <summary>A copy of the game with the player's tile placed at the cell in the given orientation.</summary>
    private static Game Placed(int tile, int[] place)
    {
        // A JSON round trip gives a separate object graph, so placing on the copy leaves the
        // running game unchanged.
        var copy = Newtonsoft.Json.JsonConvert.DeserializeObject<Game>(Newtonsoft.Json.JsonConvert.SerializeObject(Game));
        // place is read as x, y, orientation, and the placement is applied to the copy's own local
        // seat.
        TileController.PlaceTile(copy, copy.Players[Me.Id], tile, place[0], place[1], place[2], new IXSDummyMessageManager());
        return copy;
    }

    [Fact]
    public void ACellHoldingASnappedTileTakesNoOtherAndACellBesideItTakesATileThatFitsThere()
    {
        StartGame();
        StartTests.Type("click EndTurnButton.EndTurn");
        WaitForTurn(GamePhase.Purchasing);
        // Buying a shop tile into Slot1 adds a tile to the hand, so two tiles can be placed in
        // construction.
        StartTests.Type("wait 2", "drag Shop2/Offer1/Slot/* Slot1", "wait 2", "click EndTurnButton.EndTurn");
        WaitForTurn(GamePhase.Construction);
        // Two tiles that fit the same cell (the first in its first legal orientation), the second also beside the first.
        var plan = (from a in Me.TilesToPlace from b in Me.TilesToPlace where a != b
                    from l in TileController.LegalPlacements(Game, Me, a).GroupBy(l => l[0] * 100 + l[1]).Select(g => g.First())
                    where TileController.LegalPlacements(Game, Me, b).Any(m => m[0] == l[0] && m[1] == l[1])
                    let board = Placed(a, l)
                    from m in TileController.LegalPlacements(board, board.Players[Me.Id], b)
                    where Math.Abs(m[0] - 18) + Math.Abs(m[1] - 18) == 2
                    select new { a, b, l, m }).First();
        // Both tiles are dropped on cell l; the second must bounce back to a slot because the cell
        // is already taken.
        StartTests.Type("drag \"Tile " + plan.a + "\" " + Cell(plan.l[0], plan.l[1]), "wait 2", "drag \"Tile " + plan.b + "\" " + Cell(plan.l[0], plan.l[1]), "wait 2");
        Assert.StartsWith("Slot", TileObject(plan.b).parent.name);
        // The bounced tile then goes to cell m and the turn ends; both tiles are checked at y *
        // BoardSize + x.
        StartTests.Type("drag \"Tile " + plan.b + "\" " + Cell(plan.m[0], plan.m[1]), "wait 2", "click EndTurnButton.EndTurn", "wait 3");
        Assert.Equal((byte)plan.a, Me.Tiles[plan.l[1] * Player.BoardSize + plan.l[0]]);
        Assert.Equal((byte)plan.b, Me.Tiles[plan.m[1] * Player.BoardSize + plan.m[0]]);
    }

    [Fact]
    public void AnotherBoardTheTileBagAScoringCardsPointsAndAnEnlargedTileShowAndTheWheelZoomsAfterADrag()
    {
        StartGame();
        // Showing the second panel's board must set MapController.ViewPlayer to the opponent's id.
        StartTests.Type("click PlayerPanel2/ShowBoard", "wait 1");
        Assert.Equal(Game.PlayerGuidsSorted[1], MapController.Instance.ViewPlayer);
        // Back to the local board, then the tile bag, the first scoring card's label and the tile
        // in the first slot are opened in turn; screen returns the dump searched below.
        var output = StartTests.Type("click PlayerPanel1/ShowBoard", "wait 1", "click TileBag", "wait 1", "click ScoringCard1/*/Label", "wait 1", "click Slot1/*", "wait 1", "screen");
        // Searching from each controller's name onwards ties each text to the panel that shows it.
        Assert.Contains("\"Tile 1\"", output.Substring(output.IndexOf("TileBagInfoController")));
        // The rule text key is scoringInfo plus the round scoring id padded to two digits, so id 7
        // gives scoringInfo07.
        var rule = I2.Loc.ScriptLocalization.Get("scoringInfo" + Game.RoundScorings[0].Id.ToString("00"));
        Assert.Contains("Rule@0,-50 \"" + rule + "\"", output);
        Assert.Contains(" point", rule);
        Assert.Contains("\"Tile " + Me.AvailableTiles[0] + "\"", output.Substring(output.IndexOf("TileViewController")));
        var zoom = MapZoom.Instance.GetZoom();
        StartTests.Type("scroll 1");
        Assert.True(MapZoom.Instance.GetZoom() > zoom);
    }

    [Fact]
    public void SurrenderingAfterTheQuestionEndsTheGameWithThePlayerLastAndTheMenuComesBack()
    {
        StartGame();
        // The dump after the confirmation must list the local player second and dropped out.
        var output = StartTests.Type("focus off", "focus on", "click MenuButton", "wait 1", "click SurrenderButton", "wait 1", "click YesButton", "wait 5", "screen");
        Assert.True(Me.DroppedOut);
        Assert.Contains("2. Local Player  dropped out", output);
        Assert.Contains("PlayButton \"Play\"", StartTests.Type("click GameOver/Panel/ExitButton", "wait 5", "screen"));
        // The ended game is no longer kept to continue, though it was saved while it ran.
        StartTests.Type("click PlayButton", "wait 1.5", "click MenuManager.ContinueLocalGameClicked", "wait 3");
        // Continue finds no game to load, so no game data is current.
        Assert.Null(GameHolder.Instance.GetCurrentGameData());
    }

    [Fact]
    public void AfterASurrenderBesideTwoComputersTheSeatsTilesShowOnItsBoard()
    {
        MenuTests.ToLobby();
        StartTests.Type("drag \"Easy AI\" Seat2", "wait 1", "drag \"Medium AI\" Seat3", "wait 1", "click ScoringSelectionController.Continue", "wait 1",
            "click MenuManager.StartGameClicked", "wait 10", "click MenuButton", "wait 1", "click SurrenderButton", "wait 1", "click YesButton");
        // The commerce label's text is read right after the surrender, before forty seconds of AI
        // play, and must not change afterwards.
        var coins = UnityEngine.Host.FindByPath("Commerce/coinLabel", false).GetComponent<UnityEngine.UI.Text>().text;
        StartTests.Type("wait 40");
        // Round index 2 or later must be reached, so the two AIs played on without the surrendered
        // seat.
        Assert.True(Game.CurrentRoundIndex >= 2);
        // Counts board cells holding a tile whose clone exists under TileHolder; Player.NoTile
        // marks an empty cell.
        Assert.True(Me.Tiles.Count(id => id != Player.NoTile && UnityEngine.Host.FindByPath("TileHolder/Tile" + id + "(Clone)", false) != null) >= 2);
        // The seat's hand and prompt went with the surrender.
        Assert.DoesNotContain("promptText", StartTests.Type("screen"));
        Assert.Null(UnityEngine.Host.FindByPath("Slot1/*", false));
        // Its income shows in its sidebar panel, no longer on the commerce counter.
        Assert.Equal(coins, UnityEngine.Host.FindByPath("Commerce/coinLabel", false).GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void LeavingWhileTheComputersStillMoveShowsTheMenuAtOnceAndAGameLeftWhileItLoadsStartsNothing()
    {
        MenuTests.ToLobby();
        StartTests.Type("drag \"Easy AI\" Seat2", "wait 1", "drag \"Medium AI\" Seat3", "wait 1", "click ScoringSelectionController.Continue", "wait 1",
            "click MenuManager.StartGameClicked", "wait 10", "click MenuButton", "wait 1", "click SurrenderButton", "wait 1", "click YesButton", "wait 1", "click MenuButton", "wait 1");
        // Kept to check that Continue reloads this same game.
        var id = GameHolder.Instance.CurrentGameGuid;
        var output = StartTests.Type("click ToMainMenuButton", "wait 2", "screen");
        // Leaving for the main menu must clear the current game id at once, while the AIs are
        // still moving.
        Assert.Equal(Guid.Empty, GameHolder.Instance.CurrentGameGuid);
        Assert.Contains("PlayButton \"Play\"", output);
        // Continue opens it again; left again while it loads, its rules do not start.
        output += StartTests.Type("click PlayButton", "wait 1.5", "click MenuManager.ContinueLocalGameClicked", "wait 1");
        Assert.Equal(id, GameHolder.Instance.CurrentGameGuid);
        // Only 0.3 seconds after the menu opens the game is left again while it loads; the output
        // of every step must hold no exception text.
        output += StartTests.Type("click MenuButton", "wait 0.3", "click ToMainMenuButton", "wait 5");
        Assert.Equal(Guid.Empty, GameHolder.Instance.CurrentGameGuid);
        Assert.DoesNotContain("Exception:", output);
    }

    [Fact]
    public void ALocalGameSavedWhenTheAppLosesFocusOpensAgainWhereItWas()
    {
        StartGame();
        // Price1 gets one Plus before pricing ends; the focus loss that follows saves the game
        // compared below.
        StartTests.Type("click Price1/Plus", "click EndTurnButton.EndTurn", "wait 3", "focus off");
        // Only each seat's gold and available tiles are serialized, so the check covers those
        // fields and ignores the rest.
        var saved = Newtonsoft.Json.JsonConvert.SerializeObject(Game.Players.Values.Select(p => new { p.Gold, p.AvailableTiles }));
        var phase = Game.GamePhase;
        StartTests.Type("click MenuButton", "wait 1", "click ToMainMenuButton", "wait 5");
        // Leaving for the main menu clears the current game, so the values below can only come
        // from the saved copy.
        Assert.Null(GameHolder.Instance.GetCurrentGameData());
        StartTests.Type("click PlayButton", "wait 1.5", "click MenuManager.ContinueLocalGameClicked", "wait 10");
        Assert.Equal(phase, Game.GamePhase);
        Assert.Equal(saved, Newtonsoft.Json.JsonConvert.SerializeObject(Game.Players.Values.Select(p => new { p.Gold, p.AvailableTiles })));
        // The opponent seat must come back as an AI, not as a local player.
        Assert.True(Game.Players[Game.PlayerGuidsSorted[1]].IsAI);
        // Opened again, the tile bag holds one overlay a tile.
        Assert.Equal(74, UnityEngine.Host.FindByPath("TileBagInfoController/content", false).GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.name == "New Game Object"));
    }
}
