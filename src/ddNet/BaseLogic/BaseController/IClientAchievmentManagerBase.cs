using System;

namespace ddNet.BaseLogic.BaseController
{
    /// <summary>
    /// What the rules tell the client when a player earns an achievement (name as the server keys it).
    /// </summary>
    public interface IClientAchievmentManagerBase
    {
        void UnlockAchievement(Guid userid, string name, bool checkgame);
    }
}
