/*
 * Lets the player set a coin count for one pricing slot by dragging or clicking a UI element. The
 * count is clamped between zero and a maximum, and each change is reported to a
 * CommerceController. Setup must run before counting, because ChangeCount with update set calls
 * the controller stored there. The drag callbacks only record state and direction. Update turns a
 * held vertical drag into one immediate step, then into repeated steps once a delay has passed.
 * AnimateChange allows or refuses a step based on which plus or minus marker is enabled, and
 * ChangeCount sets those markers, so each step limits the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Assets.Scripts.Shared;

using Promises;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragCounterController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private CanvasGroup deleteMarker;

    [SerializeField]
    private Text prizeText;

    [SerializeField]
    private Image plusMarker;

    [SerializeField]
    private Image minusMarker;

    [SerializeField]
    private Sprite minusSprite;

    [SerializeField]
    private Sprite axeSprite;

    [SerializeField]
    private Transform animationTarget;

    public int CurrentCount { get; private set; }

    /// <summary>
    /// Which drag axes may start counting; SetInteractive switches this between Both and None.
    /// </summary>
    public DragTriggerDir DragTriggerDir = DragTriggerDir.Both;

    /// <summary>
    /// TriggerDist after a drag begins, then Dragging or NoLongClick once the pointer passes the
    /// trigger distance.
    /// </summary>
    private DragState DragState;

    private int maxCount;

    private Vector3 startMousePosition;

    private Vector3 lastDragPos;

    /// <summary>
    /// +1 for upward movement, -1 for downward, and 0 until vertical movement is seen while
    /// Dragging.
    /// </summary>
    private int dragDirection;

    private CanvasGroup cg;

    private Image image;
    
    private int index;

    private CommerceController controller;

    private bool interactive = false;

    /// <summary>
    /// Set true only when vertical movement passes the trigger distance. Update steps only while it
    /// is true, and OnClick ignores clicks while it is true.
    /// </summary>
    public bool dragging = false;

    /// <summary>
    /// Seconds of held drag. Once past longDragStart (1.5), each repeat subtracts longDragTick
    /// (0.4): a repeat fires at 1.5 s, the timer drops to about 1.1, and it passes 1.5 again 0.4 s
    /// later, so repeats come about every 0.4 s.
    /// </summary>
    public float dragTimer = 0;

    private float longDragStart = 1.5f;

    private float longDragTick = 0.4f;

    /// <summary>
    /// Records whether this drag's immediate first step has happened, so OnEndDrag does not apply
    /// it a second time.
    /// </summary>
    private bool firstTick = false;

    /// <summary>
    /// A value of -1 turns off the click that shows the tile.
    /// </summary>
    private int tileId;

    private void Start()
    {
        // The components are fetched before Show(false), because Show tweens cg and later writes
        // to image.
        this.cg = GetComponent<CanvasGroup>();

        this.image = GetComponent<Image>();

        this.Show(false);
    }

    private void Update()
    {
        if (this.dragging)
        {
            // The first frame with a known direction applies one step at once, regardless of the
            // timer.
            if (!this.firstTick && this.dragDirection != 0)
            {
                this.firstTick = true;

                if (this.AnimateChange(this.dragDirection))
                {
                    this.ChangeCount(this.dragDirection, true);
                }
            }

            dragTimer += Time.deltaTime;

            if (this.dragTimer > this.longDragStart)
            {
                if (this.AnimateChange(this.dragDirection))
                {
                    this.ChangeCount(this.dragDirection, true);
                }
                
                this.dragTimer -= this.longDragTick;
            }
        }
    }

    public void Setup(int index, CommerceController controller, int count, int maxCount, int tileId)
    {
        this.index = index;
        this.controller = controller;
        this.maxCount = maxCount;

        this.CurrentCount = count;

        this.tileId = tileId;

        Button button = GetComponent<Button>();
        // Old listeners are removed so that calling Setup again does not stack several OnClick
        // handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => this.OnClick());
    }

    public void SetInteractive(bool interactive)
    {
        // The marker coroutine starts only on a false-to-true change, so repeated calls cannot run
        // overlapping loops. The flag is set first because the coroutine's loop runs only while
        // interactive is true.
        if (!this.interactive && interactive)
        {
            this.interactive = interactive;

            StartCoroutine(this.AnimateMarkersRoutine());
        }
            
        this.interactive = interactive;

        if (interactive)
        {
            DragTriggerDir = DragTriggerDir.Both;
        }
        else
        {
            // With None, OnDrag never reaches the Dragging state, so drags stop changing the
            // count.
            DragTriggerDir = DragTriggerDir.None;

            this.plusMarker.enabled = false;
            this.minusMarker.enabled = false;
        }
    }

    /// <summary>
    /// While interactive, moves both markers 5 units back and forth once per second, then eases
    /// them back to their in positions.
    /// </summary>
    private IEnumerator AnimateMarkersRoutine()
    {
        Vector2 minusInPos = new Vector2(0, 115);
        Vector2 minusOutPos = new Vector2(0, 110);

        Vector2 plusInPos = new Vector2(0, 145);
        Vector2 plusOutPos = new Vector2(0, 150);

        RectTransform minusRect = minusMarker.GetComponent<RectTransform>();
        RectTransform plusRect = plusMarker.GetComponent<RectTransform>();

        bool isOut = true;

        float timer = 0;

        while (interactive)
        {
            timer = 0;

            while (timer < 1 && interactive)
            {
                timer += Time.deltaTime;

                minusRect.anchoredPosition = Vector2.Lerp(minusInPos, minusOutPos, isOut ? timer : 1 - timer);
                plusRect.anchoredPosition = Vector2.Lerp(plusInPos, plusOutPos, isOut ? timer : 1 - timer);
                yield return 0;
            }

            // Reverses direction after each one-second pass.
            isOut = !isOut;
        }

        Vector2 plusPos = plusRect.anchoredPosition;
        Vector2 minusPos = minusRect.anchoredPosition;

        timer = 0;

        while (timer < 1)
        {
            // Doubling deltaTime makes the return to rest take half a second.
            timer += Time.deltaTime * 2;

            minusRect.anchoredPosition = Vector2.Lerp(minusPos, minusInPos, timer);
            plusRect.anchoredPosition = Vector2.Lerp(plusPos, plusInPos, timer);

            yield return 0;
        }
    }

    public void SetMaxCount(int maxCount)
    {
        this.maxCount = maxCount;
    }

    /// <summary>
    /// With setup set, the fade-in waits for ActivatePricing, which is delayed by (2 - index) *
    /// 0.25 s: index 0 gives 0.5 s, index 1 gives 0.25 s and index 2 gives 0 s.
    /// </summary>
    public Promise Show(bool show, bool setup = false, int index = 2)
    {
        Deferred def = new Deferred();

        if (show)
        {
            // A zero change refreshes the markers and text without notifying the controller.
            this.ChangeCount(0, false);
        }

        if (show && setup)
        {
            zfMonoBehaviourSingleton<CommerceController>.Instance.ActivatePricing(
                animationTarget,
                this.CurrentCount <= 0,
                (2 - index) * 0.25f).Done(() =>
                {
                    if (show)
                    {
                        MonoBehaviourSingleton<SoundManager>.Instance.Play("PlaceCoin");
                    }

                    Go.to(
                        this.cg,
                        zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f,
                        new GoTweenConfig().floatProp("alpha", show ? 1 : 0).onComplete(
                            a =>
                            {
                                // These are set only when the fade completes, so a hiding counter
                                // can still be clicked during its fade.
                                this.cg.interactable = show ? true : false;
                                this.image.raycastTarget = show;
                                def.Resolve();
                            }));
                });
        }
        else
        {
            Go.to(
                this.cg,
                zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f,
                new GoTweenConfig().floatProp("alpha", show ? 1 : 0).onComplete(
                    a =>
                    {
                        this.cg.interactable = show ? true : false;
                        this.image.raycastTarget = show;
                        def.Resolve();
                    }));
        }

        return def.Promise();
    }

    /// <summary>
    /// Clamps the count to the range 0 to maxCount and refreshes the markers. For example, with
    /// maxCount 3 and count 3, a change of +1 gives 4, which is clamped back to 3 and disables the
    /// plus marker.
    /// </summary>
    public void ChangeCount(int change, bool update)
    {
        this.CurrentCount += change;

        this.plusMarker.enabled = this.interactive ? true : false;

        if (this.CurrentCount >= this.maxCount)
        {
            this.CurrentCount = this.maxCount;

            this.plusMarker.enabled = false;
        }

        if (this.CurrentCount <= 0)
        {
            this.CurrentCount = 0;

            this.deleteMarker.alpha = 1;
            this.minusMarker.enabled = false;
        }
        else
        {
            this.deleteMarker.alpha = 0;
            this.minusMarker.enabled = this.interactive ? true : false;

            // At a count of 1 the minus marker shows the axe sprite, since the next decrease would
            // bring the count to zero.
            this.minusMarker.sprite = this.CurrentCount == 1 ?
                this.axeSprite : this.minusSprite;

            this.prizeText.text = this.CurrentCount + string.Empty;
        }

        if (update)
        {
            this.controller.UpdatePricing(this.index);
        }
    }

    /// <summary>
    /// A step fails when it moves toward a disabled marker. On success it plays a sound and punches
    /// the element 10 units vertically per step; on failure it punches 5 units sideways. Callers
    /// apply ChangeCount only when this returns true.
    /// </summary>
    public bool AnimateChange(int change)
    {
        Vector3 beginPos = this.transform.localPosition;
        bool failed = (!this.plusMarker.enabled && change > 0) ||
                      (!this.minusMarker.enabled && change < 0);

        Vector3 endPosRot = this.transform.localPosition + Vector3.up * 10 * change;
        Vector3 endPosFail = this.transform.localPosition + Vector3.right * 5 * change;

        if (!failed)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.Play("PlaceCoin");
        }

        Go.to(
            this.transform,
            this.longDragTick,
            new GoTweenConfig().localPosition(failed ? endPosFail : endPosRot).setEaseType(GoEaseType.Punch));

        return !failed;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // During the scoring tutorial, drag input is ignored unless the tutorial step is 12.
        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring &&
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep != 12)
        {
            return;
        }

        this.startMousePosition = Input.mousePosition;

        this.DragState = DragState.TriggerDist;

        this.firstTick = false;

        this.dragDirection = 0;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring &&
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep != 12)
        {
            return;
        }

        if (this.DragState == DragState.TriggerDist)
        {
            Vector3 dragVector = Input.mousePosition - this.startMousePosition;

            // Horizontal movement is checked first, so it wins when both axes pass the distance.
            // The direction is still taken from vertical movement only.
            if (Math.Abs(dragVector.x) >= zfMonoBehaviourSingleton<ParameterHolder>.Instance.DragTriggerDist)
            {
                if (this.DragTriggerDir == DragTriggerDir.Both ||
                    this.DragTriggerDir == DragTriggerDir.Horizontal)
                {
                    this.lastDragPos = Input.mousePosition;

                    this.DragState = DragState.Dragging;
                }
                else
                {
                    this.DragState = DragState.NoLongClick;
                }
            }
            else if (Math.Abs(dragVector.y) >= zfMonoBehaviourSingleton<ParameterHolder>.Instance.DragTriggerDist)
            {
                this.dragging = true;

                if (this.DragTriggerDir == DragTriggerDir.Both ||
                    this.DragTriggerDir == DragTriggerDir.Vertical)
                {
                    this.lastDragPos = Input.mousePosition;

                    this.DragState = DragState.Dragging;
                }
                else
                {
                    this.DragState = DragState.NoLongClick;
                }
            }
        }
        else if (this.DragState == DragState.Dragging)
        {
            // The direction is taken from vertical movement since the last drag event; with no
            // vertical change it keeps its old value.
            if (Input.mousePosition.y > this.lastDragPos.y)
            {
                this.dragDirection = 1;
            }
            else if (Input.mousePosition.y < this.lastDragPos.y)
            {
                this.dragDirection = -1;
            }

            this.lastDragPos = Input.mousePosition;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring &&
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.TutorialStep != 12)
        {
            return;
        }

        if (this.DragState == DragState.Dragging)
        {
            // If the drag ended before Update applied the first step, one step is applied here so
            // that a short flick still counts.
            if (!this.firstTick)
            {
                if (this.AnimateChange(this.dragDirection))
                {
                    this.ChangeCount(this.dragDirection, true);
                }
            }
        }

        this.dragging = false;

        this.firstTick = false;

        this.dragTimer = 0;
    }

    /// <summary>
    /// Hides the counter and spawns a pooled gold token at the animation target, labelled with the
    /// current count. The caller receives the token object.
    /// </summary>
    public GameObject GetShopToken()
    {
        this.Show(false);

        GameObject tokenObj = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>.Instance.GetGoldToken());

        tokenObj.transform.SetParent(MovementLayerManager.Instance.transform);

        tokenObj.transform.localScale = Vector3.one * 0.615f;

        tokenObj.transform.position = this.animationTarget.position;

        Text text = tokenObj.GetComponentInChildren<Text>();
        text.text = this.CurrentCount + string.Empty;

        return tokenObj;
    }

    public void OnClick()
    {
        // Clicks that belong to a drag, or that come while tileId is -1, do not open the tile
        // view.
        if (!this.dragging && this.tileId != -1)
        {
            zfMonoBehaviourSingleton<TileViewController>.Instance.ShowLocalTile(this.tileId);
        }
    }

    public void OnValueChangeClicked(bool up)
    {
        // Each button click is one step, checked by AnimateChange in the same way as drag steps.
        int dir = up ? 1 : -1;

        if (this.AnimateChange(dir))
        {
            this.ChangeCount(dir, true);
        }
    }
}
