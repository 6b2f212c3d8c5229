using Assets.Scripts.Helpers;
using Assets.Scripts.View;
using Assets.Scripts.View.Screens;
using Assets.Scripts.View.GameView;
using Assets.Scripts.Managers;
using ddNet.BaseLogic.BaseModel;
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;
using ddNet.Logic.Base;
using ddNet.Logic.Base.ddNetMessaging;
using Assets._DDNetSharedScripts.MessageManagerNamespace;
using ddNet.Logic.IXS.Controller;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Second reload base, with hooks for a reload message manager, the AI, building the game from
    /// additional data and showing the end of a game.
    /// </summary>
    public abstract class DisplayReloadGameV2CommandBase<TGame, TPlayer, TStatistics> : global::Assets.Scripts.Commands.ICommand
        where TGame : IBaseGame<TGame, TPlayer, TStatistics>
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
    {
        protected TGame game;
        protected bool isLocal;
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
                // A non-empty queue keeps the index as it is, so a queue that never drains stalls
                // the replay and oncomplete is never called.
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
