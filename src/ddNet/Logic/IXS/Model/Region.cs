using System.Collections.Generic;

namespace ddNet.Logic.IXS.Model
{
    /// <summary>
    /// Connected fields of one landscape type on a player's board.
    /// </summary>
    public class Region
    {
        public int Id { get; set; }
        public LandscapeType LandscapeType { get; set; }
        public List<int> TileIds { get; set; } = new List<int>();
        /// <summary>Sides of the region that face an empty cell; 0 means the region is complete.</summary>
        public int OpenEdges { get; set; }
        /// <summary>How many of each LandscapeObjectType stand on the region's fields.</summary>
        public int[] LandscapeObjects { get; set; } = new int[15];
    }
}
