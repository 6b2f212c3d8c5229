using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Moves a bought tile to the buyer and the coins to the seller; where the seat on screen is played
    /// by the computer, the sidebar and shops are only refreshed.
    /// </summary>
    public class DisplayTilePurchasedCommand : GameDisplayCommand
    {
        private readonly Guid buyingplayerId;
        private readonly Guid fromplayerId;
        private readonly int pieceId;
        private readonly int cost;
        public DisplayTilePurchasedCommand(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost)
        {
            this.buyingplayerId = buyingplayerId;
            this.fromplayerId = fromplayerId;
            this.pieceId = pieceId;
            this.cost = cost;
        }

        protected override Promise Show()
        {
            var active = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer;
            if ((active == buyingplayerId || active == fromplayerId) && !IsActive(active))
            {
                zfMonoBehaviourSingleton<TurnOrderController>.Instance.UpdateInfos();
                zfMonoBehaviourSingleton<PlayerShopController>.Instance.UpdateShops(false);
                return Resolved();
            }
            var def = new Deferred();
            // The active player's bought tile was dragged into the hand already.
            var tileDone = IsActive(buyingplayerId);
            var coinsDone = false;
            if (!tileDone)
            {
                zfMonoBehaviourSingleton<TileAnimationHelper>.Instance.BuyTile(buyingplayerId, fromplayerId, pieceId).Done(() =>
                {
                    tileDone = true;
                    if (coinsDone) def.Resolve();
                });
            }
            zfMonoBehaviourSingleton<TokenAnimationHelper>.Instance.BuyTile(buyingplayerId, fromplayerId, pieceId, cost).Done(() =>
            {
                coinsDone = true;
                if (tileDone) def.Resolve();
            });
            return def.Promise();
        }
    }
}
