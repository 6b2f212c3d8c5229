/*
 * Pops up a scroll next to a map icon. It shows how many of that icon's resource a player owns and
 * the points they give. ShowInfo and HideInfo tween the scroll's height to 145 or 0 and share the
 * animate flag, so a call made while a tween runs is dropped. inputBlock becomes a raycast target
 * on show and is released when hiding finishes.
 */
using ddNet.Logic.IXS.Model;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ScrollInfoController : zfMonoBehaviourSingleton<ScrollInfoController>
{
    [SerializeField]
    private RectTransform scroll;

    [SerializeField]
    private Image inputBlock;

    [SerializeField]
    private Image ressourceIcon;

    [SerializeField]
    private Text ressourceCount;

    [SerializeField]
    private Text score;

    [SerializeField]
    private Sprite[] ressourceSprites;

    private bool animate;

    private void Start()
    {
        // Starting hidden goes through HideInfo, which also advances the Finishing tutorial if it
        // is active.
        this.HideInfo();
    }

    public void ShowInfo(Transform scrollIcon, MapIcon.IconType type, bool isDoubled, System.Guid playerId)
    {
        if (this.animate)
        {
            return;
        }

        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == (int)TutorialHelper.TutorialType.Basic)
        {
            return;
        }

        this.animate = true;

        inputBlock.raycastTarget = true;

        // The sprite array is indexed by the icon type's integer value.
        ressourceIcon.sprite = ressourceSprites[(int)type];

        // Parenting to the icon, zeroing the position and reparenting places the scroll on the
        // icon. SetParent keeps the world position by default, so the scroll stays there after
        // returning under this controller.
        scroll.SetParent(scrollIcon);
        scroll.anchoredPosition = Vector2.zero;
        scroll.SetParent(transform);
        
        float multiplier = 1;

        // Farm, Sheep and Ship count half. For example, 5 farms give 2.5, which truncates to 2,
        // and doubling gives 4; the doubling is applied after truncation.
        if (type == MapIcon.IconType.Farm || type == MapIcon.IconType.Sheep || type == MapIcon.IconType.Ship)
        {
            multiplier = 0.5f;
        }

        GameData<Game, Player, Statistics> game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

        LandscapeObjectType ressourceType = MapIcon.GetRessourceFromIcon(type);
        int count = game.Data.Players[playerId].LandscapeObjects[(int)ressourceType];
        int points = (int)(count * multiplier);

        if (isDoubled)
        {
            points *= 2;
        }

        ressourceCount.text = count + string.Empty;
        score.text = points + string.Empty;
        var sizeDelta = new Vector2(120, 145);

        MonoBehaviourSingleton<SoundManager>.Instance.Play("MenuSlide");

        Go.to(
            this.scroll,
            zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f,
            new GoTweenConfig()
                .vector2Prop("sizeDelta", sizeDelta)
                .onComplete(a => 
                {
                    this.animate = false;
                }));
    }

    public void HideInfo()
    {
        if (this.animate)
        {
            return;
        }

        this.animate = true;

        var sizeDelta = new Vector2(120, 0);

        MonoBehaviourSingleton<SoundManager>.Instance.Play("MenuSlide");

        Go.to(
            this.scroll,
            zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f,
            new GoTweenConfig()
                .vector2Prop("sizeDelta", sizeDelta)
                .onComplete(a => 
                {
                    this.inputBlock.raycastTarget = false;
                    this.animate = false;
                }));

        // Runs as soon as hiding starts, without waiting for the tween to finish.
        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == (int)TutorialHelper.TutorialType.Finishing)
        {
            zfMonoBehaviourSingleton<TutorialHelper>.Instance.AdvanceTutorial(false);
        }
    }
}
