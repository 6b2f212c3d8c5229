/*
 * Spawns one gold token from the TrashMan pool, labels it with the round's total income and
 * animates it to the player through TokenAnimationHelper.
 */
using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Flies the round's income as a coin to the player.
    /// </summary>
    public class DisplayIncomeCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int totalincome;
        private readonly int newgold;
        public DisplayIncomeCommand(Guid playerId, int totalincome, int newgold)
        {
            this.playerId = playerId;
            this.totalincome = totalincome;
            this.newgold = newgold;
        }

        protected override Promise Show()
        {
            var token = TrashMan.spawn(Prefabholder.Instance.GetGoldToken());
            // The token is parented to the movement layer so it can fly across the screen during
            // the animation.
            token.transform.SetParent(Assets.Scripts.Shared.MovementLayerManager.Instance.transform);
            // Adding string.Empty turns the number into the label text, so an income of 4 shows
            // "4".
            token.GetComponentInChildren<UnityEngine.UI.Text>().text = totalincome + string.Empty;
            // Returning GainIncome's promise makes the command last as long as the animation.
            return zfMonoBehaviourSingleton<TokenAnimationHelper>.Instance.GainIncome(playerId, totalincome, token, false);
        }
    }
}
