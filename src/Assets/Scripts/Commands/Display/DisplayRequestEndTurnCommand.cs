using System;
using System.Collections.Generic;
using ddNet.Logic.IXS.Controller;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Ends a player's turn in the game's rules; what follows shows through the callbacks.
    /// </summary>
    public class DisplayRequestEndTurnCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        public DisplayRequestEndTurnCommand(Guid playerId)
        {
            this.playerId = playerId;
        }

        protected override Promise Show()
        {
            GameLogicController.RequestEndTurn(CurrentGame.Data, playerId, zfMonoBehaviourSingleton<MessageManager>.Instance);
            return Resolved();
        }
    }
}
