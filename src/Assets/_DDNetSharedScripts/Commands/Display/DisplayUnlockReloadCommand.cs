using Assets.Scripts.Commands;
using Promises;
using System;

namespace Assets._DDNetSharedScripts.Commands.Display
{
    /// <summary>
    /// Ends a reload: sets the awaited player's due time, clears the Reloading flag and may run a
    /// follow-up display action.
    /// </summary>
    public class DisplayUnlockReloadCommand : ICommand
    {
        private DateTime timeleft;
        private Action displayAction;

        public DisplayUnlockReloadCommand(Action displayAction, DateTime timeleft)
        {
            this.displayAction = displayAction;
            this.timeleft = timeleft;
        }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new();
            var currentgame = zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.GetCurrentGameData();
            if (currentgame != null)
            {
                // Beta session game types keep their stored due time; every other type gets the
                // given time for the first awaited player, which must exist.
                if (!(currentgame.Data.MetaGameInfos.GameType is ddNet.BaseLogic.BaseModel.GameType.BetaSessionGame or ddNet.BaseLogic.BaseModel.GameType.BetaStartSessionGame))
                    currentgame.Data.MetaGameInfos.PlayerDueTimes[currentgame.Data.AwaitingInputFromPlayers[0]] = timeleft; //This is a little hack to be able to surrrender a game that was just joined and therefore upcoming additionaltime wasnt recalculated yet.
                
                // Reloading is cleared even when the display action is skipped.
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading = false;

                if (zfMonoBehaviourSingleton<MessageManager>.Instance.AreQueuesEmpty() && displayAction != null) //if the queues are empty then we are ok to continue.
                {
                    displayAction();
                }
            }

            // This command always resolves and never rejects; an exception here leaves Execute
            // without returning a promise.
            def.Resolve();
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
