using Assets._DDNetSharedScripts.OnlinePlayManagerNamespace;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the running-games list, showing a game or a friend's invitation. A tap on the row
/// opens its game; the buttons answer an invitation, surrender, or claim a victory over a player
/// out of time. While updatetime is set, the countdown is refreshed each second.
/// </summary>
public abstract class RunningGameBase<T, Q, R> : MonoBehaviour
    where T : IBaseGame<T, Q, R>
    where Q : IBasePlayer<Q, R>
    where R : IGameStatistics
{
    public Button RowButton, AcceptButton, RejectButton, SurrenderButton, VictoryButton;
    public GameObject Focus;
    public Text Gametype, TimeLeft, ActionPending, Turn;
    public RawImage OpponentRawImage;

    protected T game;
    protected bool updatetime;
    protected NotifyCustomTwoPlayerGameCreated notification;
    private float nextUpdate;

    public T Game
    {
        get { return game; }
    }

    public NotifyCustomTwoPlayerGameCreated Notification
    {
        get { return notification; }
    }

    /// <summary>
    /// Each row gets its own click events, as a cloned row shares its buttons' events with the
    /// prefab.
    /// </summary>
    private void Awake()
    {
        Wire(RowButton, Clicked);
        Wire(AcceptButton, AcceptClicked);
        Wire(RejectButton, RejectClicked);
        Wire(SurrenderButton, SurrenderClicked);
        Wire(VictoryButton, VictoryClicked);
    }

    private static void Wire(Button button, UnityEngine.Events.UnityAction action)
    {
        button.onClick = new Button.ButtonClickedEvent();
        button.onClick.AddListener(action);
    }

    private void Update()
    {
        if (!updatetime || game == null || Time.unscaledTime < nextUpdate)
            return;
        nextUpdate = Time.unscaledTime + 1f;
        UpdateTime();
    }

    public abstract void Init(T gameparam, bool infocus);

    public abstract void Init(NotifyCustomTwoPlayerGameCreated invitenotification);

    public abstract void UpdateTime();

    protected abstract void AddAdditionalInfo(IAdditionalGameData additionalGameData);

    protected abstract void SetVisibilityAdditionalElements(bool visible);

    protected abstract void RemoveNotes();

    public void Clicked()
    {
        if (notification == null && game != null)
            OnlinePlayManagerBase<T, Q, R>.Instance.OpenGame(game);
    }

    public void AcceptClicked()
    {
        OnlinePlayManagerBase<T, Q, R>.Instance.AnswerInvite(notification, true);
    }

    public void RejectClicked()
    {
        OnlinePlayManagerBase<T, Q, R>.Instance.AnswerInvite(notification, false);
    }

    public void SurrenderClicked()
    {
        OnlinePlayManagerBase<T, Q, R>.Instance.Surrender(game);
    }

    public void VictoryClicked()
    {
        OnlinePlayManagerBase<T, Q, R>.Instance.ClaimVictory(game);
    }
}
