/*
 * Forwards the player, score and region id of a brochs-on-mountains score to DisplayScoreCommand.
 */
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayBrochsOnMountainsScoreCommand : DisplayScoreCommand
    {
        public DisplayBrochsOnMountainsScoreCommand(Guid playerId, int regionId, int score) : base(playerId, score, regionId)
        {
        }
    }
}
