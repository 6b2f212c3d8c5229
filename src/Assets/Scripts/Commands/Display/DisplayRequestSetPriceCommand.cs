/*
 * Passes the player's list of prices to GameLogicController together with the current game data
 * and the MessageManager instance, and resolves at once without checking the result or waiting on
 * any display.
 */
using System;
using System.Collections.Generic;
using ddNet.Logic.IXS.Controller;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Sets a player's tile prices in the game's rules.
    /// </summary>
    public class DisplayRequestSetPriceCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly List<int> prices;
        public DisplayRequestSetPriceCommand(Guid playerId, List<int> prices)
        {
            this.playerId = playerId;
            this.prices = prices;
        }

        protected override Promise Show()
        {
            GameLogicController.RequestSetPrice(CurrentGame.Data, playerId, zfMonoBehaviourSingleton<MessageManager>.Instance, prices);
            return Resolved();
        }
    }
}
