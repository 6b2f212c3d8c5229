/*
 * Per-player counters: PlaceTile adds one to TilesPlaced, and RebuildRegions sets LargestAreaBuilt
 * to the tile count of the biggest region.
 */
using ddNet.BaseLogic.BaseModel;

namespace ddNet.Logic.IXS.Model
{
    public class Statistics : GameStatisticsBase
    {
        public int TilesPlaced { get; set; }
        public int GoldEarned { get; set; }
        public int BoughtTiles { get; set; }
        public int LargestAreaBuilt { get; set; }
    }
}
