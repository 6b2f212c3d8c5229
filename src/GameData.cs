/*
 * Wraps one game model with its local flag and player id lists; BaseGameData returns the same Data
 * through its base interface.
 */
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel; 

public class GameData<T, Q, R> where T : IBaseGame<T, Q, R> where Q : IBasePlayer<Q, R> where R : IGameStatistics
{
    public T Data { get; set; }

    public IBaseGameBase BaseGameData
    {
        get
        {
            return this.Data;
        }
    }

    public bool IsLocal = false;

    public List<Guid> LocalPlayers = new List<Guid>();

    /// <summary>
    /// AiPlayers has no initializer, so it stays null until assigned.
    /// </summary>
    public List<Guid> AiPlayers;

}
