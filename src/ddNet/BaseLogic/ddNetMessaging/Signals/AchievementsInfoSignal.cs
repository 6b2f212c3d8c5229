using ddNet.BaseLogic.Mechanics.Achievements;

namespace ddNet.BaseLogic.ddNetMessaging.Signals
{
    /// <summary>
    /// The server's answer to MyAchievementsForGame.
    /// </summary>
    public class AchievementsInfoSignal : ddNetBaseSignal<AchievementsInfoSignal>
    {
        public AchievementInfo AchievementInfo { get; set; }
    }
}
