using Assets._DDNetLibs.Net.SignalRHubs;

namespace Assets._DDNetLibs.Net
{
    /// <summary>The client's hubs on the realtime connection, set up by SRManager.</summary>
    public static class Net
    {
        public static ddNetSocialHub Social { get; set; }
        public static ddNetAchievementsHub Achievements { get; set; }
        public static ddNetMatchMakingHub MatchMaking { get; set; }
        public static ddNetIAPHub IAP { get; set; }
        /// <summary>The current game's hub.</summary>
        public static IGameHubBase GameBase { get; set; }
    }
}
