using UnityEngine;

/// <summary>
/// A kraken hidden somewhere in the sea around the board. It surfaces once per match, the first
/// time a tile is laid out within reach of its hiding place, and sinks again after a while.
/// </summary>
public class KrakenController : zfMonoBehaviourSingleton<KrakenController>
{
    [SerializeField] private RectTransform kraken;
    [SerializeField] private CanvasGroup krakenAlpha;
    [SerializeField] private float range = 300f;

    private bool surfaced;

    public void Setup()
    {
        surfaced = false;
        krakenAlpha.alpha = 0f;
        // Hidden up to four tiles (256 units each) away from the starting tile, in any direction.
        kraken.anchoredPosition = new Vector2(Random.Range(-4, 5), Random.Range(-4, 5)) * 256f;
    }

    public void CheckRange(Vector2 anchoredPos)
    {
        if (surfaced || Vector2.Distance(anchoredPos, kraken.anchoredPosition) > range)
            return;
        surfaced = true;
        SoundManager.Instance.Play("ScoreLighthouse");
        Go.to(krakenAlpha, 1f, new GoTweenConfig().floatProp("alpha", 1f).onComplete(a =>
            Run.After(3f, () => Go.to(krakenAlpha, 1f, new GoTweenConfig().floatProp("alpha", 0f)))));
    }
}
