using System;

namespace ddNet.BaseLogic.Profile
{
    /// <summary>
    /// The signed-in player's own profile.
    /// </summary>
    public class ProfileInfo
    {
        public Guid ddNetId { get; set; }
        public string DisplayName { get; set; }
        public string ProfilePicUrl { get; set; }
    }

    /// <summary>
    /// A player's ranked and friendly results in one game, with the game's own figures.
    /// </summary>
    public class PlayerGameStatistics
    {
        public int CurrentELOScore { get; set; }
        public int HighestELOScore { get; set; }
        public int WonMatches { get; set; }
        public int LostMatches { get; set; }
        public int PlayedMatches { get; set; }
        public int WonFriendlyMatches { get; set; }
        public int LostFriendlyMatches { get; set; }
        public int PlayedFriendlyMatches { get; set; }
        public ddNet.Logic.IXS.Model.Statistics GameStatistics { get; set; } = new ddNet.Logic.IXS.Model.Statistics();

        public static explicit operator ddNet.Logic.IXS.Model.Statistics(PlayerGameStatistics statistics)
        {
            return statistics.GameStatistics;
        }
    }

    /// <summary>
    /// A player's rank; MyRankName is "Rank" followed by the rank's number, e.g. "Rank3".
    /// </summary>
    public class RankingInfo
    {
        public string MyRankName { get; set; }
    }
}
