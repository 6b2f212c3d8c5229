using System;
using ddNet.Logic.Base.ddNetMessaging;

namespace ddNet.BaseLogic.ddNetMessaging
{
    /// <summary>
    /// Pushed by the server when matchmaking has put this player into a new game.
    /// </summary>
    public class NotifyMatchFoundMessage : ddNetMessageBase
    {
        public Guid GameId { get; set; }
    }
}
