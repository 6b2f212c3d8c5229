using Assets.__ddNetVNext;
using Assets._DDNetLibs.Net;
using ddNet.Logic.Base.ddNetApiCommands;
using Promises;

/// <summary>
/// The game server's address (BaseUrl, ending in "/"; the realtime connection is at BaseUrl +
/// "signalr") and its REST calls.
/// </summary>
public class WebServiceHelper : zfMonoBehaviourSingleton<WebServiceHelper>
{
    public string baseUrl;

    /// <summary>The scene's address, else ParameterHolder's.</summary>
    public string BaseUrl
    {
        get { return string.IsNullOrEmpty(baseUrl) ? zfMonoBehaviourSingleton<ParameterHolder>.Instance.BaseUrl : baseUrl; }
        set { baseUrl = value; }
    }

    public Promise<ApiReplyWrapper<TReply>> ApiCall<TReply, TCommand>(TCommand command, bool authorized = true)
        where TCommand : IddNetApiCommandV2
        where TReply : EmptyApiReply, new()
    {
        return Api.Call<TReply, TCommand>(command, authorized);
    }
}
