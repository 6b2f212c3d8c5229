/*
 * Singleton that tracks analytics session state and posts events. Start stamps the session id, the
 * session and focus start times and a boot session id. It then loads the saved lifetime in-game
 * time, starts the IP lookup and sends the boot event. Update counts in-game and cross-promotion
 * time, and focus changes either save lifetime totals or send a resume event. Event constructors
 * read these values, so they depend on Start having run.
 */
using _DDNetSharedScripts;
using Assets._DDNetLibs.Net;
using Assets._DDNetSharedScripts;
using Assets._DDNetSharedScripts.Amplitude;
using Assets._DDNetSharedScripts.Amplitude.Events;
using Assets._DDNetSharedScripts.Amplitude.UserProperties;
using BestHTTP;
using System;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude
{
    public class AmplitudeManager : zfMonoBehaviourSingleton<AmplitudeManager>
    {
        [HideInInspector]
        public string match_session_id;

        [HideInInspector]
        public string session_id
        {
            get;
            set;
        }

        [HideInInspector]
        public double timeingame
        {
            get;
            set;
        }

        [HideInInspector]
        public float timeingameltd
        {
            get;
            set;
        }

        [HideInInspector]
        public string app_boot_session_id
        {
            get;
            set;
        }

        [HideInInspector]
        public bool InGame
        {
            get;
            set;
        }

        [HideInInspector]
        public DateTime startsessiontime
        {
            get;
            set;
        }
        [HideInInspector]
        public DateTime startfocustime
        {
            get;
            set;
        }

        [HideInInspector]
        public string signin_session_id;

        [HideInInspector]
        public string crosspromo_session_id
        {
            get;
            set;
        }

        [HideInInspector]
        public string crosspromo_category
        {
            get;
            set;
        }

        [HideInInspector]
        public string crosspromo_product_id
        {
            get;
            set;
        }

        [HideInInspector]
        public string crosspromo_product_name
        {
            get;
            set;
        }

        [HideInInspector]
        public float crosspromo_time
        {
            get;
            set;
        }

        public string DevKey;
        public string ProdKey;

        public bool Bootsent;

        public void Start()
        {
            // session_id becomes the whole seconds since the Unix epoch, as text.
            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
            StartCoroutine(AmplitudeEventBase.GetExternalIPAddress());
            session_id = ((int)t.TotalSeconds).ToString();
            startsessiontime = System.DateTime.Now;
            startfocustime = System.DateTime.Now;
            this.timeingame = 0.0f;
            this.timeingameltd = PlayerPrefs.GetFloat("timeingameltd", 0);

            // Set before the boot event is built, because UserPropertiesBase copies it into every
            // event.
            this.app_boot_session_id = Guid.NewGuid().ToString();
            // Skipped when Bootsent is already true. The App_Boot constructor sets the flag, for
            // resume events too.
            if(!Bootsent)
            SendAmplitudeEvent(new App_Boot("boot"));
        }

        public void Update()
        {
            // In-game time advances only while InGame is true. crosspromo_time advances every
            // frame and is reset by Crosspromo_Opened.
            if (this.InGame)
            {
                this.timeingame += Time.deltaTime;
                this.timeingameltd += Time.deltaTime;
            }
            crosspromo_time += Time.deltaTime;
        }

        public void OnApplicationFocus(bool focusStatus)
        {
            // On losing focus, adds the seconds of this focus period to the saved lifetime total
            // and saves lifetime in-game time. For example, 100 saved plus 30 seconds of focus
            // stores 130.
            if (focusStatus == false)
            {
                int nbSessionTime = PlayerPrefs.GetInt("time_ltd", 0) + (int)(System.DateTime.Now - startfocustime).TotalSeconds;
                PlayerPrefs.SetInt("time_ltd", nbSessionTime);
                PlayerPrefs.SetFloat("timeingameltd", timeingameltd);
            }
            else
            {
                // A resume event goes out only after more than 10 in-game seconds. The focus timer
                // restarts either way.
                if (timeingame > 10)
                    SendAmplitudeEvent(new App_Boot("resume"));
                startfocustime = System.DateTime.Now;
            }
        }

        public void SendAmplitudeEvent(AmplitudeEventBase evt)
        {
            // A base URL containing "dev" or "live" whose key is empty throws before any request
            // is made.
            if (WebServiceHelper.Instance.BaseUrl.Contains("dev") && DevKey == string.Empty)
            {
                throw new Exception("Dev key not setup in amplitudemanager");
            }
            if (WebServiceHelper.Instance.BaseUrl.Contains("live") && ProdKey == string.Empty)
            {
                throw new Exception("Prod key not setup in amplitudemanager");
            }

            string endpoint = "https://api.amplitude.com/httpapi";
            string apiKey;
            // Only a "live" URL uses ProdKey; every other URL, test ones included, uses DevKey.
            if (WebServiceHelper.Instance.BaseUrl.Contains("live"))
            {
                apiKey = ProdKey;
            }
            else
            {
                apiKey = DevKey;
            }
            string data = JsonHelper.Serialize(evt);
            var uri = new System.Uri(endpoint);

            var request = new HTTPRequest(uri, HTTPMethods.Post, (originalRequest, response) =>
            {

            });
            // The JSON event and the key travel as form fields in the POST body.
            request.AddField("event", data);
            request.AddField("api_key", apiKey);
            request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
            request.Send();
        }
    }
}
