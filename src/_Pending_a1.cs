// Temporary declarations of types that other developers own, so a1's files build before the merge.
// The lead deletes this file at merge.
using System;
using System.Reflection;
using Assets.Scripts.IXSHubs;
using BestHTTP.SignalR.Hubs;
using Promises;
using UnityEngine;

public class TopPanelManager : zfMonoBehaviourSingleton<TopPanelManager>
{
    public void SetConnectivity(Color color) { }
}

public class MessageManager : zfMonoBehaviourSingleton<MessageManager>
{
    public static garvoVoGameIXSHub GameHub;
    public Assembly GameAssembly { get; set; }
    public void RestartApp() { }
}

public class GameDataPending { public bool IsLocal; }

public class GameHolderBase<TGame, TPlayer, TStatistics> : zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>
{
    public GameDataPending GetCurrentGameData() { return null; }
}

public class ddNetAchievementsHub : Hub
{
    public ddNetAchievementsHub() : base("ddNetAchievementsHub") { }
}

public class ddNetIAPHub : Hub
{
    public ddNetIAPHub() : base("ddNetIAPHub") { }
}

public static class OneSignal
{
    public delegate void IdsAvailableCallback(string id, string token);
    public static void IdsAvailable(IdsAvailableCallback callback) { }
}

namespace RentaBex.AccountManagement.Samples.Views
{
    public class AccountManagementView : zfMonoBehaviourSingleton<AccountManagementView>
    {
        public Promise<string> Login() { return new Deferred<string>().Promise(); }
    }
}

namespace RentaBex.AccountManagement.SDK
{
    internal static class PendingNamespaceOnly { }
}

namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return false; }
    }
}
