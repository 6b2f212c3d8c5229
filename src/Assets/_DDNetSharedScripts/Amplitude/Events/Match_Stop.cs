using _DDNetSharedScripts;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude.Events
{
    public class Match_Stop : AmplitudeEventBase
    {
        public Match_Stop(
                            string mode,//(arena, quickplay, tutorial)
                            string mapId,//Map selected
                            string activatedDlc,//List of DLC activated on the selected map
                            string playerCountHuman,//Number of human players
                            string playerCountAi,//Number of AI players
                            string endReason,//(pass 3 times, greed, timeout, concede, cancel)
                            string playerResult,//Results for the HUMAN player (victory, defeat)
                            string difficulty,
                            string isOnline,//(true, false)
                            string isTutorial, //(true,false)
                            string isAsynchronous, //(true,false)
                            string isPrivate, //(true,false)
                            string isRanked, //(true,false)
                            string turnCount, //How many turns in the match
                            string playerScore //Human player score at the end of the match
                            )
        {
            FillHeaderData(true, "MATCH_STOP");
            this.user_properties = new UserPropertiesBase(true);

            // Links to the last Match_Start id held by the manager rather than to a parameter.
            this.event_properties["match_session_id"] = AmplitudeManager.Instance.match_session_id;
            this.event_properties["mode"] = mode;
            this.event_properties["map_id"] = mapId;
            this.event_properties["activated_dlc"] = activatedDlc;
            this.event_properties["player_count_human"] = playerCountHuman;
            this.event_properties["player_count_ai"] = playerCountAi;
            // Gameplay seconds for the whole run, truncated, not reset per match by this code.
            this.event_properties["time_active_sec"] = ((int)AmplitudeManager.Instance.timeingame).ToString();
            this.event_properties["end_reason"] = endReason;
            this.event_properties["player_result"] = playerResult;
            this.event_properties["difficulty"] = difficulty;
            this.event_properties["is_online"] = isOnline;
            this.event_properties["is_tutorial"] = isTutorial;
            this.event_properties["is_asynchronous"] = isAsynchronous;
            this.event_properties["is_private"] = isPrivate;
            this.event_properties["is_ranked"] = isRanked;
            this.event_properties["turn_count"] = turnCount;
            this.event_properties["player_score"] = playerScore;
        }
    }
}
