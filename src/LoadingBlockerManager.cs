/*
 * ShowBlock turns on the overlay and the message and clears any button left from an earlier call.
 * When button text is given, it wires the click and schedules the button to appear after
 * buttonDelay seconds through Run. HideBlock aborts that pending run, so the button cannot
 * reappear after the overlay is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The modal overlay that blocks the screen with a message and, optionally, one button that
/// appears after a delay.
/// </summary>
public class LoadingBlockerManager : zfMonoBehaviourSingleton<LoadingBlockerManager>
{
    public GameObject Blocker;
    public Text MessageText;
    public Button Button;
    public Text ButtonText;
    /// <summary>
    /// The scheduled reveal of the button, kept so that a later ShowBlock or HideBlock can abort
    /// it.
    /// </summary>
    private Run buttonRun;

    public void ShowBlock(string message, string buttonText = null, Action action = null, float buttonDelay = 0f, bool hideOnClick = false)
    {
        Blocker.SetActive(true);
        MessageText.gameObject.SetActive(true);
        MessageText.text = message;
        Button.gameObject.SetActive(false);
        // Listeners are cleared on every call, so a click only ever runs the action of the latest
        // ShowBlock.
        Button.onClick.RemoveAllListeners();
        if (buttonRun != null)
            buttonRun.Abort();
        buttonRun = null;
        // Without button text the block has no button and can only be closed by HideBlock or
        // UnBlockForce.
        if (buttonText == null)
            return;
        ButtonText.text = buttonText;
        Button.onClick.AddListener(() =>
        {
            if (hideOnClick)
                HideBlock();
            if (action != null)
                action();
        });
        buttonRun = Run.After(buttonDelay, () => Button.gameObject.SetActive(true));
    }

    public void HideBlock()
    {
        if (buttonRun != null)
            buttonRun.Abort();
        Blocker.SetActive(false);
        MessageText.gameObject.SetActive(false);
        Button.gameObject.SetActive(false);
    }

    public void UnBlockForce()
    {
        HideBlock();
    }
}
