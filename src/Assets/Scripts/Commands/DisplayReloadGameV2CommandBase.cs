/*
 * Reloads a game in two phases. Every turn step but the last is applied, off screen, to a freshly
 * rebuilt copy through the subclass's reload handler. Only the last step's actions are replayed on
 * the match screen. Execute builds the copy, hands it to ReloadMessageManager and starts its logic
 * with a dummy message manager while it is still in its starting phase. It then chains screen
 * init, the start animations, StartGame, AI setup and DoReplay. DoReplay paces the live messages
 * behind MessageManager's queues, and its completion shows the reloaded game, and also the end
 * screen if the game has ended.
 */
using ddNet.BaseLogic.BaseModel;
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;
using ddNet.Logic.Base.ddNetMessaging;
using Assets._DDNetSharedScripts.MessageManagerNamespace;
using ddNet.Logic.IXS.Controller;

namespace Assets.Scripts.Commands
{
    public abstract class DisplayReloadGameV2CommandBase<TGame, TPlayer, TStatistics> : global::Assets.Scripts.Commands.ICommand
        where TGame : IBaseGame<TGame, TPlayer, TStatistics>
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
    {
        protected TGame game;
        protected bool isLocal;
        /// <summary>
        /// Its Game is set to the rebuilt copy before the silent replay, so it must be assigned
        /// before Execute runs; if it is null, Execute throws and rejects the promise.
        /// </summary>
        protected ReloadMessageManagerBase<TGame> ReloadMessageManager;
        private DateTime nextturnduetime;

        protected abstract void HandleReloadMessageManagerMessage(ddNetMessageBase action);

        protected abstract TGame CreateGameFromAddtionalData(TGame game);

        protected abstract void StartGame(TGame game);

        protected abstract void AdditonalSetup();

        protected abstract Promise AdditionalStartGameAnimations();

        protected abstract void InitAI(int index);

        protected abstract void DisplayReloadedGame();

        protected abstract void DisplayEndGame();

        public DisplayReloadGameV2CommandBase(TGame game, bool isLocal)
        {
            this.game = game;
            this.isLocal = isLocal;
        }

        public string MessageAsString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Rebuilds the game from its setup, replays all but its last turn step unseen, shows it on the
        /// match screen, starts it there and replays the last turn step through the live message
        /// pipeline; then the game is shown as reloaded, or its end when it has ended.
        /// </summary>
        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // Steps are read from the original game, while all replaying goes to the rebuilt
                // one.
                var steps = ((ddNet.Logic.IXS.Model.Game)(object)game).GetAllTurnSteps();
                var rebuilt = CreateGameFromAddtionalData(game);
                ReloadMessageManager.Game = rebuilt;
                // The logic start comes before any step is applied, and it uses
                // IXSDummyMessageManager rather than the live MessageManager.
                if (((ddNet.Logic.IXS.Model.Game)(object)rebuilt).GamePhase == ddNet.Logic.IXS.Model.GamePhase.MatchterStarts)
                    new GameLogicController().StartGame((ddNet.Logic.IXS.Model.Game)(object)rebuilt, new IXSDummyMessageManager());
                // With five steps, steps 0 to 3 go through HandleReloadMessageManagerMessage and
                // step 4 is replayed live. With one step this loop does not run. With none, Count
                // - 1 is -1, the loop does not run and live is empty, so DoReplay completes at
                // once.
                for (int i = 0; i < steps.Count - 1; i++)
                    foreach (var action in steps[i].Actions)
                        HandleReloadMessageManagerMessage(action);
                var live = steps.Count > 0 ? steps[steps.Count - 1].Actions : new List<ddNetMessageBase>();

                AdditonalSetup();
                var screen = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance;
                screen.Reloading = true;
                screen.gameObject.SetActive(true);
                screen.InitGameScreen(true, false, rebuilt.Id).Done(() => AdditionalStartGameAnimations().Done(() =>
                {
                    // A game left while it was loading is not started.
                    if (zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance.CurrentGameGuid != rebuilt.Id)
                    {
                        def.Resolve();
                        return;
                    }
                    StartGame(rebuilt);
                    var sorted = ((ddNet.Logic.IXS.Model.Game)(object)rebuilt).PlayerGuidsSorted;
                    // Each AI is set up with its seat index, meaning its position in
                    // PlayerGuidsSorted, after StartGame has run on the rebuilt game.
                    foreach (var ai in zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance.Games[rebuilt.Id].AiPlayers)
                        InitAI(sorted.IndexOf(ai));
                    DoReplay(0, live, () =>
                    {
                        DisplayReloadedGame();
                        if (((ddNet.Logic.IXS.Model.Game)(object)rebuilt).MetaGameInfos.GameEnded)
                            DisplayEndGame();
                        def.Resolve();
                    }, DisplayEndGame, rebuilt);
                }));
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
        public void DoReplay(int index, List<ddNetMessageBase> messages, Action oncomplete, Action onEndGame, TGame game)
        {
            if (index == messages.Count)
            {
                oncomplete();
            }
            else
            {
                // Unlike the first version, every message waits 0.1 s, the first one included, and
                // is handled only when MessageManager's queues are empty; otherwise the same index
                // is retried after another 0.1 s. Two messages therefore go no sooner than 0.1 s
                // and 0.2 s.
                Run.After(.1f, () =>
                {
                    if (zfMonoBehaviourSingleton<MessageManager>._.AreQueuesEmpty())
                    {
                        zfMonoBehaviourSingleton<LPManager>.Instance.HandleMessage(messages[index], true);
                        DoReplay(++index, messages, oncomplete, onEndGame, game);
                    }
                    else
                    {
                        DoReplay(index, messages, oncomplete, onEndGame, game);
                    }
                });
            }
        }
    }
}
