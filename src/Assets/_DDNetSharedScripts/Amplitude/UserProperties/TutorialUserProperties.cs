/*
 * Extends the base user properties with a tutorial completion flag. The base constructor fills the
 * shared fields first.
 */
using UnityEngine;

namespace Assets._DDNetSharedScripts.Amplitude.UserProperties
{
    public class TutorialUserProperties : UserPropertiesBase
    {
        public TutorialUserProperties(string isTutoComplete, bool withtime)
            : base(withtime)

        {
            is_tuto_complete = isTutoComplete;
        }

        public string is_tuto_complete { get; set; }
    }
}
