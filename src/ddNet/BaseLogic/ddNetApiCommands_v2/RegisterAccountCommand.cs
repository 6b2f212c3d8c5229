using ddNet.BaseLogic.Identity;
using ddNet.Logic.Base.ddNetApiCommands;

namespace ddNet.BaseLogic.ddNetApiCommands_v2
{
    /// <summary>Creates an account; with AlwaysNewUser the server makes a fresh one and returns its credentials.</summary>
    public class RegisterAccountCommand : IddNetApiCommandV2
    {
        public ddNetAccountBase Account { get; set; }
        public string GamePrefix { get; set; }
        public bool AlwaysNewUser { get; set; }
        public HttpVerb HttpVerb { get { return HttpVerb.POST; } }
        public string Command { get { return "api/v2/account/register"; } }
    }
}
