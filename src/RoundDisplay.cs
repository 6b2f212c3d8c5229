/*
 * Shows the round track beside the scoring cards. Setup makes every round panel clickable and
 * wires it to ScoringController.ShowInfo with the scoring-card indexes that the round covers.
 * SetupRound tweens the panel colours so that only the current round looks active.
 * HighlightMarkers starts a coroutine that pulses the income markers while a flag stays set, then
 * eases them back to normal size.
 */
using GalleLix.Util;
using ddNet.Logic.IXS.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoundDisplay : MonoBehaviour
{
    [SerializeField] Image[] roundPanels;
    [SerializeField] Color activatedColor;
    [SerializeField] Color deactivatedColor;

    [SerializeField] RectTransform[] incomeMarker;

    bool highlightMarkers;
    Coroutine pulse;

    /// <summary>
    /// Called from ScoringController.Setup on whichever of its two round displays matches the
    /// player count.
    /// </summary>
    public void Setup(ScoringController scoring)
    {
        for (int i = 0; i < roundPanels.Length; i++)
        {
            var btn = roundPanels[i].GetComponent<Button>();

            // Panels that lack a Button receive one at runtime, so the prefab does not need one.
            if(btn == null)
            {
                btn = roundPanels[i].gameObject.AddComponent<Button>();
            }

            // With no transition, clicking leaves the panel's colour alone; SetupRound's tweens
            // own that colour.
            btn.transition = Selectable.Transition.None;

            // A fresh list for each panel, so each click handler keeps its own indexes.
            List<int> infos = new List<int>();

            // The table depends on the panel count: six panels use one mapping and any other count
            // another. For example, panel 2 lists cards 0 and 2 when there are six panels, and
            // cards 1 and 3 otherwise. Panel 5 is the same in both, and panels past index 5 get an
            // empty list.
            switch (i)
            {
                case 0:
                    if(roundPanels.Length == 6)
                    {
                        infos.Add(0);
                    }
                    else
                    {
                        infos.Add(0);
                        infos.Add(1);
                    }
                    break;
                case 1:
                    if (roundPanels.Length == 6)
                    {
                        infos.Add(1);
                    }
                    else
                    {
                        infos.Add(0);
                        infos.Add(2);
                    }
                    break;
                case 2:
                    if (roundPanels.Length == 6)
                    {
                        infos.Add(0);
                        infos.Add(2);
                    }
                    else
                    {
                        infos.Add(1);
                        infos.Add(3);
                    }
                    break;
                case 3:
                    if (roundPanels.Length == 6)
                    {
                        infos.Add(1);
                        infos.Add(3);
                    }
                    else
                    {
                        infos.Add(0);
                        infos.Add(2);
                        infos.Add(3);
                    }
                    break;
                case 4:
                    if (roundPanels.Length == 6)
                    {
                        infos.Add(0);
                        infos.Add(2);
                        infos.Add(3);
                    }
                    else
                    {
                        infos.Add(1);
                        infos.Add(2);
                        infos.Add(3);
                    }
                    break;
                case 5:
                    infos.Add(1);
                    infos.Add(2);
                    infos.Add(3);
                    break;
            }

            // btn is declared inside the loop, so each handler passes its own button; ShowInfo
            // uses it to spot a repeat click, and true selects multi-card mode.
            btn.onClick.AddListener(() => { scoring.ShowInfo(infos, btn, true); });   
        }
    }

    public void SetupRound(int roundIndex)
    {
        for (int i = 0; i < roundPanels.Length; i++)
        {
            // Only the panel at roundIndex tweens to activatedColor; an index outside the array
            // leaves every panel deactivated.
            Go.to(
            roundPanels[i],
            zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,
            new GoTweenConfig()
            .colorProp("color", i == roundIndex ? activatedColor : deactivatedColor));
        }
    }

    /// <summary>
    /// Passing false starts nothing; the running Pulse sees the cleared flag, leaves its loop and
    /// shrinks the markers back.
    /// </summary>
    public void HighlightMarkers(bool highlight)
    {
        highlightMarkers = highlight;

        if (highlight)
        {
            // A running pulse is stopped first so that two coroutines never write the marker
            // scales at once.
            if (pulse != null)
                StopCoroutine(pulse);
            pulse = StartCoroutine(Pulse());
        }        
    }

    /// <summary>
    /// timer ping-pongs between 0 and 1 at 1.5 per second, so one grow from scale 1 to 1.6 takes
    /// about 0.67 s. Vector3.Lerp clamps its t, so a frame that overshoots 1 or 0 just holds the
    /// end scale.
    /// </summary>
    IEnumerator Pulse()
    {
        float timer = 0;
        int direction = 1;

        float speed = 1.5f;
        float targetScale = 1.6f;

        while (highlightMarkers)
        {
            timer += Time.deltaTime * direction * speed;

            for (int i = 0; i < incomeMarker.Length; i++)
            {
                incomeMarker[i].localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
            }
            
            // The direction flips only once timer has passed the end it was heading for.
            if ((timer <= 0 && direction == -1) || (timer >= 1 && direction == 1))
            {
                direction *= -1;
            }

            yield return 0;
        }

        // After the flag clears, timer falls at 1 per second with no speed factor until the
        // markers are back at scale 1.
        while (timer > 0)
        {
            timer -= Time.deltaTime;

            for (int i = 0; i < incomeMarker.Length; i++)
            {
                incomeMarker[i].localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
            }

            yield return 0;
        }
    }
}
