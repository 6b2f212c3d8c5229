/*
 * Signal bodies for placement, purchase and price requests. They carry the same values as the
 * matching messages, except that the purchase calls the tile PieceId and names the players
 * BuyingplayerId and FromplayerId, as DisplayTilePurchased does.
 */
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.ddNetMessaging.Signals;

namespace ddNet.Logic.IXS.Messages.Signals
{
    public class RequestCompletePlacementSignal : IddNetSignal
    {
        public Guid GameId { get; set; }
        public Guid PlayerId { get; set; }
        public int TileId { get; set; }
        public int XPos { get; set; }
        public int YPos { get; set; }
        public int Orientation { get; set; }
    }

    public class RequestPurchaseSignal : IddNetSignal
    {
        public Guid GameId { get; set; }
        public int PieceId { get; set; }
        public Guid BuyingplayerId { get; set; }
        public Guid FromplayerId { get; set; }
    }

    public class RequestSetPriceSignal : IddNetSignal
    {
        public Guid GameId { get; set; }
        public Guid PlayerId { get; set; }
        public List<int> Prices { get; set; }
    }
}
