/*
 * Plays a sea monster animation at a given position, at random with a cooldown. SpawnNessie
 * decides whether to start, and SwimmingRoutine runs two mirrored half-circle swims. In the first,
 * the creature is parented to one pivot and orbits it clockwise. In the second, it moves to the
 * other pivot and orbits counter-clockwise. During each swim its scale, alpha, fins, head and tail
 * follow curves that peak at the halfway point. The animating flag keeps two swims from
 * overlapping.
 */
using System;
using System.Collections;
using UnityEngine;

public class SeaMonsterController : zfMonoBehaviourSingleton<SeaMonsterController>
{

    [SerializeField] private Transform LeftRotation;
    [SerializeField] private Transform RightRotation;
    [SerializeField] private Transform Nessie;
    [SerializeField] private CanvasGroup NessieAlpha;
    [SerializeField] private Transform NessieHead;
    [SerializeField] private Transform NessieTail;
    [SerializeField] private Transform[] Fins;

    public AnimationCurve SwimCurve;
    public AnimationCurve SwimOutCurve;

    private bool animating;
    /// <summary>
    /// Cooldown counter that counts down on each call made while no swim is running. It starts at
    /// 0, so the first call depends on the random roll alone.
    /// </summary>
    private int counter;
    // Use this for initialization
    private void Start()
    {

    }

    public void SpawnNessie(Vector2 position)
    {
        if (!animating)
        {
            float r = UnityEngine.Random.value;
            counter--;
            // A 10% roll starts a swim only once the counter has reached 0. After a swim starts,
            // it is set to 10, so at least ten more calls are needed before the next one.
            if (r<=0.1f &&counter<=0)
            {
                counter = 10;
                GetComponent<RectTransform>().anchoredPosition = position;
                StartCoroutine(SwimmingRoutine());
            }
        }
    }

    private IEnumerator SwimmingRoutine()
    {
        animating = true;
        float speed = 0.25f;
        float scaleValue = 0.0f;
        float timer = 0.0f;
        float targetHeadRotation = -25.0f;
        float targetTailRotation = 10.0f;
        // One angle pair per fin, so Fins must hold no more than four entries.
        float[] finPosIn = {-30f, 30f, -50f, 50f};
        float[] finPosOut = {20f, -20f, 10f, -10f};


        timer = 0.0f;
        RightRotation.localEulerAngles = Vector3.zero;
        LeftRotation.localEulerAngles = Vector3.zero;
        NessieAlpha.alpha = 1.0f;


        Nessie.SetParent(RightRotation);
        // The creature sits 250 units left of the right pivot, so rotating the pivot carries it
        // around a circle.
        Nessie.GetComponent<RectTransform>().anchoredPosition = Vector2.right*-250;
        Nessie.localEulerAngles = Vector3.zero;
        Nessie.localScale = Vector3.one*0.5f;
        targetHeadRotation = -25.0f;
        targetTailRotation = 10.0f;
        NessieHead.localEulerAngles = Vector3.forward * 0;
        NessieTail.localEulerAngles = Vector3.forward * 0;
        while (timer < 1.0f)
        {
            timer += Time.deltaTime*speed;
            
            RightRotation.localEulerAngles = Vector3.Lerp(Vector3.zero, Vector3.forward*-359.5f, timer);
            // 0 at both ends and 0.25 at the midpoint, so alpha dips to 0.75 and scale grows from
            // 0.5 to 1.0 in the middle of the swim.
            scaleValue = 0.25f - Mathf.Abs(timer - 0.5f)*0.5f;
            NessieAlpha.alpha = 1.0f - scaleValue;
            Nessie.localScale = Vector3.one*(0.5f + (scaleValue*2.0f));
            // Both branches evaluate the distance to the midpoint mapped to 0..1; at timer 0.25
            // the input is 0.5. SwimOutCurve drives the first half and SwimCurve the second.
            float bounce = timer > 0.5f ? SwimCurve.Evaluate(1-Mathf.Abs((timer-0.5f)*2.0f)) : SwimOutCurve.Evaluate(1-Mathf.Abs((timer-0.5f)*2.0f));

            for (int i = 0; i < Fins.Length; i++)
            {
                Fins[i].localEulerAngles = Vector3.forward*Mathf.Lerp(finPosIn[i], finPosOut[i], bounce);
            }
            NessieHead.localEulerAngles = Vector3.forward * Mathf.Lerp(0.0f, targetHeadRotation, bounce);
            NessieTail.localEulerAngles = Vector3.forward * Mathf.Lerp(0.0f, targetTailRotation, bounce);
            // Movement slows as the curves peak: speed is 0.2 when bounce is 1 and 0.4 when bounce
            // is 0. The last value carries over into the second swim.
            speed = 0.2f + ((1 - bounce) * 0.2f);
            yield return 0;
        }

        // The second swim mirrors the first: it uses the other pivot, the opposite offset and
        // direction, and negated head and tail targets.
        Nessie.SetParent(LeftRotation);
        Nessie.GetComponent<RectTransform>().anchoredPosition = Vector2.right * 250;
        Nessie.localEulerAngles = Vector3.zero;
        targetHeadRotation = 25.0f;
        targetTailRotation = -10.0f;

        timer = 0.0f;
        while (timer < 1.0f)
        {
            timer += Time.deltaTime*speed;

            LeftRotation.localEulerAngles = Vector3.Lerp(Vector3.zero, Vector3.forward * 359.5f, timer);
            scaleValue = 0.25f - Mathf.Abs(timer - 0.5f) * 0.5f;
            NessieAlpha.alpha = 1.0f - scaleValue;
            Nessie.localScale = Vector3.one * (0.5f + (scaleValue * 2.0f));
            float bounce = timer > 0.5f ? SwimCurve.Evaluate(1 - Mathf.Abs((timer - 0.5f) * 2.0f)) : SwimOutCurve.Evaluate(1 - Mathf.Abs((timer - 0.5f) * 2.0f)); ;

            for (int i = 0; i < Fins.Length; i++)
            {
                Fins[i].localEulerAngles = Vector3.forward * Mathf.Lerp(finPosIn[i], finPosOut[i], bounce);
            }
            NessieHead.localEulerAngles = Vector3.forward * Mathf.Lerp(0.0f, targetHeadRotation, bounce);
            NessieTail.localEulerAngles = Vector3.forward * Mathf.Lerp(0.0f, targetTailRotation, bounce);
            speed = 0.2f + ((1 - bounce) * 0.2f);
            yield return 0;
        }

        // Cleared only after both swims finish, so SpawnNessie ignores calls until then.
        animating = false;
    }

}
