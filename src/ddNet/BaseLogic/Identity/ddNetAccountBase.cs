/*
 * Account sign-in data holding an e-mail address and a password.
 */
namespace ddNet.BaseLogic.Identity
{
    public class ddNetAccountBase
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
