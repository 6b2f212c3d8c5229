using System;
using System.Collections.Generic;
using Promises;

public class LPMessageEventArgs : EventArgs
{
    public object Message { get; set; }
    /// <summary>Set when the message is replayed (reload, replay) and must be shown before queued ones.</summary>
    public bool Priority { get; set; }
}

/// <summary>
/// The message feed's end in the client: the game registers a listener per message type, and
/// every message that arrives (from the server feed or replayed from turn steps) goes to the
/// listeners of its type. Login opens the realtime connection that brings the feed; it also
/// knows which game is on screen.
/// </summary>
public class LPManager : zfMonoBehaviourSingleton<LPManager>
{
    private readonly Dictionary<Type, EventHandler<LPMessageEventArgs>> listeners = new Dictionary<Type, EventHandler<LPMessageEventArgs>>();

    public bool CurrentGameIsLocal { get; set; } = true;
    public Guid CurrentGameID { get; set; }
    /// <summary>The version of the game rules this client plays, stamped on new games.</summary>
    public int CurrentBundleVersion { get; set; } = 1;
    public bool LoggedIn { get; private set; }

    public void AddListener(Type messageType, EventHandler<LPMessageEventArgs> handler)
    {
        EventHandler<LPMessageEventArgs> existing;
        listeners.TryGetValue(messageType, out existing);
        listeners[messageType] = existing + handler;
    }

    public void RemoveListener(Type messageType, EventHandler<LPMessageEventArgs> handler)
    {
        EventHandler<LPMessageEventArgs> existing;
        if (listeners.TryGetValue(messageType, out existing))
        {
            listeners[messageType] = existing - handler;
        }
    }

    /// <summary>Hands the message to the listeners of its type; one with none is logged and dropped.</summary>
    public void HandleMessage(object message, bool priority = false)
    {
        EventHandler<LPMessageEventArgs> handler;
        if (message == null || !listeners.TryGetValue(message.GetType(), out handler) || handler == null)
        {
            _DDNetLibs.Db.Log("LPManager: no listener for " + (message == null ? "null" : message.GetType().FullName));
            return;
        }
        handler(this, new LPMessageEventArgs { Message = message, Priority = priority });
    }

    /// <summary>Opens the realtime connection (signing in first if needed); resolves once it is up.</summary>
    public Promise<string> Login()
    {
        var def = new Deferred<string>();
        if (SRManager.Instance == null || (Assets._DDNetLibs.Net.Net.GameBase == null && !zfMonoBehaviourSingleton<ParameterHolder>.Instance.IsddNetVNext))
        {
            def.Reject("no connection set up");
            return def.Promise();
        }
        if (SRManager.Instance.IsOnline)
        {
            LoggedIn = true;
            def.Resolve(SRManager.Instance.ConnectionId);
            return def.Promise();
        }
        SRManager.Instance.Connect()
            .Done(() =>
            {
                LoggedIn = true;
                def.Resolve(SRManager.Instance.ConnectionId);
            })
            .Fail(error => def.Reject(error));
        return def.Promise();
    }

    /// <summary>Stops taking messages for the signed-out account; the connection is closed by SRManager.Logout.</summary>
    public Promise Logout()
    {
        var def = new Deferred();
        LoggedIn = false;
        CurrentGameID = Guid.Empty;
        CurrentGameIsLocal = true;
        def.Resolve();
        return def.Promise();
    }
}
