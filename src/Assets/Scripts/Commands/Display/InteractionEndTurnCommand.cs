using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Asks a player to end the turn: an AI seat ends it, the active local player gets the end-turn button.
    /// </summary>
    public class InteractionEndTurnCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        public InteractionEndTurnCommand(Guid playerId)
        {
            this.playerId = playerId;
        }

        protected override Promise Show()
        {
            if (AIFor(playerId) != null)
                zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(playerId);
            else if (IsActive(playerId))
                zfMonoBehaviourSingleton<EndTurnButton>.Instance.Activate(playerId);
            return Resolved();
        }
    }
}
