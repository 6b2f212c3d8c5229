using System;
using System.Collections.Generic;

namespace ddNet.BaseLogic.Profile
{
    /// <summary>
    /// A player in the friend list: who it is, whether the friendship is accepted on both sides.
    /// </summary>
    public class FriendInfo
    {
        public Guid ddNetAccountID { get; set; }
        public string DisplayName { get; set; }
        public string ProfilePicUrl { get; set; }
        public bool IsAI { get; set; }
        public bool AcceptedSelf { get; set; }
        public bool AcceptedOther { get; set; }
        public GamesInfo GamesInfo { get; set; } = new GamesInfo();
    }

    /// <summary>
    /// The games a player has, by their game prefix.
    /// </summary>
    public class GamesInfo
    {
        public List<string> Games { get; set; } = new List<string>();
    }
}
