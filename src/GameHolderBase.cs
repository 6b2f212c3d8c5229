/*
 * Singleton registry of games keyed by id, with a current game. Setting CurrentGameGuid copies the
 * id, and whether that game is local, into LPManager.
 */
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using Assets._DDNetSharedScripts.BaseInterfaces;

public class GameHolderBase<T, Q, R> : zfMonoBehaviourSingleton<GameHolderBase<T, Q, R>>, IGameHolderBase
    where T : IBaseGame<T, Q, R>
    where Q : IBasePlayer<Q, R>
    where R : IGameStatistics
{
    private Guid currentGameGuid;

    public Guid CurrentGameGuid
    {
        get
        {
            return currentGameGuid;
        }
        // The local flag is the stored game's IsLocal when the id is known and false for an
        // unknown id. Guid.Empty overrides the lookup and sets it to true.
        set
        {
            currentGameGuid = value;
            if(Games.ContainsKey(currentGameGuid))
                LPManager.Instance.CurrentGameIsLocal = Games[currentGameGuid].IsLocal;
            else
                LPManager.Instance.CurrentGameIsLocal = false;

            if (currentGameGuid == Guid.Empty) LPManager.Instance.CurrentGameIsLocal = true;
            LPManager.Instance.CurrentGameID = currentGameGuid;
        }
    }

    public GameData<T, Q, R> GetCurrentGameData()
    {
        if (CurrentGameGuid == Guid.Empty || !Games.ContainsKey(CurrentGameGuid))
            return null;
        return Games[CurrentGameGuid];
    }

    /// <summary>
    /// Unlike GetCurrentGameData, this skips the key check, so a current id that is not empty but
    /// is missing from Games throws KeyNotFoundException.
    /// </summary>
    public IBaseGameBase GetGurrentBaseGame()
    {
        if (CurrentGameGuid == Guid.Empty)
            return null;
        return Games[CurrentGameGuid].BaseGameData;
    }

    private readonly Dictionary<Guid, GameData<T, Q, R>> _games = new Dictionary<Guid, GameData<T, Q, R>>();

    public Dictionary<Guid, GameData<T, Q, R>> Games
    {
        get
        {
            return _games;
        }
    }
}
