using System;

namespace ddNet.Logic.IXS.Model
{
    /// <summary>
    /// This game's achievements, one call each, for the rules to report a player earning one.
    /// </summary>
    public interface IIXSAchievementsManager
    {
        void UnlockNoob(Guid userid);
        void UnlockDavidGoliath(Guid userid);
        void UnlockClanLegend(Guid userid);
        void UnlockChieftain(Guid userid);
        void UnlockLandlord(Guid userid);
    }
}
