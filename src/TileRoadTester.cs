/*
 * Runs from the component's context menu. It takes one landscape tile and one player, by turn
 * order, from the current game. It runs the castle-connection check toward each of the tile's four
 * side neighbours and logs when the tile ends up marked as connected.
 */
using UnityEngine;
using ddNet.Logic.IXS.Model;
using ddNet.Logic.IXS.Controller;

public class TileRoadTester : MonoBehaviour {

	public int TileID; //Which position this tile is in
    public int PlayerIndex;

	[ContextMenu("TestItem")]
	public void TestTile() {
        Game gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data;

        LandscapeTile tile = gameData.LandscapeTiles[TileID];
        Player player = gameData.Players[gameData.PlayerOrder[PlayerIndex]];

        //Define the offset to receive from the given tile
        int left = tile.Coordinate.Y * Player.BoardSize + tile.Coordinate.X - 1;
        // Each position is a flat row-major board index, Y * BoardSize + X; with BoardSize 5 and a
        // tile at (2,3), left is 16, right 18, up 12 and bottom 22.
        int right = tile.Coordinate.Y * Player.BoardSize + tile.Coordinate.X + 1;
        int up = (tile.Coordinate.Y - 1) * Player.BoardSize + tile.Coordinate.X;
        int bottom = (tile.Coordinate.Y + 1) * Player.BoardSize + tile.Coordinate.X;

        //Check the surrounding tiles
        TileController.CheckCastleConnection(player, gameData, up, Position.Up, tile);
        TileController.CheckCastleConnection(player, gameData, left, Position.Left, tile);
        TileController.CheckCastleConnection(player, gameData, bottom, Position.Down, tile);
        TileController.CheckCastleConnection(player, gameData, right, Position.Right, tile);

        if (tile.ConnectedToCastle) {
            Debug.Log("Is Connected");
        }
    }
}
