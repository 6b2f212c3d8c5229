/*
 * Shows one player's current score for a chosen scoring card, with a localized explanation, in a
 * panel that opens and closes by tweening its height. SetupInfo collapses the panel, computes the
 * score with the ActionController rule that matches the card id, and fills both texts. ShowInfo
 * then animates the height to 85 or 0. It keeps animate true while the tween runs, updates showing
 * when the tween ends, and then resolves its promise.
 */
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using Promises;
using UnityEngine;
using UnityEngine.UI;

public class ScoringInfo : MonoBehaviour
{
    [SerializeField]
    private Text scoreText;

    [SerializeField]
    private Text scoreInfoText;

    public bool Interactable;

    /// <summary>
    /// Updated only when a ShowInfo tween finishes.
    /// </summary>
    public bool showing;

    /// <summary>
    /// True from a ShowInfo call until its tween finishes.
    /// </summary>
    public bool animate;

    public void SetupInfo(Player player, int scoringCardId)
    {
        // Starts collapsed at height 0, so a later ShowInfo(true) opens it from closed.
        GetComponent<RectTransform>().sizeDelta = new Vector2(300, 0);

        int score = 0;

        GameData<Game, Player, Statistics> game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

        // Card ids 0 to 15 each select a scoring rule; any other id leaves the score at 0.
        switch (scoringCardId)
        {
            case 0:
                score = ActionController.GetScorePerSquaresOnMap(player, null, 2);
                break;
            case 1:
                score = ActionController.GetScoreForCompleteRegion(player, 1, LandscapeType.MOUNTAIN, 1);
                break;
            case 2:
                score = ActionController.GetScorePerRessources(LandscapeObjectType.Fortress, 1, 1, false, player, game.Data, -1, null);
                break;
            case 3:
                score = ActionController.GetScoreForCompleteRegion(player, 3, LandscapeType.MOUNTAIN, 3);
                break;
            case 4:
                score = ActionController.GetScorePerBrochsOnMountains(player);
                break;
            case 5:
                score = ActionController.GetScoreForForBrochFarmLighthouseSet(player);
                break;
            case 6:
                score = ActionController.GetScoreForMostRessources(player, LandscapeObjectType.Homestead, game.Data);
                break;
            case 7:
                score = ActionController.GetScoreForMostRessources(player, LandscapeObjectType.BRIDGE, game.Data);
                break;
            case 8:
                score = ActionController.GetScoreForAnimalsNextToFarms(player, game.Data);
                break;
            case 9:
                score = ActionController.GetScoreForMostIncome(game.Data, player);
                break;
            case 10:
                score = ActionController.GetScoreForCattleOnCastleRoad(game.Data, player);
                break;
            case 11:
                score = ActionController.GetScoreForShipLighthouseWaterArea(player);
                break;
            case 12:
                score = ActionController.GetScoreForCastleRoadTile(game.Data, player);
                break;
            case 13:
                score = ActionController.GetScoreForVerticalLines(game.Data, player);
                break;
            case 14:
                score = ActionController.GetScoreForLargestWaterAreaTile(player);
                break;
            case 15:
                score = ActionController.GetScoreForCompleteRegion(player, 1, LandscapeType.DESERT, 2);
                break;
            default:
                break;
        }

        this.scoreText.text = score + string.Empty;

        // Ids below 10 get a leading zero in the key: card 7 gives "scoringInfo07" and card 12
        // gives "scoringInfo12".
        this.scoreInfoText.text = I2.Loc.ScriptLocalization.Get("scoringInfo" + (scoringCardId < 10 ? "0" : string.Empty) + scoringCardId);
    }

    public Promise ShowInfo(bool show)
    {
        Deferred def = new Deferred();

        this.animate = true;

        Vector2 openSize = new Vector2(300, 85);
        Vector2 closedSize = new Vector2(300, 0);

        MonoBehaviourSingleton<SoundManager>.Instance.Play("MenuSlide");

        // The text height is read 0.01 s after the call rather than in the same call.
        Run.After(
            0.01f,
            () =>
            {
                if (show)
                {
                    RectTransform rect2 = this.scoreInfoText.GetComponent<RectTransform>();
                    Vector2 pos = rect2.anchoredPosition;
                    float height = rect2.sizeDelta.y;

                    // Centers the info text vertically. Heights below 77 use the fixed -38.5, half
                    // of 77; a height of 100 gives -50.
                    if (height < 77)
                    {
                        pos.y = -38.5f;
                    }
                    else
                    {
                        pos.y = height * -0.5f;
                    }

                    rect2.anchoredPosition = pos;
                }

                // Only the height changes, while the width stays at 300. The promise resolves
                // after the tween, at the same point where showing is updated.
                Go.to(
                   this.GetComponent<RectTransform>(),
                   zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f,
                   new GoTweenConfig()
                       .vector2Prop("sizeDelta", show ? openSize : closedSize)
                       .onComplete(
                           a =>
                           {
                               this.animate = false;
                               this.showing = show;
                               def.Resolve();
                           }));
            });

        return def.Promise();
    }
}
