namespace ddNet.Logic.Base.ddNetMessaging
{
    /// <summary>
    /// Base of the messages the server streams to clients and records as turn steps.
    /// </summary>
    public class ddNetMessageBase
    {
    }
}
