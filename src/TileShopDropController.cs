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
        if (!AcceptDrop || tile == null || tile.DragTriggerDir == DragTriggerDir.None)
            return;
        tile.DragSuccess((RectTransform)transform).Done(() => tile.PlaceInShopDrop(transform.GetSiblingIndex()));
    }
}
