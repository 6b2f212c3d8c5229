/*
 * An account's ranking points after a match, its points before the match, and its rank name.
 */
using System;

namespace ddNet.BaseLogic.Mechanics.ELO_Rating
{
    public class ELOMatchResult
    {
        public Guid AccountId { get; set; }
        public int RankingPoints { get; set; }
        public int RankingPointsOld { get; set; }
        public string RankName { get; set; }
    }
}
