/*
 * Forwards only the player and score to DisplayScoreCommand, with no region or tile list.
 */
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayBroochFarmLighthouseSetScoreCommand : DisplayScoreCommand
    {
        public DisplayBroochFarmLighthouseSetScoreCommand(Guid playerId, int score) : base(playerId, score)
        {
        }
    }
}
