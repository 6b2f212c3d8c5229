/*
 * Replay record of one finished game: its players keyed by id with name, picture and Elo, their
 * turn order, start and end times, a version and the list of turn steps.
 */
using System;
using System.Collections.Generic;

namespace ddNet.BaseLogic.BaseModel
{
    public class GameReplayData
    {
        public Guid GameId { get; set; }
        public Dictionary<Guid, ReplayPlayerInfo> PlayerDict { get; set; }
        public List<Guid> PlayerOrder { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }
        public DateTime GameStartTime { get; set; }
        public DateTime GameEndTime { get; set; }
        public int Version { get; set; }
        public List<TurnStep> TurnSteps { get; set; }
    }

    public class ReplayPlayerInfo
    {
        public string Name { get; set; }
        public string ProfilePic { get; set; }
        public int Elo { get; set; }
    }
}
