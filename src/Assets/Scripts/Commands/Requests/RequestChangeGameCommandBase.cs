/*
 * Base for commands that refresh one game from the server. Execute re-enables animations, asks the
 * game hub for the game by id, lets the subclass adjust it, stores it as the holder's data for
 * that id and has the menu reload it. AdditionalGameSetupStep runs before the game is stored, so a
 * subclass sees and can change the fresh game before the menu does.
 */
using System;
using Assets.Scripts.Commands;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Requests
{
    public abstract class RequestChangeGameCommandBase : ICommand
    {
        private Guid gameid;

        public RequestChangeGameCommandBase(Guid gameid)
        {
            this.gameid = gameid;
        }

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                MainGameScreenManager.Instance.SkipAnimations = false;
                var hub = MessageManager.GameHub;
                // The deferred settles in the reply callback: rejected, with the blocker hidden, when
                // the server call fails or the callback throws.
                hub.Game(new GameSignal {GameId = gameid}).Done((reply =>
                {
                    try
                    {
                        AdditionalGameSetupStep(reply.Game);
                        // The indexer needs gameid to be a key in the holder's Games already;
                        // otherwise it throws, and the catch below hides the blocker and rejects.
                        GameHolderBase<Game, Player, Statistics>.Instance.Games[gameid].Data = reply.Game;
                        MenuScreenManagerBase<Game, Player, Statistics>.Instance.ReloadGame(GameHolderBase<Game, Player, Statistics>.Instance.Games[gameid].Data);
                        LoadingBlockerManager.Instance.HideBlock();
                        def.Resolve();
                    }
                    catch (Exception exception)
                    {
                        LoadingBlockerManager.Instance.HideBlock();
                        def.Reject(exception);
                    }
                })).Fail(() =>
                {
                    LoadingBlockerManager.Instance.HideBlock();
                    def.Reject();
                });
            }
            catch (Exception exception)
            {
                // Only a synchronous failure while starting the request ends up here, and the
                // blocker is not hidden on this path.
                def.Reject(exception);
            }
            return def.Promise();
        }

        protected abstract void AdditionalGameSetupStep(IBaseGameBase game);

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
