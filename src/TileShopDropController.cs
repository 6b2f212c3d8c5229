using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One of the active player's tile slots while buying: a shop tile dropped on a free slot is held
/// there, and the end-turn button then buys it.
/// </summary>
public class TileShopDropController : MonoBehaviour, IDropHandler
{
    public bool AcceptDrop;

    public void OnDrop(PointerEventData eventData)
    {
        var tile = TileDragController.draggedObject;
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
        if (!AcceptDrop || tile == null || tile.DragTriggerDir == DragTriggerDir.None || game.GamePhase != GamePhase.Purchasing)
            return;
        tile.DragSuccess((RectTransform)transform).Done(() => tile.PlaceInShopDrop(transform.GetSiblingIndex()));
    }
}
