using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Base of the scoring callbacks: when the scoring player's board is on screen, the scored
    /// region or tiles light up and the points fly from there; otherwise they fly from the scoring
    /// card being evaluated. Either way the player's score then shows them.
    /// </summary>
    public abstract class DisplayScoreCommand : GameDisplayCommand
    {
        private const float Zoom = 0.6f;

        private readonly Guid playerId;
        private readonly int score;
        private readonly int regionId;
        private readonly List<int> tileIds;

        protected DisplayScoreCommand(Guid playerId, int score, int regionId = -1, List<int> tileIds = null)
        {
            this.playerId = playerId;
            this.score = score;
            this.regionId = regionId;
            this.tileIds = tileIds;
        }

        protected override Promise Show()
        {
            if (score == 0)
                return Resolved();
            var map = zfMonoBehaviourSingleton<MapController>.Instance;
            if (map.ViewPlayer == playerId && regionId >= 0)
                return map.HighlightRegion(playerId, CurrentGame.Data.Players[playerId].Regions[regionId], score, Zoom);
            if (map.ViewPlayer == playerId && tileIds != null)
                return map.HighlightTiles(playerId, tileIds, score, Zoom);
            return zfMonoBehaviourSingleton<ScoringController>.Instance.GainScoreFromCard(playerId, score);
        }
    }
}
