/*
 * Exposes one promise-returning call, MyAchievementsForGame, on the hub named
 * ddNetAchievementsHub, forwarding an EmptySignal through ddNetSignalRHubRunner.Execute.
 */
using ddNet.BaseLogic.ddNetMessaging.Signals;
using BestHTTP.SignalR.Hubs;
using Promises;
using Assets._DDNetLibs.Net.SignalRHubs;

public class ddNetAchievementsHub : Hub
{
    public ddNetAchievementsHub() : base("ddNetAchievementsHub")
        {
        }

        public Promise<AchievementsInfoSignal> MyAchievementsForGame(EmptySignal signal)
        {
            return ddNetSignalRHubRunner.Execute<AchievementsInfoSignal, EmptySignal>(this, "MyAchievementsForGame", signal);
        }
}
