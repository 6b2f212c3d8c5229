/*
 * Has only plain settable properties and checks none of the values, so the players, scoring tiles
 * and seed arrive exactly as the creator supplied them.
 */
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;

namespace ddNet.Logic.IXS.Model
{
    /// <summary>
    /// The setup a game is created from (GameLogicController.CreateNewGame's arguments).
    /// </summary>
    public class IXSAdditionalData : IAdditionalGameData
    {
        public GameType GameType { get; set; }
        public Guid GameId { get; set; }
        public int TurnTimeInMinutes { get; set; }
        public List<PlayerIdNamePic> SortedPlayerNamePairs { get; set; }
        public bool Wanderer { get; set; }
        public List<int> ScoringTiles { get; set; }
        public int RandomSeed { get; set; }
        public bool AsyncAIPriceing { get; set; }
        public bool AsyncAIConstruction { get; set; }
        /// <summary>
        /// Starts empty rather than null and is keyed by player id.
        /// </summary>
        public Dictionary<Guid, long> PlayerDueTimes { get; set; } = new Dictionary<Guid, long>();
    }
}
