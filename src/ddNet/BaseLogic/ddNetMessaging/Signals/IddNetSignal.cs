namespace ddNet.BaseLogic.ddNetMessaging.Signals
{
    /// <summary>
    /// Anything sent to the server.
    /// </summary>
    public interface IddNetSignal
    {
    }

    /// <summary>
    /// Base of the signals a hub call sends or answers with; T is the signal's own type.
    /// </summary>
    public abstract class ddNetBaseSignal<T> : IddNetSignal where T : ddNetBaseSignal<T>
    {
    }
}
