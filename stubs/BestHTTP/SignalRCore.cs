// Stand-in for the BestHTTP plugin's SignalR Core authentication seam (BestHTTP.SignalRCore), as the
// client's vNext HeaderAuthenticator implements it, and for the namespace that the client imports
// without using a type from it (BestHTTP.SignalR.RawWebSocket).

namespace BestHTTP.SignalRCore
{
    public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);

    public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);

    public interface IAuthenticationProvider
    {
        bool IsPreAuthRequired { get; }

        event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;
        event OnAuthenticationFailedDelegate OnAuthenticationFailed;

        void StartAuthentication();

        void PrepareRequest(HTTPRequest request);
    }
}

namespace BestHTTP.SignalR.RawWebSocket
{
    internal static class NamespaceOnly
    {
    }
}
