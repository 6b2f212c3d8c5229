using System;
using System.Collections.Generic;
using System.Linq;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using Newtonsoft.Json;

namespace ddNet.Logic.IXS.AI
{
    /// <summary>
    /// The computer player. Level 0 (easy) decides at random among legal moves; level 1 (medium)
    /// values tiles by their icons, scroll and roads, prices and buys by that value and places
    /// tiles where they touch the most tiles and link to the castle; level 2 (hard) plays as medium
    /// and adds to each place's worth the points that the scorings still to come give the board
    /// with the tile there.
    /// </summary>
    public class SimpleAI : IIXSAI
    {
        public int Level { get; private set; }

        public SimpleAI(int level)
        {
            Level = level;
        }

        public void DoSetPricePhase(Game game, IIXSMessageManager mm, Guid playerId)
        {
            mm.RequestSetPrice(playerId, ChoosePrices(game, game.Players[playerId]));
            mm.RequestEndTurn(playerId);
        }

        public void DoPurchasePhase(Game game, IIXSMessageManager mm, Guid playerId)
        {
            Guid seller;
            int tileId = ChoosePurchase(game, game.Players[playerId], out seller);
            if (tileId >= 0)
            {
                mm.RequestPurchase(playerId, seller, tileId);
            }
            mm.RequestEndTurn(playerId);
        }

        public void DoConstructionPhase(Game game, IIXSMessageManager mm, Guid playerId)
        {
            // The requests may be applied later, so each choice is made on a copy of the game that
            // already holds the tiles chosen before it; a tile that fits nowhere yet may fit once the
            // others are placed.
            Game plan = JsonConvert.DeserializeObject<Game>(JsonConvert.SerializeObject(game));
            Player player = plan.Players[playerId];
            bool placed = true;
            while (placed)
            {
                placed = false;
                foreach (int tileId in player.TilesToPlace.ToList())
                {
                    int[] place = ChoosePlacement(plan, player, tileId);
                    if (place != null)
                    {
                        TileController.PlaceTile(plan, player, tileId, place[0], place[1], place[2], new IXSDummyMessageManager());
                        mm.RequestPlaceTile(playerId, tileId, place[0], place[1], place[2]);
                        placed = true;
                    }
                }
            }
            mm.RequestEndTurn(playerId);
        }

        /// <summary>Prices for the player's drawn tiles: the least valued one is discarded (-1).</summary>
        public List<int> ChoosePrices(Game game, Player player)
        {
            Random random = RandomFor(game, player);
            int count = player.AvailableTiles.Count;
            List<int> order = Enumerable.Range(0, count)
                .OrderBy(i => Level == 0 ? random.Next() : Value(game.LandscapeTiles[player.AvailableTiles[i]])).ToList();
            List<int> prices = Enumerable.Repeat(-1, count).ToList();
            foreach (int slot in order.Skip(Math.Max(0, count - 2)))
            {
                prices[slot] = Level == 0 ? random.Next(1, 4) : Math.Min(4, 1 + Value(game.LandscapeTiles[player.AvailableTiles[slot]]) / 2);
            }
            while (prices.Where(p => p > 0).Sum() > player.Gold && prices.Any(p => p > 1))
            {
                int highest = prices.IndexOf(prices.Max());
                prices[highest]--;
            }
            return prices;
        }

        /// <summary>The tile to buy and its seller, or -1 to buy nothing.</summary>
        public int ChoosePurchase(Game game, Player player, out Guid seller)
        {
            Random random = RandomFor(game, player);
            seller = Guid.Empty;
            int best = -1;
            int bestGain = Level == 0 ? int.MinValue : -1;
            foreach (Player other in game.Players.Values.Where(p => p.Id != player.Id))
            {
                for (int slot = 0; slot < other.AvailableTiles.Count; slot++)
                {
                    int tileId = other.AvailableTiles[slot];
                    if (!GameLogicController.CanBuy(game, player.Id, other.Id, tileId))
                    {
                        continue;
                    }
                    int gain = Level == 0 ? random.Next() : Value(game.LandscapeTiles[tileId]) - other.TilePrices[slot];
                    if (gain > bestGain)
                    {
                        bestGain = gain;
                        best = tileId;
                        seller = other.Id;
                    }
                }
            }
            return Level == 0 && random.Next(2) == 0 ? -1 : best;
        }

        /// <summary>Where to put the tile as (x, y, orientation), or null when it fits nowhere.</summary>
        public int[] ChoosePlacement(Game game, Player player, int tileId)
        {
            List<int[]> legal = TileController.LegalPlacements(game, player, tileId);
            if (legal.Count == 0)
            {
                return null;
            }
            if (Level == 0)
            {
                return legal[RandomFor(game, player).Next(legal.Count)];
            }
            LandscapeTile tile = game.LandscapeTiles[tileId];
            string copy = Level < 2 ? null : JsonConvert.SerializeObject(game);
            return legal.OrderByDescending(place =>
            {
                int worth = copy == null ? 0 : CardPoints(JsonConvert.DeserializeObject<Game>(copy), player.Id, tileId, place);
                int oldOrientation = tile.Orientation;
                tile.Orientation = place[2];
                for (int side = 0; side < 4; side++)
                {
                    LandscapeTile near = TileController.NeighbourTile(game, player, place[0], place[1], (Position)side);
                    if (near != null)
                    {
                        worth += 2;
                        if ((near.ConnectedToCastle || near.IsStartTile) && tile.HasRoad((Position)side))
                        {
                            worth += 3;
                        }
                    }
                }
                tile.Orientation = oldOrientation;
                return worth * 100 - Math.Abs(place[0] - TileController.Centre) - Math.Abs(place[1] - TileController.Centre);
            }).First();
        }

        /// <summary>What the scorings still to come give the player with the tile placed there, on a copy of the game.</summary>
        private static int CardPoints(Game game, Guid playerId, int tileId, int[] place)
        {
            Player player = game.Players[playerId];
            TileController.PlaceTile(game, player, tileId, place[0], place[1], place[2], new IXSDummyMessageManager());
            return game.Rounds.Skip(game.CurrentRoundIndex).SelectMany(round => round).Sum(card => ActionController.ScoreCard(game.RoundScorings[card].Id, player, game, null));
        }

        private static int Value(LandscapeTile tile)
        {
            return 2 * tile.Objects.Count + (tile.BonusScore != null ? 3 : 0) + tile.Roads.Count(r => r);
        }

        private static Random RandomFor(Game game, Player player)
        {
            return new Random(game.RandomSeed + 131 * game.CurrentRoundIndex + 17 * (int)game.GamePhase + game.PlayerGuidsSorted.IndexOf(player.Id) + player.TilesToPlace.Count);
        }
    }
}
