/*
 * Each scoring rule reads the player's tile grid, regions or placed tiles and returns an int.
 * ScoreCard maps a card id to one rule with its fixed parameters. Passing a message manager makes
 * a rule also report each scoring item. Passing null skips the reporting but returns the same
 * total, so the preview and the real scoring agree. The two "most" rules compare the player
 * against every player in the game through RankScore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ddNet.Logic.IXS.Model;

namespace ddNet.Logic.IXS.Controller
{
    /// <summary>
    /// The scoring rules. Each returns the points the player scores now; with a message manager
    /// given it also shows what scored, without one it only counts (the scoring preview).
    /// </summary>
    public static class ActionController
    {
        /// <summary>Scores one of the 16 scoring cards by its id.</summary>
        public static int ScoreCard(int cardId, Player player, Game game, IIXSMessageManager mm)
        {
            // Ids outside 0 to 15 score 0. One rule can serve several cards with different
            // parameters. Cards 1 and 3 both score complete mountain regions: 1 point for any
            // size, or 3 points from three tiles up. Card 15 scores complete deserts at 2 points
            // each.
            switch (cardId)
            {
                case 0: return GetScorePerSquaresOnMap(player, mm, 2);
                case 1: return GetScoreForCompleteRegion(player, 1, LandscapeType.MOUNTAIN, 1, mm);
                // A count over the whole board at one point per fortress.
                case 2: return GetScorePerRessources(LandscapeObjectType.Fortress, 1, 1, false, player, game, -1, mm);
                case 3: return GetScoreForCompleteRegion(player, 3, LandscapeType.MOUNTAIN, 3, mm);
                case 4: return GetScorePerBrochsOnMountains(player, mm);
                case 5: return GetScoreForForBrochFarmLighthouseSet(player, mm);
                case 6: return GetScoreForMostRessources(player, LandscapeObjectType.Homestead, game, mm);
                case 7: return GetScoreForMostRessources(player, LandscapeObjectType.BRIDGE, game, mm);
                case 8: return GetScoreForAnimalsNextToFarms(player, game, mm);
                case 9: return GetScoreForMostIncome(game, player, mm);
                case 10: return GetScoreForCattleOnCastleRoad(game, player, mm);
                case 11: return GetScoreForShipLighthouseWaterArea(player, mm);
                case 12: return GetScoreForCastleRoadTile(game, player, mm);
                case 13: return GetScoreForVerticalLines(game, player, mm);
                case 14: return GetScoreForLargestWaterAreaTile(player, mm);
                case 15: return GetScoreForCompleteRegion(player, 1, LandscapeType.DESERT, 2, mm);
                default: return 0;
            }
        }

        /// <summary>Points for every 2 x 2 block of tiles on the board.</summary>
        public static int GetScorePerSquaresOnMap(Player player, IIXSMessageManager mm, int points)
        {
            int score = 0;
            // Tiles is a flat grid of n by n cells indexed y * n + x, with Player.NoTile marking
            // an empty cell.
            int n = Player.BoardSize;
            for (int i = 0; i < player.Tiles.Length; i++)
            {
                // The first two checks keep the block on the board: i % n < n - 1 means the cell
                // has a right neighbour in its row, and i / n < n - 1 means there is a row below
                // it. Blocks may overlap. A filled area two rows high and three columns wide holds
                // two blocks, so card 0 scores 2 x 2 = 4.
                if (i % n < n - 1 && i / n < n - 1 && player.Tiles[i] != Player.NoTile && player.Tiles[i + 1] != Player.NoTile
                    && player.Tiles[i + n] != Player.NoTile && player.Tiles[i + n + 1] != Player.NoTile)
                {
                    score += points;
                    if (mm != null)
                    {
                        mm.DisplayTileSquareScore(player.Id, player.Tiles[i], player.Tiles[i + 1], player.Tiles[i + n], player.Tiles[i + n + 1], points);
                    }
                }
            }
            return score;
        }

        /// <summary>Points for every complete region of the landscape with at least minTiles tiles.</summary>
        public static int GetScoreForCompleteRegion(Player player, int minTiles, LandscapeType type, int points, IIXSMessageManager mm = null)
        {
            int score = 0;
            // OpenEdges 0 marks a complete region; regions that are still open never score,
            // however large.
            foreach (Region region in player.Regions.Values.Where(r => r.OpenEdges == 0 && r.LandscapeType == type && r.TileIds.Count >= minTiles))
            {
                score += points;
                if (mm != null)
                {
                    mm.DisplayRegionScore(player.Id, region.Id, points);
                }
            }
            return score;
        }

        /// <summary>
        /// points for every perCount objects of the type, on the board or, with regionId 0 or
        /// more, in that region. Scrolls score through this too.
        /// </summary>
        public static int GetScorePerRessources(LandscapeObjectType type, int points, int perCount, bool isScroll, Player player, Game game, int regionId, IIXSMessageManager mm)
        {
            // A negative regionId counts the whole board, as card 2 does with -1.
            int count = regionId < 0 ? player.LandscapeObjects[(int)type] : player.Regions[regionId].LandscapeObjects[(int)type];
            // Integer division drops leftovers: 5 objects at 3 points per 2 score 5 / 2 * 3 = 6.
            int score = count / perCount * points;
            if (mm != null)
            {
                mm.DisplayEarnScorePerRessources(player.Id, type, count, score, isScroll);
            }
            return score;
        }

        /// <summary>2 points for every fortress standing in a mountain region.</summary>
        public static int GetScorePerBrochsOnMountains(Player player, IIXSMessageManager mm = null)
        {
            int score = 0;
            // Mountain regions need not be complete here. A mountain region holding 3 fortresses
            // adds 6.
            foreach (Region region in player.Regions.Values.Where(r => r.LandscapeType == LandscapeType.MOUNTAIN))
            {
                int points = 2 * region.LandscapeObjects[(int)LandscapeObjectType.Fortress];
                if (points > 0)
                {
                    score += points;
                    if (mm != null)
                    {
                        mm.DisplayBrochsOnMountainsScore(player.Id, region.Id, points);
                    }
                }
            }
            return score;
        }

        /// <summary>5 points for every set of a fortress, a farm and a lighthouse.</summary>
        public static int GetScoreForForBrochFarmLighthouseSet(Player player, IIXSMessageManager mm = null)
        {
            int[] objects = player.LandscapeObjects;
            // The number of full sets is the smallest of the three counts. For example, 3
            // fortresses, 2 homesteads and 4 lighthouses make 2 sets, worth 10 points.
            int score = 5 * Math.Min(objects[(int)LandscapeObjectType.Fortress], Math.Min(objects[(int)LandscapeObjectType.Homestead], objects[(int)LandscapeObjectType.Lighthouse]));
            if (mm != null)
            {
                mm.DisplayBroochFarmLighthouseSetScore(player.Id, score);
            }
            return score;
        }

        /// <summary>5 points for the most objects of the type, 2 for the second most (ties share).</summary>
        public static int GetScoreForMostRessources(Player player, LandscapeObjectType type, Game game, IIXSMessageManager mm = null)
        {
            return RankScore(player, game, p => p.LandscapeObjects[(int)type], mm);
        }

        /// <summary>5 points for the highest income, 2 for the second highest (ties share).</summary>
        public static int GetScoreForMostIncome(Game game, Player player, IIXSMessageManager mm = null)
        {
            return RankScore(player, game, p => p.Income, mm);
        }

        /// <summary>For every farm, a point per sheep and bull on its tile and the four tiles around it.</summary>
        public static int GetScoreForAnimalsNextToFarms(Player player, Game game, IIXSMessageManager mm = null)
        {
            int score = 0;
            foreach (LandscapeTile tile in TileController.PlacedTiles(game, player))
            {
                // The loop runs once per farm on the tile, so a tile with two farms scores its
                // neighbourhood twice.
                for (int farm = tile.Objects.Count(o => o.Type == LandscapeObjectType.Homestead); farm > 0; farm--)
                {
                    List<LandscapeTile> around = new List<LandscapeTile> { tile };
                    for (int side = 0; side < 4; side++)
                    {
                        // The sides 0 to 3 are cast to Position; any null neighbour is skipped by
                        // the filter below.
                        around.Add(TileController.NeighbourTile(game, player, tile.Coordinate.X, tile.Coordinate.Y, (Position)side));
                    }
                    List<int> animalTiles = new List<int>();
                    int points = 0;
                    foreach (LandscapeTile near in around.Where(t => t != null))
                    {
                        // Sheep and golden bulls count alike. A farm tile with one sheep, next to
                        // a tile with a sheep and a bull, earns 3.
                        int animals = near.Objects.Count(o => o.Type == LandscapeObjectType.Sheep || o.Type == LandscapeObjectType.GoldenBull);
                        if (animals > 0)
                        {
                            points += animals;
                            animalTiles.Add(near.Id);
                        }
                    }
                    score += points;
                    // Farms with no animals around them are not reported.
                    if (mm != null && points > 0)
                    {
                        mm.DisplayFarmAnimalScoring(player.Id, points, animalTiles);
                    }
                }
            }
            return score;
        }

        /// <summary>2 points for every bull on a tile linked to the castle by road.</summary>
        public static int GetScoreForCattleOnCastleRoad(Game game, Player player, IIXSMessageManager mm = null)
        {
            int score = 0;
            foreach (LandscapeTile tile in TileController.PlacedTiles(game, player).Where(t => t.ConnectedToCastle))
            {
                int points = 2 * tile.Objects.Count(o => o.Type == LandscapeObjectType.GoldenBull);
                if (points > 0)
                {
                    score += points;
                    if (mm != null)
                    {
                        mm.DisplayCattleOnCastleRoadScore(player.Id, tile.Id, points);
                    }
                }
            }
            return score;
        }

        /// <summary>A point per tile of every water region that holds a ship and a lighthouse.</summary>
        public static int GetScoreForShipLighthouseWaterArea(Player player, IIXSMessageManager mm = null)
        {
            int score = 0;
            foreach (Region region in player.Regions.Values.Where(r => r.LandscapeType == LandscapeType.WATER))
            {
                // Both a ship and a lighthouse must be present. The region need not be complete,
                // and its tile count is the score.
                if (region.LandscapeObjects[(int)LandscapeObjectType.Ship] > 0 && region.LandscapeObjects[(int)LandscapeObjectType.Lighthouse] > 0)
                {
                    score += region.TileIds.Count;
                    if (mm != null)
                    {
                        mm.DisplayEarnScoreForShipLighthouseRegion(player.Id, region.Id, region.TileIds.Count);
                    }
                }
            }
            return score;
        }

        /// <summary>A point per tile linked to the castle by road.</summary>
        public static int GetScoreForCastleRoadTile(Game game, Player player, IIXSMessageManager mm = null)
        {
            int score = 0;
            // The start tile is excluded, so only the other connected tiles score.
            foreach (LandscapeTile tile in TileController.PlacedTiles(game, player).Where(t => t.ConnectedToCastle && !t.IsStartTile))
            {
                score++;
                if (mm != null)
                {
                    mm.DisplayCastleRoadScore(player.Id, tile.Id, 1);
                }
            }
            return score;
        }

        /// <summary>Every unbroken vertical line of three or more tiles scores its length.</summary>
        public static int GetScoreForVerticalLines(Game game, Player player, IIXSMessageManager mm = null)
        {
            int score = 0;
            int n = Player.BoardSize;
            for (int x = 0; x < n; x++)
            {
                List<int> line = new List<int>();
                // y runs one past the last row so that the check at y == n closes a line reaching
                // the bottom edge.
                for (int y = 0; y <= n; y++)
                {
                    if (y < n && player.Tiles[y * n + x] != Player.NoTile)
                    {
                        line.Add(player.Tiles[y * n + x]);
                        continue;
                    }
                    // Reached on an empty cell or past the bottom. A run of 3 or more scores its
                    // length and is reported, while a shorter run is dropped. A column filled in
                    // rows 0 to 2, then empty, scores 3, and a later run of 2 adds nothing.
                    if (line.Count >= 3)
                    {
                        score += line.Count;
                        if (mm != null)
                        {
                            mm.DisplayScoreForVerticalLine(player.Id, line, line.Count);
                        }
                    }
                    line = new List<int>();
                }
            }
            return score;
        }

        /// <summary>A point per tile of the largest water region.</summary>
        public static int GetScoreForLargestWaterAreaTile(Player player, IIXSMessageManager mm = null)
        {
            // With no water region the result is 0 and nothing is reported. Among equally large
            // regions the first one met is reported, and the score is the same either way.
            Region largest = player.Regions.Values.Where(r => r.LandscapeType == LandscapeType.WATER).OrderByDescending(r => r.TileIds.Count).FirstOrDefault();
            if (largest == null)
            {
                return 0;
            }
            if (mm != null)
            {
                mm.DisplayLargestSeaScore(player.Id, largest.Id, largest.TileIds.Count);
            }
            return largest.TileIds.Count;
        }

        private static int RankScore(Player player, Game game, Func<Player, int> value, IIXSMessageManager mm)
        {
            int own = value(player);
            // rank counts the players with a strictly larger value, so neither the player nor
            // those tied with it are counted. Rank 0 is first place and is shared by ties.
            int rank = game.Players.Values.Count(p => value(p) > own);
            // A value of zero never scores. Rank 0 gives 5, rank 1 gives 2, and any worse rank
            // gives 0. Values 6, 3 and 3 score 5, 2 and 2, while values 4, 4 and 2 score 5, 5 and
            // 0.
            int score = own == 0 || rank > 1 ? 0 : rank == 0 ? 5 : 2;
            if (mm != null && score > 0)
            {
                mm.DisplayEarnScoreForMostRessources(player.Id, rank, score);
            }
            return score;
        }
    }
}
