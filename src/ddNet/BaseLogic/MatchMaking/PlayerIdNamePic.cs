using System;

namespace ddNet.BaseLogic.MatchMaking
{
    public class PlayerIdNamePic
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>A seat that the server's AI plays (one without an account).</summary>
        public bool IsAI { get; set; }
    }
}
