/*
 * Opens the small profile for the player in a fixed seat of the sorted player order.
 */
using ddNet.Logic.IXS.Model;
using UnityEngine;

public class SmallProfileClicked : MonoBehaviour
{
    [SerializeField]
    private int playerIndex;

    public void OnClicked()
    {
        GameData<Game, Player, Statistics> data = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

        Player p = data.Data.Players[data.Data.PlayerGuidsSorted[this.playerIndex]];

        // Passes whether the player is AI, whether the game is local, the player's id, name and
        // image, whether the player is the signed-in account, and true.
        zfMonoBehaviourSingleton<SmallProfileManager>.Instance.Init(
            data.AiPlayers.Contains(p.Id),
            data.IsLocal,
            p.Id,
            p.Name,
            p.ImageUrl,
            p.Id == zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id,
            true
        );

        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("EnterSmallProfile");
    }
}
