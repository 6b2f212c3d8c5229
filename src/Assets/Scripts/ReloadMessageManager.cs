/*
 * Replays recorded game messages against the Game held by the base class, changing state without
 * drawing any UI. HandleMessage routes each incoming object by its runtime type through a
 * TypeSwitch built once in the constructor. Each matched case calls a Request method, which
 * forwards to GameLogicController with the game and this manager as the callback sink. Almost
 * every Display and Interaction callback of IIXSMessageManager is empty, so whatever the
 * controller reports back during replay has no effect. AI takeover is the exception: it marks the
 * player as dropped out and then hands the seat to the AI.
 */
using System;
using System.Collections.Generic;
using Assets._DDNetSharedScripts.MessageManagerNamespace;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Messages.Messages;
using ddNet.Logic.IXS.Model;
using ddNet.BaseLogic.Tools;
using Game = ddNet.Logic.IXS.Model.Game;

namespace Assets.Scripts
{
	public class ReloadMessageManager : ReloadMessageManagerBase<Game>, IIXSMessageManager
	{
		/// <summary>
		/// Maps each replayable message type to the call that reapplies it; end-turn and
		/// AI-takeover notifications are routed the same way as requests.
		/// </summary>
		private readonly TypeSwitch ts;
		private bool consoleentries = false;

		public ReloadMessageManager(bool console)
		{
			consoleentries = console;
			// The chain is built once and reused for every message; a message type without a Case
			// reaches none of these calls.
			ts = new TypeSwitch()
				.Case<RequestPlaceTileMessage>(step => RequestPlaceTile(step.PlayerId, step.TileId, step.XPos, step.YPos, step.Orientation))
				.Case<RequestPurchaseMessage>(step => RequestPurchase(step.PlayerId, step.FromPlayer, step.TileIndex))
				.Case<RequestSetPriceMessage>(step => RequestSetPrice(step.PlayerId, step.Prices))
				.Case<NotifyEndTurnMessage>(step => RequestEndTurn(step.PlayerId))
				.Case<NotifyAiTakeOverMessage>(step => DisplayAITakeOver(step.PlayerId));
		}

		/// <summary>
		/// The concrete runtime type of the message picks the case, not the declared parameter
		/// type.
		/// </summary>
		public override void HandleMessage(object concreteStreamMessage)
		{
			ts.Switch(concreteStreamMessage);
		}

		/// <summary>
		/// Interaction callbacks are empty, so prompts for player input raised while this manager
		/// is the sink do nothing.
		/// </summary>
		public void InteractionPlayerTurn(Guid PlayerId) { }

		public void RequestDummy(Guid PlayerId) { }

		public void DisplayDummy(Guid PlayerId) { }

		public void DisplayVictory(List<Guid> scoreorder) { }

		/// <summary>
		/// Display callbacks like this one are no-ops, so replayed moves update only the game
		/// model.
		/// </summary>
		public void DisplayPlacedTile(Guid playerId, int tileId, int xPos, int yPos, int orientation)
		{
		}

		public void DisplayIncome(Guid playerId, int totalincome, int newgold) { }

		public void DisplayPlayerTurnEnded(Guid playerId) { }

		public void DisplayTilePurchased(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost) { }

		public void DisplayTileSaved(Guid playerId, int tileId) { }

		public void DisplayDraftedTiles(Guid playerId, List<int> tiles) { }

		public void DisplayFocusPlayer(Guid playerId, int round, GamePhase phase) { }

		public void DisplaySetTilePrices(Guid playerId, List<int> prices) { }

		public void DisplayDiscardedTile(Guid playerId, int discardTileId) { }

		public void DisplayDiscardUnplacableTile(Guid playerId, int tileId) { }


		public void InteractionSetPricePhase(Guid playerId) { }

		public void InteractionPurchasingPhase(Guid playerId, bool reload) { }

		public void InteractionEndTurn(Guid playerId) { }

		public void InteractionConstructionPhase(Guid playerId, List<int> tilesToPlace, bool reload) { }

		/// <summary>
		/// Passing this as the manager routes the controller's follow-up callbacks back into the
		/// empty Display methods above.
		/// </summary>
		public void RequestEndTurn(Guid playerId)
		{
			GameLogicController.RequestEndTurn(Game, playerId, this);
		}

		/// <summary>
		/// Reapplies a recorded tile placement with the same position and orientation values the
		/// message carried.
		/// </summary>
		public void RequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation)
		{
			GameLogicController.RequestPlaceTile(Game, playerId, this, tileId, xPos, yPos, orientation);
		}

		/// <summary>
		/// Reapplies a recorded purchase: the buyer, the seller and the index of the bought tile
		/// are passed through unchanged.
		/// </summary>
		public void RequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex)
		{
			GameLogicController.RequestPurchase(Game, playerId, this, fromPlayer, tileIndex);
		}

		/// <summary>
		/// The price list is handed on as the same list object the message holds.
		/// </summary>
		public void RequestSetPrice(Guid playerId, List<int> prices)
		{
			GameLogicController.RequestSetPrice(Game, playerId, this, prices);
		}

		public void DisplayTileConnectedByRoadToCaslte(Guid playerId, int tileId, int coordinateX, int coordinateY) { }

		public void DisplayPlayerIncomeIncreased(Guid playerId, int byamount, int newamount) { }

		public void DisplayAddedLandscapeObjects(Guid playerId, List<int> newObjects) { }

		public void DisplayCompletedRegion(Guid playerId, int regionid) { }

		public void DisplayEvaluatingScoringCard(int scoringcardIndex) { }

		public void DisplayTileSquareScore(Guid playerId, int topleftindex, int toprightindex, int bottomleftindex, int bottomrightindex, int score) {
		}

		public void DisplayRegionScore(Guid playerId, int regionId, int score) {
		}

		public void DisplayDoubleScrollScore(Guid playerId, int regionId, int fieldId) { }

		public void DisplayBroochFarmLighthouseSetScore(Guid playerId, int score) {
		}

		public void DisplayEarnScorePerRessources(Guid playerId, LandscapeObjectType ressourcetype, int ressourceamount, int score, bool isScroll)
		{
		}

		public void DisplayBrochsOnMountainsScore(Guid playerId, int regionId, int score) {
		}

		public void DisplayEarnScoreForMostRessources(Guid playerId, int rank, int score) {
		}

		public void DisplayFarmAnimalScoring(Guid playerId, int scoreforfarm, List<int> fieldindexes) {
		}

		public void DisplayCattleOnCastleRoadScore(Guid playerId, int tileId, int score) {
		}

		public void DisplayCastleRoadScore(Guid playerId, int tileId, int score) {
		}

		public void DisplayEarnScoreForShipLighthouseRegion(Guid playerId, int regionId, int score) {
		}

		public void DisplayScoreForVerticalLine(Guid playerId, List<int> tileIds, int score) {
		}

		public void DisplayLargestSeaScore(Guid playerId, int regiondId, int score) {
		}

		public void DisplayScrollScoring(Guid playerId, int regionId, int fieldId, bool doubled) { }

		public void DisplayGoldToScoreEndgame(Guid playerId, int score) {
		}

		/// <summary>
		/// AI takeover is replayed as a state change through the logic controller rather than only
		/// shown, so later replayed moves by that player see the AI in control; the seat is out of
		/// the game, surrendered or out of time, as on the server.
		/// </summary>
		public void DisplayAITakeOver(Guid userId)
		{
			// The flag is set before the controller call, so AITakeOver already sees the seat as
			// dropped out.
			Game.Players[userId].DroppedOut = true;
			GameLogicController.AITakeOver(Game, userId, this);
		}
		/// <summary>
		/// Unlike the other requests, undo passes only the game and no manager, so no callbacks
		/// come back here.
		/// </summary>
		public void RequestUndo()
		{
			GameLogicController.RequestUndo(Game);
		}

		public void DisplayAIThinking(string message) {
		}

		/// <summary>
		/// Callers must handle a null achievements manager during replay.
		/// </summary>
		public IIXSAchievementsManager Achievements { get { return null; } }
	}
}
