using System;
using System.Collections.Generic;
using System.Linq;
using ddNet.Logic.IXS.Controller;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Asks a player to buy a tile from another player's shop: an AI seat decides through its AI, the
    /// active local player gets his board and hand, the priced shops, whose tiles drag into a free
    /// slot, and the end-turn button.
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
            // In tutorial step 2 the lesson scripts the computer's purchases.
            if (ai != null && zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial != (int)TutorialHelper.TutorialType.Scoring)
                ai.DoPurchasePhase(CurrentGame.Data, zfMonoBehaviourSingleton<MessageManager>.Instance, playerId);
            else if (IsActive(playerId))
            {
                var game = CurrentGame.Data;
                foreach (var seller in game.PlayerOrder.Where(id => id != playerId))
                {
                    var sellerId = seller;
                    var shop = zfMonoBehaviourSingleton<PlayerShopController>.Instance.GetPlayerShop(seller);
                    shop.Setup(game.Players[seller], true);
                    shop.ShowShop().Done(() => shop.ShowPricing(game.Players[sellerId], true).Done(() =>
                    {
                        // Each offered tile can be dragged into a free slot; one the player cannot
                        // afford only shakes.
                        foreach (var offer in shop.GetComponentsInChildren<TilePurchaseController>().Where(o => o.Slot.childCount > 0))
                            offer.Slot.GetChild(0).GetComponent<TileDragController>().SetupPurchase(offer.TileIndex, sellerId, GameLogicController.CanBuy(game, playerId, sellerId, offer.TileIndex), offer);
                    }));
                }
                // The buyer's own board, coins and hand, which on a shared device another may have left.
                zfMonoBehaviourSingleton<MapController>.Instance.SwitchAnimation(game.Players[playerId], "purchase");
                zfMonoBehaviourSingleton<CommerceController>.Instance.UpdateData(game.Players[playerId]);
                // End turn comes on once the hand is there, as a purchase takes its tiles from it.
                zfMonoBehaviourSingleton<TileSlotController>.Instance.SpawnTiles(game.Players[playerId], true).Done(() =>
                {
                    zfMonoBehaviourSingleton<TileSlotController>.Instance.SetupPurchase();
                    zfMonoBehaviourSingleton<EndTurnButton>.Instance.Activate(playerId);
                });
                zfMonoBehaviourSingleton<ActionPromptController>.Instance.ShowActionPrompt(ddNet.Logic.IXS.Model.GamePhase.Purchasing);
                zfMonoBehaviourSingleton<TurnOrderController>.Instance.SetInteraction(true);
            }
            return Resolved();
        }
    }
}
