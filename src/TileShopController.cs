using System.Linq;
using ddNet.Logic.IXS.Model;
using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's shop: the tiles that player offers this round and their prices. The slots are the
/// TilePurchaseController children, in the order of the player's available tiles.
/// </summary>
public class TileShopController : MonoBehaviour
{
    [SerializeField] private CanvasGroup shop;
    [SerializeField] private Text owner;

    public bool Open { get; private set; }

    private TilePurchaseController[] Slots
    {
        get { return GetComponentsInChildren<TilePurchaseController>(true); }
    }

    /// <summary>
    /// Puts the player's available tiles into the slots, prices still hidden; instant skips the
    /// pop-in of the tiles.
    /// </summary>
    public void Setup(Player player, bool instant)
    {
        owner.text = player.Name;
        var slots = Slots;
        for (int i = 0; i < slots.Length; i++)
        {
            foreach (var old in slots[i].Slot.Cast<Transform>().ToList())
                TrashMan.despawn(old.gameObject);
            slots[i].Price = -1;
            slots[i].TileIndex = i < player.AvailableTiles.Count ? player.AvailableTiles[i] : -1;
            if (slots[i].TileIndex < 0)
                continue;
            var tile = TrashMan.spawn(Prefabholder.Instance.GetTilePrefab(slots[i].TileIndex));
            tile.transform.SetParent(slots[i].Slot, false);
            tile.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            var drag = tile.GetComponent<TileDragController>();
            drag.DragTriggerDir = DragTriggerDir.None;
            drag.Setup(slots[i].TileIndex, player.Id);
            tile.transform.localScale = Vector3.one * (instant ? 0.47f : 0f);
            if (!instant)
                Go.to(tile.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().scale(0.47f));
        }
    }

    public Promise ShowShop()
    {
        var def = new Deferred();
        Open = true;
        Go.to(shop, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 1f).onComplete(a => def.Resolve()));
        return def.Promise();
    }

    /// <summary>
    /// Puts the player's prices on the coins. Once prices are set, a tile without one is the
    /// discarded tile and leaves the shop, and its slot is free for a bought tile.
    /// </summary>
    public Promise ShowPricing(Player player, bool instant)
    {
        var def = new Deferred();
        var slots = Slots;
        bool priced = player.TilePrices.Any(p => p >= 0);
        float delay = 0f;
        for (int i = 0; i < slots.Length && i < player.TilePrices.Count; i++)
        {
            var slot = slots[i];
            int price = player.TilePrices[i];
            if (price < 0 && priced && slot.Slot.childCount > 0)
            {
                TrashMan.despawn(slot.Slot.GetChild(0).gameObject);
                slot.TileIndex = -1;
            }
            if (instant)
                slot.Price = price;
            else
                Run.After(delay, () => slot.Price = price);
            delay += instant ? 0f : ParameterHolder.Instance.GUIMovementDuration * 0.5f;
        }
        Run.After(delay, def.Resolve);
        return def.Promise();
    }

    public TilePurchaseController GetEmptySlot()
    {
        return Slots.FirstOrDefault(s => s.Slot.childCount == 0);
    }

    public TilePurchaseController GetTileShop(int pieceId)
    {
        return Slots.FirstOrDefault(s => s.TileIndex == pieceId);
    }

    public void Deactivate()
    {
        foreach (var slot in Slots)
            slot.Deactivate();
    }
}
