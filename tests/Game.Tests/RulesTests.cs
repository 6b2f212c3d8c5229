/*
 * Tests of game rules that run the game logic alone, with no client and no server. NewGame builds
 * a local game with a fixed seed, numbered seats and the scoring ids 0, 5, 9 and 12, and can mark
 * every player as computer-run. Games are then moved on through GameLogicController with an
 * IXSDummyMessageManager, either by StartGame, which plays a game of computer players to its end
 * at once, or by Request calls for one player at a time. Each Request returns false and changes
 * nothing when the call is not allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using Xunit;

public class RulesTests
{

    private static Game NewGame(int players, int seed, bool ai = true)
    {
        // Seat ids are built from the seat number plus one, so they are distinct and the same on
        // every run, and seats are named P0, P1 and so on.
        List<PlayerIdNamePic> seats = Enumerable.Range(0, players)
            .Select(i => new PlayerIdNamePic { Id = new Guid(i + 1, 0, 0, new byte[8]), Name = "P" + i }).ToList();
        // The seed fixes tile dealing and play, which the same-seed test depends on. The list
        // passed here becomes the game's round scorings, in this order.
        Game game = GameLogicController.CreateNewGame(GameType.Local, Guid.NewGuid(), 60, seats, false, new List<int> { 0, 5, 9, 12 }, seed, false, false, queueMessages: false);
        foreach (Player player in game.Players.Values)
        {
            // The AI flag is set on every player. With true, StartGame plays the whole game
            // without outside input.
            player.IsAI = ai;
        }
        return game;
    }

    [Fact]
    public void TheTileCatalogueLoadsWithTheTutorialTiles()
    {
        List<LandscapeTile> tiles = TileCatalogue.Load();
        // The catalogue holds 85 tiles, 5 of them start tiles, and each tile has five fields.
        Assert.Equal(85, tiles.Count);
        Assert.Equal(5, tiles.Count(t => t.IsStartTile));
        // Each of these tile ids sits at its own index in the list. The tutorial board test places
        // exactly these tiles.
        Assert.All(new[] { 4, 7, 12, 14, 16, 33, 35, 39, 41, 55, 56, 63, 67, 69 }, id => Assert.Equal(id, tiles[id].Id));
        Assert.All(tiles, t => Assert.Equal(5, t.Fields.Length));
    }

    [Fact]
    public void ANewGameSeatsThePlayersInOrderWithACastleEach()
    {
        Game game = NewGame(5, 1, false);
        Assert.Equal(game.PlayerGuidsSorted, game.PlayerOrder);
        Assert.Equal(5, game.Rounds.Count);
        Assert.Equal(new[] { 0, 5, 9, 12 }, game.RoundScorings.Select(c => c.Id));
        Assert.Equal(GamePhase.MatchterStarts, game.GamePhase);
        // The cell at row 18, column 18 (index 18 * BoardSize + 18) holds a start tile on every
        // player's board.
        Assert.All(game.Players.Values, p => Assert.True(game.LandscapeTiles[p.Tiles[18 * Player.BoardSize + 18]].IsStartTile));
        // Of the 85 tiles, the 5 start tiles go one to each of the 5 players, which leaves 85 - 5
        // = 80 unplaced.
        Assert.Equal(80, game.UnplacedTiles.Count);
        // Four players get six rounds, while five players got five.
        Assert.Equal(6, NewGame(4, 1).Rounds.Count);
    }

    [Fact]
    public void AGameOfComputerPlayersRunsToTheEndTheSameWayForTheSameSeed()
    {
        Game first = NewGame(4, 7);
        new GameLogicController().StartGame(first, new IXSDummyMessageManager());
        Game second = NewGame(4, 7);
        new GameLogicController().StartGame(second, new IXSDummyMessageManager());

        Assert.True(first.MetaGameInfos.GameEnded);
        // Four players have six rounds, indexed 0 to 5, so an ended game stands at its last round
        // index, 5.
        Assert.Equal(5, first.CurrentRoundIndex);
        // The two games are built and played the same way with seed 7, so they end with the same
        // scores in the same player order.
        Assert.Equal(first.Players.Values.Select(p => p.Score), second.Players.Values.Select(p => p.Score));
        Assert.All(first.Players.Values, p => Assert.True(p.Statistics.TilesPlaced > 6));
    }

    [Fact]
    public void IllegalRequestsAreRefusedAndChangeNothing()
    {
        Game game = NewGame(2, 3, false);
        IXSDummyMessageManager mm = new IXSDummyMessageManager();
        new GameLogicController().StartGame(game, mm);
        Guid a = game.PlayerOrder[0];
        Guid b = game.PlayerOrder[1];
        Assert.Equal(GamePhase.SetPrice, game.GamePhase);
        // The game opens in the price-setting phase, and each player starts with 10 gold.
        Assert.Equal(10, game.Players[a].Gold);

        // Each of these calls is refused. The check below shows that the prices are still all
        // unset (-1) afterwards.
        Assert.False(GameLogicController.RequestEndTurn(game, a, mm));
        Assert.False(GameLogicController.RequestSetPrice(game, a, mm, new List<int> { 6, 6, -1 }));
        Assert.False(GameLogicController.RequestSetPrice(game, a, mm, new List<int> { 1, 1, 1 }));
        Assert.False(GameLogicController.RequestPurchase(game, a, mm, b, game.Players[b].AvailableTiles[0]));
        Assert.Equal(new[] { -1, -1, -1 }, game.Players[a].TilePrices);

        // The undo takes back the last accepted price setting, and the prices read as unset again.
        Assert.True(GameLogicController.RequestSetPrice(game, a, mm, new List<int> { 2, -1, 3 }));
        Assert.True(GameLogicController.RequestUndo(game));
        Assert.Equal(new[] { -1, -1, -1 }, game.Players[a].TilePrices);
        // The accepted price lists mark one of the three slots as -1.
        Assert.True(GameLogicController.RequestSetPrice(game, a, mm, new List<int> { 1, -1, 2 }));
        Assert.True(GameLogicController.RequestEndTurn(game, a, mm));
        Assert.True(GameLogicController.RequestSetPrice(game, b, mm, new List<int> { -1, 1, 1 }));
        Assert.True(GameLogicController.RequestEndTurn(game, b, mm));

        Assert.Equal(GamePhase.Purchasing, game.GamePhase);
        // In the purchasing phase the first player in order acts first, so the second player's
        // purchase is refused.
        Assert.Equal(a, game.CurrentPlayer);
        int tile = game.Players[b].AvailableTiles[0];
        Assert.False(GameLogicController.RequestPurchase(game, b, mm, a, game.Players[a].AvailableTiles[0]));
        // The first player buys a tile from the second player, and the first player's gold drops
        // from 10 to 6. A second purchase in the same turn is refused.
        Assert.True(GameLogicController.RequestPurchase(game, a, mm, b, tile));
        Assert.False(GameLogicController.RequestPurchase(game, a, mm, b, game.Players[b].AvailableTiles[0]));
        Assert.Equal(6, game.Players[a].Gold);
        Assert.Equal(10, game.Players[b].Gold);
        Assert.True(GameLogicController.RequestEndTurn(game, a, mm));
        Assert.True(GameLogicController.RequestEndTurn(game, b, mm));

        Assert.Equal(GamePhase.Construction, game.GamePhase);
        // Construction begins with the first player holding 3 tiles to place. A placement at (30,
        // 30) is refused, and so is ending the turn while those tiles are still held.
        Assert.Equal(3, game.Players[a].TilesToPlace.Count);
        Assert.Equal(6, game.Players[a].Gold);
        Assert.Equal(10, game.Players[b].Gold);
        Assert.False(GameLogicController.RequestPlaceTile(game, a, mm, game.Players[a].TilesToPlace[0], 30, 30, 0));
        Assert.False(GameLogicController.RequestEndTurn(game, a, mm));
    }

    [Fact]
    public void TheTutorialBoardIsBuiltFromQueuedPlacements()
    {
        Game game = NewGame(2, 0, false);
        Player player = game.Players[game.PlayerOrder[0]];
        // Each row holds a tile id, two board coordinates and a fourth value, passed to PlacePiece
        // in that order. The cell check below shows that the second value is the column and the
        // third the row.
        int[][] pieces =
        {
            new[] { 16, 18, 17, 0 }, new[] { 12, 19, 18, 3 }, new[] { 33, 18, 19, 1 }, new[] { 55, 17, 18, 2 }, new[] { 63, 17, 17, 1 },
            new[] { 39, 17, 19, 2 }, new[] { 14, 19, 19, 2 }, new[] { 56, 16, 17, 0 }, new[] { 7, 17, 20, 3 }, new[] { 67, 18, 20, 2 },
            new[] { 35, 19, 20, 1 }, new[] { 4, 15, 17, 2 }, new[] { 41, 19, 21, 2 }
        };
        // The tiles are put into the player's hand first, since the placements are made from it.
        player.TilesToPlace.AddRange(pieces.Select(p => p[0]));
        foreach (int[] p in pieces)
        {
            // Placing a piece only queues a placement order, which is why 13 orders are counted
            // before anything is applied.
            TileController.PlacePiece(game, player, p[0], p[1], p[2], p[3], false);
        }
        Assert.Equal(13, player.TilePlacementOrders.Count);
        // Applying the orders empties both the hand and the order list.
        TileController.DoAllPlacementOrders(player, game, new IXSDummyMessageManager());

        Assert.Empty(player.TilesToPlace);
        Assert.Empty(player.TilePlacementOrders);
        // Tile 35 was placed at column 19, row 20, so it lands at index 20 * BoardSize + 19.
        Assert.Equal(35, player.Tiles[20 * Player.BoardSize + 19]);
        // Each listed tile belongs to the region that its fifth region id points to.
        Assert.All(new[] { 35, 55, 33, 56 }, id => Assert.Contains(id, player.Regions[game.LandscapeTiles[id].RegionIds[4]].TileIds));
        Assert.DoesNotContain(35, game.UnplacedTiles);
    }

    [Fact]
    public void AGameSurvivesAJsonRoundTripAndPlaysOn()
    {
        Game game = NewGame(3, 11, false);
        new GameLogicController().StartGame(game, new IXSDummyMessageManager());
        // The game is copied through a full serialize and deserialize with Newtonsoft.Json, so
        // only state that survives JSON reaches the copy.
        Game copy = Newtonsoft.Json.JsonConvert.DeserializeObject<Game>(Newtonsoft.Json.JsonConvert.SerializeObject(game));

        Assert.Equal(game.UnplacedTiles, copy.UnplacedTiles);
        Assert.Equal(game.Players[game.PlayerOrder[0]].Tiles, copy.Players[game.PlayerOrder[0]].Tiles);
        Assert.Equal(GamePhase.SetPrice, copy.GamePhase);
        // The copy can still end its phase and moves on from setting prices to purchasing.
        Assert.True(GameLogicController.EndPhase(copy, new IXSDummyMessageManager()));
        Assert.Equal(GamePhase.Purchasing, copy.GamePhase);
    }

    [Fact]
    public void APlacementAtMinusOneDiscardsAHeldTileThatFitsNowhere()
    {
        Game game = NewGame(2, 10, false);
        IXSDummyMessageManager mm = new IXSDummyMessageManager();
        new GameLogicController().StartGame(game, mm);
        // Both players set prices and end their turns, and then both end their purchase turns
        // without buying, which brings the game to construction.
        foreach (Guid id in game.PlayerOrder.ToList())
        {
            Assert.True(GameLogicController.RequestSetPrice(game, id, mm, new List<int> { 1, 1, -1 }) && GameLogicController.RequestEndTurn(game, id, mm));
        }
        foreach (Guid id in game.PlayerOrder.ToList())
        {
            Assert.True(GameLogicController.RequestEndTurn(game, id, mm));
        }
        Player player = game.Players[game.PlayerOrder[0]];
        // The test needs the first player's hand to hold exactly one tile with a legal placement
        // and exactly one other tile. Single throws otherwise.
        int fits = player.TilesToPlace.Single(id => TileController.LegalPlacements(game, player, id).Count > 0);
        int nowhere = player.TilesToPlace.Single(id => id != fits);

        // A placement at (-1, -1) discards a tile, but only a tile that fits nowhere. It is
        // refused for the tile that has a legal place.
        Assert.False(GameLogicController.RequestPlaceTile(game, player.Id, mm, fits, -1, -1, 0));
        Assert.True(GameLogicController.RequestPlaceTile(game, player.Id, mm, nowhere, -1, -1, 0));
        // Only the placeable tile is left in hand.
        Assert.Equal(new[] { fits }, player.TilesToPlace);
    }
}
