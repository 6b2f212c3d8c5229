using _DDNetSharedScripts;
using Assets._DDNetSharedScripts.Amplitude.UserProperties;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude.Events
{
    public class Tutorial_Step : AmplitudeEventBase
    {
        public Tutorial_Step(
                            string stepId, //step id, e.g., tuto_combat_movement
                            string stepSequenceNumber, //Sequence number of this step. Start at 1.
                            string stepStatus, //What happen at the end of the step (success,fail,skip)
                            string isTutoComplete

                            )
        {
            FillHeaderData(true, "TUTORIAL_STEP");
            this.user_properties = new TutorialUserProperties(isTutoComplete, true);

            this.event_properties["step_id"] = stepId;
            this.event_properties["step_sequence_number"] = stepSequenceNumber;
            this.event_properties["step_status"] = stepStatus;
            // Unlike the other events, this is the unrounded double of total gameplay time this
            // run, not the time on this step alone.
            this.event_properties["time_on_step"] = AmplitudeManager.Instance.timeingame.ToString();
        }
    }
}
