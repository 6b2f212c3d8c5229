/*
 * Requests the account-merge info when clicked and, once the reply arrives, shows a blocking
 * dialog with the account name and key. Its Ok button hides the dialog again.
 */
using _DDNetSharedScripts.Helpers;
using ddNet.BaseLogic.ddNetApiCommands.Replys;
using I2.Loc;
using UnityEngine;

public class AccountMerger : MonoBehaviour
{
    public void Clicked()
    {
        NetHelpers.AccountMergeInfos().Done((MergeKeySetReply signal) =>
        {
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock("AccountId: " + signal.AccountMergeKeySet.AccountName + " / Key: " + signal.AccountMergeKeySet.Key, ScriptLocalization.Get("Ok"), () => { zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock(); }, 0, false);
        });
    }
}
