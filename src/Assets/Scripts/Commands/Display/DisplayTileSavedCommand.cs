/*
 * Refreshes the player's turn-order entry from the current game data and resolves at once.
 */
using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Shows that a player kept an unbought tile and paid its price.
    /// </summary>
    public class DisplayTileSavedCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int tileId;
        public DisplayTileSavedCommand(Guid playerId, int tileId)
        {
            this.playerId = playerId;
            this.tileId = tileId;
        }

        protected override Promise Show()
        {
            var player = CurrentGame.Data.Players[playerId];
            zfMonoBehaviourSingleton<TurnOrderController>.Instance.GetPlayerInfo(playerId).Setup(player, false);
            // Only the active player's coin display is reset to the new gold total; for other
            // players only the sidebar changes.
            if (IsActive(playerId))
                zfMonoBehaviourSingleton<CommerceController>.Instance.SetupCoins(player.Gold);
            return Resolved();
        }
    }
}
