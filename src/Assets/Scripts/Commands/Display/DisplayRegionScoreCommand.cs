/*
 * Forwards the player, score and region id to DisplayScoreCommand.
 */
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayRegionScoreCommand : DisplayScoreCommand
    {
        public DisplayRegionScoreCommand(Guid playerId, int regionId, int score) : base(playerId, score, regionId)
        {
        }
    }
}
