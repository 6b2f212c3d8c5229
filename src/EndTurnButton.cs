using UnityEngine;
using System;
using System.Collections;
using ddNet.Logic.IXS.Model;

/// <summary>
/// Pulsing end-turn button; stores which phase action is pending (pricing or purchase) and sends
/// the matching requests when pressed.
/// </summary>
public class EndTurnButton : zfMonoBehaviourSingleton<EndTurnButton>
{
	
	public AnimationCurve curve;
	Guid currentPlayer;
	[SerializeField] private UnityEngine.UI.Button button;
	bool pricing;
	bool purchase;
	Guid otherPlayer;
	int purchaseTileID;
	bool activated;
	Coroutine pulse;
	
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="EndTurnButton"/> is active.
	/// </summary>
	/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
	public bool Active
	{
		get;
		set;
	}
	
	/// <summary>
	/// Activates the pricing.
	/// </summary>
	/// <param name="playerId">Player identifier.</param>
	public void ActivatePricing(Guid playerId)
	{
		pricing = true;
		Activate( playerId );
	}
	
	/// <summary>
	/// Activates the purchase.
	/// </summary>
	/// <param name="playerId">Player identifier.</param>
	/// <param name="fromPlayer">Other player.</param>
	/// <param name="tileID">Tile I.</param>
	public void ActivatePurchase(Guid playerId, Guid fromPlayer, int tileID)
	{
		purchase = true;
		otherPlayer = fromPlayer;
		purchaseTileID = tileID;
		Activate( playerId );
	}
	
	
	/// <summary>
	/// Activate the specified playerId.
	/// </summary>
	/// <param name="playerId">Player identifier.</param>
	public void Activate(Guid playerId)
	{
		if (!Active)
		{
			MonoBehaviourSingleton<SoundManager>.Instance.Play("Toggle");
		}
		Active = true;
		activated = true;
		button.interactable = true;
		currentPlayer = playerId;
		// Each activation restarts the Pulse, so only one loop scales the button.
		if (pulse != null)
			StopCoroutine( pulse );
		pulse = StartCoroutine( Pulse() );
	}
	
	
	/// <summary>
	/// Deactivate this instance.
	/// </summary>
	public void Deactivate()
	{
		if (Active)
		{
			MonoBehaviourSingleton<SoundManager>.Instance.Play("Toggle");
		}
		Active = false;
		button.interactable = false;
	}
	
	
	/// <summary>
	/// Ends the turn.
	/// </summary>
	public void EndTurn()
	{
		if (!Active)
		{
			return;
		}
		
		// A tile still being dragged blocks ending the turn.
		if (TileDragController.draggedObject != null && TileDragController.draggedObject.DragState != DragState.Waiting)
		{
			return;
		}
		
		activated = false;
		CommerceController.Instance.SetActiveMarker(false);
		MonoBehaviourSingleton<SoundManager>.Instance.Play("EndTurnButton");
		
		GameData<Game, Player, Statistics> data = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
		zfMonoBehaviourSingleton<ActionPromptController>.Instance.HideActionPrompt();
		
		if (data.Data.GamePhase == GamePhase.SetPrice)
		{
			if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring)
			{
				if (MainGameScreenManager.Instance.TutorialStep == 13)
				{
					Run.After(0.5f, () =>
					{
						CommerceController.Instance.Hide();
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				}
				else
				{
					// In tutorial 2 only step 13 may end the pricing turn; otherwise it returns
					// before Deactivate and the button stays active.
					return;
				}
			}
			else if (pricing)
			{
				CommerceController.Instance.ConfirmPricing();
				pricing = false;
				
				MonoBehaviourSingleton<SoundManager>.Instance.Play("TurnEnd");
				MessageManager.Instance.RequestEndTurn( currentPlayer );
			}
			else
			{
				MonoBehaviourSingleton<SoundManager>.Instance.Play("TurnEnd");
				MessageManager.Instance.RequestEndTurn( currentPlayer );
			}	
		}
		else if (data.Data.GamePhase == GamePhase.Purchasing)
		{
			if (purchase)
			{
				purchase = false;
				_DDNetLibs.Db.Log(string.Format("Purchase: {0} {1} {2}", currentPlayer, otherPlayer, purchaseTileID));
				
				// A real tile is bought after its drag purchase animation; tile -1 means nothing
				// was chosen and prompts the don't-buy dialog.
				if (purchaseTileID != -1)
				{
					TileDragController.draggedObject.Purchase().Done(() =>
					{
						if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring)
						{
							TutorialHelper.Instance.AdvanceTutorial(false);
						}
						else
						{
							MessageManager.Instance.RequestPurchase( currentPlayer, otherPlayer, purchaseTileID );
							
							MonoBehaviourSingleton<SoundManager>.Instance.Play("TurnEnd");
							MessageManager.Instance.RequestEndTurn( currentPlayer );
						}
					});
				}
				else
				{
					if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring)
					{
						// Tutorial purchase with no tile restores the flag and returns without
						// deactivating, so the player can retry.
						purchase = true;
						return;
					}
					else
					{
						CommerceController.Instance.DontBuy();
					}
				}
			}
			else
			{
				PlayerShopController.Instance.DeactivateShop();
				
				MonoBehaviourSingleton<SoundManager>.Instance.Play("TurnEnd");
				MessageManager.Instance.RequestEndTurn( currentPlayer );
			}
		}
		else if (data.Data.GamePhase == GamePhase.Construction)
		{
			// The player is captured because currentPlayer may change before Confirm resolves.
			Guid player = currentPlayer;
			
			if (TileSlotController.Instance.CheckConfirm())
			{
				TileSlotController.Instance.Confirm().Done(() =>
				{
					if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Placement || MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring)
					{
						TutorialHelper.Instance.AdvanceTutorial( false );
					}
					else
					{
						_DDNetLibs.Db.LogWarning("END CONSTRUCTION");
						MonoBehaviourSingleton<SoundManager>.Instance.Play("TurnEnd");
						MessageManager.Instance.RequestEndTurn( player );
					}
				});
			}
		}

		// Runs even when construction is not confirmed, so the button must be activated again. A
		// request runs inside the click, and a next turn it has already activated keeps the button.
		if (!activated)
		{
			Deactivate();
		}
	}
	
	
	/// <summary>
	/// Remotes the buy.
	/// </summary>
	public void RemoteBuy()
	{
		purchase = false;
		// Before the requests, which may already activate the next turn.
		Deactivate();
		MessageManager.Instance.RequestPurchase( currentPlayer, otherPlayer, purchaseTileID );
		
		MonoBehaviourSingleton<SoundManager>.Instance.Play("TurnEnd");
		MessageManager.Instance.RequestEndTurn( currentPlayer );
	}
	
	
	/// <summary>
	/// Pulse this instance.
	/// </summary>
	/// <returns>The pulse.</returns>
	private IEnumerator Pulse()
	{
		float timer = 0;
		int direction = 1;
		float speed = 1.5f;
		float targetScale = 1.2f;
		
		while (Active)
		{
			timer += Time.deltaTime * direction * speed;
			
			transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, curve.Evaluate(timer));
			
			if (timer <= 0 && direction == -1 ||
				timer >= 1f && direction == 1)
			{
				direction *= -1;
			}
			
			yield return 0;
		}
		
		// Eases back toward normal size at normal speed; timer above 1 from the last pulse step
		// holds the curve's end value first.
		while (timer > 0)
		{
			timer -= Time.deltaTime;
			transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, curve.Evaluate(timer));			
			yield return 0;
		}
	}
}
