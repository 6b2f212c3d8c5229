/*
 * Hands the placement to GameLogicController together with the current game data and the
 * MessageManager, and the rules are checked there; when the placement is refused, the active
 * player's tile goes back into a slot and its drag controller returns it. The command resolves at
 * once either way.
 */
using System;
using System.Collections.Generic;
using ddNet.Logic.IXS.Controller;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Places a tile in the game's rules.
    /// </summary>
    public class DisplayRequestPlaceTileCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int tileId;
        private readonly int xPos;
        private readonly int yPos;
        private readonly int orientation;
        public DisplayRequestPlaceTileCommand(Guid playerId, int tileId, int xPos, int yPos, int orientation)
        {
            this.playerId = playerId;
            this.tileId = tileId;
            this.xPos = xPos;
            this.yPos = yPos;
            this.orientation = orientation;
        }

        protected override Promise Show()
        {
            // A placement that the rules refuse leaves the tile in the hand.
            if (!GameLogicController.RequestPlaceTile(CurrentGame.Data, playerId, zfMonoBehaviourSingleton<MessageManager>.Instance, tileId, xPos, yPos, orientation) && xPos >= 0 && IsActive(playerId))
            {
                // The logic call is the left operand, so it runs for every command; the restore
                // happens only when it returns false, xPos is not negative and the player is
                // active, so a refused placement with xPos -1 restores nothing.
                zfMonoBehaviourSingleton<DataHolder>.Instance.AddTileToSlots(playerId, tileId);
                // The slot is refilled in DataHolder first, then the dragged tile object is sent
                // back.
                zfMonoBehaviourSingleton<TileSlotController>.Instance.GetTile(tileId).GetComponent<TileDragController>().ReturnTile();
            }
            return Resolved();
        }
    }
}
