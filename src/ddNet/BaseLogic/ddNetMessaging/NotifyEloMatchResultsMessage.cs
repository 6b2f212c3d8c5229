using System;
using System.Collections.Generic;
using ddNet.BaseLogic.Mechanics.ELO_Rating;
using ddNet.Logic.Base.ddNetMessaging;

namespace ddNet.BaseLogic.ddNetMessaging
{
    /// <summary>The server scored a finished ranked game: each seat's rating before and after, and its rank.</summary>
    public class NotifyEloMatchResultsMessage : ddNetMessageBase
    {
        public Guid GameId { get; set; }
        public List<ELOMatchResult> EloMatchResults { get; set; }
    }
}
