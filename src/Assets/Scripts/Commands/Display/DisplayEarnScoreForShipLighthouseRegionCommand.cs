/*
 * Forwards the player, score and region id of a ship-lighthouse region score to
 * DisplayScoreCommand.
 */
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayEarnScoreForShipLighthouseRegionCommand : DisplayScoreCommand
    {
        public DisplayEarnScoreForShipLighthouseRegionCommand(Guid playerId, int regionId, int score) : base(playerId, score, regionId)
        {
        }
    }
}
