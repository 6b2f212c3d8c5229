// Stand-in for the BestHTTP plugin's HTTPManager: the plugin-wide settings, and the queue that hands
// request callbacks and SignalR events to the engine's main loop (run from Host.FrameUpdate).
using System;
using System.Collections.Concurrent;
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

        /// <summary>Runs an action on the next frame of the main loop; safe from any thread.</summary>
        internal static void Post(Action action)
        {
            lock (mainLoop)
            {
                if (!hooked)
                {
                    hooked = true;
                    Host.FrameUpdate += RunQueued;
                }
            }
            mainLoop.Enqueue(action);
        }

        private static void RunQueued()
        {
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
