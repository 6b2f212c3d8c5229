/*
 * Defines the single channel between the game rules and whatever presents them. The rules call the
 * Display* and Interaction* methods as the game moves on, and the Request* methods carry a
 * player's choice back in. TileController shows the order of one placement: DisplayPlacedTile
 * comes only after the player's regions are rebuilt. Then come DisplayAddedLandscapeObjects,
 * DisplayCompletedRegion for each newly closed region, DisplayTileConnectedByRoadToCaslte for each
 * newly linked tile, and last DisplayPlayerIncomeIncreased.
 */
using System;
using System.Collections.Generic;
using ddNet.Logic.IXS.Model;

namespace ddNet.Logic.IXS.Controller
{
    /// <summary>
    /// What the rules tell the outside: Display* show what happened, Interaction* hand a player
    /// the move, Request* are a player's moves going back to the rules.
    /// </summary>
    public interface IIXSMessageManager
    {
        void InteractionPlayerTurn(Guid playerId);
        void RequestDummy(Guid playerId);
        void DisplayDummy(Guid playerId);
        void DisplayVictory(List<Guid> scoreorder);
        /// <summary>
        /// TileController.PlaceTile calls this only after the tile's coordinates and orientation
        /// are stored and the regions rebuilt, so an implementation may read them at once.
        /// </summary>
        void DisplayPlacedTile(Guid playerId, int tileId, int xPos, int yPos, int orientation);
        void DisplayIncome(Guid playerId, int totalincome, int newgold);
        void DisplayPlayerTurnEnded(Guid playerId);
        void DisplayTilePurchased(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost);
        void DisplayTileSaved(Guid playerId, int tileId);
        void DisplayDraftedTiles(Guid playerId, List<int> tiles);
        void DisplayFocusPlayer(Guid playerId, int round, GamePhase phase);
        void DisplaySetTilePrices(Guid playerId, List<int> prices);
        void DisplayDiscardedTile(Guid playerId, int discardTileId);
        void DisplayDiscardUnplacableTile(Guid playerId, int tileId);

        void InteractionSetPricePhase(Guid playerId);
        void InteractionPurchasingPhase(Guid playerId, bool reload);
        void InteractionEndTurn(Guid playerId);
        void InteractionConstructionPhase(Guid playerId, List<int> tilesToPlace, bool reload);

        void RequestEndTurn(Guid playerId);
        void RequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation);
        void RequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex);
        void RequestSetPrice(Guid playerId, List<int> prices);

        /// <summary>
        /// Called once for each tile newly linked by road to the castle, never for the start tile
        /// itself; the coordinates are that tile's board cell.
        /// </summary>
        void DisplayTileConnectedByRoadToCaslte(Guid playerId, int tileId, int coordinateX, int coordinateY);
        /// <summary>
        /// byamount is how much this placement raised the income and newamount is the income after
        /// it, which TileController sets to its base plus the tiles linked to the castle.
        /// </summary>
        void DisplayPlayerIncomeIncreased(Guid playerId, int byamount, int newamount);
        /// <summary>
        /// Holds one LandscapeObjectType value, as an int, per object on the placed tile, so a type
        /// appears as many times as the tile carries it.
        /// </summary>
        void DisplayAddedLandscapeObjects(Guid playerId, List<int> newObjects);
        /// <summary>
        /// Sent only for regions that have just closed and contain the tile just placed; regionid
        /// is the region's smallest tileId * 5 + field.
        /// </summary>
        void DisplayCompletedRegion(Guid playerId, int regionid);
        void DisplayEvaluatingScoringCard(int scoringcardIndex);
        void DisplayTileSquareScore(Guid playerId, int topleftindex, int toprightindex, int bottomleftindex, int bottomrightindex, int score);
        void DisplayRegionScore(Guid playerId, int regionId, int score);
        void DisplayBroochFarmLighthouseSetScore(Guid playerId, int score);
        void DisplayEarnScorePerRessources(Guid playerId, LandscapeObjectType ressourcetype, int ressourceamount, int score, bool isScroll);
        void DisplayBrochsOnMountainsScore(Guid playerId, int regionId, int score);
        void DisplayEarnScoreForMostRessources(Guid playerId, int rank, int score);
        void DisplayFarmAnimalScoring(Guid playerId, int scoreforfarm, List<int> fieldindexes);
        void DisplayCattleOnCastleRoadScore(Guid playerId, int tileId, int score);
        void DisplayCastleRoadScore(Guid playerId, int tileId, int score);
        void DisplayEarnScoreForShipLighthouseRegion(Guid playerId, int regionId, int score);
        void DisplayScoreForVerticalLine(Guid playerId, List<int> tileIds, int score);
        void DisplayLargestSeaScore(Guid playerId, int regionId, int score);
        void DisplayScrollScoring(Guid playerId, int regionId, int fieldId, bool doubled);
        void DisplayGoldToScoreEndgame(Guid playerId, int score);

        void DisplayAITakeOver(Guid userId);
        void RequestUndo();
        void DisplayAIThinking(string message);

        /// <summary>Where the rules report the achievements earned when a game ends; null for none.</summary>
        IIXSAchievementsManager Achievements { get; }
    }
}
