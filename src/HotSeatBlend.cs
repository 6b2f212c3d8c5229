using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pass-the-device curtain of hot-seat play: it hides the screen and names the player whose
/// turn it is, until that player taps it away.
/// </summary>
public class HotSeatBlend : zfMonoBehaviourSingleton<HotSeatBlend>
{
    [SerializeField] private CanvasGroup blend;
    [SerializeField] private Text playerName;

    public void Show(bool show)
    {
        if (show)
        {
            var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
            playerName.text = game.Data.Players[MainGameScreenManager.Instance.ActiveLocalPlayer].Name;
        }
        blend.alpha = show ? 1f : 0f;
        blend.blocksRaycasts = show;
    }

    public void BlendClicked()
    {
        Show(false);
    }
}
