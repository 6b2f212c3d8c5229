namespace ddNet.Logic.Base.ddNetApiCommands
{
    public enum HttpVerb
    {
        GET, POST, PUT
    }

    /// <summary>A REST command: its verb and its path below the server's base URL. POST and PUT send the command as JSON.</summary>
    public interface IddNetApiCommandV2
    {
        HttpVerb HttpVerb { get; }
        string Command { get; }
    }

    /// <summary>Base of the REST replies; Error is empty on success.</summary>
    public class EmptyApiReply
    {
        public string Error { get; set; }
    }

    /// <summary>Asks whether this client's version may still play online.</summary>
    public class CheckVersionApiCommand : IddNetApiCommandV2
    {
        public string GameUID { get; set; }
        public string ClientVersion { get; set; }
        public HttpVerb HttpVerb { get { return HttpVerb.POST; } }
        public string Command { get { return "api/checkversion"; } }
    }

    public class CheckVersionApiReply : EmptyApiReply
    {
        public bool VersionOk { get; set; }
    }

    /// <summary>Asks for the signed-in account's merge key (authorized).</summary>
    public class MergeKeySetRequestCommand : IddNetApiCommandV2
    {
        public HttpVerb HttpVerb { get { return HttpVerb.POST; } }
        public string Command { get { return "api/account/mergekeyset"; } }
    }
}
