using ddNet.Logic.Base.ddNetApiCommands;

namespace ddNet.BaseLogic.ddNetApiCommands.Replys
{
    /// <summary>
    /// Answer to both password-reset commands: Done, or the server's reason in ResetPasswordError.
    /// </summary>
    public class ResetPasswordApiReply : EmptyApiReply
    {
        public bool Done { get; set; }
        public string ResetPasswordError { get; set; }
    }
}
