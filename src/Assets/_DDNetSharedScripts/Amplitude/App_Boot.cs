/*
 * Builds the boot or resume event. Constructing it sets the manager's Bootsent flag, so a later
 * Start sends no boot event of its own.
 */
using _DDNetSharedScripts;
using Assets._DDNetSharedScripts.Amplitude;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude
{
    public class App_Boot : AmplitudeEventBase
    {
        public App_Boot(string launchMethod)
        {
            zfMonoBehaviourSingleton<AmplitudeManager>.Instance.Bootsent = true;
            FillHeaderData(false, "APP_BOOT");
            this.user_properties = new UserPropertiesBase(false);

            this.event_properties["launch_method"] = launchMethod;
        }
    }
}
