/*
 * Wraps the ddNetIAPHub hub's in-app purchase calls, each forwarding its signal through
 * ddNetSignalRHubRunner.Execute and returning that promise.
 */
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.IAP;
using BestHTTP.SignalR.Hubs;
using Promises;
using Assets._DDNetLibs.Net.SignalRHubs;

public class ddNetIAPHub : Hub
{
    public ddNetIAPHub() : base("ddNetIAPHub") { }

    public Promise<IsSuccessSignal> ExecuteIAP(ExecuteIAPSignal signal)
    {
        // Like MyIAPs and RestoreIAPs, passes two extra true arguments to Execute. AvailableIAPs
        // and IAPVersion leave them at their defaults.
        return ddNetSignalRHubRunner.Execute<IsSuccessSignal, ExecuteIAPSignal>(this, "ExecuteIAP", signal, true, true);
    }

    public Promise<IAPsSignal> MyIAPs(StringSignal signal)
    {
        return ddNetSignalRHubRunner.Execute<IAPsSignal, StringSignal>(this, "MyIAPs", signal, true, true);
    }
    
    public Promise<IAPsSignal> AvailableIAPs(StringSignal signal)
    {
        return ddNetSignalRHubRunner.Execute<IAPsSignal, StringSignal>(this, "AvailableIAPs", signal);
    }

    // we need a failsave version of restore since it requires an async run which is not retriable
    public Promise<EmptySignal> RestoreIAPs(RestoreIAPsSignal signal)
    {
        return ddNetSignalRHubRunner.Execute<EmptySignal, RestoreIAPsSignal>(this, "RestoreIAPs", signal, true, true);
    }

    /// <summary>
    /// Invokes the same server method, RestoreIAPs, as the method above but leaves Execute's
    /// optional arguments at their defaults, so it skips the fail-safe variant that the comment
    /// above describes.
    /// </summary>
    public Promise<EmptySignal> RestoreIAPsWithoutFailSafe(RestoreIAPsSignal signal)
    {
        return ddNetSignalRHubRunner.Execute<EmptySignal, RestoreIAPsSignal>(this, "RestoreIAPs", signal);
    }

    public Promise<IntegerSignal> IAPVersion(StringSignal signal)
    {
        return ddNetSignalRHubRunner.Execute<IntegerSignal, StringSignal>(this, "IAPVersion", signal);
    }
}
