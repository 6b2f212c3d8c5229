/*
 * Sets up and drives the main game screen for the game that GameHolderBase currently holds.
 * InitGameScreen clears and prepares the view controllers, picks whose board is shown, fills that
 * player's three tile slots, wires up scoring, turn order and chat, and returns a promise that
 * resolves once the board is ready. When reloading, that promise waits for tile spawning and a
 * reload animation. SetActiveLocalPlayer changes ActiveLocalPlayer, and most later lookups in
 * game.Data.Players are keyed by it. AdvanceTutorial is a step machine keyed by the Tutorial type
 * and the TutorialStep counter: each call shows one step's bubbles, highlights or scripted moves,
 * installs a back action that rewinds the counter, then increments it. DisplayEndGame ranks
 * players by score with gold as a tiebreaker, and the remaining methods toggle chat, detect phase
 * changes and log a player's tiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ddNet.Logic.IXS.Model;
using Assets._DDNetSharedScripts.Amplitude;
using Assets._DDNetSharedScripts.Amplitude.Events;
using ddNet.Logic.IXS.Controller;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using Promises;
using _DDNetLibs;
using ddNet.BaseLogic.ddNetMessaging.Signals.Chat;

/// <summary>
/// The class names itself as the first type argument of its base, next to the Game, Player and
/// Statistics model types that GameHolderBase is keyed on throughout this code.
/// </summary>
class MainGameScreenManager : IMainGameScreenManagerBase<MainGameScreenManager,Game,Player,Statistics> {

	/// <summary>
	/// Guid of the player whose board, slots and shop are shown. It is Guid.Empty until
	/// SetActiveLocalPlayer first accepts an id, and it is used as a key into game.Data.Players in
	/// many places below, so it must name a player of the current game before those lookups run.
	/// </summary>
	public Guid ActiveLocalPlayer { get; private set; }
	/// <summary>
	/// Last phase passed to CheckGamePhase, kept only to tell whether the phase changed between two
	/// calls.
	/// </summary>
	GamePhase lastGamePhase;
	/// <summary>
	/// InitGameScreen resets this to GamePhase.MatchterStarts at every start; it has a public
	/// setter.
	/// </summary>
	public GamePhase lastSave { get; set; }

	/// <summary>
	/// Prepares the screen for the current game. With Reloading the returned promise resolves only
	/// after tiles are spawned and the reload animation ends; otherwise it is resolved before this
	/// method returns. With tutorial the session time is reset, the speed option is kept, scoring
	/// is hidden and the tutorial map is laid out.
	/// </summary>
	public Promise InitGameScreen(bool Reloading, bool tutorial, Guid gameId) {
		// Resolved on exactly one of the two branches at the end, so callers chaining on the
		// promise wait for the reload animation only when Reloading is true.
		Deferred def = new Deferred();
		if (tutorial) {
			TimeInSession = 0;
		}
		// Cleared on every start; the Finishing tutorial's last step sets it to
		// "objective_completed" before leaving.
		End_Reason = "";
		InTutorial = tutorial;
		// AmplitudeManager.Instance can be null here, so the in-game flag is set only when the
		// analytics manager exists.
		if (AmplitudeManager.Instance != null) {
			AmplitudeManager.Instance.InGame = true;
		}
		// Snapshot of the current game; everything below reads game.Data and game.LocalPlayers
		// from it, including the callbacks that run later.
		GameData<Game,Player,Statistics> game = GameHolderBase<Game,Player,Statistics>.Instance.GetCurrentGameData();
		lastSave = GamePhase.MatchterStarts;
		if (!tutorial) {
			// The speed option is reset to -1 only outside the tutorial; a tutorial keeps the
			// current speed.
			OptionsManager.Instance.SetSpeed(-1);
		}
		// Tile views, drag state, commerce, map and slots are cleared first so nothing from a
		// previous game remains when the new game's data is loaded below.
		TileViewController.Instance.Clear();
		TileDragController.Clear();
		CommerceController.Instance.Clear();
		MapController.Instance.Clear(true);
		TileSlotController.Instance.Clear();
		TileBagInfoController.Instance.Setup();
		TutorialHelper.Instance.Init();
		HelpLayer.Instance.Setup();
		PlayerShopController.Instance.Setup();
		// Chooses whose board to show: the first local player if there is one, otherwise the first
		// player in turn order. If the player whose turn it is happens to be local, that player
		// wins. Example: local players [A, B] with B to move gives B; no local players and order
		// [C, D] gives C.
		Guid startPlayer = game.LocalPlayers.Count > 0 ? game.LocalPlayers[0] : game.Data.PlayerOrder[0];
		if (game.LocalPlayers.Contains(game.Data.CurrentPlayer)) {
			startPlayer = game.Data.CurrentPlayer;
		}
		// force is true so the start player is accepted even when it is not local, as for a
		// spectator. If the same Guid is already active from an earlier start, the call returns
		// false and the shops are not refreshed here.
		SetActiveLocalPlayer(startPlayer, false, "start game", true);
		HotSeatBlend._.Show(false);
		// DataHolder is emptied and refilled with every player's data before the start player's
		// slots are written into it below.
		DataHolder.Instance.Clear();
		DataHolder.Instance.StoreAllPlayers();
		// Slots are filled only when the phase isn't END_TURN and the game has a local player; a
		// spectator's start player gets no slot setup.
		if (game.Data.GamePhase != GamePhase.END_TURN && game.LocalPlayers.Count > 0) {
			Player player = game.Data.Players[startPlayer];
			List<int> slots = new List<int>();
			slots.AddRange(player.AvailableTiles);
			// Pads the available tiles to three entries with -1 marking an empty slot, so
			// AvailableTiles [12] becomes [12, -1, -1]. A list already three or more long is left
			// as it is, and only its first three entries reach SetupPlayerSlots.
			for (int i = slots.Count; i < 3; i++) {
				slots.Add(-1);
			}
			// Setup prices
			if (game.Data.GamePhase == GamePhase.SetPrice) {
				// During SetPrice a slot whose TilePrices entry at the same index is -1 is
				// emptied. Example: slots [12, 40, 7] with prices [5, -1, 3] become [12, -1, 7].
				// TilePrices is read for every slot index, padded ones included.
				for (int i = 0; i < slots.Count; i++) {
					if (player.TilePrices[i] == -1) {
						slots[i] = -1;
					}
				}
			}
			// The three slot values go to DataHolder for the start player, which the tile spawning
			// on reload then uses.
			DataHolder.Instance.SetupPlayerSlots(startPlayer, slots[0], slots[1], slots[2]);
		}
		ActionPromptController.Instance.HideActionPrompt();
		ScoringController.Instance.Setup();
		TurnOrderController.Instance.Setup();
		// A spectator may look at every board.
		TurnOrderController.Instance.SetInteraction(game.LocalPlayers.Count == 0);
		// Scoring history is set up after scoring and turn order, and the commerce panel,
		// game-over screen and scroll info are hidden so a new game starts without overlays.
		ScoringHistoryController.Instance.Setup();
		CommerceController.Instance.Hide();
		GameOverScreen.Instance.Hide();
		ScrollInfoController.Instance.HideInfo();
		KrakenController.Instance.Setup();
		
		// Guards the Players lookup in case no player was made active; otherwise the commerce
		// panel is filled from the active player's data.
		if (ActiveLocalPlayer != Guid.Empty) {
			CommerceController.Instance.UpdateData(game.Data.Players[ActiveLocalPlayer], true);
		}
		// A tutorial starts with the score bar and round display hidden; the Finishing tutorial's
		// steps show them again one at a time.
		if (tutorial) {
			ScoringController.Instance.Show(false);
			ScoringController.Instance.ShowRound(false);
			MapController.Instance.SetupTutorial();
		} else {
			ScoringController.Instance.Show(true);
			ScoringController.Instance.ShowRound(true);
		}
		// The tutorial type is reset to -1 on every start, so a type chosen before this call is
		// lost and has to be assigned after InitGameScreen returns.
		Tutorial = -1;
		TutorialHelper._.SetMatchMaking(true);
		InTutorial = tutorial;
		// Chat exists only for online games; a local game skips all of it, which matches
		// ChatClicked ignoring local games.
		if (!game.IsLocal) {
			if (game.LocalPlayers.Count > 0) {
				// The chat identifies players by their position in PlayerGuidsSorted; history
				// messages below use the same numbering, so the local player's own index and the
				// senders' indices agree.
				int PlayerIndex = game.Data.PlayerGuidsSorted.IndexOf(game.LocalPlayers[0]);
				GameChatManager.Instance.Setup(game.Data.Players[game.LocalPlayers[0]].Name, game.Data.Id, PlayerIndex, true, game.LocalPlayers[0]);
			}
			// Cleared for spectators too, and before the history request, so the fetched thread is
			// added to an empty chat.
			GameChatManager.Instance.Clear();
			// History arrives asynchronously, possibly after this method has returned; each
			// message's sender is looked up among this game's players to get the name and sorted
			// index shown with it.
			MessageManager.GameHub.RequestChatThreadForGame(new GuidSignal(game.Data.Id))
				.Done(signal =>
				{
					foreach(ChatThreadMessage m in signal.ChatThread.ChatMessages) {
						Player user = game.Data.Players[m.Sender];
						int PlayerIndex = game.Data.PlayerGuidsSorted.IndexOf(user.Id);
						GameChatManager.Instance.AddChat(m.Message, PlayerIndex, user.Name, false);
					}

				});
		}
		// The next-game control is refreshed on both reload and fresh start, before the board is
		// animated.
		GoToNextGameManager.Instance.UpdateData();
		// Reload path: tiles are spawned for the active player first, then the "reload" switch
		// animation starts, and the promise resolves only when that animation completes.
		if (Reloading) {
			// Spawn tiles
			TileSlotController.Instance.SpawnTiles(game.Data.Players[ActiveLocalPlayer], true, true).Done(() => {
				MapController._.SwitchAnimation(game.Data.Players[ActiveLocalPlayer], "reload", false).Done(() => {
					def.Resolve();
				});
				// Shop for price?
				if (game.Data.GamePhase == GamePhase.SetPrice) {
					// In SetPrice the shops are set up again after the tiles exist and updated
					// with true, then the pricing of other players is shown; this does not wait
					// for the reload animation.
					PlayerShopController.Instance.Setup();
					PlayerShopController.Instance.UpdateShops(true);
					// Walks the turn order and skips the active player, whose own prices are not
					// shown in a shop here; each other shop shows its pricing only after its
					// ShowShop promise completes.
					List<Guid> Turns = game.Data.PlayerOrder;
					for (int i = 0; i < Turns.Count; i++) {
						if (Turns[i] != ActiveLocalPlayer) {
							Player player = game.Data.Players[Turns[i]];
							// player and tileShop are declared inside the loop, so every Done
							// callback prices its own shop rather than the last one in the order.
							TileShopController tileShop = PlayerShopController.Instance.GetPlayerShop(Turns[i]);
							tileShop.ShowShop().Done( () => {
								tileShop.ShowPricing(player, true);
							});
						}
					}
				}
			});
		} else {
			// A spectator is shown the start player's board, which no turn of his shows.
			if (game.LocalPlayers.Count == 0) {
				// The spectate animation is started but not awaited; the promise resolves right
				// after it begins.
				MapController._.SwitchAnimation(game.Data.Players[ActiveLocalPlayer], "spectate");
			}
			def.Resolve();
		}
		// Both run at once on either path, so input is unblocked and the match-start event sent
		// while a reload animation may still be running.
		InputBlock._.Block(false);
		SendMatchStartToAmplitude();
		return def.Promise();
	}
	/// <summary>
	/// Toggles the in-game chat panel and does nothing when there is no current game or it is a
	/// local one. Opening slides the chat in and the menu out; closing slides only the chat out,
	/// leaving the menu as it is. chatShown and GameChatManager.Shown are always set to the same
	/// value.
	/// </summary>
	public void ChatClicked() {
		if (GameHolderBase<Game,Player,Statistics>.Instance.GetCurrentGameData() == null || GameHolderBase<Game,Player,Statistics>.Instance.GetCurrentGameData().IsLocal) {
			return;
		}

		SoundManager.Instance.Play("Click");

		if (!chatShown) {
			ChatTweener.StartTransition("Enter");
			MenuTweener.StartTransition("Exit");
			chatShown = true;
			GameChatManager._.HideAnims();
			GameChatManager._.Shown = true;
		} else {
			ChatTweener.StartTransition("Exit");
			chatShown = false;
			GameChatManager._.Shown = false;
		}
	}

	/// <summary>
	/// Reports a phase change and remembers the new phase: the calls SetPrice, SetPrice, END_TURN
	/// return true, false, true. A repeated phase leaves lastGamePhase as it is.
	/// </summary>
	public bool CheckGamePhase(GamePhase phase) {
		if (lastGamePhase != phase) {
			lastGamePhase = phase;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Makes playerId the active player and refreshes the shops. Returns false and changes nothing
	/// when the id is already active, or when it is not among the local players and force is false;
	/// only force lets a non-local id through. origin is used only in the log line.
	/// </summary>
	public bool SetActiveLocalPlayer(Guid playerId, bool instantUpdate, string origin = "", bool force = false) {
		if (ActiveLocalPlayer != playerId) {
			GameData<Game,Player,Statistics> game = GameHolderBase<Game,Player,Statistics>.Instance.GetCurrentGameData();
			if (game.LocalPlayers.Contains(playerId) || force) {
				// Assigned before UpdateShops runs so the player is already active during the shop
				// refresh.
				ActiveLocalPlayer = playerId;
				PlayerShopController.Instance.UpdateShops(instantUpdate);
				Db.LogWarning("Next local player " + origin);
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Resolves the deferred before returning it, so anything chained on the promise continues at
	/// once.
	/// </summary>
	public Promise UpdateHUDInfos(bool newTurn = false) {
		Deferred def = new Deferred();
		def.Resolve();
		return def.Promise();
	}

	/// <summary>
	/// Runs one tutorial step. Tutorial picks the branch and TutorialStep the case; each case shows
	/// its text bubbles and highlights or triggers scripted moves, and most also install a back
	/// action. TutorialStep is incremented after the switch in every case, so the next call runs
	/// the following step.
	/// </summary>
	public void AdvanceTutorial() {
		GameData<Game,Player,Statistics> game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
		// localPlayer is the active player; firstPlayer is the first in PlayerGuidsSorted, whose
		// board the Finishing tutorial highlights instead of the active one.
		Player localPlayer = game.Data.Players[ActiveLocalPlayer];
		Player firstPlayer = game.Data.Players[game.Data.PlayerGuidsSorted[0]];
		// The back button is cleared at each step; only steps that call SetupBackButton(true, ...)
		// get it again, and where that call sits inside a Run.After callback the button stays
		// hidden until the delay ends.
		TutorialHelper.Instance.SetupBackButton(false, null);
		if (AmplitudeManager.Instance != null) {
			// The id joins the tutorial type with the step as two digits, so type 2 at step 5
			// gives "205" and the event name "Tutorial_205". The step is the one being shown now,
			// since the increment comes last. The fourth argument is "True" only on the Finishing
			// tutorial's last step, otherwise "False".
			string Identifier = Tutorial.ToString() + TutorialStep.ToString("00");
			AmplitudeManager.Instance.SendAmplitudeEvent(new Tutorial_Step("Tutorial_" + Identifier,
				Identifier, "completed", (Tutorial == (int)TutorialHelper.TutorialType.Finishing && TutorialStep == TutorialHelper.Step_Tutorial4_LastStep).ToString()));
		}
		// Back actions in the cases below run later, after this call has already incremented
		// TutorialStep, so each one assigns the earlier step's constant outright rather than
		// subtracting, then calls TutorialHelper.AdvanceTutorial(false).
		if (Tutorial == (int)TutorialHelper.TutorialType.Basic) {
			switch (TutorialStep) {
				case TutorialHelper.Step_Tutorial1_Start:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_000", true, true);
				break;
				case TutorialHelper.Step_Tutorial1_CandleLight:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_001");
				// Two-stage step: the second bubble and its back action appear 3.5 seconds after
				// the first bubble.
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_002", false, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial1_Start;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial1_OilLamp:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_003");
				// The second bubble waits for the switch animation's promise and then a further
				// 2.5 seconds.
				MapController.Instance.SwitchAnimation(game.Data.Players[ActiveLocalPlayer], "tutorial", false).Done( () => {
					Run.After(2.5f, delegate {
						TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_004", false, true, true);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial1_IceCream:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_005", true, true, false);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_OilLamp;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_Ferris:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_006", true, true, false);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_IceCream;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_TilePool:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_007", true, true, false);
				// Turn-order interaction is enabled for this step, and its back action disables it
				// again so stepping back to Ferris restores the earlier state.
				TurnOrderController.Instance.SetInteraction(true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_Ferris;
					TurnOrderController.Instance.SetInteraction(false);
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_ScoringPotential:
				TurnOrderController.Instance.SetInteraction(true);
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_008", false, false, true);
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_009", true, true, false);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial1_TilePool;
						TutorialHelper.Instance.AdvanceTutorial(false);
						MapController.Instance.SwitchAnimation(game.Data.Players[ActiveLocalPlayer], "tutorial", false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial1_EmptySlot:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_010", true, true, true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_ScoringPotential;
					TutorialHelper.Instance.AdvanceTutorial(false);
					// Going back from EmptySlot switches to the board of PlayerGuidsSorted[1],
					// whereas going back from ScoringPotential above switches to the active
					// player's board.
					MapController.Instance.SwitchAnimation(game.Data.Players[game.Data.PlayerGuidsSorted[1]], "tutorial", false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_Region:
				// Interaction enabled in the earlier steps is turned off again when the region
				// walkthrough starts.
				TurnOrderController.Instance.SetInteraction(false);
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_011");
				Run.After(3.5f, delegate {
					// The region id comes from the fixed landscape tile's RegionIds entry at index
					// 4 and is looked up in the active player's own regions; the pulse covers
					// every tile of that region. The lookup runs only when the delay ends.
					Region region = localPlayer.Regions[game.Data.LandscapeTiles[35].RegionIds[4]];
					MapController.Instance.StartRegionPulse(ActiveLocalPlayer, region.TileIds, region);
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_012", false, true, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial1_EmptySlot;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial1_RoundIndicator:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_013", true, true, true);
				// Same region lookup as the previous step, through a different fixed tile, pulsed
				// at once without a delay.
				Region tntPark = localPlayer.Regions[game.Data.LandscapeTiles[55].RegionIds[4]];
				MapController.Instance.StartRegionPulse(ActiveLocalPlayer, tntPark.TileIds, tntPark);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_Region;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_IndustryPip:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_014", false, true, true);
				Region pirates = localPlayer.Regions[game.Data.LandscapeTiles[33].RegionIds[4]];
				MapController.Instance.StartRegionPulse(ActiveLocalPlayer, pirates.TileIds, pirates);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_RoundIndicator;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_CulturalPip:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_015", true, true, true);
				// These pulses take a list of tile ids directly and pass no region object.
				MapController.Instance.StartRegionPulse(ActiveLocalPlayer, new List<int> {55, 63, 56, 4}, null);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_IndustryPip;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_CommercePip:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_016", true, true, true);
				MapController.Instance.StartRegionPulse(ActiveLocalPlayer, new List<int> {14}, null);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_CulturalPip;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_ResourceIndicator:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_017");
				Run.After(3.5f, delegate {
					// StartIconPulse takes a tile id and the kinds of landscape objects to pulse;
					// its last argument is true only in the Tradition and ScoreMap steps.
					MapController.Instance.StartIconPulse(ActiveLocalPlayer, 39, new List<LandscapeObjectType>{ LandscapeObjectType.Resource }, false);
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_018", false, true, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial1_CommercePip;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial1_PawnPieces:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_019", true, true, true);
				MapController.Instance.StartIconPulse(ActiveLocalPlayer, 67, new List<LandscapeObjectType>{ LandscapeObjectType.Meeple }, false);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_ResourceIndicator;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_GoldTileReserves:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_020", false, false, true);
				MapController.Instance.StartIconPulse(ActiveLocalPlayer, 33, new List<LandscapeObjectType>{ LandscapeObjectType.Gold, LandscapeObjectType.Tile }, false);
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_021", true, true, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial1_PawnPieces;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial1_ReservePieces:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_022", false, true, true);
				MapController.Instance.StartIconPulse(ActiveLocalPlayer, 63, new List<LandscapeObjectType>{ LandscapeObjectType.House, LandscapeObjectType.Shop }, false);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_GoldTileReserves;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_DrawablePieces:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_023", false, false, true);
				Run.After(3.5f, delegate {
					MapController.Instance.StartIconPulse(ActiveLocalPlayer, 56, new List<LandscapeObjectType>{ LandscapeObjectType.Coin }, false);
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_024", true, true, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial1_ReservePieces;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial1_Tradition:
				MapController.Instance.StartIconPulse(ActiveLocalPlayer, 55, new List<LandscapeObjectType>{ LandscapeObjectType.Coin }, true);
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_025", true, true, true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_DrawablePieces;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_City:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_026", true, true, true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial1_Tradition;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial1_LastStep:
				// The first three tutorials end through EndOfTutorial; the Finishing tutorial ends
				// itself in its own last case.
				TutorialHelper.Instance.EndOfTutorial();
				break;
			}
		} else if (Tutorial == (int)TutorialHelper.TutorialType.Placement) {
			switch (TutorialStep) {
				case TutorialHelper.Step_Tutorial2_Choices:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_100", true);
				MapController.Instance.SwitchAnimation(game.Data.Players[ActiveLocalPlayer], "tutorial", false).Done( () => {
					Run.After(3.5f, delegate {
						TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_101", false, true, true);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial2_SelectPlace:
				// Fills the three slots with the fixed tiles 31, 17 and 72 before spawning them;
				// the Industry, Cultural and Commerce steps later pulse these same three ids.
				DataHolder.Instance.SetupPlayerSlots(ActiveLocalPlayer, 31, 17, 72);
				TileSlotController.Instance.SpawnTiles(localPlayer, false, false);
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_102", true, true, true);
				break;
				case TutorialHelper.Step_Tutorial2_Place:
				// Zooms to 0.6 before construction starts with true; the later placement steps
				// start it with false.
				MapZoom.Instance.ZoomTo(0.6f);
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_103", true, true, false);
				TileSlotController.Instance.StartConstruction(true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial2_SelectPlace;
					// Going back from Place respawns the tiles with true as second argument before
					// the select step is shown again; going back from Cancel returns every tile
					// instead.
					TileSlotController.Instance.SpawnTiles(localPlayer, true, false);
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial2_Cancel:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_104", true, true, false);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial2_Place;
					TileSlotController.Instance.ReturnAllTiles();
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial2_SelectSameTile:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_105", false, false, true);
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_106", true, true, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial2_Cancel;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial2_PlaceAsHouse:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_107", true, true, false);
				// PlaceAsHouse, PlaceAsCommerce and Kitchen set no back action, so the back button
				// stays cleared in these steps.
				TileSlotController.Instance.StartConstruction(false);
				break;
				case TutorialHelper.Step_Tutorial2_PlaceAsCommerce:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_108", false, false, false);
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_109", true, true, false);
					TileSlotController.Instance.StartConstruction(false);
				});
				break;
				case TutorialHelper.Step_Tutorial2_Kitchen:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_110", true, true, true);
				break;
				case TutorialHelper.Step_Tutorial2_Industry:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_111", true, true, true);
				// Putput Pip
				MapController.Instance.StartRegionPulse(ActiveLocalPlayer, new List<int> {31}, null);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial2_Kitchen;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial2_Cultural:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_112", true, true, true);
				// Culture Pip
				MapController.Instance.StartRegionPulse(ActiveLocalPlayer, new List<int> {17}, null);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial2_Industry;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial2_Commerce:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_113", true, true, true);
				// Merchant Pip
				MapController.Instance.StartRegionPulse(ActiveLocalPlayer, new List<int> {72}, null);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial2_Cultural;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial2_Qualified:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_114", true, true, true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial2_Commerce;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial2_LastStep:
				TutorialHelper.Instance.EndOfTutorial();
				break;
			}
		} else if (Tutorial == (int)TutorialHelper.TutorialType.Scoring) {
			switch (TutorialStep) {
				case TutorialHelper.Step_Tutorial3_ScoreTiles:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_200");
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_201", false, true, true);
				});
				break;
				case TutorialHelper.Step_Tutorial3_ScoreSelection:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_202");
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_203", false, true, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial3_ScoreTiles;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial3_ScoreHistoryCost:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_204");
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_205", false, true, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial3_ScoreSelection;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				// Spawn City
				case TutorialHelper.Step_Tutorial3_PlaceCity:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_206", true, true, true);
				MapController.Instance.SwitchAnimation(game.Data.Players[ActiveLocalPlayer], "tutorial", false);
				break;
				// Spawn of cities and pirates
				case TutorialHelper.Step_Tutorial3_PlayCity:
				// A fresh GameLogicController starts the game on the tutorial's data through
				// MessageManager, and the next bubble waits 12.5 seconds.
				new GameLogicController().StartGame(game.Data, MessageManager.Instance);
				Run.After(12.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_207", true, true, true);
				});
				break;
				case TutorialHelper.Step_Tutorial3_Scoring:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_208", true, true, true);
				break;
				case TutorialHelper.Step_Tutorial3_Round:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_209", true, true, true);
				break;
				case TutorialHelper.Step_Tutorial3_Income:
				// The whole step is delayed 4.5 seconds; turn-order interaction and the first
				// bubble come then, and the second bubble 1.5 seconds later, six seconds after the
				// call.
				Run.After(4.5f, delegate {
					TurnOrderController.Instance.SetInteraction(true);
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_210");
					Run.After(1.5f, delegate {
						TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_211", false, true, false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial3_Goal:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_212", true, true, false);
				break;
				case TutorialHelper.Step_Tutorial3_Pawns:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_213", true, true, true);
				break;
				case TutorialHelper.Step_Tutorial3_Cultural:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_214", true, true, true);
				break;
				case TutorialHelper.Step_Tutorial3_Industrial:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_215", true, true, false);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial3_Cultural;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial3_Commerce:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_216", true, true, false);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial3_Industrial;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial3_History:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_217", true, true, true);
				break;
				// Buying
				case TutorialHelper.Step_Tutorial3_ForSale:
				// Pricing is confirmed before the end-turn request is sent for the active player;
				// the bubble follows 4.5 seconds later.
				CommerceController.Instance.ConfirmPricing();
				MessageManager.Instance.RequestEndTurn(ActiveLocalPlayer);
				Run.After(4.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_218", true, true, true);
				});
				break;
				case TutorialHelper.Step_Tutorial3_StartOffer:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_219", true, true, true);
				break;
				case TutorialHelper.Step_Tutorial3_Payment:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_220", true, true, true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial3_StartOffer;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial3_BuyPlacedTile:
				// Player 1 buys from 2
				MessageManager.Instance.RequestPurchase(game.Data.PlayerGuidsSorted[0], game.Data.PlayerGuidsSorted[1], game.Data.Players[game.Data.PlayerGuidsSorted[1]].AvailableTiles[0]);
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_221", true, true, true, 3);
				break;
				case TutorialHelper.Step_Tutorial3_NextPlayer:
				// Player 2 buys from 3
				MessageManager.Instance.RequestPurchase(game.Data.PlayerGuidsSorted[1], game.Data.PlayerGuidsSorted[2], game.Data.Players[game.Data.PlayerGuidsSorted[2]].AvailableTiles[0]);
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_222", false, true, true);
				break;
				case TutorialHelper.Step_Tutorial3_Incorrect:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_223");
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_224", false, true, true);
				});
				break;
				case TutorialHelper.Step_Tutorial3_Resolve:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotRight, "Tutorial_225", true, true, false);
				break;
				case TutorialHelper.Step_Tutorial3_Outcome:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_226", true, true, true);
				break;
				case TutorialHelper.Step_Tutorial3_Done:
				// The end-turn button's remote buy runs before the final buying bubble is shown.
				EndTurnButton.Instance.RemoteBuy();
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_227", true, true, false);
				break;
				case TutorialHelper.Step_Tutorial3_Pricing:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_228", true, true, true);
				break;
				case TutorialHelper.Step_Tutorial3_Scale:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_229", true, true, false);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial3_Pricing;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial3_Purchase:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_230", true, true, true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial3_Scale;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial3_LastStep:
				TutorialHelper.Instance.EndOfTutorial();
				break;
			}
		} else if (Tutorial == (int)TutorialHelper.TutorialType.Finishing) {
			switch (TutorialStep) {
				case TutorialHelper.Step_Tutorial4_ScoreInfo:
				TurnOrderController.Instance.SetInteraction(false);
				// Switches to the first sorted player's board and shows the bubbles only after
				// that animation; later steps pulse firstPlayer's board, not the active one.
				MapController.Instance.SwitchAnimation(game.Data.Players[game.Data.PlayerGuidsSorted[0]], "tutorial", false).Done( () => {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_300");
					Run.After(3.5f, delegate {
						TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_301", false, true, true);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial4_ScoreBar:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_302", true, true, true);
				// The score bar hidden at the tutorial start is shown here, and the back action
				// hides it again so stepping back matches the earlier state.
				ScoringController.Instance.Show(true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial4_ScoreInfo;
					TutorialHelper.Instance.AdvanceTutorial(false);
					ScoringController.Instance.Show(false);
				});
				break;
				case TutorialHelper.Step_Tutorial4_ScoreSelect:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_303", true, true, false);
				ScoringController.Instance.SetInteraction(true);
				// This step enables scoring interaction and starts the pulse but sets no back
				// action.
				ScoringController.instance.StartTutorialPulse();
				break;
				case TutorialHelper.Step_Tutorial4_ScoreDrawSelect:
				// ShowInfo is called with an empty list and null before the draw-selection
				// bubbles.
				ScoringController.Instance.ShowInfo(new List<int>(), null, true);
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_304", false, false, true);
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_305", true, true, true);
				});
				break;
				case TutorialHelper.Step_Tutorial4_ScoreRound:
				// The round display is shown here and hidden again by this step's back action, as
				// with the score bar above.
				ScoringController.Instance.ShowRound(true);
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_306", true, true, false);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial4_ScoreDrawSelect;
					TutorialHelper.Instance.AdvanceTutorial(false);
					ScoringController.Instance.ShowRound(false);
				});
				break;
				case TutorialHelper.Step_Tutorial4_ScoreIncome:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_307");
				// The round-income view is turned on here; both this step's back action and the
				// next step turn it off.
				ScoringController.Instance.ShowRoundIncomeTutorial(true);
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_308", false, true, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial4_ScoreRound;
						TutorialHelper.Instance.AdvanceTutorial(false);
						ScoringController.Instance.ShowRoundIncomeTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial4_ScoreSummary:
				// Turns the income view off when moving forward from ScoreIncome, whose back
				// action would otherwise have been the only place that does it.
				ScoringController.Instance.ShowRoundIncomeTutorial(false);
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_309", true, true, true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial4_ScoreIncome;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial4_ScoreMap:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_310", true, true, true);
				MapController.Instance.StartIconPulse(firstPlayer.Id, 55, new List<LandscapeObjectType>{ LandscapeObjectType.Coin }, true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial4_ScoreSummary;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial4_ScorePact:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_311", true, true, true);
				Region pirate = firstPlayer.Regions[game.Data.LandscapeTiles[33].RegionIds[4]];
				MapController.Instance.StartRegionPulse(firstPlayer.Id, pirate.TileIds, pirate);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial4_ScoreMap;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial4_Peter:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_312", false, false, true);
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_313", true, true, true);
					Region industry = firstPlayer.Regions[game.Data.LandscapeTiles[56].RegionIds[4]];
					MapController.Instance.StartRegionPulse(firstPlayer.Id, industry.TileIds, industry);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial4_ScorePact;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial4_ScoreSimulation:
				// Stops pulses left over from the earlier region steps before the simulation text
				// appears.
				MapController.Instance.StopPulse();
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_314", false, false, true);
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_315", true, true, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial4_Peter;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial4_ScoreHistory:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_316", true, true, false);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial4_ScoreSimulation;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial4_ScoreInteraction:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_317", true, true, true);
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial4_ScoreHistory;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial4_History:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopLeft, "Tutorial_318", true, true, true);
				TutorialHelper.Instance.HighlightHistory();
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial4_ScoreInteraction;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial4_Settings:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_319", true, true, true);
				TutorialHelper.Instance.HighlightSettings();
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial4_History;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial4_Turns:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_320", true, true, true);
				TutorialHelper.Instance.HighlightQueue();
				TutorialHelper.Instance.SetupBackButton(true, () => {
					TutorialStep = TutorialHelper.Step_Tutorial4_Settings;
					TutorialHelper.Instance.AdvanceTutorial(false);
				});
				break;
				case TutorialHelper.Step_Tutorial4_LeftOver:
				TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.BotLeft, "Tutorial_321");
				Run.After(3.5f, delegate {
					TutorialHelper.Instance.ShowTutorial(TutorialHelper.Corner.TopRight, "Tutorial_322", false, true, true);
					TutorialHelper.Instance.SetupBackButton(true, () => {
						TutorialStep = TutorialHelper.Step_Tutorial4_Turns;
						TutorialHelper.Instance.AdvanceTutorial(false);
					});
				});
				break;
				case TutorialHelper.Step_Tutorial4_LastStep:
				// Completion is stored under "Tutorial" plus the tutorial's number before Tutorial
				// is reset to -1; if Tutorial were 3 the key would be "Tutorial3". End_Reason and
				// TutorialDone are set before ToMainMenuClicked so both are in place when the
				// screen is left.
				PlayerPrefs.SetInt("Tutorial" + Tutorial, 1);
				Tutorial = -1;
				TutorialHelper._.SetMatchMaking(true);
				End_Reason = "objective_completed";
				TutorialDone = true;
				ToMainMenuClicked();
				break;
			}
		}
		// Runs after every branch, including the last steps and any step with no matching case.
		TutorialStep++;
	}
		
	/// <summary>
	/// Builds the final ranking and passes player Guids best first to GameOverScreen.GameOver.
	/// </summary>
	public void DisplayEndGame() {
		Dictionary<Guid, float> playerscores = new Dictionary<Guid, float>();
		Game theGame = GameHolderBase<Game,Player,Statistics>.Instance.GetCurrentGameData().Data;

		foreach(Player player in theGame.Players.Values) {
			if (player.DroppedOut) {
				// Dropped-out players get -1 in the ranking, so they sort after anyone whose key is
				// zero or more.
				playerscores[player.Id] = -1;
			} else {
				// Ranking key is the score plus the gold rounded down to a multiple of 5, times
				// 0.001. Score 40 with 17 gold gives 17 - 2 = 15 and key 40.015, ahead of 40 with
				// 12 gold at 40.010; gold from 15 to 19 ties. Gold adds less than one point only
				// while it stays under 1000.
				playerscores[player.Id] = player.Score + ((player.Gold - (player.Gold % 5)) * 0.001f);
			}
		}
		List<KeyValuePair<Guid, float>> list = playerscores.ToList();
		// Sorts descending by comparing the second pair's key with the first's; List.Sort is not
		// stable, so players with equal keys can come out in either order.
		list.Sort((pair1,pair2) => pair2.Value.CompareTo(pair1.Value));

		List<Guid> result = new List<Guid>();
		foreach (var pair in list) {
			result.Add(pair.Key);
		}

		GameOverScreen.Instance.GameOver(result);
	}

	[ContextMenu("RevertToLastStadium")]
	public void RevertToLastStadium() {
	}
	/// <summary>
	/// Logs a player's tile lists, one line each, with every entry followed by ", ": available
	/// tiles [3, 7] log "--- Available Tiles: 3, 7, ". Placement orders log each entry's Value.
	/// </summary>
	public void DebugPlayer(Guid playerID) {
		Player player = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data.Players[playerID];
		Db.Log("Player: " + player.Id);
		string tile = "--- Available Tiles: ";
		for (int i = 0; i < player.AvailableTiles.Count; i++) {
			tile += player.AvailableTiles[i] + ", ";
		}
		Db.Log(tile);
		string ttp = "--- Tiles to place: ";
		for (int i = 0; i < player.TilesToPlace.Count; i++) {
			ttp += player.TilesToPlace[i] + ", ";
		}
		Db.Log(ttp);

		string too = "--- Placement Order: ";
		for (int i = 0; i < player.TilePlacementOrders.Count; i++) {
			too += player.TilePlacementOrders[i].Value + ", ";
		}
		Db.Log(too);
	}
}
