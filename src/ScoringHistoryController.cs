using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel listing what the scoring cards paid out in the rounds so far; a new match starts
/// it empty.
/// </summary>
public class ScoringHistoryController : zfMonoBehaviourSingleton<ScoringHistoryController>
{
    [SerializeField] private Text history;

    public void Setup()
    {
        history.text = "";
    }
}
