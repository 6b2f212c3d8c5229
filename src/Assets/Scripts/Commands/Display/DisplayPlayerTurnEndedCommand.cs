using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Marks a player ready in the turn-order sidebar.
    /// </summary>
    public class DisplayPlayerTurnEndedCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        public DisplayPlayerTurnEndedCommand(Guid playerId)
        {
            this.playerId = playerId;
        }

        protected override Promise Show()
        {
            zfMonoBehaviourSingleton<TurnOrderController>.Instance.CheckReady(playerId);
            if (IsActive(playerId))
                zfMonoBehaviourSingleton<EndTurnButton>.Instance.Deactivate();
            return Resolved();
        }
    }
}
