/*
 * Fills the end-of-game panel for a two-player game: a title and sound chosen from who won and
 * how, both players' names, pictures, scores and rank fields, and the buttons shown on top. Init
 * runs first and sets placeholder texts; UpdateRanking later replaces them with rating results or
 * an unranked notice. The end button's listeners return to the main menu and archive rated games.
 * Through ExitGameClicked they also remove the replay from the account unless the player kept it,
 * using the game id stored by Init.
 */
using Assets._DDNetLibs.Net;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.UI;
using ddNet.BaseLogic.Mechanics.ELO_Rating;
using System.Collections.Generic;
using I2.Loc;
using ddNet.Logic.IXS.Model;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging.Signals;

public class EndGameScreenManager : zfMonoBehaviourSingleton<EndGameScreenManager> {
	#region MainPart
	[SerializeField]
	private Text titleText;
	
	[SerializeField]
	private Text playerOneName;
	
	[SerializeField]
	private RawImage playerOneImage;
	
	[SerializeField]
	private Text playerOneTotalScore;
	
	[SerializeField]
	private Text playerOneButtons;
	
	[SerializeField]
	private Text playerOneHoles;
	
	[SerializeField]
	private Text playerOneBonus;
	
	
	[SerializeField]
	private Text playerOneOldELO;
	
	[SerializeField]
	private Text playerOneNewELO;
	
	[SerializeField]
	private Text playerOneRank;
	
	[SerializeField]
	private Text playerOneOldELOLabel;
	
	[SerializeField]
	private Text playerOneNewELOLabel;
	
	[SerializeField]
	private Text playerOneRankLabel;
	
	[SerializeField]
	private Text playerOneFilledLabel;
	
	[SerializeField]
	private Text playerOneHolesLabel;
	
	[SerializeField]
	private Image playerOneVictoryImage;
	
	/// <summary>
	/// One image per rank index. Init hides all of them, and UpdateRanking activates the entry
	/// whose index it parses from the player's rank name.
	/// </summary>
	[SerializeField]
	private Image[] playerOneRankImages;
	
	//PlayerTwo
	
	[SerializeField]
	private Text playerTwoName;
	
	[SerializeField]
	private RawImage playerTwoImage;
	
	[SerializeField]
	private Text playerTwoTotalScore;
	
	[SerializeField]
	private Text playerTwoButtons;
	
	[SerializeField]
	private Text playerTwoHoles;
	
	[SerializeField]
	private Text playerTwoBonus;
	
	
	[SerializeField]
	private Text playerTwoOldELO;
	
	[SerializeField]
	private Text playerTwoNewELO;
	
	[SerializeField]
	private Text playerTwoRank;
	
	[SerializeField]
	private Text playerTwoOldELOLabel;
	
	[SerializeField]
	private Text playerTwoNewELOLabel;
	
	[SerializeField]
	private Text playerTwoRankLabel;
	
	[SerializeField]
	private Text playerTwoFilledLabel;
	
	[SerializeField]
	private Text playerTwoHolesLabel;
	
	[SerializeField]
	private Image playerTwoVictoryImage;
	
	/// <summary>
	/// Indexed the same way as the player-one rank images.
	/// </summary>
	[SerializeField]
	private Image[] playerTwoRankImages;
	
	[SerializeField]
	private Button endButton;

    /// <summary>
    /// Hidden by ShowBoardClicked so the board behind the panel can be seen.
    /// </summary>
    [SerializeField]
    private GameObject Background;

    [SerializeField]
    private Button RateButton;

    [SerializeField]
    private Button ShowBoardButton;

    [SerializeField]
    private Button HideBoardButton;

    /// <summary>
    /// Shown only for EloMatch and Ranked games; when shown and left off, leaving removes the
    /// replay.
    /// </summary>
    [SerializeField]
    private Toggle ReplayToggle;

    /// <summary>
    /// Id of the game Init last showed, read by ExitGameClicked.
    /// </summary>
    private Guid gameid;

	/// <summary>
	/// Must run before UpdateRanking and the button handlers: it resets the rank images, picks
	/// title and sound, fills both player columns with placeholders and wires the end button. A
	/// regularwin of false gives the timeout title; surrender gives the surrender title naming the
	/// loser.
	/// </summary>
	public void Init (Guid winnerid, bool regularwin, bool surrender) {
		foreach (var image in playerOneRankImages) {
			image.gameObject.SetActive(false);
		}
		
		foreach (var image in playerTwoRankImages) {
			image.gameObject.SetActive(false);
		}


        Background.gameObject.SetActive(true);

        // The rate button stays hidden only once "ShowRate" holds 3, the value RateUsClicked
        // stores; an unset key reads as 1, so the button is shown.
        RateButton.gameObject.SetActive(!(UnityEngine.PlayerPrefs.GetInt("ShowRate", 1) == 3));
        ShowBoardButton.gameObject.SetActive(true);
        HideBoardButton.gameObject.SetActive(false);

        ShowBoardButton.interactable = true;


        GetComponent<zfUGUITweener>().StartTransition("Enter");		
	
        var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        // Keeping a replay is offered only for EloMatch and Ranked games, and the toggle starts
        // off, so a replay is removed on exit unless the player turns it on.
        ReplayToggle.gameObject.SetActive((game.Data.MetaGameInfos.GameType == GameType.EloMatch) ||
            (game.Data.MetaGameInfos.GameType == GameType.Ranked));

        ReplayToggle.isOn = false;

        gameid = game.Data.Id;

		if (regularwin) {
			var winner = game.Data.Players[winnerid];
			
			// The loser is the first player whose id differs from the winner; the winner's score
			// is passed to the title format as a float.
			var loser = game.Data.Players.Values.First(player => player.Id != winnerid);
			var winnerscore = (float)winner.Score;
			if (!surrender) {
				// A local game without AI players plays the win sound and uses the local title,
				// which names only the winner.
				if (game.IsLocal && game.AiPlayers.Count == 0) {
					SoundManager.Instance.Play("Win");
					
					titleText.text = string.Format(ScriptLocalization.Get("Game Over Local"),
					                               winner.Name, winnerscore);
				}
				else {
					if (game.LocalPlayers.Contains(winnerid)) {
						SoundManager.Instance.Play("Win");
						
						titleText.text = string.Format(ScriptLocalization.Get("Game Over"),
						                               winner.Name, winnerscore, loser.Name);
					}
					else {
						// When exactly two AI players are counted, the win sound and local title
						// are used; otherwise the loss sound plays with the full title.
						if (game.AiPlayers.Count != 2) {
							SoundManager.Instance.Play("Loose");
							
							titleText.text = string.Format(ScriptLocalization.Get("Game Over"),
							                               winner.Name, winnerscore, loser.Name);
						}
						else {
							SoundManager.Instance.Play("Win");
							
							titleText.text = string.Format(ScriptLocalization.Get("Game Over Local"),
							                               winner.Name, winnerscore);
						}
					}
					// On this path the rating fields stay hidden until UpdateRanking shows them;
					// for EloMatch the title also announces that the ranking is pending.
					playerOneNewELO.gameObject.SetActive(false);
					playerOneNewELOLabel.gameObject.SetActive(false);
					playerOneOldELO.gameObject.SetActive(false);
					playerOneOldELOLabel.gameObject.SetActive(false);
					playerOneRank.gameObject.SetActive(false);
					playerOneRankLabel.gameObject.SetActive(false);
					playerTwoNewELO.gameObject.SetActive(false);
					playerTwoNewELOLabel.gameObject.SetActive(false);
					playerTwoOldELO.gameObject.SetActive(false);
					playerTwoOldELOLabel.gameObject.SetActive(false);
					playerTwoRank.gameObject.SetActive(false);
					playerTwoRankLabel.gameObject.SetActive(false);
					
					if (game.Data.MetaGameInfos.GameType ==  GameType.EloMatch) {
						titleText.text += ScriptLocalization.Get("Waiting for Ranking");
					}
				}
			}
			else {
				if (!game.LocalPlayers.Contains(winnerid)) {
					SoundManager.Instance.Play("Loose");
				}
				else {
					SoundManager.Instance.Play("Win");
				}
				
				titleText.text = string.Format(ScriptLocalization.Get("Game Over Surrender"), loser.Name);
			}
		}
		else {
			var winner = game.Data.Players[winnerid];
			titleText.text = string.Format(ScriptLocalization.Get("Game Over Timeout"), winner.Name);
		}
		
		// The columns follow PlayerOneID and PlayerTwoID regardless of who won. Pictures load
		// asynchronously and are assigned when their promises finish.
		var player1 = game.Data.Players[game.Data.PlayerOneID];
		var player2 = game.Data.Players[game.Data.PlayerTwoID];
		playerOneName.text = player1.Name;
		
		ProfileManagerBase
		.GetProfileImage(player1.ImageUrl)
		.Done(
			image =>
		      playerOneImage.texture = image
		);
		playerOneTotalScore.text = player1.Score.ToString();
		playerOneFilledLabel.gameObject.SetActive(true);
		playerOneHolesLabel.gameObject.SetActive(false);
		
		playerTwoName.text = player2.Name;
		ProfileManagerBase
		.GetProfileImage(player2.ImageUrl)
		.Done(
			image =>
		      playerTwoImage.texture = image
		);
		
		playerTwoTotalScore.text = player2.Score.ToString();
		
		playerTwoFilledLabel.gameObject.SetActive(true);
		playerTwoHolesLabel.gameObject.SetActive(false);
		
		playerOneRankLabel.gameObject.SetActive(true);
		playerTwoRankLabel.gameObject.SetActive(true);
		
		// Non-EloMatch games get the "Not ranked game" text in every rating field; EloMatch games
		// get "Waiting" until UpdateRanking arrives.
		if (game.Data.MetaGameInfos.GameType != GameType.EloMatch) {
			string waiting;
			playerOneOldELO.text = playerTwoRank.text = waiting = ScriptLocalization.Get("Not ranked game");
			playerTwoNewELO.text = waiting;
			playerTwoOldELO.text = waiting;
			playerOneRank.text = waiting;
			playerOneNewELO.text = waiting;
		}
		else {
			playerOneOldELO.text = playerTwoRank.text = playerTwoNewELO.text = playerTwoOldELO.text = playerOneRank.text = playerOneNewELO.text =   ScriptLocalization.Get("Waiting");
		}
		
		
		if (winnerid == game.Data.PlayerOneID) {
			playerOneVictoryImage.gameObject.SetActive(true);
			playerTwoVictoryImage.gameObject.SetActive(false);
		}
		else {
			playerOneVictoryImage.gameObject.SetActive(false);
			playerTwoVictoryImage.gameObject.SetActive(true);
		}
		
		// Clearing first keeps repeated Init calls from stacking listeners. The two listeners
		// added run in order: menu and archiving first, then the replay check.
		endButton.onClick.RemoveAllListeners();
		
		
		endButton.onClick.AddListener(() => {
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ToMainMenuClicked();
			// Rated games are archived on the server and dropped from the local game list; game is
			// the instance captured when Init ran.
			if (game.Data.MetaGameInfos.GameType == GameType.EloMatch || game.Data.MetaGameInfos.GameType == GameType.Ranked) {
				MessageManager.GameHub.ArchiveGame(new GuidSignal(game.Data.Id));
				
				GameHolder.Instance.Games.Remove(game.Data.Id);
				
			}
		});
		
		endButton.onClick.AddListener(ExitGameClicked);
		
	}
	
	/// <summary>
	/// Fills the rating fields from the server's results for the current game, or with the
	/// unranked-too-short text when matchResults is null. Does nothing when there is no current
	/// game. With auto matchmaking on, it returns to the main menu right away.
	/// </summary>
	public void UpdateRanking(List<ELOMatchResult> matchResults) {
		if (GameHolder.Instance.GetCurrentGameData()==null)
			return;
		var game = GameHolder.Instance.GetCurrentGameData().Data;
		playerOneNewELO.gameObject.SetActive(true);
		playerOneNewELOLabel.gameObject.SetActive(true);
		playerOneOldELO.gameObject.SetActive(true);
		playerOneOldELOLabel.gameObject.SetActive(true);
		playerOneRank.gameObject.SetActive(false);
		playerOneRankLabel.gameObject.SetActive(true);
		playerTwoNewELO.gameObject.SetActive(true);
		playerTwoNewELOLabel.gameObject.SetActive(true);
		playerTwoOldELO.gameObject.SetActive(true);
		playerTwoOldELOLabel.gameObject.SetActive(true);
		playerTwoRank.gameObject.SetActive(false);
		playerTwoRankLabel.gameObject.SetActive(true);
		var player1 = game.Players[game.PlayerOneID];
		
		if (matchResults != null) {
			playerOneRank.gameObject.SetActive(false);
			playerTwoRank.gameObject.SetActive(false);
			// Each player's result is found by matching AccountId to the player's Id.
			var matchResultPlayerOne = matchResults.FirstOrDefault(result => result.AccountId == player1.Id);
			
			var player2 = game.Players[game.PlayerTwoID];
			var matchResultPlayerTwo = matchResults.FirstOrDefault(result => result.AccountId == player2.Id);
			
			playerOneOldELO.text = matchResultPlayerOne.RankingPointsOld.ToString();
			playerOneNewELO.text = matchResultPlayerOne.RankingPoints.ToString();
			// The rank name is read from its fifth character on as an index into the rank images,
			// e.g. a suffix of "3" activates the fourth image.
			int Rank = Convert.ToInt32(matchResultPlayerOne.RankName.Substring(4));
			playerOneRankImages[Rank].gameObject.SetActive(true);
			
			
			playerTwoOldELO.text = matchResultPlayerTwo.RankingPointsOld.ToString();
			playerTwoNewELO.text = matchResultPlayerTwo.RankingPoints.ToString();
			Rank = Convert.ToInt32(matchResultPlayerTwo.RankName.Substring(4));
			
			playerTwoRankImages[Rank].gameObject.SetActive(true);
		}
		else {
			// Without results, the rank text fields are shown in place of the rank images, all
			// carrying the same notice.
			playerOneRank.gameObject.SetActive(true);
			playerTwoRank.gameObject.SetActive(true);
			playerOneOldELO.text = ScriptLocalization.Get("unrankedbecausetooshort");
			playerOneNewELO.text = ScriptLocalization.Get("unrankedbecausetooshort");
			playerOneRank.text = ScriptLocalization.Get("unrankedbecausetooshort");
			
			playerTwoOldELO.text = ScriptLocalization.Get("unrankedbecausetooshort");
			playerTwoNewELO.text = ScriptLocalization.Get("unrankedbecausetooshort");
			playerTwoRank.text = ScriptLocalization.Get("unrankedbecausetooshort");
		}

        if (zfMonoBehaviourSingleton<MenuScreenManagerBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.AutoMatchMake) {
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ToMainMenuClicked();
		}
	}

    /// <summary>
    /// Stores 3 under "ShowRate" so later Init calls keep the button hidden.
    /// </summary>
    public void RateUsClicked()
    {
        UniRate.Instance.RateIfNetworkAvailable();
        PlayerPrefs.SetInt("ShowRate", 3);
        RateButton.gameObject.SetActive(false);

    }

    /// <summary>
    /// Show and hide swap the two buttons and toggle the background, so only one of the pair is
    /// visible.
    /// </summary>
    public void ShowBoardClicked()
    {
        ShowBoardButton.gameObject.SetActive(false);
        Background.gameObject.SetActive(false);
        HideBoardButton.gameObject.SetActive(true);
    }

    public void HideBoardClicked() {
        HideBoardButton.gameObject.SetActive(false);
        Background.gameObject.SetActive(true);
        ShowBoardButton.gameObject.SetActive(true);
    }

    public void ExitGameClicked()
    {
        // Runs as the end button's second listener. The replay is removed only when the toggle was
        // offered for this game and left off, using the id saved by Init.
        if (ReplayToggle.gameObject.activeSelf && !ReplayToggle.isOn)
        {
           Net.Social.RemoveReplayFromAccount(new RemoveReplayFromAccountSignal(zfMonoBehaviourSingleton<ParameterHolder>.Instance.Prefix, gameid));
        }
    }

    #endregion
	
}
