using System;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Moves a bought tile from the seller's shop to the buyer and the coins to the seller. Where the
    /// seat on screen is played by the computer, or the shops already show the sale, the sidebar and
    /// shops are only refreshed.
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
            // The sold tile leaves the seller's hand, as a later respawn of it shows.
            zfMonoBehaviourSingleton<DataHolder>.Instance.RemoveTileFromSlot(fromplayerId, pieceId);
            var shops = zfMonoBehaviourSingleton<PlayerShopController>.Instance;
            var active = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer;
            bool onScreen = active == buyingplayerId || active == fromplayerId;
            bool inShop = IsActive(fromplayerId) || shops.GetPlayerShop(fromplayerId).GetTileShop(pieceId) != null;
            if (onScreen && !IsActive(active) || !inShop)
            {
                zfMonoBehaviourSingleton<TurnOrderController>.Instance.UpdateInfos();
                shops.UpdateShops(false);
                return Resolved();
            }
            var def = new Deferred();
            // The active player's bought tile was dragged into the hand already.
            var tileDone = IsActive(buyingplayerId) || shops.GetPlayerShop(buyingplayerId).GetEmptySlot() == null;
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
