/*
 * Listens from Start onwards for game-created notifications from the messaging layer. It ignores
 * any whose game prefix differs from this app's, and otherwise shows the panel with the creator's
 * name and picture. The notification last shown is kept in invite. Accept and Reject hide the
 * panel and pass that stored invite, with true or false, to the online play manager. Later only
 * hides the panel and sends nothing.
 */
using System.Linq;
using Assets._DDNetSharedScripts.OnlinePlayManagerNamespace;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pops up when a friend's invitation to a game arrives while the app runs: accept, reject, or
/// answer later from the running-games list.
/// </summary>
public abstract class GameInviteNotificationBase<T, Q, R> : MonoBehaviour
    where T : IBaseGame<T, Q, R>
    where Q : IBasePlayer<Q, R>
    where R : IGameStatistics
{
    public GameObject Panel;
    public Text InviteText;
    public RawImage CreatorImage;

    /// <summary>
    /// Set by Show and read by the Accept and Reject handlers. A second notification that arrives
    /// before a click replaces the first, so only the latest one is answered.
    /// </summary>
    private NotifyCustomTwoPlayerGameCreated invite;

    private void Start()
    {
        LPManager.Instance.AddListener(typeof(NotifyCustomTwoPlayerGameCreated), (sender, args) => Show((NotifyCustomTwoPlayerGameCreated)args.Message));
    }

    public void Show(NotifyCustomTwoPlayerGameCreated notification)
    {
        if (notification.GamePrefix != zfMonoBehaviourSingleton<ParameterHolder>.Instance.Prefix)
            return;
        invite = notification;
        // The creator is looked up among the listed players by id. If the creator is not found,
        // the text ends after "Invited " with no name.
        var creator = notification.PlayerIdNamePics.FirstOrDefault(p => p.Id == notification.CreatorId);
        InviteText.text = ScriptLocalization.Get("Invited") + " " + (creator != null ? creator.Name : string.Empty);
        // The picture arrives through a promise, so it may be set after the panel is already
        // visible.
        ProfileManagerBase.GetProfileImage(notification.CreatorPicture).Done(texture => CreatorImage.texture = texture);
        Panel.SetActive(true);
    }

    public void AcceptClicked()
    {
        Panel.SetActive(false);
        OnlinePlayManagerBase<T, Q, R>.Instance.AnswerInvite(invite, true);
    }

    public void RejectClicked()
    {
        Panel.SetActive(false);
        OnlinePlayManagerBase<T, Q, R>.Instance.AnswerInvite(invite, false);
    }

    public void LaterClicked()
    {
        Panel.SetActive(false);
    }
}
