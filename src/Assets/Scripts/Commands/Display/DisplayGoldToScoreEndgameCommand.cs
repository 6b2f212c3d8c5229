/*
 * Turns the score into coin animations one after another: Show creates a deferred, and TurnCoins
 * spawns one gold token on the movement layer, animates it and calls itself with one fewer coin
 * when that animation is done.
 */
using System;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// At the end of the game the player's gold turns into points, one coin a point.
    /// </summary>
    public class DisplayGoldToScoreEndgameCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int score;

        public DisplayGoldToScoreEndgameCommand(Guid playerId, int score)
        {
            this.playerId = playerId;
            this.score = score;
        }

        protected override Promise Show()
        {
            var def = new Deferred();
            TurnCoins(score, def);
            return def.Promise();
        }

        private void TurnCoins(int left, Deferred def)
        {
            // The deferred resolves here, after the last coin: a score of 3 plays three animations
            // in sequence and resolves on the fourth call, and a score of 0 resolves straight away
            // with no token.
            if (left == 0)
            {
                def.Resolve();
                return;
            }
            var token = TrashMan.spawn(Prefabholder.Instance.GetGoldToken());
            token.transform.SetParent(Assets.Scripts.Shared.MovementLayerManager.Instance.transform);
            zfMonoBehaviourSingleton<TokenAnimationHelper>.Instance.TurnGoldToScore(playerId, token).Done(() => TurnCoins(left - 1, def));
        }
    }
}
