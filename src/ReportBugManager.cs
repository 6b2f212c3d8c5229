using UnityEngine;
using UnityEngine.UI;

/// <summary>The bug report panel: it opens with what the player can send, the connection's state and the kind of build.</summary>
public class ReportBugManager : zfMonoBehaviourSingleton<ReportBugManager>
{
    public GameObject Panel;
    public Text InfoText;

    public void ShowWithoutPromise()
    {
        var sr = SRManager.Instance;
        InfoText.text = "Connection: " + (sr != null && sr.IsOnline ? sr.ConnectionId : "offline") + "\nVersion: " + Application.version
            + "\nBuild: " + (DebugLibDetector.IsDebugDll(typeof(ReportBugManager).Assembly) ? "debug" : "release");
        Panel.SetActive(true);
    }

    public void CloseClicked()
    {
        Panel.SetActive(false);
    }
}
