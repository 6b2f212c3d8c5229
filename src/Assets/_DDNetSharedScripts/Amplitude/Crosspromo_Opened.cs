/*
 * Builds the cross-promotion opened event and prepares the manager for the later Redirect and
 * Closed events. It stores the session id, sets the category to featured and restarts the
 * crosspromo_time counter that Update advances.
 */
using _DDNetSharedScripts;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude
{
    class Crosspromo_Opened : AmplitudeEventBase
    {

        public Crosspromo_Opened(string crosspromoSessionId, string apiVersion, string crosspromoType, string isAutomatic)
        {
            FillHeaderData(true, "CROSSPROMO_OPENED");
            this.user_properties = new UserPropertiesBase(true);

            this.event_properties["crosspromo_session_id"] = crosspromoSessionId;
            AmplitudeManager.Instance.crosspromo_session_id = crosspromoSessionId;
            this.event_properties["api_version"] = apiVersion;
            this.event_properties["crosspromo_type"] = crosspromoType;
            this.event_properties["is_automatic"] = isAutomatic;

            AmplitudeManager.Instance.crosspromo_category = "featured";
            AmplitudeManager.Instance.crosspromo_time = 0;
        }
    }
}
