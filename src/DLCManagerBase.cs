using System.Collections.Generic;
using System.Linq;
using Assets._DDNetLibs.Net;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.IAP;
using Promises;
using Store;

/// <summary>
/// Lists the add-ons on sale and those the account owns, buys and restores them through the store
/// and the IAP hub; the DLCBase children whose product is owned activate.
/// </summary>
public class DLCManagerBase<TGame, TPlayer, TStats> : zfMonoBehaviourSingleton<DLCManagerBase<TGame, TPlayer, TStats>>
{
    public List<string> Available = new List<string>();
    public List<string> Owned = new List<string>();

    private string Prefix
    {
        get { return zfMonoBehaviourSingleton<ParameterHolder>.Instance.Prefix; }
    }

    public Promise Init()
    {
        var def = new Deferred();
        Net.IAP.AvailableIAPs(new StringSignal(Prefix)).Done(available =>
        {
            Available = available.ProductIds;
            Net.IAP.MyIAPs(new StringSignal(Prefix)).Done(mine =>
            {
                Owned = mine.ProductIds;
                _DDNetLibs.Db.Log("DLC on sale: " + string.Join(", ", Available) + "; owned: " + string.Join(", ", Owned));
                foreach (var dlc in GetComponentsInChildren<DLCBase>(true).Where(d => Owned.Contains(d.ProductId)))
                    dlc.SetPaid(true);
                def.Resolve();
            }).Fail(() => def.Reject());
        }).Fail(() => def.Reject());
        return def.Promise();
    }

    /// <summary>
    /// The store takes the payment and gives a receipt, which the server books; a declined payment
    /// changes nothing.
    /// </summary>
    public Promise Buy(string productId)
    {
        var def = new Deferred();
        AppStore.Purchase(productId, receipt =>
        {
            Net.IAP.ExecuteIAP(new ExecuteIAPSignal { GamePrefix = Prefix, ProductId = productId, Receipt = receipt }).Done(reply =>
            {
                if (reply.IsSuccess)
                    Init().Done(def.Resolve).Fail(def.Reject);
                else
                    def.Reject();
            }).Fail(() => def.Reject());
        }, error =>
        {
            _DDNetLibs.Db.LogWarning("Purchase of " + productId + " failed: " + error);
            def.Reject();
        });
        return def.Promise();
    }

    public Promise Restore()
    {
        var def = new Deferred();
        AppStore.Restore(receipts =>
        {
            Net.IAP.RestoreIAPs(new RestoreIAPsSignal { GamePrefix = Prefix, Receipts = receipts })
                .Done(() => Init().Done(def.Resolve).Fail(def.Reject)).Fail(() => def.Reject());
        });
        return def.Promise();
    }
}
