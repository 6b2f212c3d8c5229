/*
 * Tracks earned achievement names in a set and mirrors each one onto a child icon of the same
 * name, which is shown only while earned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UIScripts
{
    /// <summary>
    /// The achievements panel: one icon per achievement, a child object named after it, shown when earned.
    /// </summary>
    public class AchievementsDisplayManager : zfMonoBehaviourSingleton<AchievementsDisplayManager>
    {
        private readonly HashSet<string> earned = new HashSet<string>();

        public bool AchievementSet(string name)
        {
            return earned.Contains(name);
        }

        public void Clear()
        {
            // Iterates a copy because SetAchievementIcon removes names from the set being cleared.
            foreach (var name in new List<string>(earned))
                SetAchievementIcon(false, name);
        }

        public void SetAchievementIcon(bool isEarned, string name)
        {
            if (isEarned)
                earned.Add(name);
            else
                earned.Remove(name);
            var icon = transform.Find(name);
            // A name with no matching child is still recorded in the set.
            if (icon != null)
                icon.gameObject.SetActive(isEarned);
        }
    }
}
