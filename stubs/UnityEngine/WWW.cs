// Stand-in for the engine's WWW download (yielded in a coroutine until done) and SystemInfo. A WWW is
// sent through the BestHTTP stand-in, so it goes to HTTPManager.RedirectBase like every request.
using System;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            new BestHTTP.HTTPRequest(new Uri(url), (request, response) =>
            {
                text = response?.DataAsText ?? "";
                error = response == null ? request.Exception?.Message : response.IsSuccess ? null : response.Message;
                isDone = true;
            }).Send();
        }

        public bool isDone { get; private set; }
        public string text { get; private set; } = "";
        public string data { get { return text; } }
        public string error { get; private set; }
        public override bool keepWaiting { get { return !isDone; } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "standin-device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return "PC"; } }
    }
}
