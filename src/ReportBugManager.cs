using UnityEngine;
using UnityEngine.UI;

/// <summary>The bug report panel: it opens with what the player can send, the connection's state.</summary>
public class ReportBugManager : zfMonoBehaviourSingleton<ReportBugManager>
{
    public GameObject Panel;
    public Text InfoText;

    public void ShowWithoutPromise()
    {
        var sr = SRManager.Instance;
        InfoText.text = "Connection: " + (sr != null && sr.IsOnline ? sr.ConnectionId : "offline") + "\nVersion: " + Application.version;
        Panel.SetActive(true);
    }

    public void CloseClicked()
    {
        Panel.SetActive(false);
    }
}
