// TEMPORARY (branch screen): the smallest declarations of outside members that the match-screen
// classes use, so they compile before the model and the other screens are merged. Delete at merge.
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using ddNet.Logic.IXS.Model;

namespace ddNet.BaseLogic.BaseModel
{
    public interface IBasePlayerBase
    {
        string Name { get; }
    }
}

namespace ddNet.Logic.IXS.Model
{
    public class Game
    {
        public Guid Id;
        public Dictionary<Guid, Player> Players;
        public List<Guid> PlayerGuidsSorted;
        public List<Guid> PlayerOrder;
    }

    public class Player : IBasePlayerBase
    {
        public Guid Id;
        public string Name { get; set; }
        public int Gold;
        public int Score;
        public bool DroppedOut;
        public List<int> AvailableTiles;
        public List<int> TilePrices;
    }

    public class Statistics
    {
    }

    public enum GamePhase
    {
        SetPrice
    }
}

public class GameData<T, Q, R>
{
    public T Data;
    public bool IsLocal;
    public List<Guid> LocalPlayers;
}

public class GameHolderBase<T, Q, R> : zfMonoBehaviourSingleton<GameHolderBase<T, Q, R>>
{
    public GameData<T, Q, R> GetCurrentGameData() { return null; }
}

public class MainGameScreenManager : zfMonoBehaviourSingleton<MainGameScreenManager>
{
    public Guid ActiveLocalPlayer { get; set; }
    public void ToMainMenuClicked() { }
}

public class MessageManager : zfMonoBehaviourSingleton<MessageManager>
{
    public void InteractionAdvanceReplay() { }
}

public class ParameterHolder : zfMonoBehaviourSingleton<ParameterHolder>
{
    public float GUIMovementDuration = 0.3f;
}

public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    public void Play(string sound) { }
}
