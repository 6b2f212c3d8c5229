/*
 * Marks the region complete in DataHolder and resolves at once with no animation to wait on; it
 * does the same whichever player is stored, with no active-player check.
 */
using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Records a completed region so the board shows it.
    /// </summary>
    public class DisplayCompletedRegionCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int regionid;
        public DisplayCompletedRegionCommand(Guid playerId, int regionid)
        {
            this.playerId = playerId;
            this.regionid = regionid;
        }

        protected override Promise Show()
        {
            zfMonoBehaviourSingleton<DataHolder>.Instance.CompleteRegion(regionid);
            return Resolved();
        }
    }
}
