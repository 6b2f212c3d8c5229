// Temporary declarations of types and members owned by other developers (a1: LPManager, the hubs,
// Net, JsonHelper and the hub signals; the lead: MessageManager members). a2's files compile
// against these until the merge; the lead deletes this file then.
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.Logic.Base.ddNetMessaging;
using Promises;

public class LPManagerPendingArgs
{
    public ddNetMessageBase Message;
    public bool Priority;
}

public class LPManager : zfMonoBehaviourSingleton<LPManager>
{
    public bool CurrentGameIsLocal;
    public Guid CurrentGameID;
    public void HandleMessage(ddNetMessageBase message, bool priority) { throw null; }
    public void AddListener(Type type, Action<object, LPManagerPendingArgs> handler) { throw null; }
    public Promise<string> Login() { throw null; }
}

/// <summary>Lead: members a2's files call on MessageManager; each should queue the command named.</summary>
public static class MessageManagerPendingA2
{
    // TryRequest(new RequestChangeGameCommand(gameId))
    public static void RequestChangeGame(this MessageManager m, Guid gameId) { new RequestChangeGameCommand(gameId).Execute(); }
    // TryDisplay(new DisplayReplayGameCommand(data))
    public static void DisplayReplayGame(this MessageManager m, GameReplayData data) { new DisplayReplayGameCommand(data).Execute(); }
    // TryInteraction(new _DDNetSharedScripts.Commands.Interactions.InteractionAdvanceReplayCommand())
    public static void InteractionAdvanceReplay(this MessageManager m) { new _DDNetSharedScripts.Commands.Interactions.InteractionAdvanceReplayCommand().Execute(); }
    // var data = GameHolder.Instance.Games[gameId]; TryDisplay(new DisplayReloadGameV2Command(data.Data, data.IsLocal))
    // (DisplayReloadGameCommand, on the V1 base, takes the same arguments and shows every move again)
    public static void DisplayReloadGame(this MessageManager m, Guid gameId)
    {
        var data = GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>.Instance.Games[gameId];
        new DisplayReloadGameV2Command(data.Data, data.IsLocal).Execute();
    }
    // Games[game.Id] = new GameData { Data = game, IsLocal = true, LocalPlayers = all seats, AiPlayers = new() }, then ReloadGame
    public static void AddLocalGameForDebugging(this MessageManager m, ddNet.Logic.IXS.Model.Game game) { throw null; }
    // TryDisplay(new DisplayEndOfGameRankingCommand(results, gameId))
    public static void DisplayEndOfGameRanking(this MessageManager m, List<ddNet.BaseLogic.Mechanics.ELO_Rating.ELOMatchResult> results, Guid gameId) { new Assets.Scripts.Commands.DisplayEndOfGameRankingCommand(results, gameId).Execute(); }
    public static void RestartApp(this MessageManager m) { throw null; }
}

namespace Assets._DDNetLibs.Net
{
    public static class Net
    {
        public static ddNetSocialHub Social;
        public static ddNetMatchMakingHub MatchMaking;
    }

    public static class JsonHelper
    {
        public static T Deserialize<T>(string json) { throw null; }
        public static string SerializePretty(object o) { throw null; }
    }
}

public class ddNetSocialHub
{
    public Promise<ddNet.BaseLogic.ddNetMessaging.Signals.Chat.ChatThreadSignal> RequestNotificationsThreadForUser(StringSignal gamePrefix) { throw null; }
    public Promise<ddNet.BaseLogic.ddNetMessaging.Signals.Social.GameReplayDataSignal> ConcreteReplay(GuidSignal gameId) { throw null; }
    public Promise<EmptySignal> RemoveReplayFromAccount(RemoveReplayFromAccountSignal signal) { throw null; }
    public Promise<ddNet.BaseLogic.ddNetMessaging.Signals.Social.FriendsReplySignal> Friends(GuidSignal accountId) { throw null; }
    public Promise<EmptySignal> FriendRequest(GuidSignal accountId) { throw null; }
    public Promise<EmptySignal> AcceptFriendRequest(GuidSignal accountId) { throw null; }
    public Promise<EmptySignal> RejectFriendRequest(GuidSignal accountId) { throw null; }
}

public class RemoveReplayFromAccountSignal : ddNetBaseSignal<RemoveReplayFromAccountSignal>
{
    public RemoveReplayFromAccountSignal(string gamePrefix, Guid gameId) { }
}

namespace Assets.Scripts.IXSHubs
{
    public class GameReplySignal : ddNetBaseSignal<GameReplySignal>
    {
        public ddNet.Logic.IXS.Model.Game Game { get; set; }
    }

    public class garvoVoGameIXSHub : Assets._DDNetLibs.Net.SignalRHubs.GameHubBase<GameReplySignal, MyGamesReplySignal<ddNet.Logic.IXS.Model.Game>, ddNet.Logic.IXS.Model.IXSAdditionalData>
    {
        public garvoVoGameIXSHub() : base("garvoVoGameIXSHub") { }
    }
}

namespace ddNet.BaseLogic.ddNetMessaging.Signals
{
    public class StringSignal : ddNetBaseSignal<StringSignal>
    {
        public string String { get; set; }
        public StringSignal() { }
        public StringSignal(string s) { String = s; }
    }

    public class MyGamesReplySignal<T> : ddNetBaseSignal<MyGamesReplySignal<T>>
    {
        public List<T> Games { get; set; }
    }

    public class GameCommandReplySignal : ddNetBaseSignal<GameCommandReplySignal>
    {
    }
}

namespace ddNet.BaseLogic.ddNetMessaging.Signals.Games
{
    public class TurnStepAdditionalDataTuple
    {
        public List<TurnStep> TurnSteps { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }
        public string SerializedTurnSteps { get; set; }
        public string SerializedAdditionalGameData { get; set; }
    }

    public class MyGamesAsTurnStepsReply : ddNetBaseSignal<MyGamesAsTurnStepsReply>
    {
        public List<TurnStepAdditionalDataTuple> Games { get; set; }
        public List<TurnStepAdditionalDataTuple> UnarchivedEndedGames { get; set; }
        public List<TurnStepAdditionalDataTuple> GamesWithPlayerIsAi { get; set; }
        public DateTime ServerTime { get; set; }
        public Guid UserId { get; set; }
    }

    public class CustomGameReplySignal : ddNetBaseSignal<CustomGameReplySignal>
    {
        public Guid GameId { get; set; }
        public bool Accept { get; set; }
    }
}

namespace ddNet.BaseLogic.ddNetMessaging.Signals.Matchmaking
{
    public class JoinQueueSignal : ddNetBaseSignal<JoinQueueSignal>
    {
        public int GameRequestCount { get; set; }
    }

    public class CancelMatchMakingSignal : ddNetBaseSignal<CancelMatchMakingSignal>
    {
        public string GamePrefix { get; set; }
    }
}

namespace ddNet.BaseLogic.ddNetMessaging.Signals.Chat
{
    public class ChatThreadSignal : ddNetBaseSignal<ChatThreadSignal>
    {
        public ChatThread ChatThread { get; set; }
    }

    public class ChatThread
    {
        public List<ChatThreadMessage> ChatMessages { get; set; }
    }
}

namespace ddNet.BaseLogic.ddNetMessaging
{
    public class ChatThreadMessage
    {
        public NotificationBase Notification { get; set; }
    }
}

namespace ddNet.BaseLogic.ddNetMessaging.Signals.Social
{
    public class GameReplayDataSignal : ddNetBaseSignal<GameReplayDataSignal>
    {
        public GameReplayData Replay { get; set; }
    }

    public class FriendsReplySignal : ddNetBaseSignal<FriendsReplySignal>
    {
        public List<ddNet.BaseLogic.Profile.FriendInfo> Friends { get; set; }
    }
}

namespace ddNet.BaseLogic.ddNetMessaging.Signals.Statistics
{
    public class StatisticsReplySignal : ddNetBaseSignal<StatisticsReplySignal>
    {
        public ddNet.BaseLogic.Profile.PlayerGameStatistics GameStatistics { get; set; }
    }

    public class RankingReplySignal : ddNetBaseSignal<RankingReplySignal>
    {
        public ddNet.BaseLogic.Profile.RankingInfo RankingInfo { get; set; }
    }
}
