/*
 * Reloads a game onto the match screen by replaying its recorded moves. Execute checks
 * CheckIfReloading, resets the game through SetToPreviousState and flattens the actions of every
 * turn step into one ordered list. It then chains screen init, the start animations and DoReplay,
 * and DoReplay's completion shows the reloaded game and resolves the promise. DoReplay passes each
 * message to LPManager only once MessageManager's queues are empty, so one replayed move is
 * displayed before the next is handled.
 */
using ddNet.BaseLogic.BaseModel;
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Commands
{
    public abstract class DisplayReloadGameCommandBase<TGame, TPlayer, TStatistics> : global::Assets.Scripts.Commands.ICommand
        where TGame : IBaseGame<TGame, TPlayer, TStatistics>
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
    {
        protected TGame game;
        protected bool isLocal;

        protected abstract void AdditonalSetup();

        protected abstract void DisplayReloadedGame();

        protected abstract Promise AdditionalStartGameAnimations();

        protected abstract bool SetToPreviousState();

        /// <summary>
        /// Returning true makes Execute resolve at once without touching the screen or the game.
        /// </summary>
        protected abstract bool CheckIfReloading();

        public DisplayReloadGameCommandBase(TGame game, bool isLocal)
        {
            this.game = game;
            this.isLocal = isLocal;
        }

        public string MessageAsString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Unless a reload runs already: drops an unsent move, sets the game up from its start on the
        /// match screen and replays every recorded move on it through the live message pipeline,
        /// then shows it as reloaded.
        /// </summary>
        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            // Only the synchronous part runs inside this try, so an exception thrown later inside
            // the Done callbacks does not reach this catch.
            try
            {
                if (CheckIfReloading())
                {
                    def.Resolve();
                    return def.Promise();
                }
                SetToPreviousState();
                // Actions are taken step by step in recorded order, so the list keeps the move
                // order across turn steps. If game is not the IXS Game, the cast throws and the
                // promise is rejected.
                var messages = ((ddNet.Logic.IXS.Model.Game)(object)game).GetAllTurnSteps().SelectMany(step => step.Actions).ToList();
                AdditonalSetup();
                var screen = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance;
                screen.Reloading = true;
                screen.gameObject.SetActive(true);
                screen.InitGameScreen(true, false, game.Id).Done(() => AdditionalStartGameAnimations().Done(() =>
                    DoReplay(0, messages, () =>
                    {
                        DisplayReloadedGame();
                        def.Resolve();
                    })));
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

        /// <summary>
        /// Replays the messages from the given index on, one after another, then calls oncomplete.
        /// </summary>
        public void DoReplay(int index, List<ddNet.Logic.Base.ddNetMessaging.ddNetMessageBase> messages, Action oncomplete)
        {
            // This is checked before the index-0 case, so an empty list completes at once without
            // reading messages[0].
            if (index == messages.Count)
            {
                oncomplete();
            }
            else if (index == 0)//initial display happens at the start of reload
            {
                zfMonoBehaviourSingleton<LPManager>.Instance.HandleMessage(messages[index], true);
                DoReplay(++index, messages, oncomplete);
            }
            else
            {
                // Each later message waits 0.6 s and is handled only when the queues are empty;
                // otherwise the same index is retried after another 0.6 s. With three messages,
                // message 0 goes at once, message 1 no sooner than 0.6 s and message 2 no sooner
                // than 1.2 s.
                Run.After(.6f, () =>
                {
                    if (zfMonoBehaviourSingleton<MessageManager>._.AreQueuesEmpty())
                    {
                        zfMonoBehaviourSingleton<LPManager>.Instance.HandleMessage(messages[index], true);
                        DoReplay(++index, messages, oncomplete);
                    }
                    else
                    {
                        DoReplay(index, messages, oncomplete);
                    }
                });
            }
        }
    }
}
