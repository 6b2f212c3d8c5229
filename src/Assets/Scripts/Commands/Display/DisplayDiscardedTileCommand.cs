using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Takes a discarded tile out of the player's slots.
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
            if (IsActive(playerId))
                return zfMonoBehaviourSingleton<TileSlotController>.Instance.DiscardTile(tileId);
            return Resolved();
        }
    }
}
