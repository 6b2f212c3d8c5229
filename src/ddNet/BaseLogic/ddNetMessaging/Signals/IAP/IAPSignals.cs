using System.Collections.Generic;

namespace ddNet.BaseLogic.ddNetMessaging.Signals.IAP
{
    /// <summary>
    /// A store purchase handed to the server: the product and the store's receipt for it.
    /// </summary>
    public class ExecuteIAPSignal : ddNetBaseSignal<ExecuteIAPSignal>
    {
        public string GamePrefix { get; set; }
        public string ProductId { get; set; }
        public string Receipt { get; set; }
    }

    /// <summary>
    /// Product ids: those on sale (AvailableIAPs) or those the account owns (MyIAPs).
    /// </summary>
    public class IAPsSignal : ddNetBaseSignal<IAPsSignal>
    {
        public List<string> ProductIds { get; set; } = new List<string>();
    }

    /// <summary>
    /// The receipts the store restored, for the server to book on the account again.
    /// </summary>
    public class RestoreIAPsSignal : ddNetBaseSignal<RestoreIAPsSignal>
    {
        public string GamePrefix { get; set; }
        public Dictionary<string, string> Receipts { get; set; } = new Dictionary<string, string>();
    }
}
