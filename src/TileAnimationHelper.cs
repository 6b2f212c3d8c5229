/*
 * Animates tile objects between the bag, player tile slots, shop slots and the map, moving each
 * along a quadratic Bezier curve while it scales. Every public method returns a promise whose
 * Deferred is resolved only from the finish callback that Move runs on arrival, so callers can
 * chain on the animation ending. LerpBezierPosition gives Move each frame's position. ScreenCenter
 * supplies the curve's control point, and BagTransform is where pulled tiles start and returned
 * tiles end.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using ddNet.Logic.IXS.Controller;
using UnityEngine;
using Promises;
using UnityEngine.UI;

public class TileAnimationHelper : zfMonoBehaviourSingleton<TileAnimationHelper>
{
    [SerializeField] private RectTransform ScreenCenter;
    [SerializeField] private Transform BagTransform;


    /// <summary>
    /// Spawns the tile from the pool at the bag at scale 0.1 and flies it to slot. A local tile is
    /// registered with TileSlotController before the flight starts, not after it lands.
    /// </summary>
    public Promise PullTileFromBag(bool isLocal, int tileID, Transform slot, int offset, float targetScale = 0.47f)
    {
        var def = new Deferred();
        var prefab = Prefabholder.Instance.GetTilePrefab(tileID);
        var tile = TrashMan.spawn(prefab, new Vector3(), new Quaternion());
        tile.transform.SetParent(BagTransform);
        tile.transform.localScale = Vector3.one * 0.1f;
        tile.transform.position = BagTransform.position;

        var middle = slot.transform.position.x + (tile.transform.position.x - slot.transform.position.x) * 0.5f;
        // For a local pull the arc bends toward the x midway between bag and slot, at 15 - offset
        // * 3 above the screen centre, so offset 2 gives +9 and each offset takes a slightly
        // different path. Remote pulls curve through the screen centre itself.
        var controlPosition = isLocal ? new Vector3(middle, ScreenCenter.transform.position.y + (15 - offset * 3), ScreenCenter.transform.position.z) : ScreenCenter.transform.position;

        if (isLocal)
        {
            TileSlotController.Instance.AddTile(tileID, tile);
        }

        StartCoroutine(Move(tile.transform, Vector3.one * 0.1f, Vector3.one * targetScale, tile.transform.position, controlPosition, slot.transform.position, false, () =>
        {
            tile.transform.SetParent(slot);
            // Zeroing the anchored position after reparenting snaps the tile onto the slot's
            // anchor.
            tile.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            SoundManager.Instance.Play("TilePlace");
            def.Resolve();
        }));

        return def.Promise();
    }


    public Promise PutTileIntoBag(Transform tile, bool isLocal)
    {
        var def = new Deferred();
        // Reparenting happens first, so the tile flies as a child of the bag; it shrinks to 0.1
        // and goes back to the pool on arrival.
        tile.SetParent(BagTransform);

        var middle = tile.transform.position.x + (BagTransform.position.x - tile.transform.position.x) * 0.5f;

        var controlPosition = new Vector3(middle, ScreenCenter.transform.position.y, ScreenCenter.transform.position.z);

        SoundManager.Instance.Play("Drag");
        StartCoroutine(Move(tile, tile.transform.localScale, Vector3.one * 0.1f, tile.transform.position, isLocal ? controlPosition : ScreenCenter.transform.position, BagTransform.position, false, () =>
        {
            SoundManager.Instance.Play("TilePlace");
            TrashMan.despawn(tile.gameObject);
            def.Resolve();
        }));

        return def.Promise();
    }

    public Promise BuyTile(Guid buyingplayerId, Guid fromPlayerId, int pieceId)
    {
        var def = new Deferred();
        // The tile's source depends on whether the seller is the active local player: their own
        // tile slot, otherwise the first child of the seller's shop slot. TileIndex is set and the
        // buyer's slot deactivated only after the tile lands.
        var isLocal = fromPlayerId == MainGameScreenManager.Instance.ActiveLocalPlayer;
        TilePurchaseController purchaseController = PlayerShopController.Instance.GetPlayerShop(buyingplayerId).GetEmptySlot();
        var slot = purchaseController.Slot;

        var tile = isLocal ? TileSlotController.Instance.GetTile(pieceId)
            : PlayerShopController.Instance.GetPlayerShop(fromPlayerId).GetTileShop(pieceId).Slot.GetChild(0);

        SoundManager.Instance.Play("Drag");
        StartCoroutine(Move(tile, tile.transform.localScale, Vector3.one * 0.235f, tile.transform.position, ScreenCenter.transform.position, slot.position, false, () =>
        {
            tile.transform.SetParent(slot);
            purchaseController.TileIndex = pieceId;
            purchaseController.Deactivate();
            tile.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            SoundManager.Instance.Play("TilePlace");
            def.Resolve();
        }));

        return def.Promise();
    }

    public Promise PlaceTile(GameObject tile, int xPos, int yPos, int orientation)
    {
        var def = new Deferred();

        tile.transform.SetParent(transform);

        var dragController = tile.GetComponent<TileDragController>();
        dragController.DragTriggerDir = DragTriggerDir.None;
        dragController.SetupIcons();

        tile.GetComponent<Image>().raycastTarget = false;
        SoundManager.Instance.Play("Drag");
        MapController._.SetScroll(false);

        // Rotates to orientation * 90 degrees about z over half the GUI duration, then flies the
        // tile to its map slot; map scrolling stays off until the tile is set up.
        Go.to(tile.transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f,
            new GoTweenConfig().localEulerAngles((Vector3.forward * 90 * orientation), false)
            .onComplete((a) =>
            {
                // Grid coordinates are shifted so Centre maps to zero and y is negated: xPos =
                // Centre + 2, yPos = Centre + 1 gives map key (2, -1).
                var position = new Vector2(xPos - TileController.Centre, (yPos - TileController.Centre) * (-1));
                var tilePos = MapController.Instance.Map[position];

                // SetParent keeps world transforms by default, so setting unit scale under the
                // slot and reparenting back yields the local scale under this object that matches
                // the slot's size. The old scale is then restored as the flight's start scale.
                var oldScale = tile.transform.localScale;
                tile.transform.SetParent(tilePos.transform);
                tile.transform.localScale = Vector3.one;
                tile.transform.SetParent(transform);
                var endScale = tile.transform.localScale;
                tile.transform.localScale = oldScale;

                var controlPosition = ScreenCenter.transform.position;
                controlPosition.x = tile.transform.position.x;
                MapController.Instance.HighlightSlots(false);
                StartCoroutine(Move(tile.transform, oldScale, endScale, tile.transform.position, controlPosition, tilePos.transform.position, true, () =>
                {
                    MapController.Instance.RemoveSlot(tilePos.GetComponent<TileDropController>());
                    MapController.Instance.SetupTile(tile, position, false);
                    MapController.instance.AddToMap(tile.transform);
                    SoundManager.Instance.Play("TilePlace");
                    MapController._.SetScroll(true);
                    def.Resolve();
                }));
            }));
        return def.Promise();
    }

    /// <summary>
    /// Quadratic Bezier by nested interpolation: at t = 0.5 the result is 0.25 start + 0.5 control
    /// + 0.25 end, and t = 0 or 1 gives start or end exactly.
    /// </summary>
    private Vector3 LerpBezierPosition(Vector3 start, Vector3 end, Vector3 control, float t)
    {
        var p0 = Vector3.Lerp(start, control, t);
        var p1 = Vector3.Lerp(control, end, t);
        return Vector3.Lerp(p0, p1, t);
    }

    /// <summary>
    /// Timer grows by deltaTime / GUIMovementDuration, so a flight lasts that many seconds at any
    /// frame rate. Vector3.Lerp clamps t, so an overshooting last frame still lands exactly on
    /// endPos and endScale.
    /// </summary>
    private IEnumerator Move(Transform entity, Vector3 startScale, Vector3 endScale, Vector3 startPos, Vector3 controlPos, Vector3 endPos, bool block, Action finishAction)
    {
        var timer = 0f;
        entity.transform.localScale = startScale;
        var speed = 1f / ParameterHolder._.GUIMovementDuration;
        while (timer < 1f)
        {
            if (block)
            {
                MapController._.SetScroll(false);
            }
            timer += Time.deltaTime * speed;
            entity.transform.position = LerpBezierPosition(startPos, endPos, controlPos, timer);
            entity.transform.localScale = Vector3.Lerp(startScale, endScale, timer);
            yield return 0;
        }
        if (finishAction != null)
        {
            Run.After(0f, finishAction);
        }
    }
}
