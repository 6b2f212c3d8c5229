// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform): the achievements
// reported to it are kept in memory, in order, for a test or a person to see; nothing leaves the machine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        /// <summary>The achievement ids reported so far.</summary>
        public List<string> UnlockedAchievements { get; } = new List<string>();

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            UnlockedAchievements.Add(achievementId);
            Debug.Log("Google Play Games: achievement unlocked " + achievementId);
            callback?.Invoke(true);
        }
    }
}
