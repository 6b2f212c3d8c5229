using ddNet.Logic.Base.ddNetApiCommands;

namespace ddNet.BaseLogic.ddNetApiCommands.Replys
{
    /// <summary>The key with which another device can take over this account.</summary>
    public class AccountMergeKeySet
    {
        public string AccountName { get; set; }
        public string Key { get; set; }
    }

    public class MergeKeySetReply : EmptyApiReply
    {
        public AccountMergeKeySet AccountMergeKeySet { get; set; }
    }
}
