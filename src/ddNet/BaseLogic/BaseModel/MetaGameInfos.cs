using System;
using System.Collections.Generic;

namespace ddNet.BaseLogic.BaseModel
{
    /// <summary>
    /// What the server keeps about a game besides its rules state: type, times and outcome.
    /// </summary>
    public class MetaGameInfos
    {
        public GameType GameType { get; set; }
        public bool GameEnded { get; set; }
        public Guid WinnerId { get; set; }
        public DateTime GameStartDate { get; set; }
        public DateTime NextTurnDueTime { get; set; }
        public TimeSpan TimeForTurn { get; set; }
        public TimeSpan AdditionalTimePerTurn { get; set; }
        public Dictionary<Guid, DateTime> PlayerDueTimes { get; set; } = new Dictionary<Guid, DateTime>();
        public Dictionary<Guid, TimeSpan> PlayerTurnTimeQuotas { get; set; } = new Dictionary<Guid, TimeSpan>();
    }
}
