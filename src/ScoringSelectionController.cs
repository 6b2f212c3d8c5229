/*
 * Lets the player choose scoring tiles for four slots from 16. Slots left unchosen hold -1 and are
 * filled at random by Continue. Setup must run first, because it creates the slot array that
 * SelectSlot, SelectScoring and Continue index. SelectSlot records the active slot and scrolls the
 * list to its current choice, and SelectScoring writes into that slot. Continue passes the final
 * four ids to IXSNewGameManager and switches panels.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ScoringSelectionController : zfMonoBehaviourSingleton<ScoringSelectionController>
{
    private int[] scoring;

    [SerializeField]
    private RectTransform[] scoreSlots;

    [SerializeField]
    private RectTransform[] slotMarker;

    [SerializeField]
    private Color showColor;

    [SerializeField]
    private Color hideColor;

    [SerializeField]
    private IXSNewGameManager manager;

    [SerializeField]
    private zfUGUITweener selectionTween;

    [SerializeField]
    private RectTransform selectionContent;

    [SerializeField]
    private zfUGUITweener customTween;
    
    [SerializeField]
    private zfUGUITweener playTween;

    private int selectedSlot;

    private void Start()
    {

    }

    private void Update()
    {
        
    }

    public void Setup()
    {
        // -1 marks an empty slot; ChangeSlot then only clears each slot's shown tile.
        this.scoring = new int[4];
        this.scoring[0] = -1;
        this.scoring[1] = -1;
        this.scoring[2] = -1;
        this.scoring[3] = -1;

        this.ChangeSlot(0);
        this.ChangeSlot(1);
        this.ChangeSlot(2);
        this.ChangeSlot(3);
    }

    public void SelectSlot(int slotID)
    {
        this.selectedSlot = slotID;

        this.selectionTween.StartTransition("Enter");

        this.MarkSelection(this.scoring[this.selectedSlot]);

        // List row index is the scoring id plus 1, with row 0 standing for empty. For example, id
        // 4 gives pos 5 and scrolls the list by 850 (5 * 170).
        int pos = this.scoring[this.selectedSlot] + 1;

        MonoBehaviourSingleton<SoundManager>.Instance.Play("MenuPull");

        Go.to(
           this.selectionContent,
           zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,
           new GoTweenConfig().vector2Prop("anchoredPosition", Vector2.up * pos * 170));
    }

    public void SelectScoring(int scoringID)
    {
        for (int i = 0; i < this.scoring.Length; i++)
        {
            // An id already placed in any slot is ignored, so no id appears twice. Entries of -1
            // are skipped by the check, so -1 can always be written, which clears the slot.
            if (this.scoring[i] >= 0 && this.scoring[i] == scoringID)
            {
                return;
            }
        }
        
        this.scoring[this.selectedSlot] = scoringID;

        this.ChangeSlot(this.selectedSlot);
        this.MarkSelection(scoringID);

        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click2");
    }

    public void Close()
    {
        this.selectionTween.StartTransition("Exit");

        MonoBehaviourSingleton<SoundManager>.Instance.Play("MenuSlide");
    }

    public void Continue()
    {
        this.manager.ScoringTiles = new int[4];

        List<int> remainingScoring = new List<int>();
        // The pool holds ids 0 to 15 minus the chosen ones. Each draw is removed from the pool, so
        // random fills never repeat. At most four ids are removed and at most four drawn, so the
        // pool never runs out.
        for (int i = 0; i < 16; i++)
        {
            remainingScoring.Add(i);
        }

        for (int i = 0; i < this.scoring.Length; i++)
        {
            if (this.scoring[i] >= 0)
            {
                remainingScoring.Remove(this.scoring[i]);
            }
        }

        for (int i = 0; i < this.scoring.Length; i++)
        {
            if (this.scoring[i] >= 0)
            {
                this.manager.ScoringTiles[i] = this.scoring[i];
            }
            else
            {
                int index = Random.Range(0, remainingScoring.Count);
                this.manager.ScoringTiles[i] = remainingScoring[index];
                remainingScoring.RemoveAt(index);
            }
        }

        this.customTween.StartTransition("Exit");
        this.playTween.StartTransition("Enter");

        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click2");
    }

    private void ChangeSlot(int slotId)
    {
        if (this.scoreSlots[slotId].childCount > 0)
        {
            TrashMan.despawn(this.scoreSlots[slotId].GetChild(0).gameObject);
        }

        if (this.scoring[slotId] >= 0)
        {
            GameObject tile = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>.Instance.GetScoringTilePrefab(this.scoring[slotId]));
            tile.transform.SetParent(this.scoreSlots[slotId]);
            tile.transform.localScale = Vector3.one;
            tile.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            tile.GetComponent<RectTransform>().sizeDelta = Vector2.one * 200;
        }
    }

    private void MarkSelection(int selection)
    {
        // The 17 rows are the empty row plus 16 tiles; the row at selection + 1 is highlighted.
        for (int i = 0; i < 17; i++)
        {
            this.selectionContent.GetChild(i).GetComponent<Image>().color = i == selection + 1 ? this.showColor : this.hideColor;
        }

        for (int i = 0; i < 4; i++)
        {
            // Markers appear only for filled slots, at y = 1300 - (id + 1) * 170; id 0 gives 1130.
            this.slotMarker[i].gameObject.SetActive(this.scoring[i] != -1);

            this.slotMarker[i].anchoredPosition = new Vector2(-240, 1300 + (this.scoring[i] + 1) * -170);
        }
    }
}
