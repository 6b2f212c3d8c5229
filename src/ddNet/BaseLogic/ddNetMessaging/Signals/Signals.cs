using System;
using System.Collections.Generic;

namespace ddNet.BaseLogic.ddNetMessaging.Signals
{
    public class EmptySignal : ddNetBaseSignal<EmptySignal>
    {
    }

    public class GuidSignal : ddNetBaseSignal<GuidSignal>
    {
        public Guid Guid { get; set; }

        public GuidSignal()
        {
        }

        public GuidSignal(Guid guid)
        {
            Guid = guid;
        }
    }

    /// <summary>
    /// The moves a player queued during a turn, sent together when the turn ends.
    /// </summary>
    public class EndTurnSignal : ddNetBaseSignal<EndTurnSignal>
    {
        public Guid GameId { get; set; }
        public List<IddNetSignal> Signals { get; set; }
    }
}
