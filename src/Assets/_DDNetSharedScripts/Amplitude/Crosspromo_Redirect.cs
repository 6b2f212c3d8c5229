/*
 * Builds the redirect event from the cross-promotion state kept on the manager: the session id,
 * the category and the chosen product's id and name.
 */
using _DDNetSharedScripts;
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude
{
    class Crosspromo_Redirect : AmplitudeEventBase
    {

        public Crosspromo_Redirect()
        {
            FillHeaderData(true, "CROSSPROMO_REDIRECT");
            this.user_properties = new UserPropertiesBase(true);

            this.event_properties["crosspromo_session_id"] = AmplitudeManager.Instance.crosspromo_session_id;
            this.event_properties["crosspromo_type"] = "more_games";

            this.event_properties["more_game_category"] = AmplitudeManager.Instance.crosspromo_category;
            // product_type is boardgame only when the category is exactly "tabletop". Any other
            // value, including the "featured" default set by Opened, gives digital.
            if (AmplitudeManager.Instance.crosspromo_category == "tabletop")
            {
                this.event_properties["product_type"] = "boardgame";
            }
            else
            {
                this.event_properties["product_type"] = "digital";
            }
            this.event_properties["product_id"] = AmplitudeManager.Instance.crosspromo_product_id;
            this.event_properties["product_name"] = AmplitudeManager.Instance.crosspromo_product_name;
        }
    }
}
