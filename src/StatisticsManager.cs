using ddNet.BaseLogic.BaseModel;
using UnityEngine.UI;

/// <summary>
/// The statistics screen: the ranked figures, and the game's own ones in the subclass.
/// </summary>
public abstract class StatisticsManager<TStats> : zfMonoBehaviourSingleton<StatisticsManager<TStats>>
    where TStats : IGameStatistics
{
    public Text HighestELOText, WonMatchesText, LostMatchesText, PlayedMatchesText;

    public void Clear()
    {
        HighestELOText.text = WonMatchesText.text = LostMatchesText.text = PlayedMatchesText.text = "0";
        ClearAdditional();
    }

    public void Init(TStats statistics)
    {
        AdditionalStats(statistics);
    }

    protected abstract void AdditionalStats(TStats statistics);

    protected abstract void ClearAdditional();
}
