using System;

namespace ddNet.BaseLogic.Profile
{
    /// <summary>
    /// The signed-in player's own profile.
    /// </summary>
    public class ProfileInfo
    {
        public Guid ddNetId { get; set; }
        public string DisplayName { get; set; }
        public string ProfilePicUrl { get; set; }
    }
}
