using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;

namespace ddNet.BaseLogic.ddNetMessaging
{
    /// <summary>
    /// A notice kept in a player's notification thread, or pushed through the message feed;
    /// MessageType names its concrete type.
    /// </summary>
    public class NotificationBase : ddNet.Logic.Base.ddNetMessaging.ddNetMessageBase
    {
        public string MessageType
        {
            get { return GetType().FullName; }
        }

        public string GamePrefix { get; set; }
    }

    /// <summary>
    /// A friend created a custom game with this player; the invited player accepts or rejects it.
    /// </summary>
    public class NotifyCustomTwoPlayerGameCreated : NotificationBase
    {
        public Guid GameId { get; set; }
        public Guid CreatorId { get; set; }
        public string CreatorPicture { get; set; }
        public List<PlayerIdNamePic> PlayerIdNamePics { get; set; } = new List<PlayerIdNamePic>();
        public IAdditionalGameData AdditionalGameData { get; set; }
    }
}
