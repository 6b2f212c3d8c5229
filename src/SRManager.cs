/*
 * Owns the app's SignalR connection and its hubs, switching between two paths: when
 * ParameterHolder.Instance.IsddNetVNext is set, calls are forwarded to SRCoreManager; otherwise a
 * BestHTTP Connection is built here. Awake creates the shared hubs and publishes them on Net, and
 * SetConnection must run before Connect, ForceClose or ConnectionStates use the connection.
 * Connect hands out a promise backed by connectionDeferred, which the OnConnected and OnClosed
 * handlers settle. HeaderAuthenticator supplies the bearer header for every request, and
 * JsonNetSREncoder writes and reads messages with type names so signal subclasses round-trip.
 */
using System;
using System.Collections.Generic;
using Promises;

using BestHTTP;
using BestHTTP.SignalR;
using BestHTTP.SignalR.Authentication;
using BestHTTP.SignalR.Hubs;
using Assets._DDNetLibs.Net.SignalRHubs;

using UnityEngine;

using ddNet.BaseLogic;
using _DDNetSharedScripts.Helpers;
using Assets._DDNetLibs.Net;

using ddNet.BaseLogic.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.Matchmaking;

using System.Reflection;
using _DDNetLibs;

using System.Linq;
using Assets.__ddNetVNext.Identity.IdentityManager;

public class SRManager : zfMonoBehaviourSingleton<SRManager>
{
    private Connection signalRConnection;
    private ddNetMessageFeedHub msgFeedHub;

    private ddNetSocialHub socialHub;
    private ddNetAchievementsHub achievementsHub;
    private ddNetMatchMakingHub matchMakingHub;
    private ddNetIAPHub IAPHub;

    public bool ShowDebugGui;
    public int HubCallTimeout;
    public int HubCallRetries;
    public int HubCallRetryWaitTime;

    /// <summary>
    /// Awake adds four hubs and SetConnection appends the message feed and game hubs; the
    /// Connection gets an array copy of this list when it is built, so hubs added later are not
    /// part of it.
    /// </summary>
    private List<Hub> hubs = new List<Hub>();

    private Uri uri
    {
        // A new Uri is built on each read by appending "signalr" to the base URL with plain string
        // concatenation and no separator added.
        get { return new Uri(WebServiceHelper._.BaseUrl + "signalr"); }
    }

    private string _ConnectionId;
    public string ConnectionId
    {
        get { return _ConnectionId; }
        private set { _ConnectionId = value; }
    }

    public Guid SessionID {
        // msgFeedHub is only created on the legacy path of SetConnection, so reading this earlier,
        // or in vNext mode, throws NullReferenceException.
        get { return msgFeedHub.SessionId; }
    }

    void Update()
    {          
        // The feed hub and the hub runner are pumped every frame only on the legacy path, and only
        // once SetConnection has created the feed hub.
        if (!ParameterHolder.Instance.IsddNetVNext && msgFeedHub != null)
        {
            msgFeedHub.Update();
            ddNetSignalRHubRunner.Update();
        }
    }

    /// <summary>
    /// Shared by Connect and the connection events: Connect creates it if absent, OnConnected
    /// resolves or rejects it, and OnClosed rejects it and sets it back to null.
    /// </summary>
    private Deferred<string> connectionDeferred;
    /// <summary>
    /// Held true only while ForceClose runs, so Connect fails fast and, if OnClosed fires
    /// meanwhile, the network error dialog is skipped.
    /// </summary>
    private bool connectionLock = false;
    public Promise<string> Connect()
    {
        if (ParameterHolder.Instance.IsddNetVNext)
        {
            // SRCoreManager's result is adapted to a Promise<string>; Resolve is called with no
            // argument, so no value is passed through.
            var d = new Deferred<string>();
            SRCoreManager.Instance.HubConnection()
                .Done(o => { d.Resolve(); })
                .Fail(o => { d.Reject(o.Error); });
            return d.Promise();
        }
        else
        {
            // Returns an already rejected promise rather than opening while a forced close is in
            // progress.
            if (connectionLock)
            {
                var d = new Deferred<string>();
                d.Reject("unable to open connection because it is locked");
                return d.Promise();
            }

            // Repeated calls before the connection settles share one promise; since OnConnected
            // does not clear it, later calls after a successful connect get the same resolved
            // promise until OnClosed clears it.
            if (connectionDeferred == null)
            {
                connectionDeferred = new Deferred<string>();
            }

            // Open is called on every call, even while an attempt is pending; signalRConnection
            // must already exist from SetConnection.
            signalRConnection.Open();

            return connectionDeferred.Promise();
        }
    }

    public void ForceClose()
    {
        if (ParameterHolder.Instance.IsddNetVNext)
        {
            SRCoreManager.Instance.ForceClose();
        }
        else
        {
            // The lock is raised before Close and lowered afterwards; because exceptions are
            // caught and logged, it is lowered even when Close throws.
            connectionLock = true;

            if (signalRConnection != null)
            {
                try
                {
                    signalRConnection.Close();

                    // The hub runner's connection is dropped only if Close returned without
                    // throwing.
                    ddNetSignalRHubRunner.ForceCloseConnection();
                }
                catch (Exception ex)
                {
                    Db.LogException("SRManager, ForceClose error", ex);
                }
            }

            connectionLock = false;
        }
    }

    public ConnectionStates ConnectionStates
    {
        // Throws NullReferenceException before SetConnection and in vNext mode, where
        // signalRConnection is never created.
        get { return signalRConnection.State; }
    }

    public bool IsOnline
    {
        get 
        {
            if (ParameterHolder.Instance.IsddNetVNext)
            {
                return SRCoreManager.Instance.IsOnline;
            }

            // A connection that has not been created yet reads as offline.
            return signalRConnection != null && signalRConnection.State == ConnectionStates.Connected;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        HTTPManager.UseAlternateSSLDefaultValue = true;

        socialHub = new ddNetSocialHub();
        achievementsHub = new ddNetAchievementsHub();
        matchMakingHub = new ddNetMatchMakingHub();
        IAPHub = new ddNetIAPHub();

        // These hubs are created in both modes, but only the legacy Connection receives the list;
        // callers reach them through Net.
        hubs.Add(socialHub);
        hubs.Add(achievementsHub);
        hubs.Add(matchMakingHub);
        hubs.Add(IAPHub);

        Net.Social = socialHub;
        Net.Achievements = achievementsHub;
        Net.MatchMaking = matchMakingHub;
        Net.IAP = IAPHub;
    }

    public void SetConnection<T>(Assembly gameAssembly, string gamePrefix, T gamehub) where T : Hub, IGameHubBase
    {
        if (ParameterHolder.Instance.IsddNetVNext)
        {
            SRCoreManager.Instance.SetConnection(gameAssembly, gamePrefix);
        }
        else
        {
            // Both hubs must be in the list before the Connection is built below, since it
            // receives an array copy.
            msgFeedHub = new ddNetMessageFeedHub();
            hubs.Add(msgFeedHub);

            MessageManager._.GameAssembly = gameAssembly;

            Net.GameBase = gamehub;

            msgFeedHub.SetAssemblys(gameAssembly, gamePrefix);
            hubs.Add(gamehub);

            signalRConnection = new Connection(uri, hubs.ToArray());

            signalRConnection.ReconnectDelay = TimeSpan.FromSeconds(3);

            signalRConnection.JsonEncoder = new JsonNetSREncoder();

            signalRConnection.AuthenticationProvider = new HeaderAuthenticator();
            // On authentication failure the connection is force-closed, so the lock is held while
            // that close runs.
            signalRConnection.AuthenticationProvider.OnAuthenticationFailed += (IAuthenticationProvider provider, string reason) =>
            {
                Db.LogError("SignalR Authentication failed: " + reason);

                ForceClose();
            };

            signalRConnection.OnConnected += (con) =>
            {
                // A Guid.Empty identity is treated as not logged in: the session is logged out and
                // the pending Connect promise is rejected instead of resolved.
                if (ddNetIdentityManagervNext._.ddNetId == Guid.Empty)
                {
                    ddNetIdentityManagervNext.Instance.Logout();

                    connectionDeferred?.Reject();
                }
                else
                {
                    Db.Log("signalRConnection.OnConnected. Transport: " + con.Transport.Name);

                    // Resolved with no value, so the Connect promise carries no connection id;
                    // ConnectionId is set a few lines later.
                    connectionDeferred?.Resolve();

                    TopPanelManager._.SetConnectivity(Color.green);

                    ConnectionId = con.NegotiationResult.ConnectionId;
                    signalRLabelText = ConnectionId + " transport: " + con.Transport.Name;

                    msgFeedHub.SignalRConnection(new List<Guid>());

                    NetHelpers.CheckForChatMessages();

                    // When the server reports a queue request, matchmaking is cancelled first and
                    // the queue is rejoined only after the cancel completes, with the same count;
                    // e.g. a RequestedGamesCount of 2 rejoins asking for 2, while 0 stays out of
                    // the queue.
                    NetHelpers.CheckIfUserIsInRankedQueue(gamePrefix).Done(signal =>
                    {
                        MessageManager.GameHub.CancelMatchMaking(new CancelMatchMakingSignal { GamePrefix = ddNetIdentityManagervNext._.GamePrefix }).Done(emptySignal =>
                        {
                            if (signal.MatchMakingQueueRequest.RequestedGamesCount > 0)
                            {
                                MessageManager.GameHub.JoinQueue(new JoinQueueSignal { GameRequestCount = signal.MatchMakingQueueRequest.RequestedGamesCount });
                            }
                        });
                    });

                    NetHelpers.CheckForOpenGamesWhereItIsMyTurn();

                    // Kept in a field so OnReconnected, OnError and OnClosed can abort it through
                    // StopReportOnlineTask.
                    reportOnlineTask = NetHelpers.CreateReportOnlineTask(gamePrefix);

                    // OneSignal setup errors are only logged, so they never undo the connected
                    // state set above.
                    try
                    {
                        OneSignal.IdsAvailable(delegate (string id, string token)
                        {
                            // Only the id is sent, paired with the game prefix, and only when both
                            // id and token are present.
                            if (id != null && token != null)
                            {
                                Net.Social.ReportClientIdForOneSignal(new DoubleStringSignal(ddNetIdentityManagervNext._.GamePrefix, id));

                                Db.Log("OneSignal ID: " + id);
                            }
                            else
                            {
                                Debug.LogWarning("OnesignalIniterror with id/token: " + id + " / " + token);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Db.LogException("OneSignal Init", ex);
                    }
                }
            };

            // Repeats the connection bookkeeping but not the one-time checks done on first
            // connect; the old report task is stopped before a new one starts.
            signalRConnection.OnReconnected += (con) =>
            {
                TopPanelManager._.SetConnectivity(Color.green);

                ConnectionId = con.NegotiationResult.ConnectionId;
                signalRLabelText = ConnectionId + " transport: " + con.Transport.Name;

                msgFeedHub.SignalRConnection(new List<Guid>());

                StopReportOnlineTask();
                reportOnlineTask = NetHelpers.CreateReportOnlineTask(gamePrefix);
            };

            // The deferred is cleared after rejecting so that the next Connect creates a fresh one
            // instead of returning a rejected promise.
            signalRConnection.OnClosed += (con) =>
            {
                Db.Log("signalRConnection.OnClosed");
                StopReportOnlineTask();

                ddNetSignalRHubRunner.ForceCloseConnection();

                TopPanelManager._.SetConnectivity(Color.gray);

                NewGameManager._.ExitRankedClicked();

                if (connectionDeferred != null)
                {
                    connectionDeferred.Reject("Connection closed");
                    connectionDeferred = null;
                }

                // The dialog whose button restarts the app appears only for closes outside
                // ForceClose and only when the current game is not local.
                if (!connectionLock && !LPManager._.CurrentGameIsLocal)
                {
                    LoadingBlockerManager._.UnBlockForce();
                    LoadingBlockerManager._.ShowBlock(I2.Loc.ScriptLocalization.Get("ddNetNetworkError"), I2.Loc.ScriptLocalization.Get("ok"), () =>
                    {
                        MessageManager._.RestartApp();
                    }, 1f);
                }
            };

            // Stops reporting and marks the connection red, but leaves connectionDeferred
            // unsettled; only OnConnected and OnClosed settle it.
            signalRConnection.OnError += (conn, err) =>
            {
                StopReportOnlineTask();

                TopPanelManager._.SetConnectivity(Color.red);
            };

            signalRConnection.OnReconnecting += (con) =>
            {
                TopPanelManager._.SetConnectivity(Color.yellow);

                // A reconnect whose bearer token is no longer valid is abandoned by closing the
                // connection.
                if (!ddNetIdentityManagervNext._.CheckCurrentBearerTokenValid())
                {
                    Db.LogWarning("signalRConnection.OnReconnecting: close connection because the accesstoken is not valid.");
                    signalRConnection.Close();
                }
            };

            signalRConnection.OnNonHubMessage += (con, data) =>
            {
                Db.LogWarning("signalRConnection.OnNonHubMessage: " + data.ToString());
            };

            // Every request the connection makes gets a 45 second timeout.
            signalRConnection.RequestPreparator = (con, req, type) =>
            {
                req.Timeout = TimeSpan.FromSeconds(45);
            };
        }
    }

    private Run reportOnlineTask;

    /// <summary>
    /// Aborts and clears the task; any exception from Abort is swallowed, and in that case the
    /// field keeps its old reference.
    /// </summary>
    private void StopReportOnlineTask()
    {
        try
        {
            if (reportOnlineTask != null)
            {
                reportOnlineTask.Abort();
                reportOnlineTask = null;
            }
        }
        catch { }
    }

    string signalRLabelText = String.Empty;
    /// <summary>
    /// Debug overlay, drawn only when ShowDebugGui is set and a connection exists; the label shows
    /// the state plus the id and transport stored on the last connect or reconnect.
    /// </summary>
    void OnGUI()
    {
        if (ShowDebugGui && signalRConnection != null)
        {
            GUI.Label(new Rect(0, 125, 600, 20), signalRConnection.State + ": " + signalRLabelText);

            if (GUI.Button(new Rect(0, 0, 100, 20), "connect"))
            {
                signalRConnection.Open();
            }

            if (GUI.Button(new Rect(0, 25, 100, 20), "ForceClose"))
            {
                ForceClose();
            }


            if (GUI.Button(new Rect(0, 50, 100, 20), "SignalrConnection"))
            {
                msgFeedHub.SignalRConnection(new List<Guid>());
            }

            if (GUI.Button(new Rect(0, 75, 100, 20), "SendChatMessage"))
            {
                msgFeedHub.SendChatMessage();
            }

            if (GUI.Button(new Rect(0, 150, 100, 20), "Report Bug"))
            {
                ReportBugManager._.ShowWithoutPromise();
            }

            if (GUI.Button(new Rect(0, 200, 100, 20), "Create Exception"))
            {
                ddNetSignalRHubRunner.Execute<EmptySignal, BoolSignal>(msgFeedHub, "jordan", new BoolSignal(), Guid.NewGuid(), false, false);
            }
        }
    }

    /// <summary>
    /// Disabling the component closes the connection, the same as Logout.
    /// </summary>
    void OnDisable()
    {
        ForceClose();
    }

    public void Logout()
    {
        ForceClose();
    }
}   

/// <summary>
/// Obtains a token through RegisterOrLogin and sends it as the Authorization header on every
/// SignalR request.
/// </summary>
public class HeaderAuthenticator : IAuthenticationProvider
{
    public string at { get; set; }

    public bool IsPreAuthRequired { get { return true; } }

    public event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;
    public event OnAuthenticationFailedDelegate OnAuthenticationFailed;

    public void StartAuthentication()
    {
        Debug.Log("Start Authentication");

        ddNetIdentityManagervNext._.RegisterOrLogin().Done(token =>
        {
            // at holds the full header value, e.g. a token abc becomes "bearer abc"; it stays null
            // until this runs.
            at = "bearer " + token;

            OnAuthenticationSucceded(this);
        }).Fail(error =>
        {
            OnAuthenticationFailed(this, error);
        });
    }

    public void PrepareRequest(HTTPRequest request, RequestTypes type)
    {
        request.SetHeader("Authorization", at);
    }
}

/// <summary>
/// This is a custom JSON encoder to properly encode our TypedSignals.
/// </summary>
public class JsonNetSREncoder : BestHTTP.SignalR.JsonEncoders.IJsonEncoder
{
    /// <summary>
    /// The description of the TypeNameHandling enum values:
    /// None Do not write type name information.
    /// Auto Write the .NET type name when the type of the object being serialized is not the same as its declared type.
    /// Objects Always write the .NET type name for JSON objects.This information is needed to deserialize the object.
    /// Arrays Always write the .NET type name for JSON arrays.This information is needed to deserialize the array.
    /// All Always write the .NET type name for JSON objects and arrays(items within the array).
    /// This information is needed to deserialize the array.
    /// </summary>
    private static Newtonsoft.Json.JsonSerializerSettings serializerSettings = new Newtonsoft.Json.JsonSerializerSettings() { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto, SerializationBinder = new Assets._DDNetLibs.Net.GameTypesBinder() };

    /// <summary>
    /// Writes compact JSON with TypeNameHandling.Auto, so a value whose runtime type differs from
    /// its declared type gets a $type entry that GameTypesBinder resolves.
    /// </summary>
    public string Encode(object obj)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None, serializerSettings);
    }

    /// <summary>
    /// The top level is read as a string-keyed dictionary using the same settings, so nested values
    /// with a $type entry come back as their bound types.
    /// </summary>
    public IDictionary<string, object> DecodeMessage(string json)
    {
        return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(json, serializerSettings);
    }
}
