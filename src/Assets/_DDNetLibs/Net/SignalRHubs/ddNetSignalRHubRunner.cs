/*
 * Keeps every pending hub call in one static list, which Execute, the server callbacks, Update and
 * ForceCloseConnection all share; a call stays listed until Finish removes it and settles its
 * promise. Execute builds the call with its reply and error handlers, and Send then either posts
 * it, fails it, or leaves it waiting for the connection. Server errors and timeouts go through
 * Failed, which either schedules another send for Update or gives up. Update must run regularly,
 * since waiting and retrying calls are sent only from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SignalR;
using BestHTTP.SignalR.Hubs;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using Newtonsoft.Json.Linq;
using Promises;

namespace Assets._DDNetLibs.Net.SignalRHubs
{
    /// <summary>
    /// Runs the hub calls: each is sent with its signal and its reply is turned back into the
    /// reply type. retry sends a failed or timed-out call again (SRManager.HubCallRetries times,
    /// HubCallRetryWaitTime seconds apart); failSafe keeps a call made while offline until the
    /// connection is back instead of failing it; cache answers from the last reply to the same
    /// call while offline. Update, once a frame, sends what waits and times out what hangs.
    /// </summary>
    public static class ddNetSignalRHubRunner
    {
        private class HubCall
        {
            public Guid Id;
            public Hub Hub;
            public string Method;
            public object Signal;
            public bool Retry;
            public bool FailSafe;
            public string CacheKey;
            /// <summary>
            /// Counts the sends that actually went out; Failed compares it with the retry setting.
            /// </summary>
            public int Tries;
            /// <summary>
            /// Server callbacks act only while this is true; Update treats a true call as awaiting
            /// an answer and a false one as waiting to be sent.
            /// </summary>
            public bool InFlight;
            /// <summary>
            /// For an in-flight call this is the timeout moment, otherwise the earliest next send;
            /// it starts at DateTime.MinValue, so a call left waiting by Send goes out on the next
            /// Update.
            /// </summary>
            public DateTime Due;
            public Action<JToken> Done;
            public Action<string> Fail;
        }

        private static readonly List<HubCall> calls = new List<HubCall>();
        /// <summary>
        /// Last reply per cache key; entries are only ever added or overwritten.
        /// </summary>
        private static readonly Dictionary<string, JToken> replies = new Dictionary<string, JToken>();

        public static Promise<EmptySignal> Execute<TParam>(Hub hub, string serverMethod, TParam signal)
        {
            // Reads the reply as EmptySignal, with no retry, fail-safe or cache.
            return Execute<EmptySignal, TParam>(hub, serverMethod, signal);
        }

        public static Promise<TReply> Execute<TReply, TParam>(Hub hub, string serverMethod, TParam signal, bool retry = false, bool failSafe = false, bool cache = false)
        {
            // Each call gets a fresh id; the next overload takes the id from the caller instead.
            return Execute<TReply, TParam>(hub, serverMethod, signal, Guid.NewGuid(), retry, failSafe, cache);
        }

        public static Promise<TReply> Execute<TReply, TParam>(Hub hub, string serverMethod, TParam signal, Guid callId, bool retry, bool failSafe)
        {
            return Execute<TReply, TParam>(hub, serverMethod, signal, callId, retry, failSafe, false);
        }

        private static Promise<TReply> Execute<TReply, TParam>(Hub hub, string serverMethod, TParam signal, Guid callId, bool retry, bool failSafe, bool cache)
        {
            var def = new Deferred<TReply>();
            // The cache key joins hub name, method and the serialized signal, so the same method
            // called with different arguments gets separate entries.
            var call = new HubCall
            {
                Id = callId,
                Hub = hub,
                Method = serverMethod,
                Signal = signal,
                Retry = retry,
                FailSafe = failSafe,
                CacheKey = cache ? hub.Name + "." + serverMethod + ":" + JsonHelper.Serialize(signal) : null,
            };
            call.Done = token =>
            {
                TReply reply;
                try
                {
                    // A missing or JSON-null reply gives default(TReply), null for reference
                    // types, rather than failing.
                    reply = token == null || token.Type == JTokenType.Null ? default(TReply) : (TReply)JsonHelper.Deserialize(token, typeof(TReply));
                }
                catch (Exception e)
                {
                    global::_DDNetLibs.Db.LogException("Hub reply of " + serverMethod + " could not be read", e);
                    def.Reject();
                    return;
                }
                def.Resolve(reply);
            };
            call.Fail = error =>
            {
                global::_DDNetLibs.Db.LogWarning("Hub call " + hub.Name + "." + serverMethod + " failed: " + error);
                def.Reject();
            };
            JToken cached;
            // A cached reply is used only while disconnected; such a call is settled at once and
            // never joins the list or reaches the server.
            if (call.CacheKey != null && !IsConnected(hub) && replies.TryGetValue(call.CacheKey, out cached))
            {
                call.Done(cached);
                return def.Promise();
            }
            // The call is listed before Send, so Finish can remove it even when Send fails it at
            // once.
            calls.Add(call);
            Send(call);
            return def.Promise();
        }

        private static bool IsConnected(Hub hub)
        {
            return hub.Connection != null && hub.Connection.State == ConnectionStates.Connected;
        }

        /// <summary>A call made while the connection opens waits for it.</summary>
        private static bool IsOpening(Hub hub)
        {
            return hub.Connection != null && (hub.Connection.State == ConnectionStates.Authenticating || hub.Connection.State == ConnectionStates.Connecting);
        }

        private static void Send(HubCall call)
        {
            if (!IsConnected(call.Hub))
            {
                // A fail-safe call, or any call made while the connection opens, stays listed with
                // InFlight false; Update sends it again once Due has passed.
                if (!call.FailSafe && !IsOpening(call.Hub))
                {
                    Finish(call, null, "not connected");
                }
                return;
            }
            call.Tries++;
            call.InFlight = true;
            var timeout = Settings(s => s.HubCallTimeout, 0);
            // A timeout setting of 0, or no SRManager, sets Due to DateTime.MaxValue, so the call
            // never times out.
            call.Due = timeout > 0 ? DateTime.UtcNow.AddSeconds(timeout) : DateTime.MaxValue;
            var sent = call.Hub.Call(call.Method, (hub, msg, result) =>
            {
                // Answers to a call that has already finished or timed out are ignored, because
                // Finish has removed it or Failed has cleared InFlight.
                if (calls.Contains(call) && call.InFlight)
                {
                    var token = result.ReturnValue == null ? null : result.ReturnValue as JToken ?? JToken.FromObject(result.ReturnValue);
                    if (call.CacheKey != null)
                    {
                        // Every reply to a cached call is stored, though it is read back only
                        // while disconnected.
                        replies[call.CacheKey] = token;
                    }
                    Finish(call, token, null);
                }
            }, (hub, msg, failure) =>
            {
                if (calls.Contains(call) && call.InFlight)
                {
                    Failed(call, failure.ErrorMessage);
                }
            }, call.Signal);
            if (!sent)
            {
                call.InFlight = false;
                // An attempt that was not sent is not counted, so it does not use up a retry.
                call.Tries--;
                if (!call.FailSafe)
                {
                    Finish(call, null, "not connected");
                }
            }
        }

        private static void Failed(HubCall call, string error)
        {
            call.InFlight = false;
            // Tries counts every send including the first, so with HubCallRetries 2 a call goes
            // out at most three times: failures at Tries 1 and 2 schedule a resend, and the one at
            // Tries 3 finishes it. Calls without Retry, or with no SRManager, finish on the first
            // failure.
            if (call.Retry && call.Tries <= Settings(s => s.HubCallRetries, 0))
            {
                call.Due = DateTime.UtcNow.AddSeconds(Settings(s => s.HubCallRetryWaitTime, 0));
                return;
            }
            Finish(call, null, error);
        }

        private static void Finish(HubCall call, JToken reply, string error)
        {
            // The call is removed before its callbacks run, so a late server answer finds it gone
            // and is dropped.
            calls.Remove(call);
            if (error == null)
            {
                call.Done(reply);
            }
            else
            {
                call.Fail(error);
            }
        }

        private static int Settings(Func<SRManager, int> value, int fallback)
        {
            var manager = SRManager.instance;
            // Without an SRManager instance every setting falls back to the given value.
            return manager != null ? value(manager) : fallback;
        }

        /// <summary>Times out calls that got no answer, and sends again those that wait to be sent.</summary>
        public static void Update()
        {
            var now = DateTime.UtcNow;
            // Iterates over a copy because Send, Failed and Finish can remove or change entries of
            // the list.
            foreach (var call in calls.ToList())
            {
                // An answer counts as overdue only strictly after Due, while a waiting call is
                // sent as soon as Due is reached.
                if (call.InFlight && now > call.Due)
                {
                    Failed(call, "timed out");
                }
                else if (!call.InFlight && now >= call.Due)
                {
                    Send(call);
                }
            }
        }

        /// <summary>The connection closed: the calls waiting for an answer fail; fail-safe calls not sent yet wait on.</summary>
        public static void ForceCloseConnection()
        {
            // In-flight calls and calls without FailSafe finish with an error; fail-safe calls not
            // yet sent stay listed and go out through Update once the connection is back.
            foreach (var call in calls.Where(c => c.InFlight || !c.FailSafe).ToList())
            {
                call.InFlight = false;
                Finish(call, null, "connection closed");
            }
        }
    }
}
