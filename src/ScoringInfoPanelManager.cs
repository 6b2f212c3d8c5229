/*
 * Panel that shows the current game's four round scoring tiles and fades in and out through
 * zfUGUITweener transitions. Show rebuilds the tiles each time it is called. Clicking a card shows
 * that card's localized explanation.
 */
using ddNet.Logic.IXS.Model;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ScoringInfoPanelManager : MonoBehaviour
{
    public RectTransform[] ScoringCards;

    public Text InfoText;

    private bool shown;

    /// <summary>
    /// Filled from RoundScorings on each Show.
    /// </summary>
    private int[] scoringTileIds = new int[4];

    public void Show()
    {
        this.shown = true;

        Game game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;

        for (int i = 0; i < 4; i++)
        {
            this.scoringTileIds[i] = game.RoundScorings[i].Id;

            // The previous tile is despawned first, so each card holds a single tile. This expects
            // at least four RoundScorings and four card slots.
            if (this.ScoringCards[i].childCount > 0)
            {
                TrashMan.despawn(this.ScoringCards[i].GetChild(0).gameObject);
            }

            GameObject tile = TrashMan.spawn(
                zfMonoBehaviourSingleton<Prefabholder>.Instance.GetScoringTilePrefab(game.RoundScorings[i].Id));
            tile.transform.SetParent(this.ScoringCards[i]);
            tile.transform.localScale = Vector3.one;
            tile.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            tile.GetComponent<RectTransform>().sizeDelta = Vector2.one * 200;
        }

        this.GetComponent<zfUGUITweener>().StartTransition("Enter");
    }

    public void Hide()
    {
        this.shown = false;

        this.GetComponent<zfUGUITweener>().StartTransition("Exit");
    }

    public void ToggleShow()
    {
        if (this.shown)
        {
            this.Hide();
        }
        else
        {
            this.Show();
        }
    }

    public void ScoringCardClicked(int card)
    {
        Game game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;

        // The "00" format pads the id, so id 3 gives "scoringInfo03"; card indexes RoundScorings
        // directly.
        this.InfoText.text = ScriptLocalization.Get("scoringInfo" + game.RoundScorings[card].Id.ToString("00"));
    }
}
