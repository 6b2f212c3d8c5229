/*
 * Wraps calls to a SignalR game hub as promise-returning methods for matchmaking, games, rankings,
 * statistics, chat and settings. Every public method except MyGamesAsTurnSteps hands its signal
 * and a method-name string straight to ddNetSignalRHubRunner.Execute and returns that promise
 * unchanged. MyGamesAsTurnSteps instead chains on Execute. It can deserialize each game's turn
 * steps and additional data on a thread-pool thread, then resolves its own deferred on the Unity
 * main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BestHTTP.SignalR.RawWebSocket;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using BestHTTP.SignalR.Hubs;
using ddNet.BaseLogic;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals.Chat;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.BaseLogic.ddNetMessaging.Signals.IAP;
using ddNet.BaseLogic.ddNetMessaging.Signals.Matchmaking;
using ddNet.BaseLogic.ddNetMessaging.Signals.Statistics;
using Newtonsoft.Json;
using Promises;
using ddNet.BaseLogic.BaseModel;
using _DDNetLibs;

namespace Assets._DDNetLibs.Net.SignalRHubs
{
    /// <summary>
    /// Abstract: a subclass supplies the hub name and the three concrete types. TAdditionalGameData
    /// must implement IAdditionalGameData and have a parameterless constructor.
    /// </summary>
    public abstract class GameHubBase<TGameReply, TMyGamesReply, TAdditionalGameData>  : Hub, IGameHubBase
        // cant use other way than this generics to determine TMyGames and TGame, since JsonConvert.DeserializeObject needs a Concrete Type as parameter which T doesnt give
        where TGameReply : ddNetBaseSignal<TGameReply>, new()
        where TMyGamesReply : ddNetBaseSignal<TMyGamesReply>, new()
        where TAdditionalGameData : IAdditionalGameData, new()
    {
        /// <summary>
        /// The name goes to the BestHTTP Hub base and selects the server hub that every call on
        /// this instance targets.
        /// </summary>
        public GameHubBase(string name) : base(name) { }

        public Promise<EmptySignal> JoinQueue(JoinQueueSignal signal)
        {
            // The Execute overload called without type arguments yields a Promise<EmptySignal>. It
            // is used by the methods here whose reply carries no payload.
            return ddNetSignalRHubRunner.Execute(this, "JoinQueue", signal);
        }

        public Promise<EmptySignal> FastQueue(BoolSignal signal)
        {
            return ddNetSignalRHubRunner.Execute(this, "FastQueue", signal);
        }

        public Promise<EmptySignal> SetReady(GuidSignal signal)
        {
            return ddNetSignalRHubRunner.Execute(this, "SetReady", signal);
        }

        public Promise<EmptySignal> CancelMatchMaking(CancelMatchMakingSignal signal)
        {
            return ddNetSignalRHubRunner.Execute(this, "CancelMatchMaking", signal);
        }

        public Promise<TGameReply> Game(GameSignal signal)
        {
            return ddNetSignalRHubRunner.Execute<TGameReply, GameSignal>(this, "Game", signal);
        }

        public Promise<MyGamesAsTurnStepsReply> MyGamesAsTurnSteps(EmptySignal signal)
        {
            // A separate deferred is needed because the reply can only be handed on after the
            // optional background deserialization finishes, not as soon as Execute's promise
            // settles.
            var def = new Deferred<MyGamesAsTurnStepsReply>();

            // A failed call is forwarded through Fail, so callers get the same rejection value.
            // Success goes through the branch below.
            ddNetSignalRHubRunner.Execute<MyGamesAsTurnStepsReply, EmptySignal>(this, "MyGamesAsTurnSteps", signal).Done(reply =>
            {
                if (ParameterHolder.Instance.IsddNetVNext)
                {
                    // The three lists are processed one after another on a pool thread. Resolve is
                    // queued only after all three are done, so callers never receive a
                    // half-populated reply.
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        DeserializeAndPopulateTurnstepsAndAdditionalData(reply.Games);
                        DeserializeAndPopulateTurnstepsAndAdditionalData(reply.UnarchivedEndedGames);
                        DeserializeAndPopulateTurnstepsAndAdditionalData(reply.GamesWithPlayerIsAi);
                        // def.Resolve is enqueued on UnityMainThreadDispatcher rather than called
                        // on the pool thread, so resolution happens on Unity's main thread.
                        UnityMainThreadDispatcher.Instance.Enqueue(() => def.Resolve(reply));
                    });
                }
                else
                {
                    // Without the IsddNetVNext flag the reply is passed on as received, and
                    // TurnSteps and AdditionalGameData are not filled in here.
                    def.Resolve(reply);
                }
            }).Fail(reply => def.Reject(reply) );

            return def.Promise();
        }

        /// <summary>
        /// Fills each entry's TurnSteps and AdditionalGameData from its serialized JSON strings,
        /// writing into the existing objects rather than returning new ones.
        /// </summary>
        private static void DeserializeAndPopulateTurnstepsAndAdditionalData(List<TurnStepAdditionalDataTuple> games)
        {
            foreach (var game in games)
            {
                // The try is per game, so a bad entry is logged and the loop moves on to the next
                // one. If the second deserialization throws, TurnSteps stays set while
                // AdditionalGameData keeps its previous value.
                try
                {
                    game.TurnSteps = JsonHelper.Deserialize<List<TurnStep>>(game.SerializedTurnSteps);
                    game.AdditionalGameData = JsonHelper.Deserialize<TAdditionalGameData>(game.SerializedAdditionalGameData);
                }
                catch (Exception e)
                {
                    Db.LogException("Error while deserializing game or adddata", e);
                }
            }
        }

        public Promise<TMyGamesReply> MyGames(EmptySignal signal)
        {
            return ddNetSignalRHubRunner.Execute<TMyGamesReply, EmptySignal>(this, "MyGames", signal);
        }

        // #performance
        public Promise<TMyGamesReply> MyGamesStreamingWithoutSerialization(GuidSignal signal)
        {
            // Calls a different server method than MyGames and takes a GuidSignal instead of an
            // EmptySignal, but yields the same TMyGamesReply type.
            return ddNetSignalRHubRunner.Execute<TMyGamesReply, GuidSignal>(this, "MyGamesStreamingWithoutSerialization", signal);
        }

        public Promise<GameCommandReplySignal> SurrenderGame(GuidSignal signal)
        {
            return ddNetSignalRHubRunner.Execute<GameCommandReplySignal, GuidSignal>(this, "SurrenderGame", signal);
        }

        public Promise<EmptySignal> CustomGameReply(CustomGameReplySignal signal)
        {
            return ddNetSignalRHubRunner.Execute(this, "CustomGameReply", signal);
        }

        public Promise<GuidSignal> CustomGame(CustomGameSignal signal)
        {
            return ddNetSignalRHubRunner.Execute<GuidSignal, CustomGameSignal>(this, "CustomGame", signal);
        }

        public Promise<GameCommandReplySignal> EndGameBecauseOfDueTime(GuidSignal signal)
        {
            return ddNetSignalRHubRunner.Execute<GameCommandReplySignal, GuidSignal>(this, "EndGameBecauseOfDueTime", signal);
        }

        public Promise<RankingReplySignal> Ranking(GuidSignal signal)
        {
            return ddNetSignalRHubRunner.Execute<RankingReplySignal, GuidSignal>(this, "Ranking", signal);
        }

        public Promise<RankNameReplySignal> RankName(EmptySignal signal)
        {
            return ddNetSignalRHubRunner.Execute<RankNameReplySignal, EmptySignal>(this, "RankName", signal);
        }

        public Promise<StatisticsReplySignal> Statistics(GuidSignal signal)
        {
            return ddNetSignalRHubRunner.Execute<StatisticsReplySignal, GuidSignal>(this, "Statistics", signal);
        }

        public Promise<EmptySignal> ChatInGame(ChatInGameSignal signal)
        {
            return ddNetSignalRHubRunner.Execute(this, "ChatInGame", signal);
        }

        public Promise<ChatThreadSignal> RequestChatThreadForGame(GuidSignal signal)
        {
            return ddNetSignalRHubRunner.Execute<ChatThreadSignal, GuidSignal>(this, "RequestChatThreadForGame", signal);
        }

        public Promise<IntegerSignal> MyRunningGamesWithMyTurnCount(EmptySignal signal)
        {
            // Passes cache: true to Execute, and the other optional arguments keep their defaults.
            return ddNetSignalRHubRunner.Execute<IntegerSignal, EmptySignal>(this, "MyRunningGamesWithMyTurnCount", signal, cache:true);
        }

        public Promise<IsSuccessSignal> EnableIAP(SetGameSettingSignal signal)
        {
            return ddNetSignalRHubRunner.Execute<IsSuccessSignal, SetGameSettingSignal>(this, "EnableIAP", signal);
        }
        
        public Promise<StringSignal> GetGameSetting(StringSignal signal)
        {
            // Passes two trailing true arguments to Execute positionally, the same pair that
            // ExecuteIAP, MyIAPs and RestoreIAPs in ddNetIAPHub pass.
            return ddNetSignalRHubRunner.Execute<StringSignal, StringSignal>(this, "GetGameSetting", signal, true, true);
        }

        public Promise<StringSignal> GetAdditionalGameDataAsJson(EmptySignal signal)
        {
            return ddNetSignalRHubRunner.Execute<StringSignal, EmptySignal>(this, "GetAdditionalGameDataAsJson", signal);
        }

        public Promise<EmptySignal> ArchiveGame(GuidSignal signal)
        {
            return ddNetSignalRHubRunner.Execute<EmptySignal, GuidSignal>(this, "ArchiveGame", signal);
        }
    }
}
