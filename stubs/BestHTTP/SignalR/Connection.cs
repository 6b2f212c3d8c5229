// Stand-in for the BestHTTP plugin's classic SignalR client connection (BestHTTP.SignalR.Connection)
// and its transport. There is no network: a connection talks in-process to the server stand-in set in
// Connection.Server. Messages go through JSON as over a wire: the client's JsonEncoder encodes calls
// and decodes replies and pushes, the server end uses plain Newtonsoft. Results, pushes and events
// arrive on the engine's main loop.
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using BestHTTP.SignalR.Authentication;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.JsonEncoders;
using BestHTTP.SignalR.Messages;
using BestHTTP.SignalR.Transports;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BestHTTP.SignalR.Transports
{
    public class TransportBase
    {
        internal TransportBase() { }

        public string Name { get { return "inprocess"; } }
    }
}

namespace BestHTTP.SignalR
{
    public enum ConnectionStates
    {
        Initial, Authenticating, Connecting, Connected, Reconnecting, Closed
    }

    public enum RequestTypes
    {
        Connect, Reconnect
    }

    /// <summary>
    /// The server end of every connection, set by the start or a test. Connect, Invoke and Disconnect
    /// are called on the caller's thread (the main loop); the events may be raised from any thread.
    /// </summary>
    public interface ISignalRServer
    {
        /// <summary>
        /// Opens a connection, or reopens it after Dropped; false refuses it. authorization is the
        /// Authorization header the client's request carries (null when none).
        /// </summary>
        bool Connect(string connectionId, string authorization);

        /// <summary>
        /// Runs a server hub method with the arguments as sent (JSON). The return value goes back as
        /// JSON; an exception fails the call with its message.
        /// </summary>
        object Invoke(string connectionId, string hub, string method, JToken[] args);

        void Disconnect(string connectionId);

        /// <summary>Calls a client hub method: connection id (null: every connection), hub, method, arguments.</summary>
        event Action<string, string, string, object[]> Push;

        /// <summary>The link to a connection broke; the client reconnects after its ReconnectDelay.</summary>
        event Action<string> Dropped;
    }

    public class NegotiationData
    {
        public string ConnectionId { get; internal set; }
    }

    public class Connection
    {
        private readonly Uri uri;
        private readonly Hub[] hubs;
        private ISignalRServer linked;
        private IAuthenticationProvider hooked;

        /// <summary>The server every connection opens to; with none set, Open fails.</summary>
        public static ISignalRServer Server { get; set; }

        public Connection(Uri uri, params Hub[] hubs)
        {
            this.uri = uri;
            this.hubs = hubs;
            foreach (var hub in hubs)
            {
                hub.Connection = this;
            }
        }

        public ConnectionStates State { get; private set; }
        public TimeSpan ReconnectDelay { get; set; } = TimeSpan.FromSeconds(5);
        public IJsonEncoder JsonEncoder { get; set; } = new DefaultJsonEncoder();
        public IAuthenticationProvider AuthenticationProvider { get; set; }
        public Action<Connection, HTTPRequest, RequestTypes> RequestPreparator { get; set; }
        public TransportBase Transport { get; } = new TransportBase();
        public NegotiationData NegotiationResult { get; private set; }

        public event Action<Connection> OnConnected;
        public event Action<Connection> OnReconnecting;
        public event Action<Connection> OnReconnected;
        public event Action<Connection> OnClosed;
        public event Action<Connection, string> OnError;
        /// <summary>A message for a hub this connection does not have.</summary>
        public event Action<Connection, object> OnNonHubMessage;

        /// <summary>Authenticates when the provider asks for it, then connects on a later frame.</summary>
        public void Open()
        {
            if (State != ConnectionStates.Initial && State != ConnectionStates.Closed)
            {
                return;
            }
            State = ConnectionStates.Connecting;
            HTTPManager.Post(Authenticate);
        }

        /// <summary>Closes the connection; OnClosed is raised before Close returns.</summary>
        public void Close()
        {
            if (State == ConnectionStates.Initial || State == ConnectionStates.Closed)
            {
                return;
            }
            if (linked != null)
            {
                var server = linked;
                Unlink();
                try
                {
                    server.Disconnect(NegotiationResult.ConnectionId);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
            State = ConnectionStates.Closed;
            OnClosed?.Invoke(this);
        }

        private void Authenticate()
        {
            var provider = AuthenticationProvider;
            if (State != ConnectionStates.Connecting)
            {
                return;
            }
            if (provider == null || !provider.IsPreAuthRequired)
            {
                Start(RequestTypes.Connect);
                return;
            }
            if (hooked != provider)
            {
                hooked = provider;
                provider.OnAuthenticationSucceded += p => HTTPManager.Post(() =>
                {
                    if (State == ConnectionStates.Authenticating && p == AuthenticationProvider) Start(RequestTypes.Connect);
                });
                provider.OnAuthenticationFailed += (p, reason) => HTTPManager.Post(() =>
                {
                    if (State == ConnectionStates.Authenticating && p == AuthenticationProvider) Fail("Authentication failed: " + reason);
                });
            }
            State = ConnectionStates.Authenticating;
            provider.StartAuthentication();
        }

        private void Start(RequestTypes type)
        {
            var request = new HTTPRequest(uri, null);
            RequestPreparator?.Invoke(this, request, type);
            AuthenticationProvider?.PrepareRequest(request, type);
            var id = type == RequestTypes.Reconnect ? NegotiationResult.ConnectionId : Guid.NewGuid().ToString();
            var server = Server;
            string error = null;
            try
            {
                if (server == null)
                {
                    error = "No SignalR server to connect to (Connection.Server is not set)";
                }
                else if (!server.Connect(id, request.GetHeader("Authorization")))
                {
                    error = "The SignalR server refused the connection";
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            if (error != null)
            {
                Fail(error);
                return;
            }
            linked = server;
            server.Push += Receive;
            server.Dropped += Drop;
            NegotiationResult = new NegotiationData { ConnectionId = id };
            State = ConnectionStates.Connected;
            (type == RequestTypes.Connect ? OnConnected : OnReconnected)?.Invoke(this);
        }

        private void Fail(string error)
        {
            OnError?.Invoke(this, error);
            Close();
        }

        private void Unlink()
        {
            linked.Push -= Receive;
            linked.Dropped -= Drop;
            linked = null;
        }

        /// <summary>Sends a hub call; the decoded reply ({"R": value} or {"E": error}) goes to onReply on the main loop.</summary>
        internal void Send(Hub hub, ClientMessage call, Action<IDictionary<string, object>> onReply)
        {
            var server = linked;
            var sent = JObject.Parse(JsonEncoder.Encode(new { H = hub.Name, M = call.Method, A = call.Args }));
            string reply;
            try
            {
                var result = server.Invoke(NegotiationResult.ConnectionId, hub.Name, call.Method, sent["A"].ToArray());
                reply = JsonConvert.SerializeObject(new { R = result });
            }
            catch (Exception ex)
            {
                reply = JsonConvert.SerializeObject(new { E = ex.Message });
            }
            HTTPManager.Post(() =>
            {
                if (linked == server && State == ConnectionStates.Connected)
                {
                    onReply(JsonEncoder.DecodeMessage(reply));
                }
            });
        }

        private void Receive(string connectionId, string hub, string method, object[] args)
        {
            var server = linked;
            if (connectionId != null && connectionId != NegotiationResult.ConnectionId)
            {
                return;
            }
            var json = JsonConvert.SerializeObject(new { H = hub, M = method, A = args ?? new object[0] });
            HTTPManager.Post(() =>
            {
                if (linked != server || State != ConnectionStates.Connected)
                {
                    return;
                }
                var message = JsonEncoder.DecodeMessage(json);
                var target = hubs.FirstOrDefault(h => string.Equals(h.Name, hub, StringComparison.OrdinalIgnoreCase));
                if (target == null)
                {
                    OnNonHubMessage?.Invoke(this, message);
                    return;
                }
                var arguments = ((IEnumerable)message["A"]).Cast<object>().ToArray();
                target.Dispatch(new MethodCallMessage { Hub = hub, Method = method, Arguments = arguments });
            });
        }

        private void Drop(string connectionId)
        {
            var server = linked;
            HTTPManager.Post(() =>
            {
                if (linked != server || State != ConnectionStates.Connected || connectionId != NegotiationResult.ConnectionId)
                {
                    return;
                }
                Unlink();
                State = ConnectionStates.Reconnecting;
                OnReconnecting?.Invoke(this);
                Host.After((float)ReconnectDelay.TotalSeconds, () =>
                {
                    if (State == ConnectionStates.Reconnecting) Start(RequestTypes.Reconnect);
                });
            });
        }
    }
}
