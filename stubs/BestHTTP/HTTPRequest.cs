// Stand-in for the BestHTTP plugin's HTTPRequest, HTTPResponse, HTTPMethods and request states: a
// request is sent with System.Net.Http.HttpClient to the address set by HTTPManager.RedirectBase, and
// its callback runs on the engine's main loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    /// <summary>
    /// Only Get, Post and Put exist here; BestHTTP's HTTPMethods also has Head, Delete, Patch,
    /// Options and more.
    /// </summary>
    public enum HTTPMethods
    {
        Get, Post, Put
    }

    public enum HTTPRequestStates
    {
        Initial, Processing, Finished, Error, TimedOut
    }

    public class HTTPResponse
    {
        public bool IsSuccess { get; internal set; }
        public string DataAsText { get; internal set; }
        public string Message { get; internal set; }
    }

    public class HTTPRequest
    {
        private static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly Uri uri;
        private readonly Action<HTTPRequest, HTTPResponse> callback;
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, Action<HTTPRequest, HTTPResponse> callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods method, Action<HTTPRequest, HTTPResponse> callback)
        {
            this.uri = uri;
            MethodType = method;
            this.callback = callback;
        }

        public HTTPMethods MethodType { get; set; }
        public byte[] RawData { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }

        public void SetHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            AddHeader(name, value);
        }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void AddField(string name, string value)
        {
            fields.Add(new KeyValuePair<string, string>(name, value));
        }

        internal string GetHeader(string name)
        {
            return headers.LastOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        /// <summary>Sends the request; the body is RawData, else the fields as a form.</summary>
        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            // Unlike BestHTTP, which sends to the request's own address, this keeps the path and
            // query but takes the scheme, host and port from RedirectBase. With none set, nothing
            // is sent and the callback gets a null response in state Error.
            var target = Redirect();
            if (target == null)
            {
                Finish(null, HTTPRequestStates.Error, new InvalidOperationException(
                    "HTTP request to " + uri + " not sent: GAME_HTTP_BASE (HTTPManager.RedirectBase) is not set"));
                return this;
            }
            var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), target);
            if (RawData != null)
            {
                message.Content = new ByteArrayContent(RawData);
            }
            else if (fields.Count > 0)
            {
                message.Content = new FormUrlEncodedContent(fields);
            }
            foreach (var h in headers)
            {
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            HTTPManager.Sending();
            Task.Run(() => Transfer(message));
            return this;
        }

        private Uri Redirect()
        {
            if (string.IsNullOrEmpty(HTTPManager.RedirectBase))
            {
                return null;
            }
            var to = new Uri(HTTPManager.RedirectBase);
            return new UriBuilder(uri) { Scheme = to.Scheme, Host = to.Host, Port = to.Port }.Uri;
        }

        private async Task Transfer(HttpRequestMessage message)
        {
            using (var timeout = new CancellationTokenSource(Timeout))
            {
                try
                {
                    using (var reply = await client.SendAsync(message, timeout.Token))
                    {
                        var response = new HTTPResponse
                        {
                            IsSuccess = reply.IsSuccessStatusCode,
                            Message = reply.ReasonPhrase,
                            DataAsText = await reply.Content.ReadAsStringAsync(timeout.Token),
                        };
                        Finish(response, HTTPRequestStates.Finished, null);
                    }
                }
                catch (OperationCanceledException ex) when (timeout.IsCancellationRequested)
                {
                    Finish(null, HTTPRequestStates.TimedOut, ex);
                }
                catch (Exception ex)
                {
                    Finish(null, HTTPRequestStates.Error, ex);
                }
                finally
                {
                    message.Dispose();
                }
            }
        }

        private void Finish(HTTPResponse response, HTTPRequestStates state, Exception exception)
        {
            HTTPManager.Answer(() =>
            {
                State = state;
                Exception = exception;
                callback?.Invoke(this, response);
            });
        }
    }
}
