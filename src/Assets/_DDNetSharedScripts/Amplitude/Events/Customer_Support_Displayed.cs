/*
 * Builds the customer support event, recording where support was opened from and the error message
 * passed by the caller.
 */
using _DDNetSharedScripts;
using Assets._DDNetSharedScripts.Amplitude;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude.Events
{
    public class Customer_Support_Displayed : AmplitudeEventBase
    {
        public Customer_Support_Displayed(string openPath, string errorMessage)
        {
            FillHeaderData(true, "CUSTOMER_SUPPORT_DISPLAYED");
            this.user_properties = new UserPropertiesBase(true);

            this.event_properties["open_path"] = openPath;
            this.event_properties["error_message"] = errorMessage;
        }
    }

}
