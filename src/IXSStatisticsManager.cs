/*
 * Shows four game-specific statistics in text fields alongside the base statistics view, and
 * resets them to zero when cleared.
 */
using ddNet.Logic.IXS.Model;
using UnityEngine.UI;

public class IXSStatisticsManager : StatisticsManager<Statistics>
{
    public Text
        PlaceMapTiles,
        HoardedGold,
        BoughtMapTiles,
        LargestAreaBuilt;

    protected override void AdditionalStats(Statistics statistics)
    {
        PlaceMapTiles.text = statistics.TilesPlaced.ToString();
        HoardedGold.text = statistics.GoldEarned.ToString();
        BoughtMapTiles.text = statistics.BoughtTiles.ToString();
        LargestAreaBuilt.text = statistics.LargestAreaBuilt.ToString();
    }

    /// <summary>
    /// Resets every extra field to "0", which matches what AdditionalStats shows for zero counts.
    /// </summary>
    protected override void ClearAdditional()
    {
        PlaceMapTiles.text = "0";
        HoardedGold.text = "0";
        BoughtMapTiles.text = "0";
        LargestAreaBuilt.text = "0";
    }
}
