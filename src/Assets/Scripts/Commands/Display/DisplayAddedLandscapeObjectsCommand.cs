/*
 * Refreshes the scoring infos from the player's current game data, but only when that player is
 * the active one, and resolves at once without waiting on any animation; the scoring infos are
 * rebuilt from the player's data as a whole.
 */
using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Refreshes the scoring infos for the landscape objects a placement added.
    /// </summary>
    public class DisplayAddedLandscapeObjectsCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly List<int> newObjects;
        public DisplayAddedLandscapeObjectsCommand(Guid playerId, List<int> newObjects)
        {
            this.playerId = playerId;
            this.newObjects = newObjects;
        }

        protected override Promise Show()
        {
            if (IsActive(playerId))
                zfMonoBehaviourSingleton<ScoringController>.Instance.UpdateScoringInfos(CurrentGame.Data.Players[playerId]);
            return Resolved();
        }
    }
}
