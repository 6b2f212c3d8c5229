// Temporary declarations for branch b only (types other developers own); the lead deletes this file at merge.
using System;
using System.Collections.Generic;
using BestHTTP.SignalR.Hubs;
using Promises;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.Logic.IXS.Model;

namespace Assets._DDNetLibs.Net
{
    public static class Net
    {
        public static ddNetAchievementsHub Achievements;
        public static ddNetIAPHub IAP;
    }

    public static class JsonHelper
    {
        public static string Serialize(object o) { return Newtonsoft.Json.JsonConvert.SerializeObject(o); }
    }
}

namespace Assets._DDNetLibs.Net.SignalRHubs
{
    public interface IGameHubBase
    {
    }

    public static class ddNetSignalRHubRunner
    {
        public static Promise<TReply> Execute<TReply, TParam>(Hub hub, string method, TParam signal, bool a = false, bool b = false)
        {
            throw new NotImplementedException();
        }
    }
}

namespace ddNet.BaseLogic.ddNetMessaging.Signals
{
    public class StringSignal : ddNetBaseSignal<StringSignal>
    {
        public string String { get; set; }
        public StringSignal() { }
        public StringSignal(string s) { String = s; }
    }

    public class IntegerSignal : ddNetBaseSignal<IntegerSignal>
    {
        public int Integer { get; set; }
    }

    public class IsSuccessSignal : ddNetBaseSignal<IsSuccessSignal>
    {
        public bool IsSuccess { get; set; }
    }
}

namespace ddNet.BaseLogic.ddNetApiCommands.Replys
{
    public class MergeKeySetReply
    {
        public PendingMergeKeySet AccountMergeKeySet { get; set; }
    }

    public class PendingMergeKeySet
    {
        public string AccountName { get; set; }
        public string Key { get; set; }
    }
}

namespace _DDNetSharedScripts.Helpers
{
    public class NetHelpers
    {
        public static Promise<ddNet.BaseLogic.ddNetApiCommands.Replys.MergeKeySetReply> AccountMergeInfos() { throw new NotImplementedException(); }
    }
}

public class ddNetIdentityManager : zfMonoBehaviourSingleton<ddNetIdentityManager>
{
    public Guid ddNetId;
    public string GamePrefix;
}

public class PendingApiReply<T>
{
    public T Reply;
    public string ClientError;
}

public class WebServiceHelper : zfMonoBehaviourSingleton<WebServiceHelper>
{
    public string BaseUrl = "";
    public Promise<PendingApiReply<TReply>> ApiCall<TReply, TCommand>(TCommand command, bool authorized = false) { throw new NotImplementedException(); }
}

public class LoginPanel : zfMonoBehaviourSingleton<LoginPanel>
{
    public static bool IsEmail(string s) { return s.Contains("@"); }
}

namespace Assets.Scripts.IXSHubs
{
    public class PendingGameReply
    {
        public Game Game;
    }

    public class garvoVoGameIXSHub : Hub, Assets._DDNetLibs.Net.SignalRHubs.IGameHubBase
    {
        public garvoVoGameIXSHub() : base("garvoVoGameIXSHub") { }
        public Promise<PendingGameReply> Game(GameSignal signal) { throw new NotImplementedException(); }
    }
}

// Belongs in stubs/UnityEngine/UI.cs (InputField): int selectionFocusPosition { get; set; } and void MoveTextEnd(bool shift).
public static class PendingInputFieldMembers
{
    extension(UnityEngine.UI.InputField field)
    {
        public int selectionFocusPosition { get { return 0; } set { } }
        public void MoveTextEnd(bool shift) { }
    }
}

// Belongs on MessageManager/ClientMessageManagerBase (the lead's): RequestChangeGame(Guid gameId).
public static class PendingMessageManagerMembers
{
    public static void RequestChangeGame(this MessageManager manager, Guid gameId) { throw new NotImplementedException(); }
}
