using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;

namespace ddNet.BaseLogic.ddNetMessaging
{
    /// <summary>A notice kept in the account's notification thread; MessageType is its full type name.</summary>
    public class ddNetNotificationBase
    {
        public string GamePrefix { get; set; }
        public string MessageType { get; set; }
    }

    /// <summary>A friend created a custom game with this account among its seats.</summary>
    public class NotifyCustomTwoPlayerGameCreated : ddNetNotificationBase
    {
        public List<PlayerIdNamePic> PlayerIdNamePics { get; set; } = new List<PlayerIdNamePic>();
        public IAdditionalGameData AdditionalGameData { get; set; }
        public string CreatorPicture { get; set; }
    }
}
