using System;
using ddNet.Logic.Base.ddNetMessaging;

namespace ddNet.BaseLogic.ddNetMessaging
{
    /// <summary>The server started an online game with this account in it (a match was found or all invited players accepted).</summary>
    public class NotifyGameCreatedMessage : ddNetMessageBase
    {
        public Guid GameId { get; set; }
        public string GamePrefix { get; set; }
    }
}
