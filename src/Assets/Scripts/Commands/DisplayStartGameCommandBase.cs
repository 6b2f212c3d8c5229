using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Holds what subclasses need to build and show a new game: local or online, game type, AI and
    /// local players, names with pictures, turn time in minutes and additional data.
    /// </summary>
    public abstract class DisplayStartGameCommandBase<TGame, TPlayer, TStatistics> : global::Assets.Scripts.Commands.ICommand
        where TGame : IBaseGame<TGame, TPlayer, TStatistics>
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
    {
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

        /// <summary>
        /// Arrays and the list are kept by reference, not copied.
        /// </summary>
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

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
