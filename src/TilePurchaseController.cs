using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of a player's shop: the tile on offer (the child of Slot) and the coin with its price.
/// </summary>
public class TilePurchaseController : MonoBehaviour
{
    public Transform Slot;
    [SerializeField] private Text priceLabel;

    private int price = -1;

    public int TileIndex { get; set; }

    /// <summary>
    /// The price on the coin; below 0 the coin is hidden.
    /// </summary>
    public int Price
    {
        get { return price; }
        set
        {
            price = value;
            priceLabel.text = value + "";
            priceLabel.gameObject.SetActive(value >= 0);
        }
    }

    /// <summary>
    /// The local player has dropped this tile into hand slot shopDropSlot and pays for it: the tile
    /// now belongs to that slot and no further tile can be taken from the shops this turn.
    /// </summary>
    public Promise Purchase(int shopDropSlot)
    {
        var def = new Deferred();
        DataHolder.Instance.AddTileToSlots(MainGameScreenManager.Instance.ActiveLocalPlayer, TileIndex, shopDropSlot);
        PlayerShopController.Instance.DeactivateShop();
        def.Resolve();
        return def.Promise();
    }

    /// <summary>
    /// The tile in the slot can no longer be dragged.
    /// </summary>
    public void Deactivate()
    {
        if (Slot.childCount > 0)
            Slot.GetChild(0).GetComponent<TileDragController>().DragTriggerDir = DragTriggerDir.None;
    }

    /// <summary>
    /// Hands out the price coin, for it to fly to the seller; the slot no longer shows it.
    /// </summary>
    public GameObject GetCoin()
    {
        var coin = TrashMan.spawn(Prefabholder.Instance.GetGoldToken(), priceLabel.transform.position, Quaternion.identity);
        coin.GetComponentInChildren<Text>().text = price + "";
        Price = -1;
        return coin;
    }
}
