/*
 * Implements every IIXSMessageManager callback with an empty body, so the rules can run to the end
 * with nothing shown and no prompt sent. The Request* methods also do nothing, so a move sent
 * through this object never reaches the rules, and the rules must be driven some other way while
 * it is attached. Achievements is null, which the interface allows as meaning no achievements are
 * reported.
 */
using System;
using System.Collections.Generic;
using ddNet.Logic.IXS.Model;

namespace ddNet.Logic.IXS.Controller
{
    /// <summary>
    /// Receives the rules' callbacks and does nothing, to run the rules without a screen.
    /// </summary>
    public class IXSDummyMessageManager : IIXSMessageManager
    {
        /// <summary>
        /// No player is prompted here, so no reply can come back through this object.
        /// </summary>
        public void InteractionPlayerTurn(Guid playerId) { }
        public void RequestDummy(Guid playerId) { }
        public void DisplayDummy(Guid playerId) { }
        /// <summary>
        /// The Display* methods ignore the lists the caller passes; nothing is stored, so these
        /// calls have no side effects and may come in any order.
        /// </summary>
        public void DisplayVictory(List<Guid> scoreorder) { }
        public void DisplayPlacedTile(Guid playerId, int tileId, int xPos, int yPos, int orientation) { }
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
        /// The Request* methods drop the move: no placement, purchase, price or end of turn is
        /// passed on anywhere.
        /// </summary>
        public void RequestEndTurn(Guid playerId) { }
        public void RequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation) { }
        public void RequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex) { }
        public void RequestSetPrice(Guid playerId, List<int> prices) { }
        /// <summary>
        /// Road links, income rises and all the scoring displays below are dropped too, so a game
        /// run through this manager keeps its whole state in the model alone.
        /// </summary>
        public void DisplayTileConnectedByRoadToCaslte(Guid playerId, int tileId, int coordinateX, int coordinateY) { }
        public void DisplayPlayerIncomeIncreased(Guid playerId, int byamount, int newamount) { }
        public void DisplayAddedLandscapeObjects(Guid playerId, List<int> newObjects) { }
        public void DisplayCompletedRegion(Guid playerId, int regionid) { }
        public void DisplayEvaluatingScoringCard(int scoringcardIndex) { }
        public void DisplayTileSquareScore(Guid playerId, int topleftindex, int toprightindex, int bottomleftindex, int bottomrightindex, int score) { }
        public void DisplayRegionScore(Guid playerId, int regionId, int score) { }
        public void DisplayBroochFarmLighthouseSetScore(Guid playerId, int score) { }
        public void DisplayEarnScorePerRessources(Guid playerId, LandscapeObjectType ressourcetype, int ressourceamount, int score, bool isScroll) { }
        public void DisplayBrochsOnMountainsScore(Guid playerId, int regionId, int score) { }
        public void DisplayEarnScoreForMostRessources(Guid playerId, int rank, int score) { }
        public void DisplayFarmAnimalScoring(Guid playerId, int scoreforfarm, List<int> fieldindexes) { }
        public void DisplayCattleOnCastleRoadScore(Guid playerId, int tileId, int score) { }
        public void DisplayCastleRoadScore(Guid playerId, int tileId, int score) { }
        public void DisplayEarnScoreForShipLighthouseRegion(Guid playerId, int regionId, int score) { }
        public void DisplayScoreForVerticalLine(Guid playerId, List<int> tileIds, int score) { }
        public void DisplayLargestSeaScore(Guid playerId, int regionId, int score) { }
        public void DisplayScrollScoring(Guid playerId, int regionId, int fieldId, bool doubled) { }
        public void DisplayGoldToScoreEndgame(Guid playerId, int score) { }
        public void DisplayAITakeOver(Guid userId) { }
        public void RequestUndo() { }
        public void DisplayAIThinking(string message) { }
        /// <summary>
        /// Returns null on every read, so code that reads Achievements from this manager gets no
        /// achievements manager to report to.
        /// </summary>
        public IIXSAchievementsManager Achievements { get { return null; } }
    }
}
