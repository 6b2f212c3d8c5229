// The scene's replay controls over the match screen: play, pause and one step at a time, hidden until
// a replay shows.
using UnityEngine;

public static partial class Scene
{
    private static void BuildReplay(GameObject safeArea)
    {
        var replay = toActivate.Find(g => g.name == "ReplayManager").GetComponent<ReplayManager>();
        var controls = Child(safeArea.transform.Find("MainGameScreen").gameObject, "ReplayControls");
        Button(controls, "ReplayPlayButton", "Play", replay.PlayClicked);
        Button(controls, "ReplayPauseButton", "Pause", replay.Pause);
        Button(controls, "ReplayStepButton", "Step", replay.StepClicked);
        controls.SetActive(false);
        Set(replay, "controls", controls);
    }
}
