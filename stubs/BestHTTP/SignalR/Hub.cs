// Stand-in for the BestHTTP plugin's classic SignalR hub proxy (BestHTTP.SignalR.Hubs.Hub) and the
// messages its callbacks receive (BestHTTP.SignalR.Messages).
using System;
using System.Collections.Generic;
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR.Messages
{
    /// <summary>A call the client sent.</summary>
    public class ClientMessage
    {
        public string Method { get; internal set; }
        public object[] Args { get; internal set; }
    }

    /// <summary>A call the server made on a client hub; the arguments are as the encoder decoded them (JSON tokens).</summary>
    public class MethodCallMessage
    {
        public string Hub { get; internal set; }
        public string Method { get; internal set; }
        public object[] Arguments { get; internal set; }
    }

    public class ResultMessage
    {
        /// <summary>The server's return value, as the encoder decoded it.</summary>
        public object ReturnValue { get; internal set; }
    }

    public class FailureMessage
    {
        public string ErrorMessage { get; internal set; }
    }

    /// <summary>Progress of a call; the stand-in server reports none.</summary>
    public class ProgressMessage
    {
    }
}

namespace BestHTTP.SignalR.Hubs
{
    public class Hub
    {
        private readonly Dictionary<string, Action<Hub, MethodCallMessage>> handlers =
            new Dictionary<string, Action<Hub, MethodCallMessage>>(StringComparer.OrdinalIgnoreCase);

        public Hub(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Connection Connection { get; internal set; }

        /// <summary>Registers the handler of a method the server calls on this hub.</summary>
        public void On(string method, Action<Hub, MethodCallMessage> callback)
        {
            handlers[method] = callback;
        }

        public bool Call(string method, params object[] args)
        {
            return Call(method, null, null, null, args);
        }

        public bool Call(string method, Action<Hub, ClientMessage, ResultMessage> onResult, params object[] args)
        {
            return Call(method, onResult, null, null, args);
        }

        public bool Call(string method, Action<Hub, ClientMessage, ResultMessage> onResult,
            Action<Hub, ClientMessage, FailureMessage> onFailed, params object[] args)
        {
            return Call(method, onResult, onFailed, null, args);
        }

        /// <summary>
        /// Sends the call to the server; false when the connection is not open. The result or the
        /// failure arrives on the main loop.
        /// </summary>
        public bool Call(string method, Action<Hub, ClientMessage, ResultMessage> onResult,
            Action<Hub, ClientMessage, FailureMessage> onFailed, Action<Hub, ClientMessage, ProgressMessage> onProgress,
            params object[] args)
        {
            if (Connection == null || Connection.State != ConnectionStates.Connected)
            {
                return false;
            }
            var sent = new ClientMessage { Method = method, Args = args ?? new object[0] };
            Connection.Send(this, sent, reply =>
            {
                if (reply.TryGetValue("E", out var error))
                {
                    onFailed?.Invoke(this, sent, new FailureMessage { ErrorMessage = Convert.ToString(error) });
                }
                else
                {
                    reply.TryGetValue("R", out var value);
                    onResult?.Invoke(this, sent, new ResultMessage { ReturnValue = value });
                }
            });
            return true;
        }

        internal void Dispatch(MethodCallMessage call)
        {
            if (handlers.TryGetValue(call.Method, out var handler))
            {
                handler(this, call);
            }
        }
    }
}
