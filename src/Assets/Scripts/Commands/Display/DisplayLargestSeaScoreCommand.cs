/*
 * Shows a largest-sea score through the scoring base, highlighting that region when its board is
 * shown.
 */
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayLargestSeaScoreCommand : DisplayScoreCommand
    {
        /// <summary>
        /// The base takes score before regionId, so the order swaps here; zero shows nothing.
        /// </summary>
        public DisplayLargestSeaScoreCommand(Guid playerId, int regionId, int score) : base(playerId, score, regionId)
        {
        }
    }
}
