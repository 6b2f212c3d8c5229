/*
 * Describes one analytics event as plain public properties, which
 * AmplitudeManager.SendAmplitudeEvent serializes to JSON and posts. Each subclass constructor
 * calls FillHeaderData first, which stamps device, user, time, session, platform and environment
 * data and starts a fresh event_properties dictionary. The constructor then sets user_properties
 * and adds its own entries. Shared state comes from the AmplitudeManager singleton (session id,
 * session start, in-game time) and from PlayerPrefs (a persistent event counter and the external
 * IP cached by GetExternalIPAddress).
 */
using Assets._DDNetSharedScripts.Amplitude;
using AsmodeeNet.Foundation;
using BestHTTP;
using ddNet.BaseLogic;
using ddNet.BaseLogic.ddNetApiCommands.Replys;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude
{
    public class AmplitudeEventBase
    {
        public string device_id { get; set; }
        public string user_id { get; set; }
        public string client_event_time { get; set; }
        public string client_upload_time { get; set; }
        public string event_id { get; set; }
        public string session_id { get; set; }
        public string event_type { get; set; }
        public string app_version { get; set; }
        public string os_name { get; set; }
        public string os_version { get; set; }
        public string device_brand { get; set; }
        public string device_manufacturer { get; set; }
        public string device_type { get; set; }
        public string ip { get; set; }
        public string language { get; set; }
        public string platform { get; set; }
        public string library { get; set; }
        public Assets._DDNetSharedScripts.Amplitude.UserPropertiesBase user_properties { get; set; }
        public string client_local_time { get; set; }
        public string connection_type { get; set; }
        public Dictionary<string, string> event_properties { get; set; }

        public void FillHeaderData(bool withtime, string eventtype)
        {
            // Created anew at the start of each call. Subclasses add their entries after
            // FillHeaderData, so any entry added before it would be lost.
            this.event_properties = new Dictionary<string, string>();
            this.device_id = SystemInfo.deviceUniqueIdentifier + "R";
            string uid = "null";
            if (uid == "null" && CoreApplication.Instance.OAuthGate.UserDetails != null)
            {
                uid = CoreApplication.Instance.OAuthGate.UserDetails.UserId.ToString();
            }
            this.user_id = uid;
            // A fixed format with the invariant culture keeps the timestamp the same shape on
            // every device locale. The upload time reuses this value.
            this.client_event_time = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            this.client_upload_time = this.client_event_time;
            // Event ids come from a counter kept in PlayerPrefs across runs. The first event gets
            // "0" and leaves 1 stored for the next one.
            this.event_id = PlayerPrefs.GetInt("event_id", 0).ToString();

            PlayerPrefs.SetInt("event_id", PlayerPrefs.GetInt("event_id", 0) + 1);
            // Needs AmplitudeManager.Start to have set session_id; before that it is null.
            this.session_id = zfMonoBehaviourSingleton<AmplitudeManager>.Instance.session_id;
            this.event_type = eventtype;

            this.app_version = Application.version;
            // A platform not listed here leaves os_name null and adds no first_party entry.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:

                    this.os_name = "Android";
                    event_properties["first_party"] = "GooglePlay";
                    break;
                case RuntimePlatform.IPhonePlayer:
                    this.os_name = "iOS";
                    event_properties["first_party"] = "Appstore";
                    break;
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    this.os_name = "Windows";
                    event_properties["first_party"] = "Steam";
                    break;
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    this.os_name = "Linux";
                    event_properties["first_party"] = "Steam";
                    break;
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    this.os_name = "OSX";
                    event_properties["first_party"] = "Steam";
                    break;
            }

            this.os_version = SystemInfo.operatingSystem;
            this.device_brand = SystemInfo.deviceModel;
            this.device_manufacturer = SystemInfo.deviceModel;
            this.device_type = SystemInfo.deviceModel;
            // Holds "null" until the GetExternalIPAddress coroutine has stored an address.
            this.ip = PlayerPrefs.GetString("ipadress", "null");
            this.language = Application.systemLanguage.ToString();
            this.platform = Application.platform.ToString();
            this.library = "IXMETIA";
            event_properties["client_local_time"] = System.DateTime.UtcNow.ToLocalTime().ToLongDateString();
            // "dev" is tested before "live", so a base URL containing both reports dev, and one
            // containing neither reports test.
            if (WebServiceHelper.Instance.BaseUrl.Contains("dev"))
            {
                event_properties["environement"] = "dev";
            }
            else if (WebServiceHelper.Instance.BaseUrl.Contains("live"))
            {
                event_properties["environement"] = "prod";
            }
            else
            {
                event_properties["environement"] = "test";
            }

            if (withtime)
            {
                // time_session is whole seconds since the manager's session start.
                // time_session_gameplay is the in-game seconds, truncated.
                TimeSpan sessiontime = DateTime.Now - zfMonoBehaviourSingleton<AmplitudeManager>.Instance.startsessiontime;
                event_properties["time_session"] = ((int)sessiontime.TotalSeconds).ToString();
                event_properties["time_session_gameplay"] = ((int)AmplitudeManager.Instance.timeingame).ToString();
            }
            // Written as width*height, for example "1920*1080".
            event_properties["screen_resolution"] = Screen.currentResolution.width + "*" + Screen.currentResolution.height;
            // Any other reachability value adds no connection_type entry.
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    event_properties["connection_type"] = "wifi";
                    break;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    event_properties["connection_type"] = "carrier";
                    break;
                case NetworkReachability.NotReachable:
                    event_properties["connection_type"] = "no_connection";
                    break;
                default:
                    break;
            }
            event_properties["unity_sdk_version"] = "3.0.1";
        }

        /// <summary>
        /// Coroutine started by AmplitudeManager.Start. It keeps the response text after the first
        /// colon up to the next '&lt;' and caches it in PlayerPrefs for FillHeaderData. For
        /// "Address: X&lt;/body&gt;" it stores " X", with the leading space.
        /// </summary>
        public static IEnumerator GetExternalIPAddress()
        {

            WWW myExtIPWWW = new WWW("http://checkip.dyndns.org");
            yield return myExtIPWWW;
            string myExtIP = myExtIPWWW.data;
            myExtIP = myExtIP.Substring(myExtIP.IndexOf(":") + 1);
            myExtIP = myExtIP.Substring(0, myExtIP.IndexOf("<"));

            PlayerPrefs.SetString("ipadress", myExtIP);
        }
    }
}
