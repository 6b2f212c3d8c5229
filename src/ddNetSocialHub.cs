/*
 * A client-side proxy for the server hub named ddNetSocialHub. Each method passes its signal and
 * the server method's name to ddNetSignalRHubRunner.Execute and returns a Promise that resolves
 * with the reply signal. The method name strings must match the server's methods, because calls
 * are found by name. Calls that return EmptySignal use the shorter Execute overload, and calls
 * with a typed reply give Execute both the reply type and the argument type.
 */
using System;
using Assets._DDNetLibs.Net.SignalRHubs;
using BestHTTP.SignalR.Hubs;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.Chat;
using ddNet.BaseLogic.ddNetMessaging.Signals.Social;
using Promises;

/// <summary>The account's social calls: presence, push id, friends, chats, notifications, replays.</summary>
public class ddNetSocialHub : Hub
{
    /// <summary>
    /// The name passed to the base Hub picks the server hub that these calls go to.
    /// </summary>
    public ddNetSocialHub()
        : base("ddNetSocialHub")
    {
    }

    public Promise<EmptySignal> ReportOnline(StringSignal gamePrefix)
    {
        return ddNetSignalRHubRunner.Execute(this, "ReportOnline", gamePrefix);
    }

    /// <summary>String1 is the game prefix, String2 the push service's id of this device.</summary>
    public Promise<EmptySignal> ReportClientIdForOneSignal(DoubleStringSignal signal)
    {
        return ddNetSignalRHubRunner.Execute(this, "ReportClientIdForOneSignal", signal);
    }

    public Promise<FriendsSignal> Friends(GuidSignal accountId)
    {
        return ddNetSignalRHubRunner.Execute<FriendsSignal, GuidSignal>(this, "Friends", accountId);
    }

    public Promise<ChatThreadWithFriendInfosSignal> MyChatThreadInfosWithFriends(EmptySignal signal)
    {
        return ddNetSignalRHubRunner.Execute<ChatThreadWithFriendInfosSignal, EmptySignal>(this, "MyChatThreadInfosWithFriends", signal);
    }

    public Promise<ChatThreadSignal> RequestNotificationsThreadForUser(StringSignal gamePrefix)
    {
        return ddNetSignalRHubRunner.Execute<ChatThreadSignal, StringSignal>(this, "RequestNotificationsThreadForUser", gamePrefix);
    }

    public Promise<EmptySignal> FriendRequest(GuidSignal accountId)
    {
        return ddNetSignalRHubRunner.Execute(this, "FriendRequest", accountId);
    }

    public Promise<EmptySignal> AcceptFriendRequest(GuidSignal accountId)
    {
        return ddNetSignalRHubRunner.Execute(this, "AcceptFriendRequest", accountId);
    }

    public Promise<EmptySignal> RejectFriendRequest(GuidSignal accountId)
    {
        return ddNetSignalRHubRunner.Execute(this, "RejectFriendRequest", accountId);
    }

    public Promise<EmptySignal> RemoveReplayFromAccount(RemoveReplayFromAccountSignal signal)
    {
        return ddNetSignalRHubRunner.Execute(this, "RemoveReplayFromAccount", signal);
    }

    public Promise<GameReplayDataSignal> ConcreteReplay(GuidSignal gameId)
    {
        return ddNetSignalRHubRunner.Execute<GameReplayDataSignal, GuidSignal>(this, "ConcreteReplay", gameId);
    }
}
