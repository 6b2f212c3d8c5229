using UnityEngine;

/// <summary>
/// The help overlay over the match screen: labels that explain its parts, opened by the help
/// button and closed at the start of every match.
/// </summary>
public class HelpLayer : zfMonoBehaviourSingleton<HelpLayer>
{
    [SerializeField] private GameObject layer;

    public void Setup()
    {
        layer.SetActive(false);
    }

    public void HelpClicked()
    {
        layer.SetActive(!layer.activeSelf);
    }
}
