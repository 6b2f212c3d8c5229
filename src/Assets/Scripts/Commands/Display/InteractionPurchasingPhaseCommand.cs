using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Asks a player to buy a tile from another player's shop: an AI seat decides through its AI, the active local player gets the shops and the end-turn button.
    /// </summary>
    public class InteractionPurchasingPhaseCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly bool reload;
        public InteractionPurchasingPhaseCommand(Guid playerId, bool reload)
        {
            this.playerId = playerId;
            this.reload = reload;
        }

        protected override Promise Show()
        {
            var ai = AIFor(playerId);
            if (ai != null)
                ai.DoPurchasePhase(CurrentGame.Data, zfMonoBehaviourSingleton<MessageManager>.Instance, playerId);
            else if (IsActive(playerId))
            {
                zfMonoBehaviourSingleton<TileSlotController>.Instance.SetupPurchase();
                zfMonoBehaviourSingleton<PlayerShopController>.Instance.ShowShops();
                zfMonoBehaviourSingleton<ActionPromptController>.Instance.ShowActionPrompt(ddNet.Logic.IXS.Model.GamePhase.Purchasing);
                zfMonoBehaviourSingleton<TurnOrderController>.Instance.SetInteraction(true);
                zfMonoBehaviourSingleton<EndTurnButton>.Instance.Activate(playerId);
            }
            return Resolved();
        }
    }
}
