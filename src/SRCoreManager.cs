using System.Reflection;
using Promises;

/// <summary>The error a SignalR Core connection attempt failed with.</summary>
public class SRCoreConnectionError
{
    public string Error { get; set; }
}

/// <summary>
/// The realtime connection over SignalR Core (ParameterHolder.IsddNetVNext). This build has only
/// the classic SignalR transport, so a Core connection never opens and reports why; the scene
/// plays online with IsddNetVNext off.
/// </summary>
public class SRCoreManager : zfMonoBehaviourSingleton<SRCoreManager>
{
    public Assembly GameAssembly { get; private set; }
    public string GamePrefix { get; private set; }

    public bool IsOnline
    {
        get { return false; }
    }

    public void SetConnection(Assembly gameAssembly, string gamePrefix)
    {
        GameAssembly = gameAssembly;
        GamePrefix = gamePrefix;
    }

    public Promise<SRCoreConnectionError> HubConnection()
    {
        var def = new Deferred<SRCoreConnectionError>();
        def.Reject(new SRCoreConnectionError { Error = "SignalR Core transport is not available in this build" });
        return def.Promise();
    }

    public void ForceClose()
    {
    }
}
