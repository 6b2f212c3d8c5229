using System;
using System.Collections.Generic;

namespace ddNet.BaseLogic.BaseModel
{
    public interface IBaseGameBase
    {
        Guid Id { get; }
    }

    public interface IBaseGame<TGame, TPlayer, TStatistics> : IBaseGameBase
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
    {
        Dictionary<Guid, TPlayer> Players { get; }
    }

    public interface IBasePlayerBase
    {
        Guid Id { get; }
        string Name { get; }
        string ImageUrl { get; }
        bool IsAI { get; }
    }

    public interface IBasePlayer<TPlayer, TStatistics> : IBasePlayerBase
        where TStatistics : IGameStatistics
    {
        TStatistics Statistics { get; }
    }

    public interface IGameStatistics
    {
    }

    /// <summary>
    /// The per-game setup that is stored with the game on the server and used to rebuild it.
    /// </summary>
    public interface IAdditionalGameData
    {
        /// <summary>Each player's turn deadline in ticks.</summary>
        Dictionary<Guid, long> PlayerDueTimes { get; set; }
    }
}
