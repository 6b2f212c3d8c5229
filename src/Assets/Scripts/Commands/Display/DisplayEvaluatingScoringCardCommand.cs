/*
 * Selects the scoring card at the given index in ScoringController, then switches the highlight
 * display on, and resolves at once; the two calls run in that order, choosing the card before
 * showing the highlight.
 */
using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Highlights the scoring card being evaluated.
    /// </summary>
    public class DisplayEvaluatingScoringCardCommand : GameDisplayCommand
    {
        private readonly int scoringcardIndex;
        public DisplayEvaluatingScoringCardCommand(int scoringcardIndex)
        {
            this.scoringcardIndex = scoringcardIndex;
        }

        protected override Promise Show()
        {
            zfMonoBehaviourSingleton<ScoringController>.Instance.HighlightScoringCard(scoringcardIndex);
            zfMonoBehaviourSingleton<ScoringController>.Instance.ShowHighlight(true);
            return Resolved();
        }
    }
}
