using System.Collections;
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player's panel in the turn-order sidebar: name, gold and score, whether the game waits for
/// the player, the rank badge; coins and score tokens fly to and from it.
/// </summary>
public class PlayerStatsController : MonoBehaviour
{
    [SerializeField] private Text playerName;
    [SerializeField] private Text gold;
    [SerializeField] private Text score;
    [SerializeField] private Text status;
    [SerializeField] private Text badge;
    [SerializeField] private GameObject scoreBoard;
    [SerializeField] private Button button;

    private Player player;
    private int shownGold;
    private int shownScore;

    /// <summary>
    /// A tap on the panel shows that player's board.
    /// </summary>
    public bool Interactable
    {
        set { button.interactable = value; }
    }

    public void Setup(Player player, bool initial)
    {
        this.player = player;
        playerName.text = player.Name;
        SetGold(player.Gold);
        SetScore(player.Score);
    }

    public void Init()
    {
        ShowWaitingIndicator(false);
        badge.gameObject.SetActive(false);
        transform.localScale = Vector3.one;
    }

    public void HideScoreBoard()
    {
        scoreBoard.SetActive(false);
    }

    public void SetPosition(Vector2 anchored)
    {
        GetComponent<RectTransform>().anchoredPosition = anchored;
    }

    public void AnimatePosition(Vector2 anchored)
    {
        Go.to(GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().vector2Prop("anchoredPosition", anchored));
    }

    /// <summary>
    /// Moves along an arc that bulges out sideways, so the panel passes beside the others.
    /// </summary>
    public void AnimateCurvePosition(Vector2 anchored)
    {
        StartCoroutine(MoveCurved(anchored));
    }

    private IEnumerator MoveCurved(Vector2 end)
    {
        var rect = GetComponent<RectTransform>();
        var start = rect.anchoredPosition;
        var control = (start + end) * 0.5f + Vector2.right * 150f;
        float timer = 0f;
        while (timer < 1f)
        {
            timer = Mathf.Min(1f, timer + Time.deltaTime / ParameterHolder.Instance.GUIMovementDuration);
            rect.anchoredPosition = Vector2.Lerp(Vector2.Lerp(start, control, timer), Vector2.Lerp(control, end, timer), timer);
            yield return null;
        }
    }

    /// <summary>
    /// Shown: the game waits for this player; hidden: no marker at all.
    /// </summary>
    public void ShowWaitingIndicator(bool show)
    {
        status.text = "waiting";
        status.gameObject.SetActive(show);
    }

    public void ShowPlayerReady()
    {
        status.text = "ready";
        status.gameObject.SetActive(true);
    }

    public void AddBadge(int rank)
    {
        badge.text = "#" + rank;
        badge.gameObject.SetActive(true);
        Go.to(badge.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().scale(1.3f).setEaseType(GoEaseType.Punch));
    }

    /// <summary>
    /// Draws the eye to this panel, e.g. when a tile is grabbed while another player's board is shown.
    /// </summary>
    public void HighlightPlayer()
    {
        Go.to(transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch));
    }

    /// <summary>
    /// Shows the gold left after paying price.
    /// </summary>
    public void Purchase(int coins, int price)
    {
        SetGold(coins - price);
    }

    public void Income(int gold)
    {
        SetGold(shownGold + gold);
    }

    /// <summary>
    /// Adds points when a score token arrives; fromScoring is false for gold turned into points.
    /// </summary>
    public void Score(int score, bool fromScoring)
    {
        SetScore(shownScore + score);
    }

    /// <summary>
    /// A coin leaving this player, e.g. to pay for a tile; it starts on the gold label.
    /// </summary>
    public GameObject GetCoinToken()
    {
        var token = TrashMan.spawn(Prefabholder.Instance.GetGoldToken(), gold.transform.position, Quaternion.identity);
        token.transform.SetParent(gold.transform, true);
        return token;
    }

    public Transform GetCoinTarget()
    {
        return gold.transform;
    }

    public Transform GetScoreTarget()
    {
        return score.transform;
    }

    public void Clicked()
    {
        MapController.Instance.SwitchAnimation(player, "player info");
    }

    private void SetGold(int value)
    {
        shownGold = value;
        gold.text = value + " gold";
    }

    private void SetScore(int value)
    {
        shownScore = value;
        score.text = value + " points";
    }
}
