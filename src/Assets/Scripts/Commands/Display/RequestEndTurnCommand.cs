/*
 * Ends a player's turn. In an online game it sends everything MessageManager has queued for the
 * server in one EndTurnSignal and settles with that call; in a local game it resolves at once.
 * Either way it then asks MessageManager to show the end of turn.
 */
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class RequestEndTurnCommand : ICommand
    {
        private EndTurnSignal signal;

        public RequestEndTurnCommand(Guid playerId)
        {
            signal = new EndTurnSignal { GameId = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid };
            this.PlayerId = playerId;
        }

        #region Implementation of ICommand

        public string MessageAsString()
        {
            return string.Empty;
        }

        private Guid PlayerId { get; set; }

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                
                if (!zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().IsLocal)
                {
                    // The queue is copied into a new list before it is cleared, so the signal
                    // keeps the queued requests. The signal is rebuilt here so that it carries the
                    // game id current when the command runs.
                    this.signal = new EndTurnSignal { GameId = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid, Signals = new List<IddNetSignal>(zfMonoBehaviourSingleton<MessageManager>.Instance.QueuedServerMessages) };
                    zfMonoBehaviourSingleton<MessageManager>.Instance.QueuedServerMessages.Clear();
                    MessageManager.GameHub.EndTurn(this.signal).Done(() => def.Resolve()).Fail(() => def.Reject());
                }
                else
                {
                        def.Resolve();
                }
                // Runs right after the send is started, not after the server answers.
                zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayRequestEndTurn(PlayerId, false);
            }
            catch (Exception e)
            {
                def.Reject(e);
            }

            return def.Promise();
        }

        #endregion
    }
}
