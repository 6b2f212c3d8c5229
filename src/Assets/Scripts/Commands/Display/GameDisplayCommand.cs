using System;
using ddNet.Logic.IXS.Model;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Base of the commands that show a game-logic callback: Show plays it on the match screen and
    /// the command settles when its promise does.
    /// </summary>
    public abstract class GameDisplayCommand : ICommand
    {
        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                Show().Done(() => def.Resolve());
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

        protected abstract Promise Show();

        public string MessageAsString()
        {
            return GetType().Name;
        }

        protected static GameData<Game, Player, Statistics> CurrentGame
        {
            get { return zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData(); }
        }

        /// <summary>
        /// True for the seat on screen when a person plays it here; its hand and coins are on the
        /// commerce panel. A seat the computer plays, even on screen (one it took over or that dropped
        /// out), shows only in the sidebar; so does every seat once the game is left.
        /// </summary>
        public static bool IsActive(Guid playerId)
        {
            return zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer == playerId && CurrentGame != null && CurrentGame.LocalPlayers.Contains(playerId)
                && !CurrentGame.Data.Players[playerId].IsAI && !CurrentGame.Data.Players[playerId].DroppedOut;
        }

        /// <summary>
        /// The AI of a seat that the computer plays: an AI seat of a local game, or a local seat
        /// while AlwaysAI is on; null for a seat a person plays.
        /// </summary>
        protected static ddNet.Logic.IXS.AI.IIXSAI AIFor(Guid playerId)
        {
            var data = CurrentGame;
            var holder = zfMonoBehaviourSingleton<Assets.Scripts.AIBehaveRuntime.AIHolderBase<ddNet.BaseLogic.AI.IAIObject<ddNet.Logic.IXS.AI.IIXSAI, Game>, ddNet.Logic.IXS.AI.IIXSAI, Game>>.Instance;
            if ((data.IsLocal && data.AiPlayers.Contains(playerId)) || (holder.AlwaysAI && data.LocalPlayers.Contains(playerId)))
                return holder.SelectedAI(data.Data.PlayerGuidsSorted.IndexOf(playerId), data.Data, false).AI;
            return null;
        }

        protected static Promise Resolved()
        {
            var def = new Deferred();
            def.Resolve();
            return def.Promise();
        }
    }
}
