using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets._DDNetLibs.Net.SignalRHubs;
using Assets.Scripts.Commands;
using Assets.Scripts.Commands.Displays;
using Assets.Scripts.Commands.Requests;
using _DDNetSharedScripts.Commands.Interactions;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using _DDNetLibs;

namespace _DDNetSharedScripts.MessageManagerNamespace
{
    /// <summary>
    /// Runs the game's commands in three queues: what is displayed, what the player is asked, and
    /// what is requested from the logic or the server. In each queue a command starts only when
    /// the one before it has settled, and no command starts before one queued earlier in another
    /// queue, so the moves reach the game in the order they came. What a move (an interaction)
    /// queues while it runs, its displays, counts as queued right after it, before the next move.
    /// </summary>
    public abstract class ClientMessageManagerBase<TGame, TPlayer, TStatistics, TSelf> : zfMonoBehaviourSingleton<TSelf>
        where TGame : IBaseGame<TGame, TPlayer, TStatistics>
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
        where TSelf : ClientMessageManagerBase<TGame, TPlayer, TStatistics, TSelf>
    {
        private class CommandQueue
        {
            private readonly Queue<KeyValuePair<double, ICommand>> commands = new Queue<KeyValuePair<double, ICommand>>();
            private bool running;
            private static long queued;
            private static double? move;
            private static int moveDisplays;
            public CommandQueue[] All;
            public bool Moves;

            public bool IsEmpty
            {
                get { return !running && commands.Count == 0; }
            }

            public void Add(ICommand command)
            {
                commands.Enqueue(new KeyValuePair<double, ICommand>(move.HasValue ? move.Value + ++moveDisplays * 1e-9 : queued++, command));
                if (!running)
                    Next();
            }

            public void Clear()
            {
                commands.Clear();
                running = false;
            }

            private void Next()
            {
                if (commands.Count == 0 || All.Any(q => q.commands.Count > 0 && q.commands.Peek().Key < commands.Peek().Key))
                {
                    running = false;
                    return;
                }
                running = true;
                var outer = move;
                move = Moves ? commands.Peek().Key : move;
                var command = commands.Dequeue().Value;
                try
                {
                    command.Execute().Done(() => Next()).Fail(e =>
                    {
                        if (e != null)
                            Db.LogException(command.GetType().Name + " " + command.MessageAsString(), e);
                        Next();
                    });
                }
                catch (Exception e)
                {
                    Db.LogException(command.GetType().Name + " " + command.MessageAsString(), e);
                    Next();
                }
                move = outer;
                // The queues this command held back may go on, now that it has started.
                foreach (var other in All.Where(q => !q.running))
                    other.Next();
            }
        }

        private readonly CommandQueue displayQueue = new CommandQueue();
        private readonly CommandQueue interactionQueue = new CommandQueue();
        private readonly CommandQueue requestQueue = new CommandQueue();

        protected ClientMessageManagerBase()
        {
            displayQueue.All = interactionQueue.All = requestQueue.All = new[] { displayQueue, interactionQueue, requestQueue };
            interactionQueue.Moves = true;
        }

        /// <summary>Moves of an online turn, sent together when the turn ends.</summary>
        public List<IddNetSignal> QueuedServerMessages = new List<IddNetSignal>();

        public List<string> consoleMessages = new List<string>();

        public Assembly GameAssembly { get; set; }

        private void Start()
        {
            SetSpecificGameReferences();
            RegisterListeners();
        }

        public abstract IGameHubBase GetGameHub();

        protected abstract void SetSpecificGameReferences();

        protected abstract void RegisterListeners();

        public abstract void DisplayEndGameBecauseOfDueTime(int winnerid, Guid gameid, bool priority);

        protected void TryDisplay(ICommand command)
        {
            displayQueue.Add(command);
        }

        protected void TryInteraction(ICommand command)
        {
            interactionQueue.Add(command);
        }

        protected void TryRequest(ICommand command)
        {
            requestQueue.Add(command);
        }

        public bool AreQueuesEmpty()
        {
            return displayQueue.IsEmpty && interactionQueue.IsEmpty && requestQueue.IsEmpty;
        }

        public void EmptyQueues()
        {
            displayQueue.Clear();
            interactionQueue.Clear();
            requestQueue.Clear();
        }

        /// <summary>
        /// Leaves the game at once, whatever is still queued: the loading fade covers the moves that
        /// go on playing, and its callback empties the queues.
        /// </summary>
        public void RequestBackToMenu(bool toRunning = false)
        {
            new RequestBackToMenuCommand(toRunning).Execute().Fail(e => Db.LogException("RequestBackToMenuCommand", e));
        }

        public void RequestSurrenderAction(Guid playerId, Guid gameId)
        {
            TryRequest(new RequestSurrenderCommand(playerId, gameId));
        }

        public void DisplaySurrender(Guid surrenderId, Guid gameId)
        {
            TryDisplay(new DisplaySurrenderCommand(surrenderId, gameId));
        }

        public void RequestChangeGame(Guid gameId)
        {
            TryRequest(new RequestChangeGameCommand(gameId));
        }

        public void DisplayReplayGame(GameReplayData data)
        {
            TryDisplay(new DisplayReplayGameCommand(data));
        }

        /// <summary>
        /// Keeps a game as a local game with every seat a person plays on this device (the
        /// computer plays its AI seats), and opens it.
        /// </summary>
        public void AddLocalGameForDebugging(TGame game)
        {
            zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance.Games[game.Id] = new GameData<TGame, TPlayer, TStatistics>
            {
                Data = game,
                IsLocal = true,
                AiPlayers = new List<Guid>(),
                LocalPlayers = game.Players.Keys.Where(id => !game.Players[id].IsAI).ToList()
            };
            zfMonoBehaviourSingleton<MenuScreenManagerBase<TGame, TPlayer, TStatistics>>.Instance.ReloadGame(game);
        }

        /// <summary>Loads the scene anew, as the app does when it starts.</summary>
        public void RestartApp()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        /// <summary>
        /// The replay's next step runs a tenth of a second later beside the queues: it waits for them
        /// to empty and would never see them so from inside one, nor re-queue itself in the same frame.
        /// </summary>
        public void InteractionAdvanceReplay()
        {
            Run.After(.1f, () => new InteractionAdvanceReplayCommand().Execute().Fail(e => Db.LogException("InteractionAdvanceReplayCommand", e)));
        }
    }
}
