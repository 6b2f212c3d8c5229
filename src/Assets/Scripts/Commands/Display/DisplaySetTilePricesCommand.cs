/*
 * Shows tile prices for one player as a command whose promise resolves once the display has
 * finished. If that player is the active local player, the commerce controller shows the Prices
 * list. Otherwise the player's shop and turn-order panel are set up from the current game data,
 * and the shop is opened. Its pricing is shown only after opening completes.
 */
using System;
using System.Collections.Generic;

using ddNet.Logic.IXS.Model;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    public class DisplaySetTilePricesCommand : ICommand
	{
		public DisplaySetTilePricesCommand(System.Guid playerId, List<int> prices)
        {
            PlayerId = playerId;
            Prices = prices;
        }
		public System.Guid PlayerId { get; set; }
        public List<int> Prices { get; set; }

		#region ICommand implementation
		/// <summary>
		/// The deferred is resolved only from the last Done callback, so anything waiting on the
		/// returned promise continues after the pricing is on screen. The try covers only the
		/// synchronous part. An exception thrown in a callback that runs later never reaches the
		/// catch, so it does not reject.
		/// </summary>
		public Promise<Exception> Execute ()
		{
			var deferred = new Deferred<Exception>();
		
			try {
				if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer == PlayerId) {
                    zfMonoBehaviourSingleton<CommerceController>.Instance.ShowPricingDisplay(Prices, false)
						.Done(() => {
                            deferred.Resolve();
                        });
                } else {
					// For any other player, Prices is not read. The pricing shown comes from that
					// player's entry in the current game data.
					var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
                    var player = data.Data.Players[PlayerId];
                    
                    zfMonoBehaviourSingleton<PlayerShopController>.Instance.GetPlayerShop(PlayerId).Setup(player, false);
                    zfMonoBehaviourSingleton<TurnOrderController>.Instance.GetPlayerInfo(PlayerId).Setup(player, false);

                    // ShowPricing is chained after ShowShop's promise completes, so the pricing
                    // view opens only on a shop that is already showing.
                    zfMonoBehaviourSingleton<PlayerShopController>.Instance.GetPlayerShop(PlayerId).ShowShop()
                        .Done(() =>
                        {
                            // The player is read again from the game data when the shop finishes
                            // opening, rather than reusing the earlier lookup; from this game's
                            // data, which is no longer current once the game is left.
                            zfMonoBehaviourSingleton<PlayerShopController>.Instance.GetPlayerShop(PlayerId).ShowPricing(data.Data.Players[PlayerId], false)
                            .Done(() =>
                        {
                            deferred.Resolve();
                        });
                    });
                    
				}
			} catch (Exception e) {
				deferred.Reject(e);
			}

			return deferred.Promise();
		}

		public string MessageAsString ()
		{
			return string.Empty;
		}
		#endregion
	}
}
