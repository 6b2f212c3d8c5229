/*
 * Builds the account creation event with a fresh sign-in session id, the opt-in flag and the
 * signup path.
 */
using _DDNetSharedScripts;
using System;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude.Events
{
    public class Create_Asmodeenet_Account : AmplitudeEventBase
    {
        public Create_Asmodeenet_Account(string isEmailOptIn, string signupPath)
        {
            FillHeaderData(true, "CREATE_ASMODENET_ACCOUNT");
            this.user_properties = new UserPropertiesBase(true);

            // A new GUID for each event. It is also copied to the manager's signin_session_id,
            // overwriting any earlier one.
            this.event_properties["signin_session_id"] = Guid.NewGuid().ToString();
            zfMonoBehaviourSingleton<AmplitudeManager>.Instance.signin_session_id = this.event_properties["signin_session_id"];
            this.event_properties["is_email_opt_in"] = isEmailOptIn;
            this.event_properties["signup_path"] = signupPath;
        }
    }
}
