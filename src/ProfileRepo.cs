/*
 * MyProfile is built locally with no server call. The id comes from the identity manager, and the
 * name and picture key come from player preferences. These fall back to the identity's user name
 * and to the game prefix followed by "_STD". Friends asks the social service for an account's
 * friends and resolves with them keyed by account id, or rejects if the request fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.__ddNetVNext.Identity.IdentityManager;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.Profile;
using Promises;
using UnityEngine;

/// <summary>
/// The signed-in player's profile and friend lists.
/// </summary>
public class ProfileRepo : zfMonoBehaviourSingleton<ProfileRepo>
{
    public Promise<ProfileInfo> MyProfile
    {
        get
        {
            // A new profile is built on every read, so changed preferences show up on the next
            // read.
            var def = new Deferred<ProfileInfo>();
            var identity = ddNetIdentityManagervNext.Instance;
            def.Resolve(new ProfileInfo
            {
                ddNetId = identity.ddNetId,
                DisplayName = PlayerPrefs.GetString("ProfileName", identity.MyUserName),
                ProfilePicUrl = PlayerPrefs.GetString("ProfileImage", identity.GamePrefix + "_STD")
            });
            return def.Promise();
        }
    }

    /// <summary>
    /// The friends of an account by their account id.
    /// </summary>
    public Promise<Dictionary<Guid, FriendInfo>> Friends(Guid accountId)
    {
        var def = new Deferred<Dictionary<Guid, FriendInfo>>();
        // ToDictionary requires every account id to appear once; a duplicate throws inside this
        // callback.
        Assets._DDNetLibs.Net.Net.Social.Friends(new GuidSignal(accountId))
            .Done(signal => def.Resolve(signal.Friends.ToDictionary(friend => friend.ddNetAccountID)))
            .Fail(() => def.Reject());
        return def.Promise();
    }
}
