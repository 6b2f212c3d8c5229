using System;

namespace ddNet.Logic.Base.Identity
{
    /// <summary>A signed-in account's tokens; the times are UTC.</summary>
    public class TokenInfo
    {
        public Guid ddNetId { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime ExpiresOn { get; set; }
        public DateTime RefreshTokenExpiresOn { get; set; }
    }
}
