/*
 * Creates a new game and shows it. Execute builds the game data through the subclass, adds the AI
 * and local seat ids, and stores the data in the game holder as the current game. It then sets up
 * the AIs and hands display to DisplayReadyToPlayCommand, settling its own promise from that
 * command's outcome.
 */
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;
using System;
using Promises;
using System.Collections.Generic;

namespace Assets.Scripts.Commands
{
    public abstract class DisplayStartGameCommandBase<TGame, TPlayer, TStatistics> : global::Assets.Scripts.Commands.ICommand
        where TGame : IBaseGame<TGame, TPlayer, TStatistics>
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
    {
        /// <summary>
        /// These fields are protected, so CreateGameData and InitAIs in a subclass can build the
        /// game from them.
        /// </summary>
        protected bool local;
        protected Guid[] aiplayers;
        protected List<PlayerIdNamePic> PlayerIdNamePics;
        protected Guid[] localPlayers;
        protected Guid gameId;
        protected GameType gameType;
        protected int turntimeminutes;
        protected IAdditionalGameData additionalGameData;

        protected abstract GameData<TGame, TPlayer, TStatistics> CreateGameData();

        protected abstract void InitAIs(Guid guid);

        public DisplayStartGameCommandBase(bool local, GameType gameType, Guid[] aiplayers,
            List<PlayerIdNamePic> playerIdNamePics, Guid[] localplayers, Guid gameid, int turntimeminutes, IAdditionalGameData additionalGameData)
        {
            this.local = local;
            this.aiplayers = aiplayers;
            PlayerIdNamePics = playerIdNamePics;
            this.localPlayers = localplayers;
            this.gameId = gameid;
            this.gameType = gameType;
            this.turntimeminutes = turntimeminutes;
            this.additionalGameData = additionalGameData;
        }

        /// <summary>
        /// Builds the game, keeps it as the current game with its AI and local seats, sets up the
        /// AIs, then shows it through the ready-to-play command.
        /// </summary>
        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var data = CreateGameData();
                // The ids are appended to whatever CreateGameData already put in these lists.
                data.AiPlayers.AddRange(aiplayers);
                data.LocalPlayers.AddRange(localPlayers);
                var holder = zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance;
                // An existing entry under the same id is overwritten. InitAIs runs only after the
                // game is stored and made current, so it finds the game under gameId.
                holder.Games[gameId] = data;
                holder.CurrentGameGuid = gameId;
                InitAIs(gameId);
                // The ready command's resolved value is dropped: def resolves when that command
                // succeeds and is rejected with its error when it fails.
                new DisplayReadyToPlayCommand(gameId).Execute().Done(e => def.Resolve()).Fail(e => def.Reject(e));
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
