/*
 * Plays the game-logic victory callback on the match screen by opening the end-game display.
 */
using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Shows the end of the game with its ranking.
    /// </summary>
    public class DisplayVictoryCommand : GameDisplayCommand
    {
        private readonly List<Guid> scoreorder;
        public DisplayVictoryCommand(List<Guid> scoreorder)
        {
            this.scoreorder = scoreorder;
        }

        protected override Promise Show()
        {
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.DisplayEndGame();
            // Resolves at once, so the next queued command starts without waiting for the end-game
            // screen.
            return Resolved();
        }
    }
}
