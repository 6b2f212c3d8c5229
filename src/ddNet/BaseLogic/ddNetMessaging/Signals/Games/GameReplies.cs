using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;

namespace ddNet.BaseLogic.ddNetMessaging.Signals.Games
{
    public class GameReplySignal<TGame> : ddNetBaseSignal<GameReplySignal<TGame>>
    {
        public TGame Game { get; set; }
    }

    public class MyGamesReplySignal<TGame> : ddNetBaseSignal<MyGamesReplySignal<TGame>>
    {
        public List<TGame> Games { get; set; } = new List<TGame>();
    }

    /// <summary>One game as its setup and the turn steps played so far, to rebuild it with the rules.</summary>
    public class TurnStepAdditionalDataTuple
    {
        public List<TurnStep> TurnSteps { get; set; }
        public string SerializedTurnSteps { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }
        public string SerializedAdditionalGameData { get; set; }
    }

    public class MyGamesAsTurnStepsReply : ddNetBaseSignal<MyGamesAsTurnStepsReply>
    {
        public List<TurnStepAdditionalDataTuple> Games { get; set; } = new List<TurnStepAdditionalDataTuple>();
        public List<TurnStepAdditionalDataTuple> UnarchivedEndedGames { get; set; } = new List<TurnStepAdditionalDataTuple>();
        public List<TurnStepAdditionalDataTuple> GamesWithPlayerIsAi { get; set; } = new List<TurnStepAdditionalDataTuple>();
        public DateTime ServerTime { get; set; }
        public Guid UserId { get; set; }
    }

    /// <summary>The answer to a command on a game: whether it was carried out.</summary>
    public class GameCommandReplySignal : ddNetBaseSignal<GameCommandReplySignal>
    {
        public Guid GameId { get; set; }
        public bool Success { get; set; }
        public string Error { get; set; }
    }

    /// <summary>A custom game among friends: the seats in order and the game's setup.</summary>
    public class CustomGameSignal : ddNetBaseSignal<CustomGameSignal>
    {
        public string GamePrefix { get; set; }
        public List<PlayerIdNamePic> Players { get; set; } = new List<PlayerIdNamePic>();
        public IAdditionalGameData AdditionalGameData { get; set; }
    }

    /// <summary>An invited player accepts or rejects a custom game.</summary>
    public class CustomGameReplySignal : ddNetBaseSignal<CustomGameReplySignal>
    {
        public Guid GameId { get; set; }
        public bool Accept { get; set; }
    }
}
