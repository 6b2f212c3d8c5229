/*
 * Collects achievement unlocks for local players and keeps a per-account list, fetched from the
 * server, of which achievements are already unlocked. Later it reports queued names to the display
 * panel, notifications and the Google Play Games service. Unlock requests pass through
 * CheckIfUserIsLocalAndActive, which may fetch the list, and then land in a queue.
 * UnlockQueuedAchievements drains that queue and marks each name unlocked in the cached list under
 * the "ixs" key. Logout clears the cached list and the queue, so the next account's list is
 * fetched again.
 */
using Assets._DDNetLibs.Net;
using ddNet.BaseLogic.BaseController;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.Profile;
using ddNet.Logic.IXS.Model;
using GooglePlayGames;
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text.RegularExpressions;
using ddNet.BaseLogic.Mechanics.Achievements;

public class AchievementsManager : zfMonoBehaviourSingleton<AchievementsManager>, IClientAchievmentManagerBase, IIXSAchievementsManager {
	
	/// <summary>
	/// Null until it is fetched from the server; both fetch paths make sure an "ixs" bucket exists
	/// before any name is read or written.
	/// </summary>
	private AchievementInfo achievements = null;
	
	/// <summary>
	/// Maps internal achievement names to service IDs. A queued name missing here is not reported
	/// to the service.
	/// </summary>
	Dictionary<string, string> AchievementIDToGooglePlayID = new Dictionary<string, string>()
		{ { "Noob", "GOOGLE_PLAY_ACHIEVEMENT_ID_NOOB" }, { "DavidGoliath", "GOOGLE_PLAY_ACHIEVEMENT_ID_DAVIDGOLIATH" }, { "ClanLegend", "GOOGLE_PLAY_ACHIEVEMENT_ID_CLANLEGEND" }, { "Chieftain", "GOOGLE_PLAY_ACHIEVEMENT_ID_CHIEFTAIN" }, { "Landlord", "GOOGLE_PLAY_ACHIEVEMENT_ID_LANDLORD" } };
	
	
	/// <summary>
	/// Resolves false when checkgame is set and the current game is local, or when userid is not
	/// one of its local players. Otherwise it resolves true once the list is cached, fetching it
	/// first if needed. With a cached list the promise is already resolved when returned.
	/// </summary>
	private Promise<bool> CheckIfUserIsLocalAndActive(Guid userid, bool checkgame) {
		Deferred<bool> def = new Deferred<bool>();
		if (checkgame) {
			GameData<Game, Player, Statistics> localgame = GameHolder.Instance.GetCurrentGameData();
			if (localgame.IsLocal) {
				def.Resolve(false);
				return def.Promise();
			}
			Player player = localgame.Data.Players[userid];
			if (player == null || !localgame.LocalPlayers.Contains(player.Id)) {
				def.Resolve(false);
				return def.Promise();
			}
		}


		if (achievements == null) {
			Net.Achievements.MyAchievementsForGame(new EmptySignal()).Done((signal) => {
				this.achievements = signal.AchievementInfo;
					if (!achievements.TriggeredAchievements.ContainsKey("ixs"))
					achievements.TriggeredAchievements["ixs"] = new Dictionary<string, AchievementTuple>();
				def.Resolve(true);
			});
		} else {
			def.Resolve(true);
		}
		return def.Promise();
	}

	/// <summary>
	/// Names waiting for UnlockQueuedAchievements; the same name can appear twice if it is
	/// requested again before the queue is drained.
	/// </summary>
	private Queue<string> achievementsToUnlock = new Queue<string>();

	/// <summary>Forgets the account's list, its queued names and the panel; the next account's list is fetched on its first unlock.</summary>
	public void Logout() {
		achievements = null;
		achievementsToUnlock.Clear();
		Assets.Scripts.UIScripts.AchievementsDisplayManager.Instance.Clear();
	}

	/// <summary>
	/// Names already marked unlocked in the cached list are dropped here, so only new ones are
	/// queued.
	/// </summary>
	public void UnlockAchievement(Guid userid, string name, bool checkgame) {
		CheckIfUserIsLocalAndActive(userid, checkgame).Done((canunlock) => {
			if (!canunlock)
				return;
			if (achievements.TriggeredAchievements["ixs"].ContainsKey(name) && achievements.TriggeredAchievements["ixs"][name].Unlocked)
				return;
			achievementsToUnlock.Enqueue(name);
		});
	}

	/// <summary>
	/// Queues a fixed name and drains at once with notification and service reporting; that name
	/// has no entry in the ID map, so nothing is sent to the service.
	/// </summary>
	public void SteamAchievementTest() {
		achievementsToUnlock.Enqueue("GoldenRake");
		UnlockQueuedAchievements(true, true);
	}
	
	/// <summary>
	/// Creates the entry on first unlock, so repeated calls for a name only set the flag again.
	/// </summary>
	private void UnlockAchievement(string name) {
		if (!achievements.TriggeredAchievements["ixs"].ContainsKey(name))
			achievements.TriggeredAchievements["ixs"][name] = new AchievementTuple();
		achievements.TriggeredAchievements["ixs"][name].Unlocked = true;
	}
	
	private void SetupAchievements() {
		if (!achievements.TriggeredAchievements.ContainsKey("ixs"))
			achievements.TriggeredAchievements["ixs"] = new Dictionary<string, AchievementTuple>();
	}
	
	public void UnlockNoob(Guid userid) {
		UnlockAchievement(userid, "Noob", true);
	}
	
	public void UnlockDavidGoliath(Guid userid) {
		UnlockAchievement(userid, "DavidGoliath", true);
	}
	
	public void UnlockClanLegend(Guid userid) {
		UnlockAchievement(userid, "ClanLegend", true);
	}
	
	public void UnlockChieftain(Guid userid) {
		UnlockAchievement(userid, "Chieftain", true);
	}
	
	public void UnlockLandlord(Guid userid) {
		UnlockAchievement(userid, "Landlord", true);
	}
	
	public void UnlockQueuedAchievements(bool shownotification, bool sendtoservice) {
		if (achievementsToUnlock.Count == 0)
			return;
		
		Action handlequeue = () => {
			
			lock (achievementsToUnlock) {
				Debug.Log(string.Join(" ", achievementsToUnlock.ToArray()));
				while (achievementsToUnlock.Count > 0) {
					// Reset for each name: the notification is skipped for a name whose
					// AchievementSet call on the panel returns true.
					bool donotify = shownotification;
					var name = achievementsToUnlock.Dequeue();
					if (Assets.Scripts.UIScripts.AchievementsDisplayManager.Instance.AchievementSet(name))
						donotify = false;
					Assets.Scripts.UIScripts.AchievementsDisplayManager.Instance.SetAchievementIcon(true, name);
					// Inserts a space before each capital inside a word to build the localization
					// key, e.g. "DavidGoliath" becomes "David Goliath" and "ClanLegend" becomes
					// "Clan Legend".
					var cleanname = Regex.Replace(name,
				                              @"(\B[A-Z]+?(?=[A-Z][^A-Z])|\B[A-Z]+?(?=[^A-Z]))",
			                              	" $1");
					if (donotify)
					zfMonoBehaviourSingleton<NotificationsManager>.Instance.NewNotification(String.Format(I2.Loc.ScriptLocalization.Get("NotificationAchievement"), 
					                                                                                     I2.Loc.ScriptLocalization.Get(cleanname)), null);
					UnlockAchievement(name);
					
					if (sendtoservice && AchievementIDToGooglePlayID.ContainsKey(name)) {
						_DDNetLibs.Db.Log("Sending " + AchievementIDToGooglePlayID[name] + " to google achievements", null);
						// The unlock call is skipped when the lowercased application identifier
						// contains the checked text; the log line above is still written.
						if (!Application.identifier.ToLowerInvariant().Contains("amazon")) {
							PlayGamesPlatform.Instance.UnlockAchievement(AchievementIDToGooglePlayID[name], null);
						}
					}
				}
			}
		};
		
		
		// After Logout the list is fetched before draining, so the marks go into the current
		// account's list.
		if (achievements == null) {
			Net.Achievements.MyAchievementsForGame(new EmptySignal()).Done((signal) => {
					this.achievements = signal.AchievementInfo;
					this.SetupAchievements();
					handlequeue();
				}
				);
		} else {
			handlequeue();
		}
	}
}
