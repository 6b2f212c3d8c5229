/*
 * Runs a player's board. PlacePiece queues placement orders, and DoAllPlacementOrders carries them
 * out through PlaceTile, which writes the tile into the board, rebuilds the regions, recomputes
 * the road links to the castle and the income, and reports each change. Fits and CanPlace decide
 * legality, and LegalPlacements lists what they allow. Board cells are indexed y * BoardSize + x
 * and hold a tile id or Player.NoTile, while a tile's Coordinate and Orientation live on the
 * shared LandscapeTile in game.LandscapeTiles.
 */
using System.Collections.Generic;
using System.Linq;
using ddNet.Logic.IXS.Model;

namespace ddNet.Logic.IXS.Controller
{
    /// <summary>
    /// Placing tiles on a player's board: legality, regions and the roads to the castle.
    /// </summary>
    public static class TileController
    {
        public const int Centre = 18;
        /// <summary>
        /// The income before road links: UpdateCastleConnections sets Income to this plus one per
        /// non-start tile linked to the castle, so three linked tiles give 8.
        /// </summary>
        public const int BaseIncome = 5;

        /// <summary>
        /// Queues a placement of a tile from TilesToPlace; with check set, an illegal one is not
        /// queued. DoAllPlacementOrders carries the queue out.
        /// </summary>
        public static void PlacePiece(Game game, Player player, int tileId, int x, int y, int orientation, bool check)
        {
            // Returns quietly when the player does not hold the tile; with check off, an illegal
            // spot is still queued and is later placed without a check.
            if (!player.TilesToPlace.Contains(tileId) || (check && !CanPlace(game, player, tileId, x, y, orientation)))
            {
                return;
            }
            // Keeps at most one pending order per tile: a new order for the same tile replaces the
            // old one, so the latest choice wins.
            player.TilePlacementOrders.RemoveAll(order => order.Value == tileId);
            // The coordinate and orientation are written to the tile now, before placement,
            // because DoAllPlacementOrders later reads the orientation from the tile and not from
            // the order.
            game.LandscapeTiles[tileId].Coordinate = new Coordinate(x, y);
            game.LandscapeTiles[tileId].Orientation = orientation;
            // The key is the board index and the value is the tile id as a byte; two orders may
            // name the same cell.
            player.TilePlacementOrders.Add(new KeyValuePair<int, byte>(y * Player.BoardSize + x, (byte)tileId));
        }

        public static void DoAllPlacementOrders(Player player, Game game, IIXSMessageManager mm)
        {
            // Loops over a copy of the orders. A filled cell, including one filled by an earlier
            // order in the list, or a tile no longer held, is skipped, so the first order for a
            // cell wins.
            foreach (KeyValuePair<int, byte> order in player.TilePlacementOrders.ToList())
            {
                int x = order.Key % Player.BoardSize;
                int y = order.Key / Player.BoardSize;
                if (player.Tiles[order.Key] == Player.NoTile && player.TilesToPlace.Contains(order.Value))
                {
                    PlaceTile(game, player, order.Value, x, y, game.LandscapeTiles[order.Value].Orientation, mm);
                }
            }
            player.TilePlacementOrders.Clear();
        }

        /// <summary>
        /// A tile may go on a free cell next to a placed tile when every side that touches a
        /// neighbour has the neighbour's landscape and road.
        /// </summary>
        public static bool CanPlace(Game game, Player player, int tileId, int x, int y, int orientation)
        {
            return player.TilesToPlace.Contains(tileId) && Fits(game, player, tileId, x, y, orientation);
        }

        /// <summary>The landscape rule alone, for a tile the player need not hold (the tutorial's rehearsal).</summary>
        public static bool Fits(Game game, Player player, int tileId, int x, int y, int orientation)
        {
            // A spot off the board, an occupied cell or an orientation outside 0 to 3 is refused
            // before the tile is touched.
            if (!OnBoard(x, y) || player.Tiles[y * Player.BoardSize + x] != Player.NoTile || orientation < 0 || orientation > 3)
            {
                return false;
            }
            LandscapeTile tile = game.LandscapeTiles[tileId];
            int oldOrientation = tile.Orientation;
            // FieldAt and HasRoad read the tile's current Orientation, so the trial orientation is
            // set on the shared tile and restored below before returning.
            tile.Orientation = orientation;
            bool touches = false;
            bool fits = true;
            for (int side = 0; side < 4; side++)
            {
                LandscapeTile neighbour = NeighbourTile(game, player, x, y, (Position)side);
                if (neighbour == null)
                {
                    continue;
                }
                touches = true;
                Position back = Opposite((Position)side);
                // Each touching side must show the same landscape on both facing fields, and a
                // road on both sides or on neither; one mismatch makes fits false for good.
                fits &= tile.Fields[tile.FieldAt((Position)side)] == neighbour.Fields[neighbour.FieldAt(back)]
                    && tile.HasRoad((Position)side) == neighbour.HasRoad(back);
            }
            tile.Orientation = oldOrientation;
            // A spot with no neighbour is refused, so on an empty board nothing fits.
            return touches && fits;
        }

        /// <summary>All legal placements of the tile as (x, y, orientation).</summary>
        public static List<int[]> LegalPlacements(Game game, Player player, int tileId)
        {
            List<int[]> result = new List<int[]>();
            // The candidate cells are the free neighbours of placed tiles; the set stops a cell
            // that borders several tiles from being tried twice.
            HashSet<int> cells = new HashSet<int>();
            foreach (LandscapeTile placed in PlacedTiles(game, player))
            {
                for (int side = 0; side < 4; side++)
                {
                    int cell = NeighbourCell(placed.Coordinate.X, placed.Coordinate.Y, (Position)side);
                    if (cell >= 0 && player.Tiles[cell] == Player.NoTile && cells.Add(cell))
                    {
                        for (int o = 0; o < 4; o++)
                        {
                            // CanPlace also requires the tile to be in TilesToPlace, so a tile the
                            // player does not hold gets an empty list.
                            if (CanPlace(game, player, tileId, cell % Player.BoardSize, cell / Player.BoardSize, o))
                            {
                                result.Add(new[] { cell % Player.BoardSize, cell / Player.BoardSize, o });
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Puts the tile on the board without checking it and reports what it changed: its
        /// objects, completed regions, new road links to the castle and the income they add.
        /// </summary>
        public static void PlaceTile(Game game, Player player, int tileId, int x, int y, int orientation, IIXSMessageManager mm)
        {
            LandscapeTile tile = game.LandscapeTiles[tileId];
            tile.Coordinate = new Coordinate(x, y);
            tile.Orientation = orientation;
            player.Tiles[y * Player.BoardSize + x] = (byte)tileId;
            player.TilesToPlace.Remove(tileId);
            game.UnplacedTiles.Remove(tileId);
            player.Statistics.TilesPlaced++;
            // The board's regions hold the tile before it is shown, which may be at once.
            HashSet<int> completeBefore = new HashSet<int>(player.Regions.Values.Where(r => r.OpenEdges == 0).Select(r => r.Id));
            RebuildRegions(game, player);
            mm.DisplayPlacedTile(player.Id, tileId, x, y, orientation);

            if (tile.Objects.Count > 0)
            {
                foreach (TileObject item in tile.Objects)
                {
                    player.LandscapeObjects[(int)item.Type]++;
                }
                mm.DisplayAddedLandscapeObjects(player.Id, tile.Objects.Select(item => (int)item.Type).ToList());
            }

            foreach (Region region in player.Regions.Values)
            {
                // A region is complete when it has no open edges; its id must be new to the
                // complete set and the region must hold this tile.
                if (region.OpenEdges == 0 && !completeBefore.Contains(region.Id) && region.TileIds.Contains(tileId))
                {
                    mm.DisplayCompletedRegion(player.Id, region.Id);
                }
            }

            // UpdateCastleConnections recomputes Income from scratch; the difference is reported
            // only when it rises.
            int oldIncome = player.Income;
            foreach (LandscapeTile linked in UpdateCastleConnections(game, player))
            {
                mm.DisplayTileConnectedByRoadToCaslte(player.Id, linked.Id, linked.Coordinate.X, linked.Coordinate.Y);
            }
            if (player.Income > oldIncome)
            {
                mm.DisplayPlayerIncomeIncreased(player.Id, player.Income - oldIncome, player.Income);
            }
        }

        /// <summary>
        /// Sets tile.ConnectedToCastle when a road runs from the tile in the given direction into
        /// the tile at boardIndex and that tile is the castle or linked to it.
        /// </summary>
        public static void CheckCastleConnection(Player player, Game game, int boardIndex, Position direction, LandscapeTile tile)
        {
            if (boardIndex < 0 || boardIndex >= player.Tiles.Length || player.Tiles[boardIndex] == Player.NoTile)
            {
                return;
            }
            LandscapeTile neighbour = game.LandscapeTiles[player.Tiles[boardIndex]];
            // direction points from tile toward the neighbour, so the neighbour's road must face
            // back the opposite way; this flag is only ever set here, never cleared.
            if ((neighbour.ConnectedToCastle || neighbour.IsStartTile) && tile.HasRoad(direction) && neighbour.HasRoad(Opposite(direction)))
            {
                tile.ConnectedToCastle = true;
            }
        }

        /// <summary>Marks the tiles linked to the castle by road and returns the newly linked ones.</summary>
        public static List<LandscapeTile> UpdateCastleConnections(Game game, Player player)
        {
            List<LandscapeTile> placed = PlacedTiles(game, player).ToList();
            HashSet<int> before = new HashSet<int>(placed.Where(t => t.ConnectedToCastle && !t.IsStartTile).Select(t => t.Id));
            Queue<LandscapeTile> open = new Queue<LandscapeTile>();
            foreach (LandscapeTile tile in placed)
            {
                // Every flag is reset and rebuilt on each call, starting from the start tiles, so
                // the result depends only on the current board.
                tile.ConnectedToCastle = tile.IsStartTile;
                if (tile.IsStartTile)
                {
                    open.Enqueue(tile);
                }
            }
            while (open.Count > 0)
            {
                LandscapeTile from = open.Dequeue();
                for (int side = 0; side < 4; side++)
                {
                    LandscapeTile next = NeighbourTile(game, player, from.Coordinate.X, from.Coordinate.Y, (Position)side);
                    if (next != null && !next.ConnectedToCastle)
                    {
                        // Asks whether next links to from: the index is from's cell, and
                        // Opposite(side) points from next back toward from. A tile is queued once,
                        // when its flag first turns true, so the search ends.
                        CheckCastleConnection(player, game, from.Coordinate.Y * Player.BoardSize + from.Coordinate.X, Opposite((Position)side), next);
                        if (next.ConnectedToCastle)
                        {
                            open.Enqueue(next);
                        }
                    }
                }
            }
            List<LandscapeTile> linked = placed.Where(t => t.ConnectedToCastle && !t.IsStartTile).ToList();
            // Overwrites Income rather than adding to it, and the start tile is not counted.
            player.Income = BaseIncome + linked.Count;
            return linked.Where(t => !before.Contains(t.Id)).ToList();
        }

        /// <summary>
        /// Works the player's regions out anew. A side field joins its tile's centre when both
        /// have the same landscape, and fields of touching sides join when their landscapes are
        /// the same. A region's id is the smallest tileId * 5 + field in it.
        /// </summary>
        public static void RebuildRegions(Game game, Player player)
        {
            List<LandscapeTile> placed = PlacedTiles(game, player).ToList();
            Dictionary<int, int> parent = new Dictionary<int, int>();
            foreach (LandscapeTile tile in placed)
            {
                for (int field = 0; field < 5; field++)
                {
                    // Each field is a node numbered tileId * 5 + field, with fields 0 to 3 on the
                    // sides and 4 in the centre, so tile 12's field 3 is node 63; every node
                    // starts as its own root.
                    parent[tile.Id * 5 + field] = tile.Id * 5 + field;
                }
            }
            foreach (LandscapeTile tile in placed)
            {
                for (int field = 0; field < 4; field++)
                {
                    // A side field joins the centre only when both landscapes match; two sides of
                    // one tile connect only through the centre or through neighbours.
                    if (tile.Fields[field] == tile.Fields[4])
                    {
                        Union(parent, tile.Id * 5 + field, tile.Id * 5 + 4);
                    }
                }
                for (int side = 0; side < 4; side++)
                {
                    LandscapeTile neighbour = NeighbourTile(game, player, tile.Coordinate.X, tile.Coordinate.Y, (Position)side);
                    int field = tile.FieldAt((Position)side);
                    if (neighbour != null)
                    {
                        int other = neighbour.FieldAt(Opposite((Position)side));
                        if (tile.Fields[field] == neighbour.Fields[other])
                        {
                            Union(parent, tile.Id * 5 + field, neighbour.Id * 5 + other);
                        }
                    }
                }
            }

            player.Regions = new Dictionary<int, Region>();
            foreach (LandscapeTile tile in placed)
            {
                for (int field = 0; field < 5; field++)
                {
                    int id = Find(parent, tile.Id * 5 + field);
                    // Each field records its region's root, which is the smallest node in the
                    // region because Union always hangs the larger root under the smaller.
                    tile.RegionIds[field] = id;
                    Region region;
                    if (!player.Regions.TryGetValue(id, out region))
                    {
                        region = new Region { Id = id, LandscapeType = tile.Fields[field] };
                        player.Regions[id] = region;
                    }
                    if (!region.TileIds.Contains(tile.Id))
                    {
                        region.TileIds.Add(tile.Id);
                    }
                }
                foreach (TileObject item in tile.Objects)
                {
                    player.Regions[tile.RegionIds[item.Field]].LandscapeObjects[(int)item.Type]++;
                }
                for (int side = 0; side < 4; side++)
                {
                    if (NeighbourTile(game, player, tile.Coordinate.X, tile.Coordinate.Y, (Position)side) == null)
                    {
                        // A side that faces an empty cell or the edge of the board adds one open
                        // edge to the region on that side, so a region reaches zero only when
                        // tiles enclose it completely.
                        player.Regions[tile.RegionIds[tile.FieldAt((Position)side)]].OpenEdges++;
                    }
                }
            }
            // Max over an empty dictionary throws, so at least one tile must be on the board.
            player.Statistics.LargestAreaBuilt = player.Regions.Values.Max(r => r.TileIds.Count);
        }

        public static IEnumerable<LandscapeTile> PlacedTiles(Game game, Player player)
        {
            return player.Tiles.Where(id => id != Player.NoTile).Select(id => game.LandscapeTiles[id]);
        }

        public static LandscapeTile NeighbourTile(Game game, Player player, int x, int y, Position side)
        {
            int cell = NeighbourCell(x, y, side);
            return cell < 0 || player.Tiles[cell] == Player.NoTile ? null : game.LandscapeTiles[player.Tiles[cell]];
        }

        /// <summary>The board index next to (x, y) on the given side, or -1 off the board.</summary>
        public static int NeighbourCell(int x, int y, Position side)
        {
            // Right and Left move x by one and Down and Up move y, so Down leads to the larger row
            // index.
            int nx = x + (side == Position.Right ? 1 : side == Position.Left ? -1 : 0);
            int ny = y + (side == Position.Down ? 1 : side == Position.Up ? -1 : 0);
            return OnBoard(nx, ny) ? ny * Player.BoardSize + nx : -1;
        }

        public static Position Opposite(Position side)
        {
            // Relies on Position's four values running round in order, so adding 2 modulo 4 gives
            // the facing side: 1 gives 3, and 3 gives 1.
            return (Position)(((int)side + 2) % 4);
        }

        private static bool OnBoard(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Player.BoardSize && y < Player.BoardSize;
        }

        private static int Find(Dictionary<int, int> parent, int key)
        {
            while (parent[key] != key)
            {
                key = parent[key];
            }
            return key;
        }

        private static void Union(Dictionary<int, int> parent, int a, int b)
        {
            a = Find(parent, a);
            b = Find(parent, b);
            // Hanging the larger root under the smaller keeps every root the smallest node in its
            // set: joining 63 and 17 makes 63 point to 17.
            parent[System.Math.Max(a, b)] = System.Math.Min(a, b);
        }
    }
}
