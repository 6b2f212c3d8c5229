/*
 * Message bodies for the game's moves and notices; each names its game by GameId and its player by
 * PlayerId.
 */
using System;
using System.Collections.Generic;
using ddNet.Logic.Base.ddNetMessaging;

namespace ddNet.Logic.IXS.Messages.Messages
{
    /// <summary>
    /// Carries the arguments of IIXSMessageManager.RequestPlaceTile: a tile id, board coordinates
    /// and an orientation, which Fits accepts only from 0 to 3.
    /// </summary>
    public class RequestPlaceTileMessage : ddNetMessageBase
    {
        public Guid GameId { get; set; }
        public Guid PlayerId { get; set; }
        public int TileId { get; set; }
        public int XPos { get; set; }
        public int YPos { get; set; }
        public int Orientation { get; set; }
    }

    public class RequestPurchaseMessage : ddNetMessageBase
    {
        public Guid GameId { get; set; }
        public Guid PlayerId { get; set; }
        public Guid FromPlayer { get; set; }
        /// <summary>The id of the tile bought.</summary>
        public int TileIndex { get; set; }
    }

    /// <summary>
    /// Prices holds the list given to RequestSetPrice, in the length and order the sender chose.
    /// </summary>
    public class RequestSetPriceMessage : ddNetMessageBase
    {
        public Guid GameId { get; set; }
        public Guid PlayerId { get; set; }
        public List<int> Prices { get; set; }
    }

    public class NotifyAiTakeOverMessage : ddNetMessageBase
    {
        public Guid GameId { get; set; }
        public Guid PlayerId { get; set; }
    }

    public class NotifyEndTurnMessage : ddNetMessageBase
    {
        public Guid GameId { get; set; }
        public Guid PlayerId { get; set; }
    }
}
