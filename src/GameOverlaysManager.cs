using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen overlays over the match; at the start of a match it introduces the players one
/// after the other, in seat order.
/// </summary>
public class GameOverlaysManager : zfMonoBehaviourSingleton<GameOverlaysManager>
{
    [SerializeField] private CanvasGroup intro;
    [SerializeField] private Text introText;
    [SerializeField] private float secondsPerPlayer = 1f;

    public Promise DoStartAnimation(List<IBasePlayerBase> players)
    {
        var def = new Deferred();
        introText.text = "";
        Go.to(intro, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 1f));
        for (int i = 0; i < players.Count; i++)
        {
            var line = (i + 1) + ". " + players[i].Name;
            Run.After(secondsPerPlayer * i, () => introText.text += (introText.text.Length > 0 ? "\n" : "") + line);
        }
        Run.After(secondsPerPlayer * (players.Count + 1), () =>
            Go.to(intro, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 0f).onComplete(a => def.Resolve())));
        return def.Promise();
    }
}
