// Stand-in for the BestHTTP plugin's HTTPManager: the plugin-wide settings, and the queue that hands
// request callbacks and SignalR events to the engine's main loop (run from Host.FrameUpdate). A frame
// first waits for the replies to requests still in flight, so a reply arrives on the frame after its
// request however fast the frames run.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        /// <summary>Kept for the callers; it changes nothing here.</summary>
        public static bool UseAlternateSSLDefaultValue { get; set; }

        /// <summary>
        /// A base URL such as http://127.0.0.1:5000 whose scheme, host and port replace those of every
        /// request URL, so no request reaches a host the code names. Starts from the GAME_HTTP_BASE
        /// setting; while it is empty every request fails without being sent.
        /// </summary>
        public static string RedirectBase { get; set; } = Environment.GetEnvironmentVariable("GAME_HTTP_BASE");

        private static readonly ConcurrentQueue<Action> mainLoop = new ConcurrentQueue<Action>();
        private static bool hooked;
        private static int inFlight;

        /// <summary>How long a frame waits at most for the replies to requests in flight.</summary>
        public static TimeSpan ReplyWait { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>Counts a request as in flight until Answer posts its callback.</summary>
        internal static void Sending()
        {
            Hook();
            Interlocked.Increment(ref inFlight);
        }

        internal static void Answer(Action callback)
        {
            Post(callback);
            Interlocked.Decrement(ref inFlight);
        }

        /// <summary>Runs an action on the next frame of the main loop; safe from any thread.</summary>
        internal static void Post(Action action)
        {
            Hook();
            mainLoop.Enqueue(action);
        }

        private static void Hook()
        {
            lock (mainLoop)
            {
                if (!hooked)
                {
                    hooked = true;
                    Host.FrameUpdate += RunQueued;
                }
            }
        }

        private static void RunQueued()
        {
            SpinWait.SpinUntil(() => Volatile.Read(ref inFlight) == 0, ReplyWait);
            for (int n = mainLoop.Count; n > 0 && mainLoop.TryDequeue(out var action); n--)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
