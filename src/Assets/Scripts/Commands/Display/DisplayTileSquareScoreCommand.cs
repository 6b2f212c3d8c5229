/*
 * Forwards the square's four tile ids to DisplayScoreCommand in top-left, top-right, bottom-left,
 * bottom-right order, with -1 as the region.
 */
using System.Collections.Generic;
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayTileSquareScoreCommand : DisplayScoreCommand
    {
        public DisplayTileSquareScoreCommand(Guid playerId, int topleftindex, int toprightindex, int bottomleftindex, int bottomrightindex, int score) : base(playerId, score, -1, new List<int> { topleftindex, toprightindex, bottomleftindex, bottomrightindex })
        {
        }
    }
}
