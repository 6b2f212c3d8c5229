using System.Collections.Generic;

namespace ddNet.BaseLogic.Mechanics.Achievements
{
    /// <summary>
    /// A player's achievements as the server keeps them: per game prefix (e.g. "ixs"), per name.
    /// </summary>
    public class AchievementInfo
    {
        public Dictionary<string, Dictionary<string, AchievementTuple>> TriggeredAchievements { get; set; } =
            new Dictionary<string, Dictionary<string, AchievementTuple>>();
    }

    public class AchievementTuple
    {
        public bool Unlocked { get; set; }
    }
}
