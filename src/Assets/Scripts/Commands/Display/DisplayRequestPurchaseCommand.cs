/*
 * Sends a purchase request to GameLogicController with the buyer, the MessageManager instance, the
 * player bought from and the tile index, using the current game data. The result of the call is
 * not checked, and the command resolves at once.
 */
using System;
using System.Collections.Generic;
using ddNet.Logic.IXS.Controller;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Buys a tile from another player's shop in the game's rules.
    /// </summary>
    public class DisplayRequestPurchaseCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly Guid fromPlayer;
        private readonly int tileIndex;
        public DisplayRequestPurchaseCommand(Guid playerId, Guid fromPlayer, int tileIndex)
        {
            this.playerId = playerId;
            this.fromPlayer = fromPlayer;
            this.tileIndex = tileIndex;
        }

        protected override Promise Show()
        {
            GameLogicController.RequestPurchase(CurrentGame.Data, playerId, zfMonoBehaviourSingleton<MessageManager>.Instance, fromPlayer, tileIndex);
            return Resolved();
        }
    }
}
