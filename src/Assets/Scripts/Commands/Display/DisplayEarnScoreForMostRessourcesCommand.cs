/*
 * Forwards only the player and score to DisplayScoreCommand; the rank is not passed on.
 */
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayEarnScoreForMostRessourcesCommand : DisplayScoreCommand
    {
        public DisplayEarnScoreForMostRessourcesCommand(Guid playerId, int rank, int score) : base(playerId, score)
        {
        }
    }
}
