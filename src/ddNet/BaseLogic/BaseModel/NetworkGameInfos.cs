/*
 * Game information carried over the network: a version, the players' ids (an empty list by
 * default), extra game data and Elo results.
 */
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.Mechanics.ELO_Rating;

namespace ddNet.BaseLogic.BaseModel
{
    public class NetworkGameInfos
    {
        public int Version { get; set; }
        public List<Guid> PlayerIds { get; set; } = new List<Guid>();
        public IAdditionalGameData AdditionalGameData { get; set; }
        public List<ELOMatchResult> EloMatchResults { get; set; }
    }
}
