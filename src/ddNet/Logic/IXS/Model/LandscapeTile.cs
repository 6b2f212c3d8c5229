using System.Collections.Generic;

namespace ddNet.Logic.IXS.Model
{
    /// <summary>
    /// One tile of the catalogue (Tiles.json) with its place on the board that holds it. A tile has
    /// five fields, the four sides (Position order) and the centre (index 4), each of a landscape
    /// type; roads run from a side to the centre. Fields, Roads, Objects and RegionIds are in the
    /// tile's own unrotated layout; Orientation turns it by quarter turns counter-clockwise.
    /// </summary>
    public class LandscapeTile
    {
        public int Id { get; set; }
        public LandscapeType[] Fields { get; set; }
        public bool[] Roads { get; set; }
        public List<TileObject> Objects { get; set; } = new List<TileObject>();
        /// <summary>The scroll on the centre field: the resource it pays for once its region is complete.</summary>
        public LandscapeObjectType? BonusScore { get; set; }
        /// <summary>A castle tile, one of which starts each board.</summary>
        public bool IsStartTile { get; set; }

        public Coordinate Coordinate { get; set; }
        public int Orientation { get; set; }
        public int[] RegionIds { get; set; } = { -1, -1, -1, -1, -1 };
        public bool ConnectedToCastle { get; set; }

        /// <summary>The tile's own field that faces the given side of the board.</summary>
        public int FieldAt(Position side)
        {
            return ((int)side + Orientation) % 4;
        }

        public bool HasRoad(Position side)
        {
            return Roads[FieldAt(side)];
        }
    }

    public class TileObject
    {
        public LandscapeObjectType Type { get; set; }
        public int Field { get; set; }
    }
}
