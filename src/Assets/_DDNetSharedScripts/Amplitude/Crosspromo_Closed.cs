/*
 * Builds the event for closing the cross-promotion screen. It reports the session id stored by
 * Crosspromo_Opened and the whole seconds of crosspromo_time, which Opened reset to zero.
 */
using _DDNetSharedScripts;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude
{
    class Crosspromo_Closed : AmplitudeEventBase
    {

        public Crosspromo_Closed()
        {
            FillHeaderData(true, "CROSSPROMO_CLOSED");
            this.user_properties = new UserPropertiesBase(true);

            this.event_properties["crosspromo_session_id"] = AmplitudeManager.Instance.crosspromo_session_id;
            this.event_properties["crosspromo_type"] = "more_games";

            this.event_properties["time_active_sec"] = ((int)AmplitudeManager.Instance.crosspromo_time).ToString();
        }
    }
}
