using System;
using System.Collections.Generic;
using ddNet.Logic.IXS.Model;

/// <summary>
/// The shops of all players, one TileShopController child per seat (in PlayerGuidsSorted order).
/// The active local player's own offer is on the pricing panel, so that player's shop is hidden.
/// </summary>
public class PlayerShopController : zfMonoBehaviourSingleton<PlayerShopController>
{
    private Dictionary<Guid, TileShopController> shops = new Dictionary<Guid, TileShopController>();

    public void Setup()
    {
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
        var all = GetComponentsInChildren<TileShopController>(true);
        shops.Clear();
        for (int i = 0; i < all.Length; i++)
        {
            if (i < game.PlayerGuidsSorted.Count)
                shops[game.PlayerGuidsSorted[i]] = all[i];
            else
                all[i].gameObject.SetActive(false);
        }
        UpdateShops(true);
    }

    /// <summary>
    /// Refills every shop from the model; a shop that is open shows its prices again.
    /// </summary>
    public void UpdateShops(bool instant)
    {
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
        foreach (var pair in shops)
        {
            var player = game.Players[pair.Key];
            pair.Value.gameObject.SetActive(pair.Key != MainGameScreenManager.Instance.ActiveLocalPlayer);
            pair.Value.Setup(player, instant);
            if (pair.Value.Open)
                pair.Value.ShowPricing(player, true);
        }
    }

    public void ShowShops()
    {
        foreach (var pair in shops)
        {
            if (pair.Key != MainGameScreenManager.Instance.ActiveLocalPlayer)
                pair.Value.ShowShop();
        }
    }

    public TileShopController GetPlayerShop(Guid playerId)
    {
        return shops[playerId];
    }

    /// <summary>
    /// Ends the purchase turn: no tile can be taken from any shop.
    /// </summary>
    public void DeactivateShop()
    {
        foreach (var shop in shops.Values)
            shop.Deactivate();
    }
}
