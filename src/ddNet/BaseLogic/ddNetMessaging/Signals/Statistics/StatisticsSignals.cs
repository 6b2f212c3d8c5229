/*
 * Replies about ranking and statistics: the player's rank name and ranking points, a rank name
 * alone, and a game statistics object.
 */
using ddNet.BaseLogic.BaseModel;

namespace ddNet.BaseLogic.ddNetMessaging.Signals.Statistics
{
    public class RankingInfo
    {
        /// <summary>"rank" followed by the rank's number, e.g. "rank3".</summary>
        public string MyRankName { get; set; }
        public int MyRankingPoints { get; set; }
    }

    public class RankingReplySignal : ddNetBaseSignal<RankingReplySignal>
    {
        /// <summary>
        /// Starts as a new RankingInfo rather than null.
        /// </summary>
        public RankingInfo RankingInfo { get; set; } = new RankingInfo();
    }

    public class RankNameReplySignal : ddNetBaseSignal<RankNameReplySignal>
    {
        public string RankName { get; set; }
    }

    public class StatisticsReplySignal : ddNetBaseSignal<StatisticsReplySignal>
    {
        public GameStatisticsBase GameStatistics { get; set; }
    }
}
