namespace ddNet.BaseLogic.ddNetMessaging.Signals.Matchmaking
{
    public class JoinQueueSignal : ddNetBaseSignal<JoinQueueSignal>
    {
        /// <summary>How many ranked games the player asks for.</summary>
        public int GameRequestCount { get; set; }
    }

    public class CancelMatchMakingSignal : ddNetBaseSignal<CancelMatchMakingSignal>
    {
        public string GamePrefix { get; set; }
    }

    public class MatchMakingQueueRequest
    {
        public string GamePrefix { get; set; }
        /// <summary>The ranked games still asked for; 0 when the player is not queued.</summary>
        public int RequestedGamesCount { get; set; }
    }

    public class MatchMakingRequestInfoSignal : ddNetBaseSignal<MatchMakingRequestInfoSignal>
    {
        public MatchMakingQueueRequest MatchMakingQueueRequest { get; set; } = new MatchMakingQueueRequest();
    }
}
