using System;
using System.Collections.Generic;
using ddNet.Logic.IXS.Model;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Shows a tile another player placed when that player's board is on screen; the active player's own tiles are already there.
    /// </summary>
    public class DisplayPlacedTileCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int tileId;
        private readonly int xPos;
        private readonly int yPos;
        private readonly int orientation;
        public DisplayPlacedTileCommand(Guid playerId, int tileId, int xPos, int yPos, int orientation)
        {
            this.playerId = playerId;
            this.tileId = tileId;
            this.xPos = xPos;
            this.yPos = yPos;
            this.orientation = orientation;
        }

        protected override Promise Show()
        {
            var player = CurrentGame.Data.Players[playerId];
            if (!IsActive(playerId) && zfMonoBehaviourSingleton<MapController>.Instance.ViewPlayer == playerId)
                zfMonoBehaviourSingleton<MapController>.Instance.SetupMap(playerId, player.Tiles, player.TilePlacementOrders);
            return Resolved();
        }
    }
}
