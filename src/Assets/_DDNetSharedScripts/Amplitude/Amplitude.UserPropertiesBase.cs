/*
 * Gathers the user properties attached to each analytics event, and the constructor fills them at
 * once. Values come from AmplitudeManager (boot session id, focus start, lifetime in-game time),
 * the identity manager's id, the running platform and PlayerPrefs. All of them are stored as
 * strings.
 */
using Assets.__ddNetVNext.Identity.IdentityManager;
using _DDNetSharedScripts;
using Assets._DDNetSharedScripts.Amplitude;
using System;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude
{
    public class UserPropertiesBase
    {
        public UserPropertiesBase(bool withtime)
        {
            FillBaseUserProperty(withtime);
        }

        public string app_boot_session_id { get; set; }
        public string backend_platform { get; set; }
        public string backend_user_id { get; set; }
        public string ua_platform { get; set; }
        public string ua_user_id { get; set; }
        public string ua_channel { get; set; }
        public string push_platform { get; set; }
        public string push_user_id { get; set; }
        public string user_id_first_party { get; set; }
        public string timezone_client { get; set; }
        public string time_ltd { get; set; }
        public string time_tld_gameplay { get; set; }
        public string dlc_owned { get; set; }


        public void FillBaseUserProperty(bool withtime)
        {
            app_boot_session_id = AmplitudeManager.Instance.app_boot_session_id;
            this.backend_platform = "IXMETIA";
            // Reads ddNetIdentityManagervNext.Instance, so that singleton must exist before any
            // event is built.
            this.backend_user_id = ddNetIdentityManagervNext.Instance.ddNetId.ToString();
            this.ua_platform = "AsmodeeCrossPromo";
            this.ua_user_id = this.ua_channel = String.Empty;
            // Only the Android and iPhone players get a push platform name; elsewhere it stays
            // empty. The push user id is empty on every platform.
            if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                this.push_platform = String.Empty;
                this.push_user_id = String.Empty;
            }
            else
            {
                this.push_platform = "OneSignal";
                this.push_user_id = String.Empty;
            }
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    this.user_id_first_party = String.Empty;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    this.user_id_first_party = String.Empty;
                    break;
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.LinuxPlayer:
                    break;
            }
            // Offset of UTC from local time in minutes. For example, a clock two hours ahead of
            // UTC gives about -120.
            this.timezone_client = ((DateTime.UtcNow - DateTime.Now).TotalMinutes).ToString();
            // Lifetime seconds are the total saved by OnApplicationFocus plus the seconds since
            // focus was last gained. For example, 100 saved and 30 since focus gives "130".
            this.time_ltd = (PlayerPrefs.GetInt("time_ltd", 0) + (int)(System.DateTime.Now - AmplitudeManager.Instance.startfocustime).TotalSeconds).ToString();
            // Lifetime in-game seconds, truncated to a whole number.
            this.time_tld_gameplay = ((int)AmplitudeManager.Instance.timeingameltd).ToString();
            string dlc = String.Empty;
            if (dlc == String.Empty)
            {
                dlc = "null";
            }
            this.dlc_owned = dlc;
        }
    }
}
