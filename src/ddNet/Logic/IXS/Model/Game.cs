using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using Newtonsoft.Json;

namespace ddNet.Logic.IXS.Model
{
    public class Game : IBaseGame<Game, Player, Statistics>
    {
        public Guid Id { get; set; }
        public Dictionary<Guid, Player> Players { get; set; } = new Dictionary<Guid, Player>();
        /// <summary>The seat order, fixed for the game.</summary>
        public List<Guid> PlayerGuidsSorted { get; set; } = new List<Guid>();
        /// <summary>The turn order; the first player passes on each round.</summary>
        public List<Guid> PlayerOrder { get; set; } = new List<Guid>();
        public Guid CurrentPlayer { get; set; }
        public List<Guid> AwaitingInputFromPlayers { get; set; } = new List<Guid>();
        public GamePhase GamePhase { get; set; }
        public int CurrentRoundIndex { get; set; }
        /// <summary>Per round, the indexes into RoundScorings that score at its end.</summary>
        public List<List<int>> Rounds { get; set; } = new List<List<int>>();
        public List<ScoringCard> RoundScorings { get; set; } = new List<ScoringCard>();
        /// <summary>The whole tile catalogue of this game, indexed by tile id.</summary>
        public List<LandscapeTile> LandscapeTiles { get; set; } = new List<LandscapeTile>();
        /// <summary>The tile bag, drawn from the front.</summary>
        public List<int> UnplacedTiles { get; set; } = new List<int>();
        public int RandomSeed { get; set; }
        public MetaGameInfos MetaGameInfos { get; set; } = new MetaGameInfos();
        public NetworkGameInfos NetworkGameInfos { get; set; }
        public List<TurnStep> TurnSteps { get; set; } = new List<TurnStep>();
        /// <summary>The game as it was before the last undoable request, for RequestUndo.</summary>
        [JsonIgnore]
        public string PreviousState { get; set; }

        /// <summary>The first seat, for the two-player end screen.</summary>
        [JsonIgnore]
        public Guid PlayerOneID
        {
            get { return PlayerGuidsSorted.Count > 0 ? PlayerGuidsSorted[0] : Guid.Empty; }
        }

        /// <summary>The second seat, for the two-player end screen.</summary>
        [JsonIgnore]
        public Guid PlayerTwoID
        {
            get { return PlayerGuidsSorted.Count > 1 ? PlayerGuidsSorted[1] : Guid.Empty; }
        }

        public List<TurnStep> GetAllTurnSteps()
        {
            return TurnSteps;
        }
    }

    public class ScoringCard
    {
        /// <summary>The card id 0-15 that selects its rule.</summary>
        public int Id { get; set; }
    }
}
