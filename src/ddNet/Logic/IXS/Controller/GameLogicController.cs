using System;
using System.Collections.Generic;
using System.Linq;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;
using ddNet.Logic.IXS.AI;
using ddNet.Logic.IXS.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ddNet.Logic.IXS.Controller
{
    /// <summary>
    /// The rules. Each player starts with StartGold. A round: income (base income plus the tiles
    /// linked to the castle by road), three tiles drawn per player, prices set on two (paid as
    /// stakes) and the third discarded, one
    /// purchase per player in turn order paid to the seller, who gets the stake back; unbought
    /// tiles are kept by their owner for the stake paid; placement, and the
    /// round's scoring cards; then the first player passes on. After the last round scrolls and
    /// gold (a point per 5) score. A request that the rules do not allow is refused (false) and
    /// changes nothing. Seats with Player.IsAI are played by the rules themselves, but for those
    /// that the client's own AI plays (Player.ClientAI).
    /// </summary>
    public class GameLogicController
    {
        public const int DrawnTiles = 3;
        public const int StartGold = 5;

        private static readonly List<List<int>> SixRounds = new List<List<int>>
        {
            new List<int> { 0 }, new List<int> { 1 }, new List<int> { 0, 2 }, new List<int> { 1, 3 }, new List<int> { 0, 2, 3 }, new List<int> { 1, 2, 3 }
        };

        private static readonly List<List<int>> FiveRounds = new List<List<int>>
        {
            new List<int> { 0, 1 }, new List<int> { 0, 2 }, new List<int> { 1, 3 }, new List<int> { 0, 2, 3 }, new List<int> { 1, 2, 3 }
        };

        public static Game CreateNewGame(GameType gameType, Guid gameId, int turnTimeInMinutes, List<PlayerIdNamePic> players, bool wanderer, List<int> scoringTiles, bool asyncAIPricing, bool asyncAIConstruction)
        {
            return CreateNewGame(gameType, gameId, turnTimeInMinutes, players, wanderer, scoringTiles, UnityEngine.Random.Range(0, int.MaxValue), asyncAIPricing, asyncAIConstruction, true);
        }

        /// <summary>
        /// A new game with the players seated in the given order, the four scoring cards, a castle
        /// tile on each board and the tile bag shuffled by randomSeed. It waits in MatchterStarts
        /// for StartGame. A seat the setup marks as the server's AI is an AI seat whose moves come
        /// from the server (ClientAI).
        /// </summary>
        public static Game CreateNewGame(GameType gameType, Guid gameId, int turnTimeInMinutes, List<PlayerIdNamePic> players, bool wanderer, List<int> scoringTiles, int randomSeed, bool asyncAIPricing, bool asyncAIConstruction, bool queueMessages)
        {
            Random random = new Random(randomSeed);
            Game game = new Game
            {
                Id = gameId,
                RandomSeed = randomSeed,
                LandscapeTiles = TileCatalogue.Load(),
                RoundScorings = scoringTiles.Select(id => new ScoringCard { Id = id }).ToList(),
                Rounds = (players.Count < 5 ? SixRounds : FiveRounds).Select(round => round.ToList()).ToList(),
                GamePhase = GamePhase.MatchterStarts
            };
            game.MetaGameInfos.GameType = gameType;
            game.MetaGameInfos.GameStartDate = DateTime.UtcNow;
            game.MetaGameInfos.TimeForTurn = TimeSpan.FromMinutes(turnTimeInMinutes);

            List<int> startTiles = Shuffle(game.LandscapeTiles.Where(t => t.IsStartTile).Select(t => t.Id), random);
            game.UnplacedTiles = Shuffle(game.LandscapeTiles.Where(t => !t.IsStartTile).Select(t => t.Id), random);
            IXSDummyMessageManager none = new IXSDummyMessageManager();
            foreach (PlayerIdNamePic seat in players)
            {
                Player player = new Player { Id = seat.Id, Name = seat.Name, Gold = StartGold, IsAI = seat.IsAI, ClientAI = seat.IsAI };
                game.Players[seat.Id] = player;
                game.PlayerGuidsSorted.Add(seat.Id);
                game.PlayerOrder.Add(seat.Id);
                game.MetaGameInfos.PlayerDueTimes[seat.Id] = game.MetaGameInfos.GameStartDate + game.MetaGameInfos.TimeForTurn;
                TileController.PlaceTile(game, player, startTiles[game.PlayerOrder.Count - 1], TileController.Centre, TileController.Centre, 0, none);
                player.Statistics.TilesPlaced = 0;
            }
            game.CurrentPlayer = game.PlayerOrder[0];
            return game;
        }

        /// <summary>Starts a new game's first round, or hands a reloaded game's waiting players their move again.</summary>
        public void StartGame(Game game, IIXSMessageManager mm)
        {
            if (game.GamePhase == GamePhase.MatchterStarts)
            {
                StartRound(game, mm);
                return;
            }
            // A board set up in Construction with every tile placed (the tutorial's) ends its round.
            if (game.GamePhase == GamePhase.Construction && game.AwaitingInputFromPlayers.Count == 0)
            {
                EndRound(game, mm);
                return;
            }
            foreach (Guid playerId in game.AwaitingInputFromPlayers.ToList())
            {
                AskForMove(game, playerId, mm, true);
            }
            RunAIs(game, mm);
        }

        /// <summary>Prices for the drawn tiles in slot order: exactly all but two are -1 (discarded), the rest 1 or more and together no more than the player's gold, which pays them as stakes on the tiles.</summary>
        public static bool RequestSetPrice(Game game, Guid playerId, IIXSMessageManager mm, List<int> prices)
        {
            Player player;
            if (!Awaits(game, playerId, GamePhase.SetPrice, out player) || prices == null || prices.Count != player.AvailableTiles.Count
                || prices.Any(p => p != -1 && p < 1) || prices.Count(p => p == -1) != Math.Max(0, prices.Count - 2) || prices.Where(p => p > 0).Sum() > player.Gold)
            {
                return false;
            }
            game.PreviousState = Snapshot(game);
            player.TilePrices = prices.ToList();
            player.Gold -= prices.Where(p => p > 0).Sum();
            mm.DisplaySetTilePrices(playerId, prices);
            return true;
        }

        /// <summary>The player whose purchasing turn it is buys one priced tile from another player; the seller gets the price and the stake on the tile back.</summary>
        public static bool RequestPurchase(Game game, Guid playerId, IIXSMessageManager mm, Guid fromPlayer, int tileId)
        {
            Player buyer;
            if (!Awaits(game, playerId, GamePhase.Purchasing, out buyer) || buyer.Purchased || !CanBuy(game, playerId, fromPlayer, tileId))
            {
                return false;
            }
            game.PreviousState = Snapshot(game);
            Player seller = game.Players[fromPlayer];
            int slot = seller.AvailableTiles.IndexOf(tileId);
            int price = seller.TilePrices[slot];
            buyer.Gold -= price;
            seller.Gold += 2 * price;
            seller.Statistics.GoldEarned += price;
            seller.AvailableTiles.RemoveAt(slot);
            seller.TilePrices.RemoveAt(slot);
            buyer.TilesToPlace.Add(tileId);
            buyer.Purchased = true;
            buyer.Statistics.BoughtTiles++;
            mm.DisplayTilePurchased(playerId, fromPlayer, tileId, price);
            mm.InteractionEndTurn(playerId);
            return true;
        }

        /// <summary>
        /// Whether the buyer may buy the tile now: it is priced in the seller's shop and the buyer
        /// has the gold for it, his own tiles' stakes being paid already.
        /// </summary>
        public static bool CanBuy(Game game, Guid buyerId, Guid sellerId, int tileId)
        {
            Player buyer;
            Player seller;
            if (buyerId == sellerId || !game.Players.TryGetValue(buyerId, out buyer) || !game.Players.TryGetValue(sellerId, out seller))
            {
                return false;
            }
            int slot = seller.AvailableTiles.IndexOf(tileId);
            return slot >= 0 && seller.TilePrices[slot] > 0 && buyer.Gold >= seller.TilePrices[slot];
        }

        /// <summary>Places a held tile where it fits; at (-1, -1) a held tile that fits nowhere on the board is discarded.</summary>
        public static bool RequestPlaceTile(Game game, Guid playerId, IIXSMessageManager mm, int tileId, int x, int y, int orientation)
        {
            Player player;
            bool discard = x == -1 && y == -1;
            if (!Awaits(game, playerId, GamePhase.Construction, out player) || tileId < 0 || tileId >= game.LandscapeTiles.Count
                || !(discard ? player.TilesToPlace.Contains(tileId) && TileController.LegalPlacements(game, player, tileId).Count == 0 : TileController.CanPlace(game, player, tileId, x, y, orientation)))
            {
                return false;
            }
            game.PreviousState = Snapshot(game);
            player.TilePlacementOrders.RemoveAll(order => order.Value == tileId);
            if (discard)
            {
                player.TilesToPlace.Remove(tileId);
                mm.DisplayDiscardUnplacableTile(playerId, tileId);
            }
            else
            {
                TileController.PlaceTile(game, player, tileId, x, y, orientation, mm);
            }
            if (player.TilesToPlace.Count == 0)
            {
                mm.InteractionEndTurn(playerId);
            }
            return true;
        }

        /// <summary>
        /// Ends the player's turn in the current phase: after setting prices, after the purchasing
        /// turn, or after placing every tile that fits somewhere (the others are discarded).
        /// </summary>
        public static bool RequestEndTurn(Game game, Guid playerId, IIXSMessageManager mm)
        {
            Player player;
            if (!Awaits(game, playerId, game.GamePhase, out player)
                || (game.GamePhase == GamePhase.SetPrice && player.TilePrices.Count(p => p == -1) != Math.Max(0, player.TilePrices.Count - 2))
                || (game.GamePhase == GamePhase.Construction && player.TilesToPlace.Any(id => TileController.LegalPlacements(game, player, id).Count > 0)))
            {
                return false;
            }
            game.PreviousState = null;
            if (game.GamePhase == GamePhase.Construction)
            {
                foreach (int tileId in player.TilesToPlace.ToList())
                {
                    player.TilesToPlace.Remove(tileId);
                    mm.DisplayDiscardUnplacableTile(playerId, tileId);
                }
                player.TilePlacementOrders.Clear();
            }
            game.AwaitingInputFromPlayers.Remove(playerId);
            mm.DisplayPlayerTurnEnded(playerId);
            if (game.AwaitingInputFromPlayers.Count > 0)
            {
                return true;
            }
            switch (game.GamePhase)
            {
                case GamePhase.SetPrice:
                    EndPricing(game, mm);
                    break;
                case GamePhase.Purchasing:
                    int next = game.PlayerOrder.IndexOf(playerId) + 1;
                    if (next < game.PlayerOrder.Count)
                    {
                        StartPurchaseTurn(game, game.PlayerOrder[next], mm);
                    }
                    else
                    {
                        EndPurchasing(game, mm);
                    }
                    break;
                case GamePhase.Construction:
                    EndRound(game, mm);
                    break;
            }
            return true;
        }

        /// <summary>Hands the seat to the computer, which makes the seat's pending move at once.</summary>
        public static bool AITakeOver(Game game, Guid playerId, IIXSMessageManager mm)
        {
            Player player;
            if (!game.Players.TryGetValue(playerId, out player) || player.IsAI || game.MetaGameInfos.GameEnded)
            {
                return false;
            }
            player.IsAI = true;
            mm.DisplayAITakeOver(playerId);
            RunAIs(game, mm);
            return true;
        }

        /// <summary>
        /// A player gives up: the seat drops out and the computer plays it on; with one player left
        /// the game ends, the dropped-out players ranked last.
        /// </summary>
        public static bool Surrender(Game game, Guid playerId, IIXSMessageManager mm)
        {
            Player player;
            if (!game.Players.TryGetValue(playerId, out player) || player.DroppedOut || game.MetaGameInfos.GameEnded)
            {
                return false;
            }
            player.DroppedOut = true;
            List<Guid> ranking = game.PlayerGuidsSorted.OrderBy(id => game.Players[id].DroppedOut).ToList();
            if (game.Players.Values.Count(p => !p.DroppedOut) > 1)
            {
                return player.IsAI || AITakeOver(game, playerId, mm);
            }
            game.AwaitingInputFromPlayers.Clear();
            game.MetaGameInfos.GameEnded = true;
            game.MetaGameInfos.WinnerId = ranking[0];
            mm.DisplayVictory(ranking);
            return true;
        }

        /// <summary>Closes the current phase: the computer makes the move of every player still awaited.</summary>
        public static bool EndPhase(Game game, IIXSMessageManager mm)
        {
            if (game.MetaGameInfos.GameEnded || game.AwaitingInputFromPlayers.Count == 0)
            {
                return false;
            }
            GamePhase phase = game.GamePhase;
            int round = game.CurrentRoundIndex;
            while (game.GamePhase == phase && game.CurrentRoundIndex == round && game.AwaitingInputFromPlayers.Count > 0
                && PlayForAI(game, game.AwaitingInputFromPlayers[0], mm))
            {
            }
            return true;
        }

        /// <summary>Takes back the last price setting, purchase or placement of the current turn.</summary>
        public static bool RequestUndo(Game game)
        {
            if (game.PreviousState == null)
            {
                return false;
            }
            JsonConvert.PopulateObject(game.PreviousState, game, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            game.PreviousState = null;
            return true;
        }

        private static void StartRound(Game game, IIXSMessageManager mm)
        {
            game.GamePhase = GamePhase.StartOfRound;
            foreach (Guid playerId in game.PlayerOrder)
            {
                Player player = game.Players[playerId];
                player.Gold += player.Income;
                player.Statistics.GoldEarned += player.Income;
                mm.DisplayIncome(playerId, player.Income, player.Gold);
            }
            foreach (Guid playerId in game.PlayerOrder)
            {
                Player player = game.Players[playerId];
                player.AvailableTiles = game.UnplacedTiles.Take(DrawnTiles).ToList();
                player.TilePrices = player.AvailableTiles.Select(id => -1).ToList();
                game.UnplacedTiles.RemoveRange(0, player.AvailableTiles.Count);
                mm.DisplayDraftedTiles(playerId, player.AvailableTiles.ToList());
            }
            StartPhase(game, GamePhase.SetPrice, game.PlayerOrder, mm);
        }

        private static void EndPricing(Game game, IIXSMessageManager mm)
        {
            foreach (Guid playerId in game.PlayerOrder)
            {
                Player player = game.Players[playerId];
                for (int slot = player.AvailableTiles.Count - 1; slot >= 0; slot--)
                {
                    if (player.TilePrices[slot] == -1)
                    {
                        mm.DisplayDiscardedTile(playerId, player.AvailableTiles[slot]);
                        player.AvailableTiles.RemoveAt(slot);
                        player.TilePrices.RemoveAt(slot);
                    }
                }
            }
            StartPurchaseTurn(game, game.PlayerOrder[0], mm);
        }

        private static void StartPurchaseTurn(Game game, Guid playerId, IIXSMessageManager mm)
        {
            game.Players[playerId].Purchased = false;
            StartPhase(game, GamePhase.Purchasing, new List<Guid> { playerId }, mm);
        }

        private static void EndPurchasing(Game game, IIXSMessageManager mm)
        {
            foreach (Guid playerId in game.PlayerOrder)
            {
                Player player = game.Players[playerId];
                for (int slot = 0; slot < player.AvailableTiles.Count; slot++)
                {
                    player.TilesToPlace.Add(player.AvailableTiles[slot]);
                    mm.DisplayTileSaved(playerId, player.AvailableTiles[slot]);
                }
                player.AvailableTiles.Clear();
                player.TilePrices.Clear();
            }
            StartPhase(game, GamePhase.Construction, game.PlayerOrder, mm);
        }

        private static void EndRound(Game game, IIXSMessageManager mm)
        {
            game.GamePhase = GamePhase.END_TURN;
            foreach (int card in game.Rounds[game.CurrentRoundIndex])
            {
                mm.DisplayEvaluatingScoringCard(card);
                foreach (Guid playerId in game.PlayerOrder)
                {
                    game.Players[playerId].Score += ActionController.ScoreCard(game.RoundScorings[card].Id, game.Players[playerId], game, mm);
                }
            }
            if (game.CurrentRoundIndex == game.Rounds.Count - 1)
            {
                EndGame(game, mm);
                return;
            }
            // The seat after the one that was current at the round's end starts the next round.
            int start = (game.PlayerGuidsSorted.IndexOf(game.CurrentPlayer) + 1) % game.PlayerGuidsSorted.Count;
            game.PlayerOrder = game.PlayerGuidsSorted.Skip(start).Concat(game.PlayerGuidsSorted.Take(start)).ToList();
            game.CurrentRoundIndex++;
            StartRound(game, mm);
        }

        /// <summary>
        /// Each scroll in a complete region pays for its resource, a point each (half for sheep,
        /// ships and homesteads), doubled when a fortress stands in the region; then a point per 5 gold.
        /// </summary>
        private static void EndGame(Game game, IIXSMessageManager mm)
        {
            foreach (Guid playerId in game.PlayerOrder)
            {
                Player player = game.Players[playerId];
                foreach (LandscapeTile tile in TileController.PlacedTiles(game, player).Where(t => t.BonusScore != null))
                {
                    Region region = player.Regions[tile.RegionIds[4]];
                    if (region.OpenEdges == 0)
                    {
                        LandscapeObjectType type = tile.BonusScore.Value;
                        bool doubled = region.LandscapeObjects[(int)LandscapeObjectType.Fortress] > 0;
                        mm.DisplayScrollScoring(playerId, region.Id, tile.Id, doubled);
                        int perCount = type == LandscapeObjectType.Sheep || type == LandscapeObjectType.Ship || type == LandscapeObjectType.Homestead ? 2 : 1;
                        player.Score += ActionController.GetScorePerRessources(type, doubled ? 2 : 1, perCount, true, player, game, -1, mm);
                    }
                }
                player.Score += player.Gold / 5;
                mm.DisplayGoldToScoreEndgame(playerId, player.Gold / 5);
            }
            List<Guid> ranking = game.PlayerGuidsSorted.OrderBy(id => game.Players[id].DroppedOut).ThenByDescending(id => game.Players[id].Score).ThenByDescending(id => game.Players[id].Gold).ToList();
            game.AwaitingInputFromPlayers.Clear();
            game.MetaGameInfos.GameEnded = true;
            game.MetaGameInfos.WinnerId = ranking[0];
            // Noob: a game lost; Chieftain: a game won; David and Goliath: a win with fewer tiles placed than an opponent;
            // Clan Legend: a win over four opponents; Landlord: more tiles placed than every opponent, without dropping out.
            if (mm.Achievements != null)
            {
                foreach (Player player in game.Players.Values)
                {
                    List<int> others = game.Players.Values.Where(p => p != player).Select(p => p.Statistics.TilesPlaced).ToList();
                    if (player.Id != game.MetaGameInfos.WinnerId)
                    {
                        mm.Achievements.UnlockNoob(player.Id);
                    }
                    else
                    {
                        mm.Achievements.UnlockChieftain(player.Id);
                    }
                    if (player.Id == game.MetaGameInfos.WinnerId && others.Any(tiles => tiles > player.Statistics.TilesPlaced))
                    {
                        mm.Achievements.UnlockDavidGoliath(player.Id);
                    }
                    if (player.Id == game.MetaGameInfos.WinnerId && others.Count >= 4)
                    {
                        mm.Achievements.UnlockClanLegend(player.Id);
                    }
                    if (!player.DroppedOut && others.All(tiles => tiles < player.Statistics.TilesPlaced))
                    {
                        mm.Achievements.UnlockLandlord(player.Id);
                    }
                }
            }
            mm.DisplayVictory(ranking);
        }

        private static void StartPhase(Game game, GamePhase phase, List<Guid> players, IIXSMessageManager mm)
        {
            game.GamePhase = phase;
            game.AwaitingInputFromPlayers = players.ToList();
            game.CurrentPlayer = players[0];
            mm.DisplayFocusPlayer(game.CurrentPlayer, game.CurrentRoundIndex, phase);
            foreach (Guid playerId in players)
            {
                AskForMove(game, playerId, mm, false);
            }
            RunAIs(game, mm);
        }

        private static void AskForMove(Game game, Guid playerId, IIXSMessageManager mm, bool reload)
        {
            switch (game.GamePhase)
            {
                case GamePhase.SetPrice:
                    mm.InteractionSetPricePhase(playerId);
                    break;
                case GamePhase.Purchasing:
                    mm.InteractionPurchasingPhase(playerId, reload);
                    break;
                case GamePhase.Construction:
                    mm.InteractionConstructionPhase(playerId, game.Players[playerId].TilesToPlace.ToList(), reload);
                    break;
            }
        }

        /// <summary>Lets the computer move for every awaited seat that it plays.</summary>
        private static void RunAIs(Game game, IIXSMessageManager mm)
        {
            Guid next;
            while ((next = game.AwaitingInputFromPlayers.FirstOrDefault(id => game.Players[id].IsAI && !game.Players[id].ClientAI)) != Guid.Empty && PlayForAI(game, next, mm))
            {
            }
        }

        /// <summary>The computer makes the player's move of the current phase; false if the turn did not end.</summary>
        private static bool PlayForAI(Game game, Guid playerId, IIXSMessageManager mm)
        {
            SimpleAI ai = new SimpleAI(1);
            Player player = game.Players[playerId];
            switch (game.GamePhase)
            {
                case GamePhase.SetPrice:
                    RequestSetPrice(game, playerId, mm, ai.ChoosePrices(game, player));
                    break;
                case GamePhase.Purchasing:
                    Guid seller;
                    int tileId = ai.ChoosePurchase(game, player, out seller);
                    if (tileId >= 0)
                    {
                        RequestPurchase(game, playerId, mm, seller, tileId);
                    }
                    break;
                case GamePhase.Construction:
                    foreach (int id in player.TilesToPlace.ToList())
                    {
                        int[] place = ai.ChoosePlacement(game, player, id);
                        if (place != null)
                        {
                            RequestPlaceTile(game, playerId, mm, id, place[0], place[1], place[2]);
                        }
                    }
                    break;
            }
            return RequestEndTurn(game, playerId, mm);
        }

        private static bool Awaits(Game game, Guid playerId, GamePhase phase, out Player player)
        {
            player = null;
            return !game.MetaGameInfos.GameEnded && game.GamePhase == phase && game.AwaitingInputFromPlayers.Contains(playerId)
                && game.Players.TryGetValue(playerId, out player);
        }

        /// <summary>The rules state of the game as JSON, for RequestUndo.</summary>
        private static string Snapshot(Game game)
        {
            JObject state = JObject.FromObject(game);
            state.Remove("MetaGameInfos");
            state.Remove("NetworkGameInfos");
            state.Remove("TurnSteps");
            return state.ToString(Formatting.None);
        }

        private static List<int> Shuffle(IEnumerable<int> ids, Random random)
        {
            List<int> list = ids.ToList();
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                int swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
            return list;
        }
    }
}
