/*
 * ProfileClicked sets ID to the signed-in account and fills the name and picture once the profile
 * repository's promise resolves. It then has the derived class load statistics and starts the
 * transition to the profile screen. GetProfileImage is shared with other screens and turns the
 * picture repository's key-and-texture pair into a promise of the texture alone.
 */
using System;
using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The profile screen of the signed-in player: name, picture and statistics loaded from the server.
/// </summary>
public abstract class ProfileManagerBase : zfMonoBehaviourSingleton<ProfileManagerBase>
{
    public Guid ID;
    public Text NameText;
    public RawImage ProfileImage;
    public Text ELOText, GamesWonText, GamesLostText, GamesPlayedText,
        FriendlyGamesLostText, FriendlyGamesPlayedText, FriendlyGamesWonText;

    public Guid myID
    {
        get { return zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id; }
    }

    public void ProfileClicked()
    {
        ID = myID;
        zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyProfile.Done(info =>
        {
            NameText.text = info.DisplayName;
            GetProfileImage(info.ProfilePicUrl).Done(texture => ProfileImage.texture = texture);
        });
        LoadStatistics();
        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("MenuToProfile");
    }

    /// <summary>
    /// Implemented per game and called on every opening of the profile screen, after ID has been
    /// set.
    /// </summary>
    protected abstract void LoadStatistics();

    public static Promise<Texture> GetProfileImage(string url)
    {
        var def = new Deferred<Texture>();
        // Only success is forwarded to the deferred; no failure handler is attached here.
        zfMonoBehaviourSingleton<ProfilePicsRepo>.Instance.GetProfilePic(url).Done(tuple => def.Resolve(tuple.Item2));
        return def.Promise();
    }
}
