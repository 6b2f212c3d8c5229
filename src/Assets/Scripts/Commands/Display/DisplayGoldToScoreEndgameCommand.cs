using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayGoldToScoreEndgameCommand : DisplayScoreCommand
    {
        public DisplayGoldToScoreEndgameCommand(Guid playerId, int score) : base(playerId, score)
        {
        }
    }
}
