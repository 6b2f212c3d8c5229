// Stand-in for the BestHTTP plugin's classic SignalR authentication and JSON encoder seams
// (BestHTTP.SignalR.Authentication, BestHTTP.SignalR.JsonEncoders), as the client implements them.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BestHTTP.SignalR.Authentication
{
    public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);

    public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);

    public interface IAuthenticationProvider
    {
        /// <summary>When true, Open runs StartAuthentication and waits for one of the two events.</summary>
        bool IsPreAuthRequired { get; }

        event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;
        event OnAuthenticationFailedDelegate OnAuthenticationFailed;

        void StartAuthentication();

        /// <summary>Sets the headers (Authorization) of a request the connection is about to make.</summary>
        void PrepareRequest(HTTPRequest request, RequestTypes type);
    }
}

namespace BestHTTP.SignalR.JsonEncoders
{
    public interface IJsonEncoder
    {
        /// <summary>Encodes a message the client sends.</summary>
        string Encode(object obj);

        /// <summary>Decodes a message the server sent.</summary>
        IDictionary<string, object> DecodeMessage(string json);
    }

    internal class DefaultJsonEncoder : IJsonEncoder
    {
        public string Encode(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public IDictionary<string, object> DecodeMessage(string json)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        }
    }
}
