/*
 * Refreshes the player's turn-order entry by calling Setup with the player's current game data and
 * false, then resolves at once; the income shown is whatever that game data holds when the command
 * runs.
 */
using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Shows a player's raised income in the sidebar.
    /// </summary>
    public class DisplayPlayerIncomeIncreasedCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int byamount;
        private readonly int newamount;
        public DisplayPlayerIncomeIncreasedCommand(Guid playerId, int byamount, int newamount)
        {
            this.playerId = playerId;
            this.byamount = byamount;
            this.newamount = newamount;
        }

        protected override Promise Show()
        {
            zfMonoBehaviourSingleton<TurnOrderController>.Instance.GetPlayerInfo(playerId).Setup(CurrentGame.Data.Players[playerId], false);
            return Resolved();
        }
    }
}
