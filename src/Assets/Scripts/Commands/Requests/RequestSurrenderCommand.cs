using System;
using Assets.Scripts.Commands;
using ddNet.BaseLogic.ddNetMessaging.Signals;

namespace Assets.Scripts.Commands.Requests
{
    /// <summary>
    /// Surrenders a game. Server games are surrendered and then archived, while local games are
    /// only shown as surrendered.
    /// </summary>
    public class RequestSurrenderCommand : ICommand
    {
        private Guid surrenderid;
        private Guid gameId;
        private GuidSignal signal = new GuidSignal();

        public RequestSurrenderCommand(Guid surrenderid, Guid gameid)
        {
            this.surrenderid = surrenderid;
            gameId = gameid;
            signal.Guid = gameid;
        }

        #region ICommand Members

        public Promises.Promise<Exception> Execute()
        {
            var deferred = new Promises.Deferred<Exception>();
            try
            {
                // Unknown ids are treated as online games and sent to the server.
                if (!GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>
                                                .Instance.Games.ContainsKey(gameId) ||
                    !GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>
                                                .Instance.Games[gameId].IsLocal)
                {
                    // Archiving and the turn count refresh wait for the surrender reply, so the
                    // count excludes this game.
                    MessageManager.GameHub.SurrenderGame(signal).Done(()=>
                    {
                        MessageManager.GameHub.ArchiveGame(signal);
                        _DDNetSharedScripts.Helpers.NetHelpers.CheckForOpenGamesWhereItIsMyTurn();
                    });


                    // Resolves right away without waiting for the server.
                    deferred.Resolve();
                }
                else
                {
                    deferred.Resolve();
                }
                // The surrender is displayed for both local and online games, before the server
                // answers.
                MessageManager.Instance.DisplaySurrender(surrenderid, gameId);
            }
            catch (Exception exception)
            {
                deferred.Reject(exception);
            }
            return deferred.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }

        #endregion
    }
}
