/*
 * Gives a persistent device id. The first call stores a new GUID in PlayerPrefs and later calls
 * return it; a stored value of exactly "null" counts as missing.
 */
using System;

namespace Assets._DDNetSharedScripts.Analytics
{
    public static class AnalyticsManager
    {
        private const string playerPrefsId = "ddnetanalyticsdeviceid";

        public static string GetDeviceId()
        {
            var deviceid = UnityEngine.PlayerPrefs.GetString(playerPrefsId, "null");

            if (deviceid == "null")
            {
                deviceid = Guid.NewGuid().ToString();
                UnityEngine.PlayerPrefs.SetString(playerPrefsId, deviceid);
            }

            return deviceid;
        }
    }
}
