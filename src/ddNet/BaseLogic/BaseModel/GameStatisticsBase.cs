namespace ddNet.BaseLogic.BaseModel
{
    /// <summary>An account's match record in one game: ranked (ELO) and friendly matches.</summary>
    public class GameStatisticsBase : IGameStatistics
    {
        public int CurrentELOScore { get; set; }
        public int PlayedMatches { get; set; }
        public int WonMatches { get; set; }
        public int LostMatches { get; set; }
        public int PlayedFriendlyMatches { get; set; }
        public int WonFriendlyMatches { get; set; }
        public int LostFriendlyMatches { get; set; }
    }
}
