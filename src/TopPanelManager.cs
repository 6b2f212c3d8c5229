/*
 * Drives the top bar of the game screen from a GameState field. Every frame, Update refreshes the
 * turn timer and the victory button while a multiplayer game runs. Escape opens a confirmation
 * through YesNoActionPanelManager that leads back to the menu or quits the application.
 * ChangeState shows or hides the timer, the victory button and the skip button for each state,
 * while other callers set the message, matchmaking and connectivity indicators directly.
 * SetVictoryState keeps VictoryShowing in step with the button, so the per-frame refresh only
 * starts transitions on a change.
 */
using Assets.__ddNetVNext.Identity.IdentityManager;
using System;
using System.Linq;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.Logic.IXS.Model;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using IXSGameHolder = GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>;

public class TopPanelManager : zfMonoBehaviourSingleton<TopPanelManager> {

    /// <summary>
    /// Starts in InMenu, so UpdateData does nothing until State becomes InGame.
    /// </summary>
    public GameState State = GameState.InMenu;

    [SerializeField]
    protected Text timer;

    [SerializeField]
    private Image messageImage;
    [SerializeField]
    public Image fastQueueIndicator;
    [SerializeField]
    private Image matchmakerImage;
    [SerializeField]
    private Image connectivityImage;
    [SerializeField]
    private Animator connectivityAnimator;
    [SerializeField]
    private GameObject VictoryButton;
    [SerializeField]
    private GameObject SkipButton;

    protected bool inMatchmaking;

    private bool VictoryShowing = false;
    private bool isShuttingDown = false;
    /// <summary>
    /// Set for 120 time units by VictoryClicked; while it is true, the out-of-time branch of
    /// UpdateData does not show the victory button.
    /// </summary>
    public bool HideVictory = false;


	private void Update () {
	    UpdateData();

	    if (Input.GetKeyDown(KeyCode.Escape))
	    {
	        BackPressed();
	    }
	}

    /// <summary>
    /// Every listed state asks for confirmation: only InMenu offers to quit, and the rest ask to
    /// return to the menu. The no callbacks are empty lambdas because the panel invokes whichever
    /// callback is chosen. A state not listed opens no dialog.
    /// </summary>
    protected void BackPressed()
    {
        switch (State)
        {
            case GameState.InGame:
                zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("Really Menu"), () =>
                {
                    zfMonoBehaviourSingleton<MessageManager>.Instance.RequestBackToMenu();
                }, () =>
                {
                });
                break;
            case GameState.InMenu:
                zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("Really quit"), () =>
                {
                    Application.Quit();
                }, () =>
                {
                });
                break;
            case GameState.GameEnded:
                zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("Really Menu"), () =>
                {
                    zfMonoBehaviourSingleton<MessageManager>.Instance.RequestBackToMenu();
                }, () =>
                {
                });
                break;
            case GameState.Calculation:
            case GameState.Skip:
                zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("Really Menu"), () =>
                {
                    zfMonoBehaviourSingleton<MessageManager>.Instance.RequestBackToMenu();
                }, () =>
                {
                });
                break;
        }
    }

	protected void UpdateData()
	{
        
	    // Only the InGame state is handled; in any other state the timer and victory button keep
	    // whatever ChangeState set.
	    if(State == GameState.InGame)
	    {
            // An empty current game id switches the bar to InMenu and ends the refresh for this
            // frame.
            if (zfMonoBehaviourSingleton<IXSGameHolder>._.CurrentGameGuid == Guid.Empty)
	        {
	            ChangeState(GameState.InMenu);
	            return;
	        }
	        if (zfMonoBehaviourSingleton<IXSGameHolder>.Instance.Games.ContainsKey(zfMonoBehaviourSingleton<IXSGameHolder>._.CurrentGameGuid))
	        {
	            // Timers apply only to the two multiplayer game types, and only while the main
	            // game screen is not reloading; other cases fall through to the clearing code at
	            // the end.
	            if (zfMonoBehaviourSingleton<IXSGameHolder>.Instance.Games[zfMonoBehaviourSingleton<IXSGameHolder>._.CurrentGameGuid].Data.MetaGameInfos.GameType == GameType.MultiplayerMatch || zfMonoBehaviourSingleton<IXSGameHolder>.Instance.Games[zfMonoBehaviourSingleton<IXSGameHolder>._.CurrentGameGuid].Data.MetaGameInfos.GameType == GameType.MultiplayerDuestMatch)
	            {

	                if(!zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading)
	                {
	                    var game = zfMonoBehaviourSingleton<IXSGameHolder>.Instance.Games[zfMonoBehaviourSingleton<IXSGameHolder>._.CurrentGameGuid];
	                    Guid playerToCheckTime;
	                    // The timer follows the local player whenever the game awaits their input.
	                    // Otherwise it follows the awaited player with the earliest due time: with
	                    // two opponents due in 5 and 2 minutes, the 2-minute one is shown, and on
	                    // a tie the first in the list wins.
	                    if (game.Data.AwaitingInputFromPlayers.Contains(zfMonoBehaviourSingleton<ddNetIdentityManagervNext>.Instance.ddNetId))
	                    {
	                        playerToCheckTime = zfMonoBehaviourSingleton<ddNetIdentityManagervNext>.Instance.ddNetId;
	                    }
	                    else
	                    {
	                        DateTime latest = DateTime.MaxValue;
	                        // With nobody awaited there is no due time to show, so the timer is
	                        // cleared and the victory button hidden.
	                        if (game.Data.AwaitingInputFromPlayers.Count == 0)
	                        {
	                            SetVictoryState(false);
	                            timer.text = string.Empty;
	                            return;
	                        }
	                        playerToCheckTime = game.Data.AwaitingInputFromPlayers[0];
	                        foreach (var id in game.Data.AwaitingInputFromPlayers)
	                        {
	                            if (game.Data.MetaGameInfos.PlayerDueTimes[id] < latest)
	                            {
	                                playerToCheckTime = id;
	                                latest = game.Data.MetaGameInfos.PlayerDueTimes[id];
	                            }
	                        }
	                    }

	                    // Due times are converted to UTC and compared with the server clock. A
	                    // positive difference is time left, and a negative one means the chosen
	                    // player is overdue.
	                    var timeDiff = game.Data.MetaGameInfos.PlayerDueTimes[playerToCheckTime].ToUniversalTime() - zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time;


	                    // Yellow marks that the local player is the one expected to act; green
	                    // marks that the game waits on someone else.
	                    if(zfMonoBehaviourSingleton<IXSGameHolder>.Instance.GetCurrentGameData().Data.AwaitingInputFromPlayers.Contains(zfMonoBehaviourSingleton<ddNetIdentityManagervNext>.Instance.ddNetId))
	                    {
	                        timer.color = Color.yellow;
	                    }
	                    else
	                    {
	                        timer.color = Color.green;
	                    }



	                    if (timeDiff.TotalMilliseconds < 0)
	                    {
	                        timer.text = ScriptLocalization.Get("Out of Time");
            
	                        var currentGame = zfMonoBehaviourSingleton<IXSGameHolder>.Instance.Games[zfMonoBehaviourSingleton<IXSGameHolder>._.CurrentGameGuid];
	                        // The victory button appears only when all of these hold: the overdue
	                        // player is someone other than the local player, the screen is not
	                        // reloading, the game has not ended, and a recent victory click has
	                        // not set HideVictory.
	                        if (!currentGame.Data.AwaitingInputFromPlayers.Contains(zfMonoBehaviourSingleton<ddNetIdentityManagervNext>.Instance.ddNetId) && !zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading && !currentGame.Data.MetaGameInfos.GameEnded && !HideVictory)
	                        {
	                            SetVictoryState(true);
	                        }
	                    }
	                    else
	                    {
	                        // A NextTurnDueTime of DateTime.MaxValue is treated as no running turn
	                        // clock, so the timer is blanked.
	                        if(zfMonoBehaviourSingleton<IXSGameHolder>.Instance.Games[zfMonoBehaviourSingleton<IXSGameHolder>._.CurrentGameGuid].Data.MetaGameInfos.NextTurnDueTime == DateTime.MaxValue)
	                        {
	                            SetVictoryState(false);
	                            timer.text = string.Empty;
	                        }
	                        else
	                        {
	                            // Hours are total hours, not the hour component, so a difference
	                            // of 27 h 4 min 9 s shows as "27:04:09" instead of wrapping at a
	                            // day.
	                            timer.text = ((int)timeDiff.TotalHours).ToString("00") + ":" + timeDiff.Minutes.ToString("00") + ":" + timeDiff.Seconds.ToString("00");
	                            SetVictoryState(false);
	                        }
	                    }
	                    return;
	                }

                    
	            }
	        }
	        // Reached for non-multiplayer games, while reloading, or when the current game is not
	        // in Games; a tutorial keeps the text set through SetTutorialState.
	        if (!zfMonoBehaviourSingleton<IXSGameHolder>.Instance.Games.ContainsKey(zfMonoBehaviourSingleton<IXSGameHolder>.Instance.CurrentGameGuid) || zfMonoBehaviourSingleton<IXSGameHolder>.Instance.Games[zfMonoBehaviourSingleton<IXSGameHolder>._.CurrentGameGuid].Data.MetaGameInfos.GameType != GameType.Tutorial)
	        {
	            timer.text = string.Empty;
	            SetVictoryState(false);
	        }
        }
	}

    protected void SetVictoryState(bool show)
    {
        // UpdateData calls this every frame, so the early return keeps the button from restarting
        // its Enter or Exit transition each time.
        if (VictoryShowing == show)
            return;

        VictoryShowing = show;

        if(show)
        {
            VictoryButton.GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        else
        {
            VictoryButton.GetComponent<zfUGUITweener>().StartTransition("Exit");
        }
        
    }

    /// <summary>
    /// Unlike SetVictoryState, nothing is remembered here, so each call restarts the transition.
    /// </summary>
    private void SetSkipState(bool show)
    {
        if (show)
        {
            SkipButton.GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        else
        {
            SkipButton.GetComponent<zfUGUITweener>().StartTransition("Exit");
        }
    }

    public void SetTutorialState(string state)
    {
        timer.text = state;
    }

    public void ChangeState(GameState newState)
    {
        // State is assigned before the switch, so even the early return for Calculation leaves the
        // new state stored.
        var oldState = State;
        State = newState;
        switch(State)
        {
            case GameState.InGame:
                 {
                    timer.gameObject.SetActive(true);
                    SetSkipState(false);
                 }
                break;
            case GameState.InMenu:
                {
                    timer.gameObject.SetActive(false);
                    SetVictoryState(false);
                    SetSkipState(false);
                    
                }
                break;
            case GameState.GameEnded:
                {
                        timer.gameObject.SetActive(false);
                        SetVictoryState(false);
                        SetSkipState(false);
                }
                break;
            case GameState.Calculation:
                // Coming from Skip or Calculation, the timer, victory button and skip button are
                // left as they are, and no delayed skip button is scheduled.
                if (oldState == GameState.Skip || oldState == GameState.Calculation)
                {
                    return;
                }
                {
                    timer.gameObject.SetActive(false);
                    SetVictoryState(false);
                    
                    // The skip button appears two time units after calculation starts, if the
                    // state is still calculation by then.
                    Run.After(2, () =>
                    {
                        if (State == GameState.Calculation)
                            SetSkipState(true);
                    });
                }
                break;
            case GameState.Skip:
                {
                        timer.gameObject.SetActive(false);
                        SetVictoryState(false);
                        SetSkipState(false);
                }
                break;
        }
    }

    public void SetConnectivity(Color color)
    {
        // Once OnApplicationQuit has set isShuttingDown, connectivity colour and animator updates
        // are ignored.
        if (!isShuttingDown)
        {
            connectivityImage.color = color;
        }
    }

    public void UpdateMessageImage(bool newmessage)
    {
        
        messageImage.color = newmessage ? Color.green : Color.white;
    }

    public void UpdateMatchmakerImage(bool matchmaking)
    {
        inMatchmaking = matchmaking;
        if (matchmaking)
        {
            matchmakerImage.color = Color.green;
        }
        else
        {
            matchmakerImage.color = Color.white;
        }
    }

    public void MatchMakerClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");
        zfMonoBehaviourSingleton<MatchmakingSelectManager>._.Init(false);

    }

    public void SetConnectivityAnimator(bool active)
    {
        if (!isShuttingDown)
        {
            connectivityAnimator.SetBool("animating", active);
        }
    }

    public void VictoryClicked()
    {
        // Without current game data, nothing is sent and the button stays as it is.
        var currentGame = zfMonoBehaviourSingleton<IXSGameHolder>._.GetCurrentGameData();
        if (currentGame == null)
            return;

        // After asking the server to end the current game over an expired due time, the button is
        // hidden and kept from reappearing for 120 time units. This way the next frames of
        // UpdateData, which still see the overdue time, do not bring it back.
        MessageManager.GameHub.EndGameBecauseOfDueTime(new GuidSignal(zfMonoBehaviourSingleton<IXSGameHolder>._.CurrentGameGuid));
        HideVictory = true;
        Run.After(120, () =>
            {
                HideVictory = false;
            });
        SetVictoryState(false);
    }

    public void SkipClicked()
    {
        // Moving to Skip also means a pending delayed call from Calculation finds State changed
        // and does not show the skip button.
        ChangeState(GameState.Skip);
    }

    
        void OnApplicationQuit()
        {
            isShuttingDown = true;
        }
    
}
