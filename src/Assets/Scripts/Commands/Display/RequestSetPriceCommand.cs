/*
 * Requests a seat's prices for the set-price phase. In an online game where that seat is local,
 * the signal is queued for the server to go out with the end of turn. MessageManager shows the
 * prices in every game.
 */
using System;
using System.Collections.Generic;
using ddNet.Logic.IXS.Messages.Signals;
using ddNet.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class RequestSetPriceCommand : ICommand
    {
        private RequestSetPriceSignal signal;

        public RequestSetPriceCommand(Guid playerId, List<int> prices)
        {
            signal = new RequestSetPriceSignal { GameId = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid };
            this.PlayerId = playerId;
            this.Prices = prices;
            signal.PlayerId = playerId;
            // The signal and Prices hold the same list object, so changes made to its contents
            // after this point show up in both.
            signal.Prices = prices;
        }

        #region Implementation of ICommand

        public Guid PlayerId { get; set; }
        public List<int> Prices { get; set; }

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();

                if (!data.IsLocal && data.LocalPlayers.Contains(PlayerId))
                {
                    zfMonoBehaviourSingleton<MessageManager>.Instance.QueuedServerMessages.Add(this.signal);
                }
                // Resolves without waiting for the server, which only gets the signal at the end
                // of the turn.
                def.Resolve();
                zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayRequestSetPrice(PlayerId, Prices, false);
            }
            catch (Exception e)
            {
                def.Reject(e);
            }

            return def.Promise();
        }
        #region Implementation of IMessageSender

        public string MessageAsString()
        {
            return string.Empty;
        }

        #endregion

        #endregion
    }
}
