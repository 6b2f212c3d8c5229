using System;
using System.Collections.Generic;
using System.Linq;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Takes a discarded tile out of the player's slots, from the hand where it is on screen.
    /// </summary>
    public class DisplayDiscardedTileCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int tileId;
        public DisplayDiscardedTileCommand(Guid playerId, int tileId)
        {
            this.playerId = playerId;
            this.tileId = tileId;
        }

        protected override Promise Show()
        {
            zfMonoBehaviourSingleton<DataHolder>.Instance.RemoveTileFromSlot(playerId, tileId);
            var slots = zfMonoBehaviourSingleton<TileSlotController>.Instance;
            if (IsActive(playerId) && Enumerable.Range(0, 3).Any(slot => slots.GetTileId(slot) == tileId))
                return slots.DiscardTile(tileId);
            return Resolved();
        }
    }
}
