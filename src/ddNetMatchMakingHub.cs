/*
 * Client proxy for the server hub named "ddNetMatchMakingHub". Each method sends its string signal
 * through ddNetSignalRHubRunner.Execute with the server method name and a fresh Guid, and returns
 * a promise of the typed reply.
 */
using System;
using Newtonsoft.Json;

using BestHTTP.SignalR.Hubs;


using ddNet.BaseLogic.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.Matchmaking;
using ddNet.BaseLogic.ddNetMessaging.Signals.IAP;

using _DDNetLibs;
using _DDNetSharedScripts.Helpers;


public class ddNetMatchMakingHub : BestHTTP.SignalR.Hubs.Hub
{
    public ddNetMatchMakingHub()
        : base("ddNetMatchMakingHub")
    {
    }

    public Promises.Promise<MatchMakingRequestInfoSignal> MatchMakingRequestInfo(StringSignal gamePrefixSignal)
    {
        return Assets._DDNetLibs.Net.SignalRHubs.ddNetSignalRHubRunner.Execute<MatchMakingRequestInfoSignal, StringSignal>(this, "MatchMakingRequestInfo", gamePrefixSignal, Guid.NewGuid(), false, false);
    }

    public Promises.Promise<IntegerSignal> MyRunningGamesCount(StringSignal gamePrefixSignal)
    {
        // Differs from MatchMakingRequestInfo only in passing true as the first boolean flag to
        // Execute.
        return Assets._DDNetLibs.Net.SignalRHubs.ddNetSignalRHubRunner.Execute<IntegerSignal, StringSignal>(this, "MyRunningGamesCount", gamePrefixSignal, Guid.NewGuid(), true, false);
    }
}
