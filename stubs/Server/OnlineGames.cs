// Stand-in for the game server's online games (the game hub, matchmaking, custom games, statistics):
// each game is created and advanced only through the game's own rules (GameLogicController); the
// seats without an account are played by the game's own AI, and every move is recorded as the turn
// steps clients rebuild games from and pushed to the other players as feed messages.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._DDNetLibs.Net;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;
using ddNet.BaseLogic.Mechanics.ELO_Rating;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.Chat;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.BaseLogic.ddNetMessaging.Signals.IAP;
using ddNet.BaseLogic.ddNetMessaging.Signals.Matchmaking;
using ddNet.BaseLogic.ddNetMessaging.Signals.Statistics;
using ddNet.Logic.Base.ddNetMessaging;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Messages.Messages;
using ddNet.Logic.IXS.Messages.Signals;
using ddNet.Logic.IXS.Model;

namespace Server
{
    public class OnlineGame
    {
        public Game Game;
        public IXSAdditionalData Setup;
        /// <summary>The seats that belong to accounts; the others are the AI's.</summary>
        public List<Guid> Humans = new List<Guid>();
        /// <summary>Invited accounts that have not accepted yet; the game starts when none is left.</summary>
        public HashSet<Guid> Pending = new HashSet<Guid>();
        public HashSet<Guid> Archived = new HashSet<Guid>();
        public HashSet<Guid> Surrendered = new HashSet<Guid>();
        /// <summary>The seats awaited at the last change; a seat newly awaited gets a new due time.</summary>
        public HashSet<Guid> Awaited = new HashSet<Guid>();
        public List<ChatThreadMessage> Chat = new List<ChatThreadMessage>();
        public bool Started;
        public bool Scored;
        public DateTime EndTime;
    }

    /// <summary>Takes down the moves the rules make as the messages that clients replay.</summary>
    public class MoveRecorder : IXSDummyMessageManager, IIXSMessageManager
    {
        private readonly Game game;

        public MoveRecorder(Game game)
        {
            this.game = game;
        }

        public List<ddNetMessageBase> Moves { get; } = new List<ddNetMessageBase>();

        public new IIXSAchievementsManager Achievements { get; set; }

        private void Add(ddNetMessageBase move)
        {
            var last = game.TurnSteps.LastOrDefault();
            if (last == null || last.Actions.LastOrDefault() is NotifyEndTurnMessage)
            {
                game.TurnSteps.Add(last = new TurnStep());
            }
            last.Actions.Add(move);
            Moves.Add(move);
        }

        public new void DisplaySetTilePrices(Guid playerId, List<int> prices)
        {
            Add(new RequestSetPriceMessage { GameId = game.Id, PlayerId = playerId, Prices = prices.ToList() });
        }

        public new void DisplayTilePurchased(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost)
        {
            Add(new RequestPurchaseMessage { GameId = game.Id, PlayerId = buyingplayerId, FromPlayer = fromplayerId, TileIndex = pieceId });
        }

        public new void DisplayPlacedTile(Guid playerId, int tileId, int xPos, int yPos, int orientation)
        {
            Add(new RequestPlaceTileMessage { GameId = game.Id, PlayerId = playerId, TileId = tileId, XPos = xPos, YPos = yPos, Orientation = orientation });
        }

        public new void DisplayPlayerTurnEnded(Guid playerId)
        {
            Add(new NotifyEndTurnMessage { GameId = game.Id, PlayerId = playerId });
        }

        public new void DisplayAITakeOver(Guid userId)
        {
            Add(new NotifyAiTakeOverMessage { GameId = game.Id, PlayerId = userId });
        }
    }

    public partial class GameServer : IIXSAchievementsManager
    {
        public const string GamePrefix = "ixs";

        private readonly Dictionary<Guid, OnlineGame> games = new Dictionary<Guid, OnlineGame>();
        private readonly List<QueueEntry> queue = new List<QueueEntry>();

        private class QueueEntry
        {
            public Guid Account;
            public int Count;
            public DateTime Since;
        }

        /// <summary>How long a queued player waits for another before an AI takes the other seat.</summary>
        public TimeSpan AIFillDelay { get; set; } = TimeSpan.FromSeconds(10);
        public int TurnTimeInMinutes { get; set; } = 60 * 24;
        /// <summary>The clock of matchmaking, due times and game times; a host may run it ahead of the wall clock.</summary>
        public Func<DateTime> Clock { get; set; } = () => DateTime.UtcNow;

        private DateTime Now
        {
            get { return Clock(); }
        }

        public OnlineGame FindGame(Guid gameId)
        {
            lock (sync)
            {
                OnlineGame game;
                return games.TryGetValue(gameId, out game) ? game : null;
            }
        }

        private IEnumerable<OnlineGame> GamesOf(Guid accountId)
        {
            return games.Values.Where(g => g.Humans.Contains(accountId) && !g.Pending.Contains(accountId));
        }

        private object DispatchGame(string name, HubCall call)
        {
            var account = call.Account;
            switch (name)
            {
                case "ddnetgameixshub.joinqueue":
                    Enqueue(account.Id, Math.Max(1, call.Arg<JoinQueueSignal>().GameRequestCount), Now);
                    Match(call.After);
                    return new EmptySignal();
                case "ddnetgameixshub.fastqueue":
                    Enqueue(account.Id, 1, call.Arg<BoolSignal>().Bool ? DateTime.MinValue : Now);
                    Match(call.After);
                    return new EmptySignal();
                case "ddnetgameixshub.setready":
                case "ddnetgameixshub.customgamereply":
                    var reply = name.EndsWith("setready") ? new CustomGameReplySignal { GameId = call.Arg<GuidSignal>().Guid, Accept = true } : call.Arg<CustomGameReplySignal>();
                    AnswerInvitation(account, reply, call.After);
                    return new EmptySignal();
                case "ddnetgameixshub.cancelmatchmaking":
                    queue.RemoveAll(q => q.Account == account.Id);
                    return new EmptySignal();
                case "ddnetgameixshub.game":
                    var wanted = Playing(account, call.Arg<GameSignal>().GameId, true);
                    return new GameReplySignal<Game> { Game = ClientView(wanted, account.Id) };
                case "ddnetgameixshub.mygames":
                case "ddnetgameixshub.mygamesstreamingwithoutserialization":
                    return new MyGamesReplySignal<Game> { Games = GamesOf(account.Id).Where(g => g.Started && !g.Archived.Contains(account.Id)).Select(g => ClientView(g, account.Id)).ToList() };
                case "ddnetgameixshub.mygamesasturnsteps":
                    return MyGamesAsTurnSteps(account);
                case "ddnetgameixshub.endturn":
                    return EndTurn(account, call.Arg<EndTurnSignal>(), call.After);
                case "ddnetgameixshub.surrendergame":
                    var surrendered = Playing(account, call.Arg<GuidSignal>().Guid, false);
                    var ok = !surrendered.Surrendered.Contains(account.Id) && Advance(surrendered, account.Id, call.After, mm =>
                    {
                        surrendered.Game.Players[account.Id].DroppedOut = true;
                        return GameLogicController.AITakeOver(surrendered.Game, account.Id, mm);
                    });
                    if (ok)
                    {
                        surrendered.Surrendered.Add(account.Id);
                    }
                    return new GameCommandReplySignal { GameId = surrendered.Game.Id, Success = ok, Error = ok ? null : "cannot surrender" };
                case "ddnetgameixshub.endgamebecauseofduetime":
                    return EndBecauseOfDueTime(Playing(account, call.Arg<GuidSignal>().Guid, false), call.After);
                case "ddnetgameixshub.archivegame":
                    Playing(account, call.Arg<GuidSignal>().Guid, true).Archived.Add(account.Id);
                    return new EmptySignal();
                case "ddnetgameixshub.customgame":
                    return new GuidSignal(CustomGame(account, call.Arg<CustomGameSignal>(), call.After));
                case "ddnetgameixshub.ranking":
                    var ranked = FindAccountLocked(call.Arg<GuidSignal>().Guid) ?? new Account();
                    return new RankingReplySignal { RankingInfo = new RankingInfo { MyRankName = RankName(ranked), MyRankingPoints = ranked.Elo } };
                case "ddnetgameixshub.rankname":
                    return new RankNameReplySignal { RankName = RankName(account) };
                case "ddnetgameixshub.statistics":
                    var of = FindAccountLocked(call.Arg<GuidSignal>().Guid) ?? new Account();
                    return new StatisticsReplySignal
                    {
                        GameStatistics = new Statistics
                        {
                            CurrentELOScore = of.Elo, PlayedMatches = of.Played, WonMatches = of.Won, LostMatches = of.Lost,
                            PlayedFriendlyMatches = of.PlayedFriendly, WonFriendlyMatches = of.WonFriendly, LostFriendlyMatches = of.LostFriendly,
                            TilesPlaced = of.TilesPlaced, GoldEarned = of.GoldEarned, BoughtTiles = of.BoughtTiles, LargestAreaBuilt = of.LargestAreaBuilt,
                        },
                    };
                case "ddnetgameixshub.chatingame":
                    var said = call.Arg<ChatInGameSignal>();
                    Playing(account, said.GameId, true).Chat.Add(new ChatThreadMessage { Sender = account.Id, Message = said.Message, Time = Now });
                    return new EmptySignal();
                case "ddnetgameixshub.requestchatthreadforgame":
                    var chatGame = Playing(account, call.Arg<GuidSignal>().Guid, true);
                    return new ChatThreadSignal { ChatThread = new ChatThread { Id = chatGame.Game.Id, ChatMessages = chatGame.Chat.ToList() } };
                case "ddnetgameixshub.myrunninggameswithmyturncount":
                    return new IntegerSignal { Integer = GamesOf(account.Id).Count(g => g.Started && !g.Game.MetaGameInfos.GameEnded && g.Game.AwaitingInputFromPlayers.Contains(account.Id)) };
                case "ddnetgameixshub.enableiap":
                    var setting = call.Arg<SetGameSettingSignal>();
                    var paid = account.PaidProducts.Contains(setting.Key);
                    if (paid)
                    {
                        account.Settings[setting.Key] = setting.Value;
                    }
                    return new IsSuccessSignal { IsSuccess = paid, Error = paid ? null : "not paid" };
                case "ddnetgameixshub.getgamesetting":
                    string value;
                    account.Settings.TryGetValue(call.Arg<StringSignal>().String ?? string.Empty, out value);
                    return new StringSignal(value);
                case "ddnetgameixshub.getadditionalgamedataasjson":
                    return new StringSignal(JsonHelper.Serialize(NewSetup(GameType.Ranked, Guid.Empty, new List<PlayerIdNamePic>())));
            }
            throw new InvalidOperationException("The server has no hub method " + name);
        }

        private OnlineGame Playing(Account account, Guid gameId, bool startedOrNot)
        {
            OnlineGame game;
            if (!games.TryGetValue(gameId, out game) || !game.Humans.Contains(account.Id) || (!startedOrNot && !game.Started))
            {
                throw new InvalidOperationException("no such game of this player: " + gameId);
            }
            return game;
        }

        /// <summary>The game as a player's client holds it: every other seat is played remotely, by its messages.</summary>
        private Game ClientView(OnlineGame online, Guid accountId)
        {
            var view = JsonHelper.Deserialize<Game>(JsonHelper.Serialize(online.Game));
            foreach (var player in view.Players.Values.Where(p => p.Id != accountId))
            {
                player.IsAI = false;
            }
            return view;
        }

        private TurnStepAdditionalDataTuple AsTurnSteps(OnlineGame online)
        {
            return new TurnStepAdditionalDataTuple
            {
                TurnSteps = online.Game.TurnSteps,
                SerializedTurnSteps = JsonHelper.Serialize(online.Game.TurnSteps),
                AdditionalGameData = online.Setup,
                SerializedAdditionalGameData = JsonHelper.Serialize(online.Setup),
            };
        }

        private MyGamesAsTurnStepsReply MyGamesAsTurnSteps(Account account)
        {
            var reply = new MyGamesAsTurnStepsReply { ServerTime = Now, UserId = account.Id };
            foreach (var online in GamesOf(account.Id).Where(g => g.Started && !g.Archived.Contains(account.Id)))
            {
                if (online.Game.MetaGameInfos.GameEnded)
                {
                    reply.UnarchivedEndedGames.Add(AsTurnSteps(online));
                }
                else if (online.Game.Players[account.Id].IsAI)
                {
                    reply.GamesWithPlayerIsAi.Add(AsTurnSteps(online));
                }
                else
                {
                    reply.Games.Add(AsTurnSteps(online));
                }
            }
            return reply;
        }

        private static IXSAdditionalData NewSetup(GameType type, Guid gameId, List<PlayerIdNamePic> seats)
        {
            return new IXSAdditionalData { GameType = type, GameId = gameId, SortedPlayerNamePairs = seats, TurnTimeInMinutes = 60 * 24 };
        }

        /// <summary>A game made with the rules from its setup; seats without an account are the AI's.</summary>
        private OnlineGame CreateGame(IXSAdditionalData setup, IEnumerable<Guid> humans)
        {
            if (setup.ScoringTiles == null || setup.ScoringTiles.Count != 4)
            {
                setup.ScoringTiles = Enumerable.Range(0, 16).OrderBy(i => random.Next()).Take(4).ToList();
            }
            setup.RandomSeed = setup.RandomSeed != 0 ? setup.RandomSeed : random.Next(1, int.MaxValue);
            setup.GameId = Guid.NewGuid();
            var game = GameLogicController.CreateNewGame(setup.GameType, setup.GameId, setup.TurnTimeInMinutes, setup.SortedPlayerNamePairs, setup.Wanderer,
                setup.ScoringTiles, setup.RandomSeed, setup.AsyncAIPriceing, setup.AsyncAIConstruction, false);
            var online = new OnlineGame { Game = game, Setup = setup, Humans = humans.ToList() };
            foreach (var player in game.Players.Values)
            {
                player.IsAI = !online.Humans.Contains(player.Id);
                // The setup tells the clients the AI's seats, whose moves their copies only replay; marked after the game here was made, whose rules play them.
                setup.SortedPlayerNamePairs.First(s => s.Id == player.Id).IsAI = player.IsAI;
            }
            game.NetworkGameInfos = new NetworkGameInfos { Version = 1, PlayerIds = game.PlayerGuidsSorted.ToList(), AdditionalGameData = setup };
            games[game.Id] = online;
            return online;
        }

        private void StartGame(OnlineGame online, List<Action> after)
        {
            online.Started = true;
            Advance(online, Guid.Empty, after, mm =>
            {
                new GameLogicController().StartGame(online.Game, mm);
                return true;
            });
            foreach (var human in online.Humans)
            {
                Send(human, new ddNetMessageBase[] { online.Game.MetaGameInfos.GameType == GameType.Ranked ? new NotifyMatchFoundMessage { GameId = online.Game.Id } : new NotifyGameCreatedMessage { GameId = online.Game.Id, GamePrefix = GamePrefix } }, after);
            }
        }

        /// <summary>
        /// Runs one change of a game through the rules; if the rules refuse, the game stays as it was.
        /// The moves it led to (the AI's too) become turn steps and go to every other player.
        /// </summary>
        private bool Advance(OnlineGame online, Guid actor, List<Action> after, Func<MoveRecorder, bool> change)
        {
            var before = JsonHelper.Serialize(online.Game);
            var recorder = new MoveRecorder(online.Game) { Achievements = this };
            bool ok;
            try
            {
                ok = change(recorder);
            }
            catch (Exception e)
            {
                global::_DDNetLibs.Db.LogException("Server: a move failed", e);
                ok = false;
            }
            if (!ok)
            {
                online.Game = JsonHelper.Deserialize<Game>(before);
                return false;
            }
            UpdateDueTimes(online);
            if (online.Game.MetaGameInfos.GameEnded && !online.Scored)
            {
                Score(online);
                // A ranked game's results go to its players after its last moves, in their batch, as their end screens wait for them.
                var results = new NotifyEloMatchResultsMessage { GameId = online.Game.Id, EloMatchResults = online.Game.NetworkGameInfos.EloMatchResults };
                if (results.EloMatchResults.Count > 0)
                {
                    recorder.Moves.Add(results);
                }
            }
            foreach (var human in online.Humans)
            {
                // A player's own moves are not sent back to him; the AI's moves for his seat after he surrendered are.
                Send(human, recorder.Moves.Where(m => Actor(m) != human || actor != human || (online.Game.Players[human].DroppedOut && !(m is NotifyAiTakeOverMessage))), after);
            }
            return true;
        }

        // What the rules report a player earning is triggered in the account's list; a seat without an account earns nothing.
        void IIXSAchievementsManager.UnlockNoob(Guid userid) { Earned(userid, "Noob"); }
        void IIXSAchievementsManager.UnlockDavidGoliath(Guid userid) { Earned(userid, "DavidGoliath"); }
        void IIXSAchievementsManager.UnlockClanLegend(Guid userid) { Earned(userid, "ClanLegend"); }
        void IIXSAchievementsManager.UnlockChieftain(Guid userid) { Earned(userid, "Chieftain"); }
        void IIXSAchievementsManager.UnlockLandlord(Guid userid) { Earned(userid, "Landlord"); }

        private void Earned(Guid accountId, string name)
        {
            var account = FindAccountLocked(accountId);
            if (account != null)
            {
                AchievementsOf(account, GamePrefix).TryAdd(name, false);
            }
        }

        private static Guid Actor(ddNetMessageBase move)
        {
            var property = move.GetType().GetProperty("PlayerId");
            return property == null ? Guid.Empty : (Guid)property.GetValue(move);
        }

        /// <summary>The player's queued moves, then the end of the turn; all refused if one is.</summary>
        private GameCommandReplySignal EndTurn(Account account, EndTurnSignal signal, List<Action> after)
        {
            var online = Playing(account, signal.GameId, false);
            var me = account.Id;
            var ok = Advance(online, me, after, mm =>
            {
                var game = online.Game;
                foreach (var move in signal.Signals ?? new List<IddNetSignal>())
                {
                    var setPrice = move as RequestSetPriceSignal;
                    var purchase = move as RequestPurchaseSignal;
                    var place = move as RequestCompletePlacementSignal;
                    var done = setPrice != null ? GameLogicController.RequestSetPrice(game, me, mm, setPrice.Prices)
                        : purchase != null ? GameLogicController.RequestPurchase(game, me, mm, purchase.FromplayerId, purchase.PieceId)
                        : place != null && GameLogicController.RequestPlaceTile(game, me, mm, place.TileId, place.XPos, place.YPos, place.Orientation);
                    if (!done)
                    {
                        return false;
                    }
                }
                return GameLogicController.RequestEndTurn(game, me, mm);
            });
            return new GameCommandReplySignal { GameId = signal.GameId, Success = ok, Error = ok ? null : "The rules refused the turn" };
        }

        /// <summary>Each seat is due TimeForTurn after it was last awaited; seats not awaited are due that long from now.</summary>
        private void UpdateDueTimes(OnlineGame online)
        {
            var game = online.Game;
            var now = Now;
            foreach (var seat in game.PlayerGuidsSorted)
            {
                if (!game.AwaitingInputFromPlayers.Contains(seat) || !game.MetaGameInfos.PlayerDueTimes.ContainsKey(seat) || !online.Awaited.Contains(seat))
                {
                    game.MetaGameInfos.PlayerDueTimes[seat] = now + game.MetaGameInfos.TimeForTurn;
                    online.Setup.PlayerDueTimes[seat] = game.MetaGameInfos.PlayerDueTimes[seat].Ticks;
                }
            }
            online.Awaited = new HashSet<Guid>(game.AwaitingInputFromPlayers);
        }

        /// <summary>Every awaited player whose time is up drops out, as the victory is claimed over him, and is taken over by the AI.</summary>
        private GameCommandReplySignal EndBecauseOfDueTime(OnlineGame online, List<Action> after)
        {
            var late = online.Game.MetaGameInfos.PlayerDueTimes.Where(d => d.Value < Now && online.Game.AwaitingInputFromPlayers.Contains(d.Key)).Select(d => d.Key).ToList();
            var ok = late.Count > 0 && Advance(online, Guid.Empty, after, mm => late.All(id => (online.Game.Players[id].DroppedOut = true) && GameLogicController.AITakeOver(online.Game, id, mm)));
            return new GameCommandReplySignal { GameId = online.Game.Id, Success = ok, Error = ok ? null : "no player is out of time" };
        }

        private void Score(OnlineGame online)
        {
            online.Scored = true;
            online.EndTime = Now;
            var game = online.Game;
            var ranked = game.MetaGameInfos.GameType == GameType.Ranked || game.MetaGameInfos.GameType == GameType.Automatch || game.MetaGameInfos.GameType == GameType.EloMatch;
            var ratings = game.PlayerGuidsSorted.ToDictionary(id => id, id => FindAccountLocked(id) != null ? accounts[id].Elo : 1000);
            game.NetworkGameInfos.EloMatchResults = new List<ELOMatchResult>();
            foreach (var human in online.Humans)
            {
                var account = accounts[human];
                var won = game.MetaGameInfos.WinnerId == human && !game.Players[human].DroppedOut;
                var figures = game.Players[human].Statistics;
                account.TilesPlaced += figures.TilesPlaced;
                account.GoldEarned += figures.GoldEarned;
                account.BoughtTiles += figures.BoughtTiles;
                account.LargestAreaBuilt = Math.Max(account.LargestAreaBuilt, figures.LargestAreaBuilt);
                if (!ranked)
                {
                    account.PlayedFriendly++;
                    account.WonFriendly += won ? 1 : 0;
                    account.LostFriendly += won ? 0 : 1;
                    continue;
                }
                account.Played++;
                account.Won += won ? 1 : 0;
                account.Lost += won ? 0 : 1;
                var opponents = ratings.Where(r => r.Key != human).Select(r => r.Value).DefaultIfEmpty(1000).Average();
                var expected = 1.0 / (1.0 + Math.Pow(10, (opponents - ratings[human]) / 400.0));
                var change = (int)Math.Round(32 * ((won ? 1 : 0) - expected));
                game.NetworkGameInfos.EloMatchResults.Add(new ELOMatchResult { AccountId = human, RankingPointsOld = account.Elo, RankingPoints = account.Elo + change, RankName = RankName(account.Elo + change) });
                account.Elo += change;
            }
            // Seats without an account (the AI) keep their rating.
            foreach (var seat in game.PlayerGuidsSorted.Where(id => ranked && !online.Humans.Contains(id)))
            {
                game.NetworkGameInfos.EloMatchResults.Add(new ELOMatchResult { AccountId = seat, RankingPointsOld = ratings[seat], RankingPoints = ratings[seat], RankName = RankName(ratings[seat]) });
            }
        }

        private static string RankName(Account account)
        {
            return RankName(account.Elo);
        }

        private static string RankName(int elo)
        {
            return "rank" + Math.Max(0, Math.Min(9, (elo - 800) / 100));
        }

        // ---- matchmaking and custom games ----

        private void Enqueue(Guid accountId, int count, DateTime since)
        {
            var entry = queue.FirstOrDefault(q => q.Account == accountId);
            if (entry == null)
            {
                queue.Add(entry = new QueueEntry { Account = accountId, Since = since });
            }
            entry.Count = count;
            entry.Since = since < entry.Since ? since : entry.Since;
        }

        private MatchMakingRequestInfoSignal MatchMakingInfo(Account account, string prefix)
        {
            var entry = queue.FirstOrDefault(q => q.Account == account.Id);
            return new MatchMakingRequestInfoSignal { MatchMakingQueueRequest = new MatchMakingQueueRequest { GamePrefix = prefix, RequestedGamesCount = entry == null ? 0 : entry.Count } };
        }

        /// <summary>Pairs queued players; one who has waited AIFillDelay gets an AI opponent.</summary>
        private void Match(List<Action> after)
        {
            while (true)
            {
                var waiting = queue.Where(q => q.Count > 0).OrderBy(q => q.Since).ToList();
                List<QueueEntry> seats;
                if (waiting.Count >= 2)
                {
                    seats = waiting.Take(2).ToList();
                }
                else if (waiting.Count == 1 && Now - waiting[0].Since >= AIFillDelay)
                {
                    seats = waiting;
                }
                else
                {
                    break;
                }
                var players = seats.Select(s => new PlayerIdNamePic { Id = s.Account, Name = accounts[s.Account].Name }).ToList();
                if (players.Count == 1)
                {
                    players.Add(new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "Medium AI" });
                }
                foreach (var seat in seats)
                {
                    seat.Count--;
                }
                queue.RemoveAll(q => q.Count <= 0);
                var online = CreateGame(NewSetup(GameType.Ranked, Guid.Empty, players.OrderBy(p => random.Next()).ToList()), seats.Select(s => s.Account));
                online.Game.MetaGameInfos.TimeForTurn = TimeSpan.FromMinutes(TurnTimeInMinutes);
                StartGame(online, after);
            }
        }

        /// <summary>A game among friends (and AI seats); it starts once every invited account has accepted.</summary>
        private Guid CustomGame(Account creator, CustomGameSignal signal, List<Action> after)
        {
            var seats = signal.Players != null && signal.Players.Count >= 2 ? signal.Players : new List<PlayerIdNamePic> { new PlayerIdNamePic { Id = creator.Id, Name = creator.Name }, new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "Medium AI" } };
            if (!seats.Any(s => s.Id == creator.Id))
            {
                throw new InvalidOperationException("the creator must have a seat");
            }
            var given = signal.AdditionalGameData as IXSAdditionalData;
            var setup = NewSetup(GameType.OnlineInvite, Guid.Empty, seats);
            if (given != null)
            {
                setup.ScoringTiles = given.ScoringTiles;
                setup.Wanderer = given.Wanderer;
                setup.TurnTimeInMinutes = given.TurnTimeInMinutes > 0 ? given.TurnTimeInMinutes : setup.TurnTimeInMinutes;
            }
            var online = CreateGame(setup, seats.Select(s => s.Id).Where(id => accounts.ContainsKey(id)));
            foreach (var invited in online.Humans.Where(id => id != creator.Id))
            {
                online.Pending.Add(invited);
                accounts[invited].Notifications.Add(new ChatThreadMessage
                {
                    Sender = creator.Id,
                    Time = Now,
                    Message = online.Game.Id.ToString(),
                    Notification = new NotifyCustomTwoPlayerGameCreated
                    {
                        GameId = online.Game.Id,
                        CreatorId = creator.Id,
                        GamePrefix = GamePrefix,
                        PlayerIdNamePics = seats,
                        AdditionalGameData = setup,
                    },
                });
            }
            if (online.Pending.Count == 0)
            {
                StartGame(online, after);
            }
            return online.Game.Id;
        }

        private void AnswerInvitation(Account account, CustomGameReplySignal reply, List<Action> after)
        {
            OnlineGame online;
            if (!games.TryGetValue(reply.GameId, out online) || !online.Pending.Remove(account.Id))
            {
                throw new InvalidOperationException("no invitation to game " + reply.GameId);
            }
            account.Notifications.RemoveAll(n => n.Notification is NotifyCustomTwoPlayerGameCreated && n.Message == reply.GameId.ToString());
            if (!reply.Accept)
            {
                games.Remove(reply.GameId);
                foreach (var other in online.Humans.Where(h => h != account.Id))
                {
                    accounts[other].Notifications.RemoveAll(n => n.Message == reply.GameId.ToString());
                }
                return;
            }
            if (online.Pending.Count == 0)
            {
                StartGame(online, after);
            }
        }

        private GameReplayData Replay(Account account, Guid gameId)
        {
            OnlineGame online;
            if (!games.TryGetValue(gameId, out online) || !online.Game.MetaGameInfos.GameEnded || account.RemovedReplays.Contains(gameId))
            {
                return null;
            }
            var game = online.Game;
            return new GameReplayData
            {
                GameId = game.Id,
                PlayerOrder = game.PlayerGuidsSorted.ToList(),
                PlayerDict = game.Players.ToDictionary(p => p.Key, p => new ReplayPlayerInfo { Name = p.Value.Name, Elo = FindAccountLocked(p.Key) != null ? accounts[p.Key].Elo : 1000 }),
                AdditionalGameData = online.Setup,
                GameStartTime = game.MetaGameInfos.GameStartDate,
                GameEndTime = online.EndTime,
                Version = game.NetworkGameInfos.Version,
                TurnSteps = game.TurnSteps,
            };
        }

        /// <summary>Once a second (and whenever a host calls it): matchmaking with AI seats for who waited long enough.</summary>
        public void Tick()
        {
            var after = new List<Action>();
            lock (sync)
            {
                Match(after);
            }
            foreach (var action in after)
            {
                action();
            }
        }
    }
}
