/*
 * Requests that one player buy a piece from another. In an online game the signal is queued for
 * the server only when the buying seat is local, to be sent with the end of turn by
 * RequestEndTurnCommand. The purchase is shown through MessageManager in every game.
 */
using System;
using ddNet.Logic.IXS.Messages.Signals;
using ddNet.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class RequestPurchaseCommand : ICommand
    {
        private RequestPurchaseSignal signal;

        /// <summary>
        /// The signal gets the game id current at construction and the same three values as the
        /// properties; later property changes reach only the display.
        /// </summary>
        public RequestPurchaseCommand(Guid buyingplayerId, Guid fromplayerId, int pieceId)
        {
            signal = new RequestPurchaseSignal { GameId = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid };
            this.BuyingplayerId = buyingplayerId;
            this.FromplayerId = fromplayerId;
            this.PieceId = pieceId;
            signal.PieceId = pieceId;
            signal.BuyingplayerId = buyingplayerId;
            signal.FromplayerId = fromplayerId;
        }

        #region Implementation of ICommand

        public Guid BuyingplayerId { get; set; }
        public Guid FromplayerId { get; set; }
        public int PieceId { get; set; }

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();

                // Only the buyer decides whether to queue; whether the seller is local plays no
                // part.
                if (!data.IsLocal && data.LocalPlayers.Contains(BuyingplayerId))
                {
                    zfMonoBehaviourSingleton<MessageManager>.Instance.QueuedServerMessages.Add(this.signal);
                }
                def.Resolve();
                zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayRequestPurchase(BuyingplayerId, FromplayerId, PieceId, false);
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
