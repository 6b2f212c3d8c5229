using BestHTTP;
using System;
using System.Text;

namespace Assets._DDNetSharedScripts
{
    /// <summary>
    /// Builds a single test event as form data, but it is sent to a fixed test host, not the
    /// endpoint variable.
    /// </summary>
    public class AmpliTest
    {
        public void TestEventCall()
        {
            string endpoint = "http://todo";
            string apiKey = "apikey";
            string data = "event=[{\"user_id\":\"player@mail.example\", \"event_type\":\"watch_tutorial\", \"user_properties\":{\"Cohort\":\"Test A\"}, \"country\":\"United States\", \"ip\":\"127.0.0.1\", \"time\":1396381378123}]";
            var uri = new System.Uri(@"http://server.com");
            var request = new HTTPRequest(uri, HTTPMethods.Post, (originalRequest, response) =>
            {

            });
            request.AddField("event", data);
            // Setting RawData sets the body directly, in place of the event field added above, so
            // the event goes in the body beside the api key.
            request.RawData = Encoding.UTF8.GetBytes("api_key=" + apiKey + "&" + data);
            request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
            request.Send();
        }
    }
}
