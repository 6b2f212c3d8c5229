/*
 * Plays an intro of three logos over a background, each fade being a Go tween on a float property
 * whose update callback copies the value into a CanvasGroup alpha. After a wait, the first logo
 * fades out and the second fades in. After a second wait, the background and second logo fade out
 * together while the product logo fades in. Skipped finishes the running tweens and cuts a pending
 * wait short by running the stored next step, and SkipAll makes every later step skip itself too.
 * Once the product logo is in, ContinueClicked fades it out, plays a side-bar exit queue and hands
 * off to AfterStartAction or FullyLoaded.
 */
using System;
using System.Linq;
using ddNet.Logic.IXS.Model;
using ddNet.BaseLogic.BaseModel;

public abstract class IntroManagerBase<T, Q, R> : zfMonoBehaviourSingleton<IntroManagerBase<T, Q, R>>
	where R : IGameStatistics
	where Q : ddNet.BaseLogic.BaseModel.IBasePlayer<Q, R>
	where T : IBaseGame<T, Q, R>

{

	[UnityEngine.SerializeField] UnityEngine.CanvasGroup Background;
	[UnityEngine.SerializeField] UnityEngine.CanvasGroup DigiLogo;
	[UnityEngine.SerializeField] UnityEngine.CanvasGroup LookoutLogo;
	[UnityEngine.SerializeField] protected UnityEngine.CanvasGroup ProductLogo;
	[UnityEngine.SerializeField] protected float TransitionTime;
	[UnityEngine.SerializeField] float WaitTime;
	[UnityEngine.HideInInspector]
	public bool acceptcontinue = false;
	#region LERP TO CLEAR PARAMETERS
	/// <summary>
	/// Tweens reach these properties by name, so the strings given to floatProp must match these
	/// property names exactly.
	/// </summary>
	public float digialpha { get; set; }
	public float lookoutalpha { get; set; }
	public float backgroundalpha { get; set; }
	public float logoalpha { get; set; }
	#endregion
	/// <summary>
	/// Holds the tween Skipped should finish, and is reassigned as each fade starts; currentTween2
	/// covers the second-logo fade that runs alongside the background fade.
	/// </summary>
	GoTween currentTween;
	private GoTween currentTween2;
	/// <summary>
	/// Set by Skipped so that the next wait is bypassed, and cleared once that wait has been
	/// skipped, so one skip removes one wait.
	/// </summary>
	bool skipped = false;
	private Run waitRun;
	/// <summary>
	/// The step a pending wait would run; it is assigned together with waitRun, so Skipped can run
	/// it at once after aborting the wait.
	/// </summary>
	private Action nextAction;
	protected bool skipAll = false;
	public Action AfterStartAction;

	protected virtual void Start()
	{
		// Hides the menu mask while the intro plays; ContinueClicked shows it again.
		zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.MenuMask.SetActive(false);

		Action aftersecondwait = () =>
		{
			//fade out
			backgroundalpha = 1f;
			// This fade and the second-logo fade run at the same time, which is why two tween
			// fields are needed for Skipped to finish both.
			currentTween = Go.to(this, this.TransitionTime, new GoTweenConfig()
							.floatProp("backgroundalpha", 0f)
							.onUpdate(btween =>
							{
								this.Background.alpha = backgroundalpha;
							})
							.onComplete((btween) =>
							{
								this.Background.gameObject.SetActive(false);
							}));

			//fade out							
			currentTween2 = Go.to(this, this.TransitionTime, new GoTweenConfig()
						.floatProp("lookoutalpha", 0f)						
						.onUpdate(tween2 =>
						{
							this.LookoutLogo.alpha = lookoutalpha;
						})						
						.onComplete((tween2) =>
						{
							// The product logo is switched on at zero alpha before it fades in, so
							// it does not appear at full strength for a frame.
							this.LookoutLogo.gameObject.SetActive(false);
							this.ProductLogo.gameObject.SetActive(true);
							this.ProductLogo.alpha = 0;
							//fade in							
							currentTween = Go.to(this, this.TransitionTime, new GoTweenConfig()
										.floatProp("logoalpha", 1f)										
										.onUpdate(goTween2 =>
										{
											this.ProductLogo.alpha = logoalpha;
										})
										.onComplete((goTween2) =>
										{
											// From here a click continues instead of skipping, and
											// AutoMatchMake or skipAll continue without waiting
											// for a click.
											acceptcontinue = true;
											OnLoadComplete();
											if (zfMonoBehaviourSingleton<MenuScreenManagerBase<T, Q, R>>.Instance.AutoMatchMake || skipAll)
												ContinueClicked();
										}));

							//skip the lookout logo
							if (skipAll)
								Skipped();
						}));

			//skip the lookout logo
			if (skipAll)
				Skipped();
		};

		Action afterfirstwait = () =>
		{
			//fade out
			digialpha = 1f;
			currentTween = Go.to(this, this.TransitionTime, new GoTweenConfig()
							.floatProp("digialpha", 0f)							
							.onUpdate(tween =>
							{
								this.DigiLogo.alpha = digialpha;
							})						
							.onComplete((tween) =>
							{
								this.DigiLogo.gameObject.SetActive(false);
								this.LookoutLogo.gameObject.SetActive(true);
								this.LookoutLogo.alpha = 0;
								//fade in					
								currentTween = Go.to(this, this.TransitionTime, new GoTweenConfig()
											.floatProp("lookoutalpha", 1f)											
											.onUpdate(goTween =>
											{
												this.LookoutLogo.alpha = lookoutalpha;
											})										
											.onComplete((goTween) =>
											{
												// If a skip came during the fades, the wait is
												// bypassed and the flag is cleared; otherwise the
												// next step is stored and scheduled after WaitTime.
												if (!skipped && !skipAll)
												{
													nextAction = aftersecondwait;
													waitRun = Run.After(WaitTime, () => aftersecondwait.Invoke());
												}
												else
												{													
													this.skipped = false;
													aftersecondwait();
												}				
											}));

								//skip the first logo
								if (skipAll)
									Skipped();
							}));

			//skip the first logo
			if (skipAll)
				Skipped();
		};

		// The first wait follows the same rule as the second: a pending skip or skipAll runs the
		// first step at once.
		if (!skipped && !skipAll)
		{
			nextAction = afterfirstwait;
			waitRun = Run.After(WaitTime, () => afterfirstwait.Invoke());
		}
		else
		{
			this.skipped = false;
			afterfirstwait();
		}



	}

	protected virtual void OnLoadComplete()
	{
	}

	public virtual void ContinueClicked()
	{
		// A click before the product logo has fully appeared acts as a skip.
		if (acceptcontinue)
		{
			zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.MenuMask.SetActive(true);

			Go.to(this, this.TransitionTime, new GoTweenConfig()
										.floatProp("logoalpha", 0f)
										.onUpdate(abstractGoTween =>
										{
											this.ProductLogo.alpha = logoalpha;
										})
										.onComplete((abstractGoTween) =>
										{
											ProductLogo.gameObject.SetActive(false);
											// The X variant is used only when the screen is wider
											// than 1.8, such as 2160 by 1080 giving 2.0, the queue
											// exists and the prefix is "txm".
											if (UnityEngine.Camera.main.aspect > 1.8f && zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Queues.Any(queue => queue.Name == "ExitSideBarsX") && zfMonoBehaviourSingleton<ParameterHolder>.instance.Prefix == "txm")
											{
												zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ExitSideBarsX", () =>
												{
													foreach (UnityEngine.UI.Image image in zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.SideBarsImages)
													{
														// Each side-bar image tweens to white at 75 percent
														// opacity over half a second.
														Go.to(image, 0.5f, new GoTweenConfig().colorProp("color", new UnityEngine.Color(1f, 1f, 1f, 0.75f)));
													}
													// When set, AfterStartAction takes the place of the
													// FullyLoaded call.
													if (AfterStartAction == null)
														zfMonoBehaviourSingleton<MenuScreenManagerBase<T, Q, R>>.Instance.FullyLoaded(true);
													else
														AfterStartAction();
												});
											}
											else
											{
												zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ExitSideBars", () =>
												{
													foreach (UnityEngine.UI.Image image in zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.SideBarsImages)
													{
														Go.to(image, 0.5f, new GoTweenConfig().colorProp("color", new UnityEngine.Color(1f, 1f, 1f, 0.75f)));
													}
													if (AfterStartAction == null)
														zfMonoBehaviourSingleton<MenuScreenManagerBase<T, Q, R>>.Instance.FullyLoaded(true);
													else
														AfterStartAction();
												});
											}

										}));
		}
		else
			Skipped();
	}

	public void Skipped()
	{
		if (currentTween != null)
		{
			// Completing the tween jumps it to its end value, and the field is cleared so that a
			// later Skipped does not complete it again.
			currentTween.complete();
			currentTween = null;
		}
		if (currentTween2 != null)
		{
			currentTween2.complete();
			currentTween2 = null;
		}
		// Only a wait that is still pending is aborted, and its step then runs right away.
		if (waitRun != null && !waitRun.isDone)
		{
			waitRun.Abort();
			waitRun = null;
			nextAction();
		}
		skipped = true;
	}

	public void SkipAll()
	{
		// The flag is set before Skipped so that each step it triggers also skips itself.
		skipAll = true;
		Skipped();
	}
}
