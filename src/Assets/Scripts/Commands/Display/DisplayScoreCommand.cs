using System;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Base of the scoring callbacks: the points fly from the scoring card being evaluated to the
    /// player, whose score then shows them.
    /// </summary>
    public abstract class DisplayScoreCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int score;

        protected DisplayScoreCommand(Guid playerId, int score)
        {
            this.playerId = playerId;
            this.score = score;
        }

        protected override Promise Show()
        {
            if (score == 0)
                return Resolved();
            return zfMonoBehaviourSingleton<ScoringController>.Instance.GainScoreFromCard(playerId, score);
        }
    }
}
