/*
 * Forwards the player and score to DisplayScoreCommand, with -1 as the region and the line's tile
 * ids.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayScoreForVerticalLineCommand : DisplayScoreCommand
    {
        public DisplayScoreForVerticalLineCommand(Guid playerId, List<int> tileIds, int score) : base(playerId, score, -1, tileIds)
        {
        }
    }
}
