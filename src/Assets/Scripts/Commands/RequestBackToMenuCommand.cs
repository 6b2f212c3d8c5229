/*
 * A command that leaves the game screen. It re-enables screen animations, hides the loading
 * blocker and ends the game through MainGameScreenManager, handing toRunning on to EndGame.
 */
using System;
using Assets.Scripts.Commands;

namespace Assets.Scripts.Commands
{
    public class RequestBackToMenuCommand : ICommand
    {
        private bool toRunning;

        public RequestBackToMenuCommand(bool toRunning)
        {
            this.toRunning = toRunning;
        }

        #region ICommand Members

        public Promises.Promise<Exception> Execute()
        {
            var deferred = new Promises.Deferred<Exception>();
            try
            {
                MainGameScreenManager.Instance.SkipAnimations = false;
                LoadingBlockerManager.Instance.HideBlock();
                MainGameScreenManager.Instance.EndGame(toRunning);

                // The promise settles synchronously: it resolves after the three calls, or it
                // rejects with the exception if one of them throws, which leaves the later steps
                // undone.
                deferred.Resolve();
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
