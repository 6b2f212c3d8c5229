// Stand-in for the game's servers: the sign-in/REST service (OAuth2 token endpoint, account
// registration, version check, merge key) over HTTP on 127.0.0.1, and the realtime SignalR hubs
// (message feed, game, matchmaking, social, achievements, purchases) as BestHTTP.SignalR's
// in-process ISignalRServer. It keeps everything in memory and answers from that; games are created
// and advanced only through the game's own rules (GameLogicController), the other seats played by
// the game's own AI (OnlineGames.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets._DDNetLibs.Net;
using BestHTTP.SignalR;
using ddNet.BaseLogic.ddNetApiCommands.Replys;
using ddNet.BaseLogic.ddNetApiCommands_v2;
using ddNet.BaseLogic.ddNetApiCommands_v2.Replys;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.Chat;
using ddNet.BaseLogic.ddNetMessaging.Signals.IAP;
using ddNet.BaseLogic.Identity;
using ddNet.Logic.Base.ddNetApiCommands;
using ddNet.Logic.Base.ddNetMessaging;
using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>
    /// Keeps accounts, tokens and SignalR connections in memory behind the one lock sync. Start
    /// must run first: it picks a free port, sets BaseUrl and starts the one-second Tick timer.
    /// HTTP requests go from Listen to Serve on a pool thread, then to Route by lowercased path,
    /// which hands sign-in to Token and password resets to ResetPassword. Connect maps a connection
    /// id to its account, and Invoke routes each lowercased "hub.method" name through Dispatch,
    /// then DispatchGame. Pushes queued in the call's After list run only after the lock is
    /// released. Feed messages stay in Account.Feed until a reconnect lists them as read.
    /// </summary>
    public class Account
    {
        public Guid Id;
        public string Email;
        public string Name;
        public byte[] Salt;
        public byte[] PasswordHash;
        public int Elo = 1000;
        public int Played, Won, Lost, PlayedFriendly, WonFriendly, LostFriendly;
        public int TilesPlaced, GoldEarned, BoughtTiles, LargestAreaBuilt;
        public string MergeKey;
        public string PushId;
        public DateTime LastOnline;
        /// <summary>Accounts this one has asked or accepted as friends; a friendship stands when each holds the other.</summary>
        public HashSet<Guid> Friends = new HashSet<Guid>();
        public HashSet<Guid> RemovedReplays = new HashSet<Guid>();
        public List<ChatThreadMessage> Notifications = new List<ChatThreadMessage>();
        public Dictionary<string, string> Settings = new Dictionary<string, string>();
        public HashSet<string> PaidProducts = new HashSet<string>();
        /// <summary>Each game's achievements by name: unlocked, or (false) only triggered by the rules for the client to show.</summary>
        public Dictionary<string, Dictionary<string, bool>> Achievements = new Dictionary<string, Dictionary<string, bool>>();
        /// <summary>Feed messages sent but not confirmed yet, in order.</summary>
        public List<JObject> Feed = new List<JObject>();
    }

    public partial class GameServer : ISignalRServer
    {
        public const string FeedHub = "ddNetMessageFeedHub";

        private readonly object sync = new object();
        private readonly Dictionary<string, Account> accountsByEmail = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, Account> accounts = new Dictionary<Guid, Account>();
        private readonly Dictionary<string, Tuple<Guid, DateTime>> refreshTokens = new Dictionary<string, Tuple<Guid, DateTime>>();
        private readonly Dictionary<string, Guid> connections = new Dictionary<string, Guid>();
        private readonly byte[] signingKey = RandomNumberGenerator.GetBytes(32);
        private readonly Random random = new Random();
        private readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new GameTypesBinder(),
        });
        private HttpListener listener;
        private Timer clock;

        public TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromHours(1);
        public TimeSpan RefreshTokenLifetime { get; set; } = TimeSpan.FromDays(30);
        /// <summary>Clients older than this may not play online (null: every version may).</summary>
        public Version MinimumClientVersion { get; set; }
        /// <summary>The address the server listens on once started, e.g. http://127.0.0.1:51234/ .</summary>
        public string BaseUrl { get; private set; }

        public event Action<string, string, string, object[]> Push;
        public event Action<string> Dropped;

        /// <summary>Listens for HTTP on a free port of 127.0.0.1 and starts the clock of matchmaking and due times.</summary>
        public void Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Listen);
            clock = new Timer(_ => Tick(), null, 1000, 1000);
        }

        public void Stop()
        {
            clock?.Dispose();
            clock = null;
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        // ---- accounts and tokens ----

        /// <summary>Creates an account; null if the e-mail is taken.</summary>
        public Account CreateAccount(string email, string password)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) || accountsByEmail.ContainsKey(email))
                {
                    return null;
                }
                var account = new Account { Id = Guid.NewGuid(), Email = email, Name = email.Split('@')[0], Salt = RandomNumberGenerator.GetBytes(16) };
                account.PasswordHash = Hash(account.Salt, password);
                accountsByEmail[email] = account;
                accounts[account.Id] = account;
                return account;
            }
        }

        public Account FindAccount(Guid id)
        {
            lock (sync)
            {
                Account account;
                return accounts.TryGetValue(id, out account) ? account : null;
            }
        }

        public Account FindAccount(string email)
        {
            lock (sync)
            {
                Account account;
                return accountsByEmail.TryGetValue(email ?? string.Empty, out account) ? account : null;
            }
        }

        public void MakeFriends(Guid a, Guid b)
        {
            lock (sync)
            {
                accounts[a].Friends.Add(b);
                accounts[b].Friends.Add(a);
            }
        }

        /// <summary>Only a test's own call marks a product paid; the store itself answers unpaid.</summary>
        public void GrantProduct(Guid accountId, string productId)
        {
            lock (sync)
            {
                accounts[accountId].PaidProducts.Add(productId);
            }
        }

        private static byte[] Hash(byte[] salt, string password)
        {
            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 10000, HashAlgorithmName.SHA256, 32);
        }

        private Dictionary<string, object> IssueTokens(Account account)
        {
            var now = DateTimeOffset.UtcNow;
            var claims = new Dictionary<string, object>
            {
                { "sub", account.Id.ToString() },
                { "name", account.Name },
                { "iat", now.ToUnixTimeSeconds() },
                { "exp", now.Add(AccessTokenLifetime).ToUnixTimeSeconds() },
            };
            var jwt = new JwtEncoder(new HMACSHA256Algorithm(), new JsonNetSerializer(), new JwtBase64UrlEncoder()).Encode(claims, signingKey);
            var refresh = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            refreshTokens[refresh] = Tuple.Create(account.Id, DateTime.UtcNow + RefreshTokenLifetime);
            return new Dictionary<string, object>
            {
                { "access_token", jwt },
                { "token_type", "Bearer" },
                { "expires_in", (int)AccessTokenLifetime.TotalSeconds },
                { "refresh_token", refresh },
                { "refresh_token_expires_in", (int)RefreshTokenLifetime.TotalSeconds },
            };
        }

        /// <summary>The account a bearer token (with or without its "bearer " prefix) stands for; null if it is forged, expired or unknown.</summary>
        public Account Authenticate(string authorization)
        {
            if (string.IsNullOrEmpty(authorization))
            {
                return null;
            }
            var token = authorization.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : authorization.Trim();
            try
            {
                var json = new JsonNetSerializer();
                var decoder = new JwtDecoder(json, new JwtValidator(json, new UtcDateTimeProvider()), new JwtBase64UrlEncoder(), new HMACSHA256Algorithm());
                var claims = decoder.DecodeToObject<Dictionary<string, object>>(token, signingKey, true);
                if (!claims.ContainsKey("exp"))
                {
                    return null;
                }
                return FindAccount(new Guid(Convert.ToString(claims["sub"])));
            }
            catch (Exception)
            {
                return null;
            }
        }

        // ---- HTTP (sign-in and REST) ----

        private async Task Listen()
        {
            var http = listener;
            while (http != null && http.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await http.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            int status = 200;
            object reply;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                reply = Route(context.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant(), body, context.Request.Headers["Authorization"], ref status);
            }
            catch (Exception e)
            {
                status = 500;
                reply = new EmptyApiReply { Error = e.Message };
            }
            var bytes = Encoding.UTF8.GetBytes(JsonHelper.Serialize(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=UTF-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>The analytics events received, as the form bodies they came in.</summary>
        public readonly List<string> AnalyticsEvents = new List<string>();

        private object Route(string path, string body, string authorization, ref int status)
        {
            if (path == "httpapi")
            {
                lock (sync)
                    AnalyticsEvents.Add(WebUtility.UrlDecode(body));
                Console.WriteLine("Analytics received: " + System.Text.RegularExpressions.Regex.Match(WebUtility.UrlDecode(body), "\"event_type\":\"(\\w+)\"").Groups[1].Value);
                return 1;
            }
            if (path == "")
            {
                return "<html><body>Current IP Address: 127.0.0.1</body></html>";
            }
            if (path == "connect/token")
            {
                var form = body.Split('&').Where(p => p.Length > 0).Select(p => p.Split('='))
                    .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : string.Empty);
                return Token(form, ref status);
            }
            if (path == "api/v2/account/register")
            {
                var command = JsonHelper.Deserialize<RegisterAccountCommand>(body);
                var account = command.Account == null ? null : CreateAccount(command.Account.Email, command.Account.Password);
                if (account == null)
                {
                    return new RegisterAccountReply { Error = "This e-mail address cannot be registered (missing or already in use)." };
                }
                return new RegisterAccountReply { Account = new ddNetAccountBase { Email = command.Account.Email, Password = command.Account.Password } };
            }
            if (path == "api/checkversion")
            {
                var command = JsonHelper.Deserialize<CheckVersionApiCommand>(body);
                Version client;
                var ok = MinimumClientVersion == null || (Version.TryParse(command.ClientVersion, out client) && client >= MinimumClientVersion);
                return new CheckVersionApiReply { VersionOk = ok, Error = ok ? null : "You need to update your client to play online" };
            }
            if (path == "api/account/mergekeyset")
            {
                var account = Authenticate(authorization);
                if (account == null)
                {
                    status = 401;
                    return new MergeKeySetReply { Error = "unauthorized" };
                }
                lock (sync)
                {
                    account.MergeKey = account.MergeKey ?? new string(Enumerable.Range(0, 8).Select(i => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[random.Next(32)]).ToArray());
                    return new MergeKeySetReply { AccountMergeKeySet = new AccountMergeKeySet { AccountName = account.Email, Key = account.MergeKey } };
                }
            }
            if (path == "api/account/passwordresettoken" || path == "api/account/resetpassword")
            {
                return ResetPassword(path, JsonHelper.Deserialize<ResetPasswordApiCommand>(body));
            }
            status = 404;
            return new EmptyApiReply { Error = "no such command: " + path };
        }

        private readonly Dictionary<string, string> resetCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The e-mails sent (reset codes), as "to: text"; each is also printed, as the mail would arrive.</summary>
        public readonly List<string> Mails = new List<string>();

        private ResetPasswordApiReply ResetPassword(string path, ResetPasswordApiCommand command)
        {
            lock (sync)
            {
                Account account;
                if (!accountsByEmail.TryGetValue(command.Email ?? string.Empty, out account))
                    return new ResetPasswordApiReply { ResetPasswordError = "No account with this e-mail address." };
                if (path == "api/account/passwordresettoken")
                {
                    resetCodes[command.Email] = random.Next(100000, 1000000).ToString();
                    Mails.Add(command.Email + ": your password reset code is " + resetCodes[command.Email]);
                    Console.WriteLine("Mail to " + Mails[Mails.Count - 1]);
                    return new ResetPasswordApiReply { Done = true };
                }
                string code;
                if (string.IsNullOrEmpty(command.NewPassword) || !resetCodes.TryGetValue(command.Email, out code) || code != command.Token)
                    return new ResetPasswordApiReply { ResetPasswordError = "The code is wrong." };
                resetCodes.Remove(command.Email);
                account.PasswordHash = Hash(account.Salt, command.NewPassword);
                return new ResetPasswordApiReply { Done = true };
            }
        }

        private object Token(Dictionary<string, string> form, ref int status)
        {
            string grant;
            form.TryGetValue("grant_type", out grant);
            lock (sync)
            {
                if (grant == "password")
                {
                    string user, password;
                    form.TryGetValue("username", out user);
                    form.TryGetValue("password", out password);
                    var account = FindAccount(user);
                    if (account != null && password != null && CryptographicOperations.FixedTimeEquals(Hash(account.Salt, password), account.PasswordHash))
                    {
                        return IssueTokens(account);
                    }
                    status = 400;
                    return new Dictionary<string, string> { { "error", "invalid_grant" }, { "error_description", "The user name or password is incorrect." } };
                }
                if (grant == "refresh_token")
                {
                    string refresh;
                    Tuple<Guid, DateTime> entry;
                    form.TryGetValue("refresh_token", out refresh);
                    if (refresh != null && refreshTokens.TryGetValue(refresh, out entry) && entry.Item2 > DateTime.UtcNow && accounts.ContainsKey(entry.Item1))
                    {
                        refreshTokens.Remove(refresh);
                        return IssueTokens(accounts[entry.Item1]);
                    }
                    status = 400;
                    return new Dictionary<string, string> { { "error", "invalid_grant" }, { "error_description", "The refresh token is invalid or expired." } };
                }
                status = 400;
                return new Dictionary<string, string> { { "error", "unsupported_grant_type" }, { "error_description", "grant_type " + grant + " is not supported" } };
            }
        }

        // ---- SignalR ----

        public bool Connect(string connectionId, string authorization)
        {
            var account = Authenticate(authorization);
            if (account == null)
            {
                return false;
            }
            lock (sync)
            {
                connections[connectionId] = account.Id;
                account.LastOnline = DateTime.UtcNow;
            }
            return true;
        }

        public void Disconnect(string connectionId)
        {
            lock (sync)
            {
                connections.Remove(connectionId);
            }
        }

        public bool IsConnected(Guid accountId)
        {
            lock (sync)
            {
                return connections.ContainsValue(accountId);
            }
        }

        public object Invoke(string connectionId, string hub, string method, JToken[] args)
        {
            object reply;
            List<Action> after = new List<Action>();
            lock (sync)
            {
                Guid accountId;
                if (!connections.TryGetValue(connectionId, out accountId))
                {
                    throw new InvalidOperationException("not signed in");
                }
                var call = new HubCall { Account = accounts[accountId], Args = args, Serializer = serializer, After = after };
                reply = Dispatch(hub.ToLowerInvariant() + "." + method.ToLowerInvariant(), call);
            }
            // Pushes run after the reply is made, outside the lock.
            foreach (var action in after)
            {
                action();
            }
            return reply == null ? null : JToken.Parse(JsonHelper.Serialize(reply));
        }

        private class HubCall
        {
            public Account Account;
            public JToken[] Args;
            public JsonSerializer Serializer;
            public List<Action> After;

            public T Arg<T>(int index = 0)
            {
                return Args.Length > index && Args[index].Type != JTokenType.Null ? Args[index].ToObject<T>(Serializer) : default(T);
            }
        }

        private object Dispatch(string name, HubCall call)
        {
            var account = call.Account;
            switch (name)
            {
                case "ddnetmessagefeedhub.signalrconnection":
                    var connection = call.Arg<ConnectionSignal>() ?? new ConnectionSignal();
                    var read = new HashSet<Guid>(connection.ReadMessages ?? new List<Guid>());
                    account.Feed.RemoveAll(m => read.Contains((Guid)m["MessageID"]));
                    if (read.Count == 0 && account.Feed.Count > 0)
                    {
                        var resend = account.Feed.ToList();
                        call.After.Add(() => PushFeed(account.Id, resend));
                    }
                    return new EmptySignal();
                case "ddnetmessagefeedhub.sendchatmsg":
                    return new EmptySignal();
                case "ddnetsocialhub.reportonline":
                    account.LastOnline = DateTime.UtcNow;
                    return new EmptySignal();
                case "ddnetsocialhub.reportclientidforonesignal":
                    account.PushId = call.Arg<DoubleStringSignal>().String2;
                    return new EmptySignal();
                case "ddnetsocialhub.friends":
                    var of = FindAccountLocked(call.Arg<GuidSignal>().Guid) ?? account;
                    return new ddNet.BaseLogic.ddNetMessaging.Signals.Social.FriendsSignal
                    {
                        Friends = of.Friends.Union(accounts.Values.Where(a => a.Friends.Contains(of.Id)).Select(a => a.Id)).Select(id => accounts[id]).Select(f => new ddNet.BaseLogic.Profile.FriendInfo
                        {
                            ddNetAccountID = f.Id, DisplayName = f.Name, AcceptedSelf = of.Friends.Contains(f.Id), AcceptedOther = f.Friends.Contains(of.Id),
                            GamesInfo = new ddNet.BaseLogic.Profile.GamesInfo { Games = { GamePrefix } },
                        }).ToList(),
                    };
                case "ddnetsocialhub.friendrequest":
                case "ddnetsocialhub.acceptfriendrequest":
                    account.Friends.Add(FindAccountLocked(call.Arg<GuidSignal>().Guid).Id);
                    return new EmptySignal();
                case "ddnetsocialhub.rejectfriendrequest":
                    FindAccountLocked(call.Arg<GuidSignal>().Guid).Friends.Remove(account.Id);
                    return new EmptySignal();
                case "ddnetsocialhub.mychatthreadinfoswithfriends":
                    return new ChatThreadWithFriendInfosSignal
                    {
                        ChatThreadWithFriendInfos = account.Friends.Where(id => accounts[id].Friends.Contains(account.Id)).Select(id => new ChatThreadWithFriendInfo { FriendId = id, FriendName = accounts[id].Name }).ToList(),
                    };
                case "ddnetsocialhub.requestnotificationsthreadforuser":
                    var prefix = call.Arg<StringSignal>().String;
                    return new ChatThreadSignal
                    {
                        ChatThread = new ChatThread { Id = account.Id, ChatMessages = account.Notifications.Where(n => n.Notification == null || n.Notification.GamePrefix == prefix).ToList() },
                    };
                case "ddnetsocialhub.removereplayfromaccount":
                    account.RemovedReplays.Add(call.Arg<ddNet.BaseLogic.ddNetMessaging.Signals.RemoveReplayFromAccountSignal>().GameId);
                    return new EmptySignal();
                case "ddnetsocialhub.concretereplay":
                    return new ddNet.BaseLogic.ddNetMessaging.Signals.Social.GameReplayDataSignal { Replay = Replay(account, call.Arg<GuidSignal>().Guid) };
                case "ddnetmatchmakinghub.matchmakingrequestinfo":
                    return MatchMakingInfo(account, call.Arg<StringSignal>().String);
                case "ddnetmatchmakinghub.myrunninggamescount":
                    return new IntegerSignal { Integer = GamesOf(account.Id).Count(g => !g.Game.MetaGameInfos.GameEnded) };
                case "ddnetachievementshub.myachievementsforgame":
                    return new
                    {
                        AchievementInfo = new
                        {
                            TriggeredAchievements = account.Achievements.ToDictionary(a => a.Key, a => a.Value.ToDictionary(n => n.Key, n => new { Unlocked = n.Value })),
                        },
                    };
                case "ddnetiaphub.executeiap":
                    var purchase = call.Arg<ExecuteIAPSignal>();
                    var paid = Store.AppStore.IsValidReceipt(purchase.ProductId, purchase.Receipt);
                    if (paid)
                        account.PaidProducts.Add(purchase.ProductId);
                    return new IsSuccessSignal { IsSuccess = paid, Error = paid ? null : "not paid" };
                case "ddnetiaphub.myiaps":
                    return new IAPsSignal { ProductIds = account.PaidProducts.ToList() };
                case "ddnetiaphub.availableiaps":
                    return new IAPsSignal { ProductIds = Products.ToList() };
                case "ddnetiaphub.restoreiaps":
                    foreach (var receipt in call.Arg<RestoreIAPsSignal>().Receipts.Where(r => Store.AppStore.IsValidReceipt(r.Key, r.Value)))
                        account.PaidProducts.Add(receipt.Key);
                    return new EmptySignal();
                case "ddnetiaphub.iapversion":
                    return new IntegerSignal { Integer = 1 };
            }
            return DispatchGame(name, call);
        }

        /// <summary>The products the store lists; none is paid unless a test grants it.</summary>
        public List<string> Products { get; } = new List<string> { "ixs_dlc_1" };

        private Account FindAccountLocked(Guid id)
        {
            Account account;
            return accounts.TryGetValue(id, out account) ? account : null;
        }

        /// <summary>An account unlocked an achievement in a game (a test's report).</summary>
        public void UnlockAchievement(Guid accountId, string gamePrefix, string name)
        {
            lock (sync)
            {
                AchievementsOf(accounts[accountId], gamePrefix)[name] = true;
            }
        }

        private static Dictionary<string, bool> AchievementsOf(Account account, string gamePrefix)
        {
            Dictionary<string, bool> names;
            if (!account.Achievements.TryGetValue(gamePrefix, out names))
            {
                account.Achievements[gamePrefix] = names = new Dictionary<string, bool>();
            }
            return names;
        }

        // ---- the message feed ----

        /// <summary>Adds messages to an account's feed and pushes them to its connections.</summary>
        private void Send(Guid accountId, IEnumerable<ddNetMessageBase> messages, List<Action> after)
        {
            var account = FindAccountLocked(accountId);
            if (account == null)
            {
                return;
            }
            var batch = messages.Select(m =>
            {
                var json = JObject.Parse(JsonHelper.Serialize(m));
                json["MessageType"] = m.GetType().FullName;
                json["MessageID"] = Guid.NewGuid();
                return json;
            }).ToList();
            if (batch.Count == 0)
            {
                return;
            }
            account.Feed.AddRange(batch);
            after.Add(() => PushFeed(accountId, batch));
        }

        private void PushFeed(Guid accountId, List<JObject> batch)
        {
            var signal = JToken.Parse(JsonHelper.Serialize(new NewMessagesSignal { SerializedMessages = new JArray(batch).ToString(Formatting.None) }));
            foreach (var connection in ConnectionsOf(accountId))
            {
                Push?.Invoke(connection, FeedHub, "NewMessages", new object[] { signal });
            }
        }

        private List<string> ConnectionsOf(Guid accountId)
        {
            lock (sync)
            {
                return connections.Where(c => c.Value == accountId).Select(c => c.Key).ToList();
            }
        }

        /// <summary>Signs the account out on every device: its refresh tokens end and its clients are told to log out.</summary>
        public void ForceLogout(Guid accountId)
        {
            lock (sync)
            {
                foreach (var key in refreshTokens.Where(r => r.Value.Item1 == accountId).Select(r => r.Key).ToList())
                {
                    refreshTokens.Remove(key);
                }
            }
            foreach (var connection in ConnectionsOf(accountId))
            {
                Push?.Invoke(connection, FeedHub, "ForceLogoutByServer", new object[0]);
            }
        }

        /// <summary>Shows a notice on every connected client.</summary>
        public void GlobalNotification(string text)
        {
            Push?.Invoke(null, FeedHub, "GlobalNotification", new object[] { text });
        }

        /// <summary>Breaks the link to the account's clients; they reconnect by themselves.</summary>
        public void DropConnections(Guid accountId)
        {
            foreach (var connection in ConnectionsOf(accountId))
            {
                Dropped?.Invoke(connection);
            }
        }
    }
}
