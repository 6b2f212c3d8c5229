/*
 * Forwards the farm's score to DisplayScoreCommand, with -1 as the region and the field indexes as
 * its tile list.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayFarmAnimalScoringCommand : DisplayScoreCommand
    {
        public DisplayFarmAnimalScoringCommand(Guid playerId, int scoreforfarm, List<int> fieldindexes) : base(playerId, scoreforfarm, -1, fieldindexes)
        {
        }
    }
}
