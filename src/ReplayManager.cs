using UnityEngine;

/// <summary>
/// Plays a finished game back: the position in the recorded turn steps and the play, pause and
/// step controls shown over the match screen.
/// </summary>
public class ReplayManager : zfMonoBehaviourSingleton<ReplayManager>
{
    [SerializeField] private GameObject controls;

    public bool Playing { get; set; }
    public int ActionIndex { get; set; }
    public int TurnStepIndex { get; set; }

    public void ToggleControls(bool show)
    {
        controls.SetActive(show);
    }

    public void Pause()
    {
        Playing = false;
    }

    public void PlayClicked()
    {
        if (Playing)
            return;
        Playing = true;
        MessageManager.Instance.InteractionAdvanceReplay();
    }

    /// <summary>
    /// While paused, each tap shows the next recorded action.
    /// </summary>
    public void StepClicked()
    {
        if (!Playing)
            MessageManager.Instance.InteractionAdvanceReplay();
    }
}
