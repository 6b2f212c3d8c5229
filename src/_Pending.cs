// Temporary declarations of types that other developers write (the game model, the profile
// framework), only so that the menu files build on branch ui; the lead deletes this file on merge.
using System.Collections.Generic;
using Promises;
using UnityEngine;

namespace ddNet.BaseLogic.BaseModel
{
    public interface IAdditionalGameData { }
    public interface IGameStatistics { }
    public interface IBasePlayer<TPlayer, TStats> { }
    public interface IBaseGame<TGame, TPlayer, TStats> { }
    public enum GameType { Local }
}

namespace ddNet.BaseLogic.Profile
{
    public class FriendInfo { }
}

namespace ddNet.Logic.IXS.Model
{
    using ddNet.BaseLogic.BaseModel;

    public class Statistics : IGameStatistics { }
    public class Player : IBasePlayer<Player, Statistics> { }
    public class Game : IBaseGame<Game, Player, Statistics> { }

    public class IXSAdditionalData : IAdditionalGameData
    {
        public bool Wanderer;
        public List<int> ScoringTiles;
        public int RandomSeed;
        public bool AsyncAIPriceing;
        public bool AsyncAIConstruction;
    }
}

public class ProfileManagerBase
{
    public static Promise<Texture> GetProfileImage(string url)
    {
        var def = new Deferred<Texture>();
        def.Resolve(null);
        return def.Promise();
    }
}
