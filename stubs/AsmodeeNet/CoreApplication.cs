// Stand-in for the AsmodeeNet.Foundation SDK's application core: its sign-in gate holds the signed-in
// Asmodee.net user's details, none until a test sets them.
namespace AsmodeeNet.Foundation
{
    public class CoreApplication
    {
        public static CoreApplication Instance { get; } = new CoreApplication();

        public OAuthGate OAuthGate { get; } = new OAuthGate();
    }

    public class OAuthGate
    {
        public UserDetails UserDetails { get; set; }
    }

    public class UserDetails
    {
        public int UserId { get; set; }
    }
}
