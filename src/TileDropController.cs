using System.Collections.Generic;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An open cell next to the tiles of a board (the fog prefab). A hand tile dropped here snaps in
/// when the rules allow it in at least one orientation. A temporary cell was opened by tentative
/// tiles and goes away with the last of them.
/// </summary>
public class TileDropController : MonoBehaviour, IDropHandler, IPointerExitHandler
{
    // Which cell holds each snapped tile, so a tile dropped on another cell leaves its old one.
    private static readonly Dictionary<TileDragController, TileDropController> snapped = new Dictionary<TileDragController, TileDropController>();

    [SerializeField] private CanvasGroup fog;
    [SerializeField] private CanvasGroup highlight;

    private readonly List<int> legalOrientations = new List<int>();
    private readonly List<int> openedBy = new List<int>();
    private TileDragController held;

    public Vector2 tilePosition { get; private set; }
    public bool Temporary { get; private set; }
    public int TemporaryDepth { get; private set; }

    public void Setup(Vector2 pos, bool instant)
    {
        tilePosition = pos;
        Temporary = false;
        TemporaryDepth = 0;
        openedBy.Clear();
        held = null;
        highlight.alpha = 0f;
        fog.alpha = instant ? 1f : 0f;
        if (!instant)
            Go.to(fog, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 1f));
    }

    public void HighlightDrop(bool show)
    {
        highlight.alpha = show ? 1f : 0f;
    }

    /// <summary>
    /// Works out the orientations the rules allow for the tile in this cell; true when there is one.
    /// </summary>
    public bool SetLegalOrientations(TileDragController tile)
    {
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
        var player = game.Players[MainGameScreenManager.Instance.ActiveLocalPlayer];
        // The rules see the board with the other tiles snapped this turn in their cells.
        var board = new Player { Tiles = (byte[])player.Tiles.Clone() };
        foreach (var order in player.TilePlacementOrders)
        {
            if (order.Value != tile.TileID)
                board.Tiles[order.Key] = order.Value;
        }
        // Board coordinates: the centre is (18, 18) and y grows downward (see MapController).
        int x = (int)tilePosition.x + TileController.Centre;
        int y = (int)tilePosition.y * -1 + TileController.Centre;
        legalOrientations.Clear();
        for (int orientation = 0; orientation < 4; orientation++)
        {
            if (TileController.Fits(game, board, tile.TileID, x, y, orientation))
                legalOrientations.Add(orientation);
        }
        return legalOrientations.Count > 0;
    }

    public bool HasOrientationOptions()
    {
        return legalOrientations.Count > 1;
    }

    /// <summary>
    /// Turns the tile to the next legal orientation after its current one.
    /// </summary>
    public void SetNextOrientation(TileDragController tile)
    {
        if (legalOrientations.Count == 0)
            return;
        int current = tile.GetOrientation();
        int next = legalOrientations.FindIndex(o => o > current);
        tile.SetOrientation(legalOrientations[next >= 0 ? next : 0]);
    }

    public void OnDrop(PointerEventData eventData)
    {
        var tile = TileDragController.draggedObject;
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().Data;
        // The board takes only the player's own hand tile being dragged, never a shop tile.
        if (tile == null || held == tile || tile.DragState != DragState.Dragging || game.GamePhase == GamePhase.Purchasing
            || tile.PlayerID != MainGameScreenManager.Instance.ActiveLocalPlayer || !SetLegalOrientations(tile))
            return;
        TileDropController previous;
        if (snapped.TryGetValue(tile, out previous) && previous != null)
        {
            tile.ClearSnap(previous);
            previous.ReleaseTile();
        }
        held = tile;
        snapped[tile] = this;
        if (!legalOrientations.Contains(tile.GetOrientation()))
            tile.SetOrientation(legalOrientations[0]);
        tile.SetSnap(this);
        tile.DragSuccess(GetComponent<RectTransform>());
        TileSlotController.Instance.SetCurrentTile(tile.gameObject, this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        var tile = held;
        if (tile == null || tile != TileDragController.draggedObject || tile.DragState != DragState.Dragging)
            return;
        tile.ClearSnap(this);
        ReleaseTile();
    }

    public void ReleaseTile()
    {
        if (held != null)
            snapped.Remove(held);
        held = null;
        HighlightDrop(false);
    }

    /// <summary>
    /// This cell was opened by the tentative tile tileId, depth steps away from the fixed tiles.
    /// </summary>
    public void SetupTemporary(int tileId, int depth)
    {
        TemporaryDepth = Temporary ? System.Math.Min(TemporaryDepth, depth) : depth;
        Temporary = true;
        if (!openedBy.Contains(tileId))
            openedBy.Add(tileId);
    }

    /// <summary>
    /// The tentative tile tileId was taken away; true when no tile keeps this cell open any more.
    /// </summary>
    public bool RemoveTemporaryTile(int tileId)
    {
        openedBy.Remove(tileId);
        return Temporary && openedBy.Count == 0;
    }

    /// <summary>
    /// Before the construction is confirmed: the tile may still lie here as it is turned, now that
    /// the other tiles are in place.
    /// </summary>
    public bool CheckBeforeConfirm(TileDragController tile)
    {
        return SetLegalOrientations(tile) && legalOrientations.Contains(tile.GetOrientation());
    }

    public void CompleteDrop(TileDragController tile)
    {
        ReleaseTile();
        tile.FinalDrop();
        tile.PlaceTile((int)tilePosition.x, (int)tilePosition.y);
    }
}
