/*
 * Init fills the pop-up for one player by setting ID, name and picture. The friend button, or the
 * accept and reject pair, is shown only for an online player other than the viewer. Init hides all
 * rank badges and resets the figures to "-", then asks the derived class for rank and statistics
 * only for online players. The friend buttons act on the stored ID through the social service and
 * hide themselves once the server confirms.
 */
using System;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using UnityEngine;
using UnityEngine.UI;
using NetS = Assets._DDNetLibs.Net.Net;

/// <summary>
/// The small profile pop-up of a player: name, picture, rank badge and ranked figures, and a friend
/// request to send, or one from that player to accept or reject. AI and local players have no
/// figures and no friend buttons.
/// </summary>
public abstract class SmallProfileManager : zfMonoBehaviourSingleton<SmallProfileManager>
{
    /// <summary>
    /// Set by Init and read by the friend handlers; derived classes can use it in GetRank and
    /// GetStatistics.
    /// </summary>
    public Guid ID;
    public Image[] RankImages = new Image[0];
    public Text NameText, ELOText, GamesWonText, GamesLostText, GamesPlayedText;
    public RawImage ProfileImage;
    public GameObject FriendButton, AcceptFriendButton, RejectFriendButton;

    public void Init(bool isAi, bool isLocal, Guid id, string name, string imageUrl, bool isOwn, bool showFriendButton, bool showAcceptRejectFriend = false)
    {
        ID = id;
        NameText.text = name;
        ProfileManagerBase.GetProfileImage(imageUrl).Done(texture => ProfileImage.texture = texture);
        // A player counts as online only when neither AI nor local. When isOwn is true, both
        // button flags are ignored.
        var online = !isAi && !isLocal;
        FriendButton.SetActive(online && !isOwn && showFriendButton);
        AcceptFriendButton.SetActive(online && !isOwn && showAcceptRejectFriend);
        RejectFriendButton.SetActive(online && !isOwn && showAcceptRejectFriend);
        // Every badge is switched off first, so none from a previously shown player stays visible.
        foreach (var image in RankImages)
            image.gameObject.SetActive(false);
        // Figures from a previous player are replaced by "-", and for AI and local players they
        // stay that way.
        ELOText.text = GamesWonText.text = GamesLostText.text = GamesPlayedText.text = "-";
        if (online)
        {
            GetRank();
            GetStatistics();
        }
    }

    protected abstract void GetRank();

    protected abstract void GetStatistics();

    public void FriendRequestClicked()
    {
        // The button is hidden only on success, so a failed request leaves it available for
        // another try.
        NetS.Social.FriendRequest(new GuidSignal(ID)).Done(() => FriendButton.SetActive(false));
    }

    public void AcceptFriendClicked()
    {
        NetS.Social.AcceptFriendRequest(new GuidSignal(ID)).Done(HideFriendAnswer);
    }

    public void RejectFriendClicked()
    {
        NetS.Social.RejectFriendRequest(new GuidSignal(ID)).Done(HideFriendAnswer);
    }

    private void HideFriendAnswer()
    {
        AcceptFriendButton.SetActive(false);
        RejectFriendButton.SetActive(false);
    }

    public void CloseClicked()
    {
        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ExitSmallProfile");
    }
}
