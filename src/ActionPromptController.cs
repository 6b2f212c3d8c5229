/*
 * Fades a single prompt line in and out over the GUI movement duration; ShowActionPrompt sets the
 * text from the game phase first, and HideActionPrompt only fades it out and leaves the text as it
 * was.
 */
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The line that tells the active player what to do in the current phase.
/// </summary>
public class ActionPromptController : zfMonoBehaviourSingleton<ActionPromptController>
{
    [SerializeField] private CanvasGroup prompt;
    [SerializeField] private Text promptText;

    public void ShowActionPrompt(GamePhase phase)
    {
        switch (phase)
        {
            case GamePhase.SetPrice: promptText.text = "Set the prices of two tiles and discard the third"; break;
            // Phases without a written sentence show the enum member's name, so
            // GamePhase.Construction shows "Construction".
            default: promptText.text = phase.ToString(); break;
        }
        Go.to(prompt, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 1f));
    }

    public void HideActionPrompt()
    {
        Go.to(prompt, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 0f));
    }
}
