namespace ddNet.Logic.Base.ddNetApiCommands
{
    /// <summary>
    /// Asks the server to e-mail a reset code to the account with this address.
    /// </summary>
    public class CreatePasswordResetTokenApiCommand : IddNetApiCommandV2
    {
        public string Email { get; set; }
        public HttpVerb HttpVerb { get { return HttpVerb.POST; } }
        public string Command { get { return "api/account/passwordresettoken"; } }
    }

    /// <summary>
    /// Sets a new password with the e-mailed code (Token).
    /// </summary>
    public class ResetPasswordApiCommand : IddNetApiCommandV2
    {
        public HttpVerb HttpVerb { get { return HttpVerb.POST; } }
        public string Command { get { return "api/account/resetpassword"; } }
        public string Email { get; set; }
        public string NewPassword { get; set; }
        public string Token { get; set; }
    }
}
