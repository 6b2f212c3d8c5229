/*
 * Forwards the player and score to DisplayScoreCommand, with -1 as the region and a one-entry list
 * holding the scored tile.
 */
using System.Collections.Generic;
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayCastleRoadScoreCommand : DisplayScoreCommand
    {
        public DisplayCastleRoadScoreCommand(Guid playerId, int tileId, int score) : base(playerId, score, -1, new List<int> { tileId })
        {
        }
    }
}
