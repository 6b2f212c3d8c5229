using UnityEngine;

/// <summary>
/// A full-screen raycast catcher that keeps every input away from the screen while it is shown.
/// </summary>
public class InputBlock : zfMonoBehaviourSingleton<InputBlock>
{
    [SerializeField] private GameObject blocker;

    public void Block(bool block)
    {
        blocker.SetActive(block);
    }
}
