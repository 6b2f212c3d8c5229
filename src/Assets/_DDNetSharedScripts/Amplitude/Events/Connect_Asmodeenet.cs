/*
 * Builds the account connection event, with the connect path as its only own property.
 */
using Assets._DDNetSharedScripts.Amplitude;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude.Events
{
    public class Connect_Asmodeenet : AmplitudeEventBase
    {
        public Connect_Asmodeenet(string connectPath)
        {
            FillHeaderData(true, "CONNECT_ASMODEENET");
            this.user_properties = new UserPropertiesBase(true);

            this.event_properties["connect_path"] = connectPath;
        }
    }
}
