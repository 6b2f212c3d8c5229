namespace ddNet.Logic.Base.ddNetApiCommands
{
    /// <summary>
    /// Asks the server to e-mail a reset code to the account with this address.
    /// </summary>
    public class CreatePasswordResetTokenApiCommand
    {
        public string Email { get; set; }
    }

    /// <summary>
    /// Sets a new password with the e-mailed code (Token).
    /// </summary>
    public class ResetPasswordApiCommand
    {
        public string Email { get; set; }
        public string NewPassword { get; set; }
        public string Token { get; set; }
    }
}
