using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player panel for the local player: coin and score labels, tile pricing counters, flying coin
/// tokens and the shop purchase preview.
/// </summary>
public class CommerceController : zfMonoBehaviourSingleton<CommerceController>
{
	/// <summary>
	/// Serialized field references
	/// </summary>
	
		/// <summary>
		/// Player avatar image
		/// </summary>
		
		[SerializeField] private RawImage avatar;
	
		/// <summary>
		/// Active turn marker
		/// </summary>
		
		[SerializeField] private GameObject activemarker;
	
		/// <summary>
		/// Drag counter controllers for pricing controls
		/// </summary>
		
		[SerializeField] private DragCounterController[] pricingController;
	
		/// <summary>
		/// Coins text label
		/// </summary>
		
		[SerializeField] private Text coinLabel;
	
		/// <summary>
		/// Score text label
		/// </summary>
		
		[SerializeField] private Text scoreLabel;
	
		/// <summary>
		/// Coin visuals
		/// </summary>
		
		[SerializeField] private Image[] coinVisuals;
	
		/// <summary>
		/// Coin amounts at which each coin visual is shown
		/// </summary>
		
		[SerializeField] private int[] coinStages;
	
		/// <summary>
		/// Coin visual
		/// </summary>
		
		[SerializeField] private Transform coinVisual;
	
		/// <summary>
		/// Score visual
		/// </summary>
		
		[SerializeField] private Transform scoreVisual;
	
		/// <summary>
		/// Score FX visual
		/// </summary>
		
		[SerializeField] private Transform scoreFXVisual;
	
		/// <summary>
		/// Score FX
		/// </summary>
		
		[SerializeField] private Image scoreFX;
	
		/// <summary>
		/// Animation start position
		/// </summary>
		
		[SerializeField] private Transform animationStart;
	
		/// <summary>
		/// Animation control position
		/// </summary>
		
		[SerializeField] private Transform animationControl;
	
		/// <summary>
		/// Discard action token prefab
		/// </summary>
		
		[SerializeField] private GameObject discardToken;
	
		/// <summary>
		/// Player indicator
		/// </summary>
		
		[SerializeField] private Image playerIndicator;
	
		/// <summary>
		/// Player sprites
		/// </summary>
		
		[SerializeField] private Sprite[] playerIndicatorSprites;
	
		/// <summary>
		/// Player colors
		/// </summary>
		
		[SerializeField] private Color[] playerColor;
	
		/// <summary>
		/// Avatar frame
		/// </summary>
		
		[SerializeField] private Image avatarFrame;
	
		/// <summary>
		/// Player name frame
		/// </summary>
		
		[SerializeField] private Image playerFrame;
	
		/// <summary>
		/// Player purchase deny dialog
		/// </summary>
		
		[SerializeField] private zfUGUITweener dontBuyDialog;
	
	
	/// <summary>
	/// Private variables
	/// </summary>
	
		/// <summary>
		/// Current coins
		/// </summary>
		
		private int currentCoins;
	
		/// <summary>
		/// Available coins
		/// </summary>
		
		private int availableCoins;
	
		/// <summary>
		/// Last coins
		/// </summary>
		
		private int lastCoins;
	
		/// <summary>
		/// Current score
		/// </summary>
		
		private int currentScore;
	
		/// <summary>
		/// Player ID
		/// </summary>
		
		private Guid playerID;
	
		/// <summary>
		/// Animating flag
		/// </summary>
		
		private bool animating;
	
		/// <summary>
		/// Shop preview target
		/// </summary>
		
		[SerializeField] private Transform shopPreviewTarget;
	
		/// <summary>
		/// Shop preview token
		/// </summary>
		
		private GameObject shopPreviewToken;
	
		/// <summary>
		/// Price for shop preview
		/// </summary>
		
		private int previewPrice;
	
	
	/// <summary>
	/// Public variables
	/// </summary>
	
		/// <summary>
		/// Score flash gradient
		/// </summary>
		
		public Gradient scoreFlashGradient;
	
	
	/// <summary>
	/// Gets the coin visual.
	/// </summary>
	/// <returns>The coin visual.</returns>
	public Transform GetCoinVisual()
	{
		return coinVisual;
	}
	
	
	/// <summary>
	/// Gets the score visual.
	/// </summary>
	/// <returns>The score visual.</returns>
	public Transform GetScoreVisual()
	{
		return scoreVisual;
	}
	
	
	/// <summary>
	/// Gets the animation parent.
	/// </summary>
	/// <returns>The animation parent.</returns>
	public Transform GetAnimationParent()
	{
		return animationStart;
	}
	
	
	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear()
	{
		if (shopPreviewToken != null)
		{
			TrashMan.despawn( shopPreviewToken ) ;
			shopPreviewToken = null;
		}
		
		dontBuyDialog.StartTransition("Exit");
	}
	
	
	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name="player">Player.</param>
	public void UpdateData( ddNet.Logic.IXS.Model.Player player, bool setup = false )
	{
		currentCoins = player.Gold;
		availableCoins = currentCoins;
		currentScore = player.Score;
		
		if (setup)
		{
			ProfilePicsRepo.Instance.GetProfilePic(player.ImageUrl).Done(t =>
			{
				avatar.texture = t.Item2;
			});
			lastCoins = -1;
		}
		
		playerID = player.Id;
		
		SetupCoins(availableCoins);
		scoreLabel.text = player.Score + "";
		
		GameData<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics> data = GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>.Instance.GetCurrentGameData();
		
		for (int i = 0; i < data.Data.PlayerGuidsSorted.Count; i++)
		{
			if (data.Data.PlayerGuidsSorted[i] == playerID)
			{
				playerIndicator.sprite = playerIndicatorSprites[i];
				avatarFrame.color = playerColor[i];
				playerFrame.color = playerColor[i];
			}
		}
	}


	public Promises.Promise Hide()
	{
		var deferred = new Promises.Deferred();
		for (int i = 0; i < pricingController.Length; i++)
		{
			pricingController[i].Show(false, false).Done(() =>
			{
				deferred.Resolve();
			});
		}
		return deferred.Promise();
	}
	
	
	public Promises.Promise Discard()
	{
		var deferred = new Promises.Deferred();
		bool done = false;
		for (int i = 0; i < pricingController.Length; i++)
		{
			if (pricingController[i].CurrentCount <= 0)
			{
				done = true;
				
				pricingController[i].Show(false, false).Done(() =>
				{
					deferred.Resolve();
				});
			}
		}
		
		if (!done)
		{
			deferred.Resolve();
		}
		
		return deferred.Promise();
	}


	public Promises.Promise ShowPricingControls( )
	{
		var deferred = new Promises.Deferred();
		// Pricing starts by reserving 2 coins, since slot 0 may go to 0 and every other slot
		// starts at 1; e.g. 10 coins shows 8 available.
		availableCoins = currentCoins - 2;
		
		for (int i = 0; i < pricingController.Length; i++)
		{
			int minimumCount = i == 0 ? 0 : 1;
			pricingController[i].SetInteractive(true);
			// Each counter may climb to currentCoins - 1; UpdatePricing later trims any total that
			// overspends.
			pricingController[i].Setup(i, this, minimumCount, currentCoins - 1, TileSlotController.Instance.GetTileId(i));
			
			// Only the first counter's show animation resolves the promise, so callers wait on
			// slot 0 alone.
			if (i == 0)
			{
				pricingController[i].Show(true, true, i).Done(() =>
				{
					deferred.Resolve();
				});
			}
			else
			{
				pricingController[i].Show(true, true, i);
			}
		}
		
		SetupCoins(availableCoins);
		return deferred.Promise();
	}
	
	
	public Promises.Promise ShowPricingDisplay( List<int> prices, bool instantUpdate )
	{
		var deferred = new Promises.Deferred();
		
		for (int i = 0; i < pricingController.Length; i++)
		{
			// With instantUpdate, a price of 0 or less hides that slot rather than showing it as a
			// read-only counter.
			if (instantUpdate && prices[i] <= 0)
			{
				pricingController[i].Show(false, false);
			}
			else
			{
				pricingController[i].SetInteractive(false);
				// Read-only display passes the price as the minimum and 99 as the maximum.
				pricingController[i].Setup(i, this, prices[i], 99, TileSlotController.Instance.GetTileId(i));
			
				pricingController[i].Show(true, false).Done(() =>
				{
					deferred.Resolve();
				});
			}
		}
		
		return deferred.Promise();
	}
	
	
	public void DisablePricings()
	{
		for (int i = 0; i < pricingController.Length; i++)
		{
			pricingController[i].SetInteractive(false);
		}
	}
	
	
	/// <summary>
	/// Rebalances counters after the one at index changes: exactly one slot must stay at zero, and
	/// the total may not exceed currentCoins.
	/// </summary>
	public void UpdatePricing( int index )
	{
		int zeroNumber = 0;
		
		for (int i = 0; i < pricingController.Length; i++)
		{
			if (pricingController[i].CurrentCount == 0)
			{
				zeroNumber++;
			}
		}
		
		// No zero left: the lowest other counter is set to zero, e.g. prices 3,1,2 after raising
		// slot 0 become 3,0,2.
		if (zeroNumber == 0)
		{
			int lowest = 99;
			int lowestId = 99;
			for (int i = 0; i < pricingController.Length; i++)
			{
				if (i != index && pricingController[i].CurrentCount < lowest)
				{
					lowest = pricingController[i].CurrentCount;
					lowestId = i;
				}
			}
			// lowestId stays 99 if no other counter is below 99, which would index past the array.
			pricingController[lowestId].ChangeCount(lowest * -1, false);
		}
		else if (zeroNumber > 1)
		{
			for (int i = 0; i < pricingController.Length; i++)
			{
				if (i != index && pricingController[i].CurrentCount == 0)
				{
					pricingController[i].ChangeCount(1, false);
				}
			}
		}

		availableCoins = currentCoins;
		
		for (int i = 0; i < pricingController.Length; i++)
		{
			availableCoins -= pricingController[i].CurrentCount;
		}
		
		// Overspend is cut by at most one coin per nonzero other slot in a single pass, so a large
		// deficit can remain negative.
		if (availableCoins < 0)
		{
			for (int i = 0; i < pricingController.Length; i++)
			{
				if (i != index && pricingController[i].CurrentCount != 0)
				{
					pricingController[i].ChangeCount(-1, false);
					availableCoins++;
				}
			}
		}
		
		for (int i = 0; i < pricingController.Length; i++)
		{
			// A zero change makes every counter refresh against the totals set above.
			pricingController[i].ChangeCount(0, false);
		}
		
		SetupCoins(availableCoins);
	}


	public void ConfirmPricing()
	{
		List<int> prices = new List<int>();
		
		for (int i = 0; i < pricingController.Length; i++)
		{
			// An unpriced slot is sent to the server as -1, not 0.
			if (pricingController[i].CurrentCount == 0)
			{
				prices.Add(-1);
			}
			else
			{
				prices.Add(pricingController[i].CurrentCount);
			}
			
			pricingController[i].SetInteractive(false);	
		}
		
		MessageManager.Instance.RequestSetPrice( playerID, prices );
		
		// Coins shown after pricing become the balance the later shop and AddCoins steps work
		// from.
		currentCoins = availableCoins;
	}
	
	
	/// <summary>
	/// Setups the coins.
	/// </summary>
	/// <param name="coins">Coins.</param>
	public void SetupCoins(int coins)
	{
		// Skips label, info panel and tween when the value is unchanged; lastCoins = -1 in setup
		// forces the first update.
		if (coins != lastCoins)
		{
			Vector3 targetPos = coins > lastCoins ? coinVisual.localPosition + Vector3.up * 10f : coinVisual.localPosition + Vector3.up * -10f;
				
			coinLabel.text = coins + "";
			TurnOrderController.Instance.GetPlayerInfo (MainGameScreenManager.Instance.ActiveLocalPlayer).Purchase( coins, 0 );
			
			// One punch tween at a time; while it runs, later changes update the label but do not
			// animate.
			if (!animating)
			{
				animating = true;
				Go.to(coinVisual, 0.5f, new GoTweenConfig().localPosition(targetPos).setEaseType(GoEaseType.Punch).onComplete(x => animating = false));
			}
			
			for (int i = 0; i < coinStages.Length; i++)
			{
				// coinStages and coinVisuals are read by the same index and must be at least as
				// long as coinStages.
				coinVisuals[i].enabled = coins >= coinStages[i];
			}
			
			lastCoins = coins;
		}
		
		// Tutorial 2, step 12 moves on only when prices are exactly 2, 2 and unpriced, so at least
		// three counters must exist.
		if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring &&
			MainGameScreenManager.instance.TutorialStep == 12)
		{
			List<int> prices = new List<int>();
			
			for (int i = 0; i < pricingController.Length; i++)
			{
				if (pricingController[i].CurrentCount == 0)
				{
					prices.Add(-1);
				}
				else
				{
					prices.Add(pricingController[i].CurrentCount);
				}
			}
			
			if (prices[0] == 2 && prices[1] == 2 && prices[2] == -1)
			{
				TutorialHelper.Instance.AdvanceTutorial(false);
			}
		}
	}
	
	
	/// <summary>
	/// Setups the score.
	/// </summary>
	/// <param name="score">Score.</param>
	public void SetupScore(int score)
	{
		scoreLabel.text = score + "";
		
		// Shares the animating flag with the coin tween, so a score change during a coin punch
		// gets no effect.
		if (!animating)
		{
			animating = true;
			
			Vector3 targetPos = scoreVisual.localPosition + Vector3.up * 10f;
				
			Go.to(scoreFXVisual, 0.5f, new GoTweenConfig().scale(2f).setEaseType(GoEaseType.Punch));
			StartCoroutine(ScoreFlashFx());
			Go.to(scoreVisual, 0.5f, new GoTweenConfig().localPosition(targetPos).setEaseType(GoEaseType.Punch).onComplete(x => animating = false));
		}
	}
	
	
	/// <summary>
	/// Scores the flash fx.
	/// </summary>
	/// <returns>The flash fx.</returns>
	private IEnumerator ScoreFlashFx()
	{
		float timer = 0;
		float minScale = 0.71f;
		float maxScale = 4f;
		
		// Time runs at double speed, so the flash lasts about half a second before resetting to
		// the gradient start.
		while (timer < 1f)
		{
			timer += Time.deltaTime * 2f;
			
			scoreFX.color = scoreFlashGradient.Evaluate(timer); 
			scoreFX.transform.localScale = Vector3.Lerp(Vector3.one * minScale, Vector3.one * maxScale, timer);
			
			yield return 0;
		}
		
		scoreFX.color = scoreFlashGradient.Evaluate(0); 
		scoreFX.transform.localScale = Vector3.one * minScale;
	}

	
	/// <summary>
	/// Shows the shop preview.
	/// </summary>
	/// <param name="price">Price.</param>
	/// <returns>The shop preview.</returns>
	public Promises.Promise ShowShopPreview( int price)
	{
		var deferred = new Promises.Deferred();
		previewPrice = price;
		shopPreviewToken = TrashMan.spawn( Prefabholder.Instance.GetGoldToken(), Vector3.zero, Quaternion.identity );
		shopPreviewToken.transform.SetParent( shopPreviewTarget );
		shopPreviewToken.transform.localScale = Vector3.one;
		shopPreviewToken.transform.position = animationStart.position;
		
		Text label = shopPreviewToken.GetComponentInChildren<Text>();
		label.text = price + "";
		
		// The preview price is deducted from the shown coins only; currentCoins is changed later
		// in GetShopPreview.
		SetupCoins(lastCoins - price);
		
		// Resolves once the token reaches the target, before the follow-up punch scale ends.
		Transform token = shopPreviewToken.transform;
		Go.to(token, 0.125f, new GoTweenConfig().scale( 0.75f ).position(shopPreviewTarget.position).onComplete( x => 
		{
			Go.to(token, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale( 0.85f ).setEaseType(GoEaseType.Punch));
			deferred.Resolve();
		}));
		
		return deferred.Promise();
	}


	/// <summary>
	/// Hides the shop preview.
	/// </summary>
	/// <returns>The shop preview.</returns>
	public Promises.Promise HideShopPreview()
	{
		var deferred = new Promises.Deferred();
		
		// Both branches resolve at once; only a live token restores the displayed coins and is
		// returned to the pool.
		if (shopPreviewToken == null)
		{
			deferred.Resolve();
		}
		else
		{
			deferred.Resolve();
			SetupCoins(lastCoins + previewPrice);
			TrashMan.despawn( shopPreviewToken );
			shopPreviewToken = null;
		}

		return deferred.Promise();
	}
	
	
	/// <summary>
	/// Gets the shop preview.
	/// </summary>
	/// <returns>The shop preview.</returns>
	public GameObject GetShopPreview()
	{
		// Commits the previewed price to currentCoins; calling this twice deducts it twice.
		currentCoins -= previewPrice;
		SetupCoins(currentCoins);
		return shopPreviewToken;
	}
	
	
	/// <summary>
	/// Gets the shop token.
	/// </summary>
	/// <returns>The shop token.</returns>
	/// <param name="shopTarget">Shop target.</param>
	/// <param name="price">Price.</param>
	public GameObject GetShopToken( Transform shopTarget, int price )
	{
		GameObject token = TrashMan.spawn( Prefabholder.Instance.GetGoldToken(), Vector3.zero, Quaternion.identity );
		token.transform.SetParent( animationStart );
		token.transform.localScale = Vector3.one * 0.38f;
		token.transform.position = shopTarget.position;
		
		Text label = token.GetComponentInChildren<Text>();
		label.text = price + "";
		
		return token;
	}
	
	
	/// <summary>
	/// Gets the pricing coin.
	/// </summary>
	/// <returns>The pricing coin.</returns>
	/// <param name="tileId">Tile identifier.</param>
	public GameObject GetPricingCoin( int tileId )
	{
		// Converts a tile id to the slot index that selects the pricing counter.
		int tileIndex = TileSlotController.Instance.GetSlotIndex(tileId);
		return pricingController[tileIndex].GetShopToken();
	}
	
	
	/// <summary>
	/// Activates the pricing.
	/// </summary>
	/// <returns>The pricing.</returns>
	public Promises.Promise ActivatePricing( Transform target, bool discard, float delay )
	{
		var deferred = new Promises.Deferred();
		
		// Token spawns after delay and flies along a curve to the target's anchor via a fixed
		// control point; the promise resolves on arrival and the token is despawned one duration
		// later.
		Run.After(delay, () =>
		{
			GameObject token = TrashMan.spawn( discard ? discardToken : Prefabholder.Instance.GetGoldToken(), Vector3.zero, Quaternion.identity );
			token.transform.SetParent( target );
			token.transform.localScale = Vector3.one;
			token.transform.position = animationStart.position;
			float duration = ParameterHolder.Instance.GUIMovementDuration;
			
			StartCoroutine( Animate(token, Vector2.zero, new Vector2( -67f, 142f), duration) );
			Go.to(token.transform, duration, new GoTweenConfig().scale( 0.6f ));
			
			Run.After(duration, () =>
			{
				deferred.Resolve();
				Run.After(duration, () =>
				{
					TrashMan.despawn( token );
				});
			});
		});
		
		return deferred.Promise();
	}
	
	
	/// <summary>
	/// Adds the coins.
	/// </summary>
	/// <param name="gold">Gold.</param>
	public void AddCoins( int gold )
	{
		currentCoins += gold;
		SetupCoins(currentCoins);
	}
	
	
	/// <summary>
	/// Adds the score.
	/// </summary>
	/// <param name="score">Score.</param>
	public void AddScore( int score )
	{
		currentScore += score;
		SetupScore(currentScore);
	}
	
	
	/// <summary>
	/// Animate the specified token from start to target. Using precomputed anchored positions
	/// </summary>
	/// <param name="token">Token.</param>
	/// <param name="target">Target.</param>
	/// <param name="duration">Duration.</param>
	private IEnumerator Animate( GameObject token, Vector2 target, Vector2 control, float duration )
	{
		float timer = 0;
		Vector2 start = token.GetComponent<RectTransform>().anchoredPosition;
		
		while (timer < 1f)
		{
			// timer can overshoot 1 on the last frame, so the final position may lie slightly past
			// the target.
			timer += Time.deltaTime * (1f/duration);
			token.GetComponent<RectTransform>().anchoredPosition = LerpBezierPosition( start, target, control, timer );
			yield return 0;
		}
	}
	
	
	/// <summary>
	/// Animate the specified token from start to target.
	/// </summary>
	/// <param name="token">Token.</param>
	/// <param name="target">Target.</param>
	/// <param name="duration">Duration.</param>
	private IEnumerator Animate( GameObject token, Vector3 target, Vector3 control, float duration )
	{
		float timer = 0;
		Vector3 start = token.transform.position;
		
		while (timer < 1f)
		{
			timer += Time.deltaTime * (1f/duration);
			token.transform.position = LerpBezierPosition( start, target, control, timer );
			yield return 0;
		}
	}
	
	
	/// <summary>
	/// Lerps the Bezier position.
	/// </summary>
	/// <returns>The Bezier position.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="control">Control.</param>
	/// <param name="t">T.</param>
	Vector3 LerpBezierPosition (Vector3 start, Vector3 end, Vector3 control, float t)
	{
		// Quadratic Bezier by nested lerps: t = 0.5 gives a quarter start, half control and a
		// quarter end.
		Vector3 p1 = Vector3.Lerp (start, control, t);
		Vector3 p2 = Vector3.Lerp (control, end, t);
		Vector3 c = Vector3.Lerp (p1, p2, t);
		return c;
	}
	
	/// <summary>
	/// Lerps the bezier position.
	/// </summary>
	/// <returns>The bezier position.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="control">Control.</param>
	/// <param name="t">T.</param>
	Vector2 LerpBezierPosition (Vector2 start, Vector2 end, Vector2 control, float t)
	{
		Vector2 p1 = Vector2.Lerp (start, control, t);
		Vector2 p2 = Vector2.Lerp (control, end, t);
		Vector2 c = Vector2.Lerp (p1, p2, t);
		return c;
	}
	
	
	/// <summary>
	/// Dont buy this instance.
	/// </summary>
	public void DontBuy()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Play("MenuPull");
		dontBuyDialog.StartTransition("Enter");
	}
	
	
	/// <summary>
	/// Dont buys the confirm.
	/// </summary>
	public void DontBuyConfirm()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
		MonoBehaviourSingleton<SoundManager>.Instance.Play("MenuPull");
		dontBuyDialog.StartTransition("Exit");
		zfMonoBehaviourSingleton<EndTurnButton>.Instance.RemoteBuy();
	}
	
	
	/// <summary>
	/// Dont buys the cancel.
	/// </summary>
	public void DontBuyCancel()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
		MonoBehaviourSingleton<SoundManager>.Instance.Play("MenuPull");
		dontBuyDialog.StartTransition("Exit");
		// Cancelling the dialog rearms the purchase state with no seller and tile -1, so the next
		// end turn shows the dialog again.
		zfMonoBehaviourSingleton<EndTurnButton>.Instance.ActivatePurchase( MainGameScreenManager.Instance.ActiveLocalPlayer, Guid.Empty, -1 );
	}
	
	
	/// <summary>
	/// Sets the active marker.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetActiveMarker(bool active)
	{
		activemarker.SetActive(active);
	}
}
