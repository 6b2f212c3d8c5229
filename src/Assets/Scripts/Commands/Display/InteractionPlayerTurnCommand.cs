using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Marks the player whose turn it is in the turn-order sidebar.
    /// </summary>
    public class InteractionPlayerTurnCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        public InteractionPlayerTurnCommand(Guid playerId)
        {
            this.playerId = playerId;
        }

        protected override Promise Show()
        {
            zfMonoBehaviourSingleton<TurnOrderController>.Instance.HighlightCurrentPlayer();
            return Resolved();
        }
    }
}
