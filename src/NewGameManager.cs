using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public enum GameManagerMode
{
    Local,
    Online,
    Ranked
}

/// <summary>
/// The new-game lobby: player cards in a list (PlayerContainer) that are put into the seats
/// (DropHandlers) by dragging or clicking; the seats chosen are kept by SetPlayer.
/// </summary>
public class NewGameManager : zfMonoBehaviourSingleton<NewGameManager>
{
    public Toggle SuffleToggle;
    public GameManagerMode mode;
    public GameObject MenuPlayerDragPrefab;
    public GameObject MenuPlayerCopyDragPrefab;
    public GameObject[] DropHandlers = new GameObject[0];
    public GameObject PlayerInfo;
    public Transform PlayerContainer;
    public GameObject RankedWaiting;
    protected MenuPlayer[] players = new MenuPlayer[0];

    /// <summary>The card in each seat, null where a seat is empty.</summary>
    public MenuPlayer[] Players
    {
        get { return players; }
    }

    public virtual void LocalClicked()
    {
        InitLocalGame();
    }

    public virtual void CustomClicked()
    {
        InitCustomGame();
    }

    public virtual void InitCustomGame()
    {
        Clear();
        mode = GameManagerMode.Online;
    }

    /// <summary>
    /// Seat 0 gets the local player; the list offers another local player and one AI per AI name,
    /// which are copied when picked so they can take several seats.
    /// </summary>
    public void InitLocalGame()
    {
        Clear();
        mode = GameManagerMode.Local;
        SuffleToggle.isOn = PlayerPrefs.GetInt("Shuffle", 0) == 1;
        var localName = ScriptLocalization.Get("Local Player");
        PlayerClicked(AddCard(MenuPlayerDragPrefab, true, false, 0, localName, string.Empty));
        AddCard(MenuPlayerCopyDragPrefab, true, false, 0, localName, string.Empty);
        var aiNames = ParameterHolder.Instance.AINames;
        for (int i = 0; i < aiNames.Length; i++)
            AddCard(MenuPlayerCopyDragPrefab, false, true, i, aiNames[i], "AI_" + i);
    }

    /// <summary>
    /// Empties the seats and the list.
    /// </summary>
    public void Clear()
    {
        foreach (var seat in DropHandlers)
            seat.GetComponent<PlayerDropHandler>().Clear();
        foreach (var card in PlayerContainer.GetComponentsInChildren<MenuPlayer>(true))
            Destroy(card.gameObject);
        players = new MenuPlayer[DropHandlers.Length];
        PlayerInfo.SetActive(true);
    }

    public void SetPlayer(MenuPlayer player, int slot)
    {
        players[slot] = player;
    }

    /// <summary>
    /// A card in a seat goes back to the list (a copy is removed); a card in the list takes the
    /// first free seat, as a copy when it is a copy card.
    /// </summary>
    public void PlayerClicked(GameObject card)
    {
        var seat = card.transform.parent.GetComponent<PlayerDropHandler>();
        if (seat != null)
        {
            seat.Content = null;
            seat.CheckContent();
            SetPlayer(null, seat.SlotIndex);
            if (card.GetComponent<PlayerCopyDragHandler>() != null)
                Destroy(card);
            else
                card.transform.SetParent(PlayerContainer);
            return;
        }
        foreach (var handler in DropHandlers)
        {
            var free = handler.GetComponent<PlayerDropHandler>();
            if (free.Content != null)
                continue;
            var placed = card;
            if (card.GetComponent<PlayerCopyDragHandler>() != null)
            {
                placed = Instantiate(card);
                card.GetComponent<MenuPlayer>().ValueCopy(placed.GetComponent<MenuPlayer>());
                placed.GetComponent<MenuPlayer>().NameText.text = card.GetComponent<MenuPlayer>().NameText.text;
                placed.GetComponent<Button>().onClick = new Button.ButtonClickedEvent();
                placed.GetComponent<Button>().onClick.AddListener(() => PlayerClicked(placed));
            }
            placed.transform.SetParent(free.transform);
            placed.transform.localPosition = Vector3.zero;
            free.Content = placed;
            free.CheckContent();
            SetPlayer(placed.GetComponent<MenuPlayer>(), free.SlotIndex);
            return;
        }
    }

    public void EnterRankedClicked()
    {
        mode = GameManagerMode.Ranked;
        RankedWaiting.SetActive(true);
    }

    public void ExitRankedClicked()
    {
        RankedWaiting.SetActive(false);
    }

    private GameObject AddCard(GameObject prefab, bool local, bool ai, int aiId, string name, string picture)
    {
        var card = Instantiate(prefab);
        card.GetComponent<MenuPlayer>().Init(local, ai, aiId, name, null, picture);
        card.transform.SetParent(PlayerContainer);
        card.GetComponent<Button>().onClick.AddListener(() => PlayerClicked(card));
        return card;
    }
}
