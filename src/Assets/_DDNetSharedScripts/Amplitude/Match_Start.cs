/*
 * Builds the match start event from caller-supplied strings, which are passed on unchanged. It
 * also records the match id on the manager, and Match_Stop reads that id back as its
 * match_session_id.
 */
using Assets._DDNetLibs.Net;
using Assets._DDNetSharedScripts;
using Assets._DDNetSharedScripts.Amplitude;
using BestHTTP;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude
{
    public class Match_Start : AmplitudeEventBase
    {
        public Match_Start(string matchid,
                            string mode,//(arena, quickplay, tutorial)
                            string mapId,//Map selected
                            string activatedDlc,//List of DLC activated on the selected map
                            string playerCountHuman,//Number of human players
                            string playerCountAi,//Number of AI players
                            string launchMethod,//(new_game, resume)
                            string difficulty,
                            string isOnline,//(true, false)
                            string isTutorial, //(true,false)
                            string isAsynchronous, //(true,false)
                            string isPrivate, //(true,false)
                            string isRanked //(true,false)
                            )
        {            
            // Must come first, because it replaces event_properties with a new dictionary. With
            // withtime true it also adds the session and gameplay time entries.
            FillHeaderData(true, "MATCH_START");
            user_properties = new UserPropertiesBase(true);

            event_properties["match_session_id"] = matchid;
            // Overwrites the previous match id on the manager singleton. A stop event with no
            // start before it reports the older id, or null if no match has started.
            zfMonoBehaviourSingleton<AmplitudeManager>.Instance.match_session_id = event_properties["match_session_id"];
            event_properties["mode"] = mode;
            event_properties["map_id"] = mapId;
            event_properties["activated_dlc"] = activatedDlc;
            event_properties["player_count_human"] = playerCountHuman;
            event_properties["player_count_ai"] = playerCountAi;
            event_properties["launch_method"] = launchMethod;
            event_properties["difficulty"] = difficulty;
            event_properties["is_online"] = isOnline;
            event_properties["is_tutorial"] = isTutorial;
            event_properties["is_asynchronous"] = isAsynchronous;
            event_properties["is_private"] = isPrivate;
            event_properties["is_ranked"] = isRanked;
        }
    }
}
