/*
 * Builds and animates the on-screen map of one player's placed landscape tiles. SetupMap turns
 * game-data tile coordinates into grid positions scaled by mapScale and registers each tile
 * through SetupTile, which also places fog drop slots on the four neighbouring cells. The Map,
 * MapPosition, DropSlots and MapIcons collections are shared state: tiles and drop slots both live
 * in Map, and every scoring animation later looks tiles and their icons up through them. The
 * scoring highlights return promises that resolve once their timed tweens finish, and they turn
 * map scrolling off while they run. SwitchToMap fades a transition overlay in, rebuilds the map
 * for another player, and fades it out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Promises;
using System.Linq;
using _DDNetLibs;
using Assets.Scripts.Shared;

/// <summary>
/// Singleton component that owns every tile, drop slot and icon shown on the map canvas.
/// </summary>
public class MapController : zfMonoBehaviourSingleton<MapController> {

    /// <summary>
    /// Pixels per grid cell: a grid position is multiplied by this to get a RectTransform
    /// anchoredPosition, so (2,-1) sits at (512,-256).
    /// </summary>
    public static float mapScale = 256f;

    [SerializeField] private ScrollRect MapScroll;
    [SerializeField] private Transform TileHolder, FogHolder, MapPreview;
    [SerializeField] private GameObject FogPrefab, BundlePrefab;
    [SerializeField] private ParticleSystem transitionFog;
    [SerializeField] private CanvasGroup transitionGroup;

    /// <summary>
    /// Keyed by grid position. It holds placed tile objects and fog drop-slot objects alike, so
    /// ContainsKey means the cell is taken by either kind.
    /// </summary>
    public Dictionary<Vector2, GameObject> Map;
    /// <summary>
    /// Reverse of Map. It is kept in step with it by SetupTile, SpawnSlot and RemoveSlot, and gives
    /// an object's grid position for panning.
    /// </summary>
    private Dictionary<GameObject, Vector2> MapPosition;
    /// <summary>
    /// Every drop slot spawned since the last SetupMap. RemoveSlot takes entries out again.
    /// </summary>
    private List<TileDropController> DropSlots;
    /// <summary>
    /// MapIcon children cached per tile object when SetupTile registers it. Drop slots never get an
    /// entry here.
    /// </summary>
    private Dictionary<GameObject, MapIcon[]> MapIcons;

    /// <summary>
    /// The x and y fields hold the smallest grid x and y seen among spawned slots. Width and height
    /// hold the largest x and y, not sizes. MapZoom receives it as is.
    /// </summary>
    public Rect mapBounds;

    /// <summary>
    /// Set while a map-switch fade runs, so a second switch request resolves at once instead of
    /// starting an overlapping transition.
    /// </summary>
    private bool transitioning = false;          

    /// <summary>
    /// Tile to be scored by ActivateScroll. These are written by PrepareScroll, which must run
    /// first.
    /// </summary>
    private Guid scrollPlayer;
    private int scrollField;   

    /// <summary>
    /// Player whose tiles are currently built. Clear(true) resets it to Guid.Empty, so any
    /// following SwitchToMap rebuilds.
    /// </summary>
    public Guid ViewPlayer { get; private set; }

    /// <summary>
    /// Replaces every scroll listener, including any other ones, with the tutorial drag check.
    /// </summary>
    public void SetupTutorial() {
        MapScroll.onValueChanged.RemoveAllListeners();
        MapScroll.onValueChanged.AddListener(a => Dragged());
    }

    /// <summary>
    /// Advances the tutorial only when the basic tutorial is on exactly that step. Any other drag
    /// is ignored.
    /// </summary>
    private void Dragged() {
        if(MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Basic && MainGameScreenManager.Instance.TutorialStep == 5)
            TutorialHelper.Instance.AdvanceTutorial(true);
    }   

    /// <summary>
    /// True when the map on screen belongs to the local player who is currently active.
    /// </summary>
    public bool IsPlayerMap { get { return MainGameScreenManager.Instance.ActiveLocalPlayer == ViewPlayer; } }

    /// <summary>
    /// Rebuilds the whole map for one player. The tiles array gives the tile ids, and positions and
    /// orientations come from the game data. Orders are only drawn when viewing the active local
    /// player.
    /// </summary>
    public void SetupMap(Guid playerId, byte[] tiles, List<KeyValuePair<int, byte>> tilePlacementOrders) {      
        ViewPlayer = playerId;      
        // New collections drop all references to the previous map's objects before Clear despawns
        // the objects themselves.
        Map = new Dictionary<Vector2, GameObject>();
        MapPosition = new Dictionary<GameObject, Vector2>();
        MapIcons = new Dictionary<GameObject, MapIcon[]>();
        DropSlots = new List<TileDropController>();
        mapBounds = new Rect(0, 0, 0, 0);

        // Passing false keeps the scroll listeners and the ViewPlayer just assigned.
        Clear(false);

        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        ScoringController.Instance.UpdateScoringInfos(game.Data.Players[playerId]);

        // Entries equal to Player.NoTile mark empty cells and are skipped. Every other entry is
        // looked up as a landscape tile id.
        for (int i = 0; i < tiles.Length; i++) {
            var tileId = tiles[i];
            if(tileId == Player.NoTile) continue;

            LandscapeTile tile = game.Data.LandscapeTiles[tileId];

            var tileObject = TrashMan.spawn(Prefabholder.Instance.GetTilePrefab(tileId));
            tileObject.transform.SetParent(TileHolder);
            tileObject.transform.localScale = Vector3.one;
            tileObject.transform.localEulerAngles = Vector3.forward * 90 * tile.Orientation;
            // Board coordinates are shifted so the centre cell becomes (0,0), and Y is negated
            // because board rows grow downwards while UI Y grows upwards. For example, Centre+2,
            // Centre+1 becomes (2,-1).
            Vector2 newTilePos = new Vector2(tile.Coordinate.X - TileController.Centre, (tile.Coordinate.Y - TileController.Centre) * -1);
            RectTransform tileRect = tileObject.GetComponent<RectTransform>();
            tileRect.anchoredPosition = newTilePos * MapController.mapScale;          
            TileDragController tileDrag = tileObject.GetComponent<TileDragController>();
            // Tiles already on the board get no drag trigger and no raycast target, so they cannot
            // be picked up again.
            tileDrag.DragTriggerDir = DragTriggerDir.None;
            tileDrag.SetupIcons();
            tileObject.GetComponent<Image>().raycastTarget = false;
            // The instant flag lets SetupTile replace a drop slot already sitting on this cell.
            SetupTile(tileObject, newTilePos, true);

            // Must follow SetupTile, because CheckScroll reads MapIcons[tileObject], which
            // SetupTile fills.
            CheckScroll(tile, game.Data.Players[playerId], tileObject);
        }

        // The tiles in these placement orders are built the same way as the committed tiles above.
        // Other players' orders are never shown.
        if(MainGameScreenManager.Instance.ActiveLocalPlayer == playerId) {
            foreach (var tileOrder in tilePlacementOrders) {
                var tileId = tileOrder.Value;
                if(tileId == Player.NoTile) continue;

                LandscapeTile tile = game.Data.LandscapeTiles[tileId];

                var tileObject = TrashMan.spawn(Prefabholder.Instance.GetTilePrefab(tileId));
                tileObject.transform.SetParent(TileHolder);
                tileObject.transform.localScale = Vector3.one;
                tileObject.transform.localEulerAngles = Vector3.forward * 90 * tile.Orientation;
                Vector2 newTilePos = new Vector2(tile.Coordinate.X - TileController.Centre, (tile.Coordinate.Y - TileController.Centre) * -1);
                RectTransform tileRect = tileObject.GetComponent<RectTransform>();
                tileRect.anchoredPosition = newTilePos * MapController.mapScale;
                TileDragController tileDrag = tileObject.GetComponent<TileDragController>();
                tileDrag.DragTriggerDir = DragTriggerDir.None;
                tileDrag.SetupIcons();
                tileObject.GetComponent<Image>().raycastTarget = false;
                SetupTile(tileObject, newTilePos, true);

                CheckScroll(tile, game.Data.Players[playerId], tileObject);
            }
        }

        // Recentres the view on the grid origin once all tiles exist.
        MapZoom.Instance.PanToTile(0, 0, -1f);
    }

    /// <summary>
    /// For a tile with a bonus score, it reads the region whose id is at index 4 of the tile's
    /// RegionIds. If that region has no open edges left, the tile's scroll icons are highlighted in
    /// that region's landscape type.
    /// </summary>
    private void CheckScroll(LandscapeTile tile, Player player, GameObject tileObject) {
        if(tile.BonusScore != null) {
            Region scrollRegion = player.Regions[tile.RegionIds[4]];
            if(scrollRegion.OpenEdges == 0) {
                var icons = MapIcons[tileObject];
                for (int i = 0; i < icons.Length; i++) {
                    if(icons[i].isScroll) {
                        icons[i].HighlightScroll(scrollRegion.LandscapeType);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Despawns all children of the tile, fog and preview holders back to the pool. With init true
    /// it also detaches the scroll listeners and forgets the viewed player.
    /// </summary>
    public void Clear(bool init) {
        if(init) {
            MapScroll.onValueChanged.RemoveAllListeners();
            ViewPlayer = Guid.Empty;
        }

        // Children are gathered into a list first, so the holders' hierarchy does not change while
        // it is being enumerated.
        var childs = new List<GameObject>();
        foreach (Transform child in TileHolder) {
            childs.Add(child.gameObject);
        }
        foreach (Transform child in FogHolder) {
            childs.Add(child.gameObject);
        }
        foreach (Transform child in MapPreview) {
            childs.Add(child.gameObject);
        }
        foreach (GameObject child in childs) {
            TrashMan.despawn(child);
        }
    }

    /// <summary>
    /// Turns dragging of the ScrollRect and MapZoom zooming on or off together. The highlight
    /// animations call it with false on entry and true on resolve.
    /// </summary>
    public void SetScroll(bool scroll) {
        MapScroll.enabled = scroll;
        MapZoom.Instance.SetZoom(scroll);
    }

    public void AddToMap(Transform tile) {
        tile.SetParent(TileHolder);
    }

    public void AddToPreview(Transform tile) {
        tile.SetParent(MapPreview);
    }
    
    /// <summary>
    /// Does nothing before the first SetupMap, while DropSlots is still null.
    /// </summary>
    public void HighlightSlots(bool activate) {
        if(DropSlots != null) {
            for (int i = 0; i < DropSlots.Count; i++) {
                if(DropSlots[i] != null) DropSlots[i].HighlightDrop(activate);
            }
        }
    }

    /// <summary>
    /// Registers a tile object at a grid position, caches its icons, and opens drop slots on the
    /// four orthogonal neighbours. SpawnSlot skips any neighbour cell that is already taken.
    /// </summary>
    public void SetupTile(GameObject tile, Vector2 newTilePos, bool instant = false) {
        // Only the instant path removes a drop slot already stored at this cell. RemoveSlot also
        // clears its Map and MapPosition entries before the tile takes the cell.
        if(instant && Map.ContainsKey(newTilePos)) {
            RemoveSlot(Map[newTilePos].GetComponent<TileDropController>());
        }
        Map[newTilePos] = tile;
        MapPosition[tile] = newTilePos;
        // Icons are set up for the viewed player, so a rebuild for another player refreshes them.
        MapIcon[] icons = tile.GetComponentsInChildren<MapIcon>();
        MapIcons[tile] = icons;
        for (int i = 0; i < icons.Length; i++) {
            icons[i].SetupInfo(ViewPlayer);
        }

        // Neighbours at ±1 on x and y. For a tile at (0,0), slots appear at (1,0), (-1,0), (0,1)
        // and (0,-1) where free.
        SpawnSlot(newTilePos + new Vector2(1, 0), instant);
        SpawnSlot(newTilePos + new Vector2(-1, 0), instant);
        SpawnSlot(newTilePos + new Vector2(0, 1), instant);
        SpawnSlot(newTilePos + new Vector2(0, -1), instant);
    }

    /// <summary>
    /// Handles a tile the local player has dropped but not committed. It opens temporary slots one
    /// level deeper than the slot it was dropped on, and writes the tile's coordinate, orientation
    /// and placement order into the live game data.
    /// </summary>
    public void SetupTemporaryTile(GameObject tile, Vector2 newTilePos, TileDropController drop) {        
        TileDragController control = tile.GetComponent<TileDragController>();
        // With getTemp set, SpawnSlot returns a new slot, an existing temporary slot at that cell,
        // or null.
        control.AddTemporarySlot(SpawnSlot(newTilePos + new Vector2(1, 0), false, true), drop.TemporaryDepth + 1);
        control.AddTemporarySlot(SpawnSlot(newTilePos + new Vector2(-1, 0), false, true), drop.TemporaryDepth + 1);
        control.AddTemporarySlot(SpawnSlot(newTilePos + new Vector2(0, 1), false, true), drop.TemporaryDepth + 1);
        control.AddTemporarySlot(SpawnSlot(newTilePos + new Vector2(0, -1), false, true), drop.TemporaryDepth + 1);

        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        var player = game.Data.Players[MainGameScreenManager.Instance.ActiveLocalPlayer];

        // Reverse of the SetupMap conversion. Grid (2,-1) becomes board X Centre+2 and Y Centre+1,
        // and the order key is the row-major index Y*BoardSize+X.
        int posX = (int)newTilePos.x + TileController.Centre;
        int posY = (int)newTilePos.y * -1 + TileController.Centre;
        int tilePosition = posY * Player.BoardSize + posX;

        int tileId = control.TileID;
        game.Data.LandscapeTiles[tileId].Coordinate = new Coordinate(posX, posY);

        int orientation = control.GetOrientation();
        game.Data.LandscapeTiles[tileId].Orientation = orientation;

        // Walks backwards so RemoveAt does not shift entries still to be checked. Any earlier
        // order for this tile id is dropped, so re-dropping a tile leaves one order.
        for (int i = player.TilePlacementOrders.Count - 1; i >= 0; i--) {
            if(player.TilePlacementOrders[i].Value == (byte)tileId)
                player.TilePlacementOrders.RemoveAt(i);
        }
        // Tile ids are stored as bytes in the orders, matching the byte comparison above.
        player.TilePlacementOrders.Add(new KeyValuePair<int, byte>(tilePosition, (byte)tileId));

        // Both effects receive the tile's pixel position in map space, not its grid position.
        SeaMonsterController.Instance.SpawnNessie(newTilePos * mapScale);
        KrakenController.Instance.CheckRange(newTilePos * mapScale);
    }

    /// <summary>
    /// Drops every placement order for the tile id from the active local player's list. Tile and
    /// slot objects are left untouched.
    /// </summary>
    public void RemoveTemporaryTile(int tileId) {
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        var player = game.Data.Players[MainGameScreenManager.Instance.ActiveLocalPlayer];

        for (int i = player.TilePlacementOrders.Count - 1; i >= 0; i--) {
            if(player.TilePlacementOrders[i].Value == (byte)tileId)
                player.TilePlacementOrders.RemoveAt(i);
        }
    }

    /// <summary>
    /// Asks every drop slot whether the dragged tile fits there. Each slot is called even when not
    /// highlighted, and the return value is how many slots accepted.
    /// </summary>
    public int PrepareSlots(TileDragController draggedObject, bool highlight) {
        int count = 0;
        foreach (var slot in DropSlots) {
            if(slot.SetLegalOrientations(draggedObject)) {
                if(highlight) slot.HighlightDrop(true);
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Unregisters a slot from Map and MapPosition when it is still registered, removes it from
    /// DropSlots, and returns its object to the pool.
    /// </summary>
    public void RemoveSlot(TileDropController slot) {
        if(slot.gameObject != null && MapPosition.ContainsKey(slot.gameObject)) {
            var pos = MapPosition[slot.gameObject];
            MapPosition.Remove(slot.gameObject);
            Map.Remove(pos);
        }
        DropSlots.Remove(slot);
        TrashMan.despawn(slot.gameObject);
    }

    /// <summary>
    /// Spawns a fog drop slot on a free cell, registers it in Map, MapPosition and DropSlots, and
    /// widens mapBounds to cover it.
    /// </summary>
    private TileDropController SpawnSlot(Vector2 pos, bool instant, bool getTemp = false) {
        if(!Map.ContainsKey(pos)) {
            var dropslot = TrashMan.spawn(FogPrefab);
            dropslot.transform.SetParent(FogHolder);
            dropslot.transform.localScale = Vector3.one;
            dropslot.GetComponent<RectTransform>().anchoredPosition = pos * mapScale;
            TileDropController drop = dropslot.GetComponent<TileDropController>();
            DropSlots.Add(drop);
            drop.Setup(pos, instant);
            Map[pos] = dropslot;
            MapPosition[dropslot] = pos;

            // Keeps the min and max grid coordinates of all slots. A slot at (-3,2) lowers x to -3
            // and raises height to at least 2. Because the rect starts at zero, both ranges always
            // include 0.
            if(mapBounds.x > pos.x) mapBounds.x = pos.x;
            if(mapBounds.y > pos.y) mapBounds.y = pos.y;
            if(mapBounds.width < pos.x) mapBounds.width = pos.x;
            if(mapBounds.height < pos.y) mapBounds.height = pos.y;

            // MapZoom gets the new bounds after every slot, so panning limits follow the growing
            // map.
            UpdateBounds();

            return drop;
        } else if(getTemp && Map.ContainsKey(pos) && Map[pos] != null) {
            var map = Map[pos].GetComponent<TileDropController>();
            if(map != null && map.Temporary) 
                return map;
        }
        // Null means nothing new was spawned and no temporary slot was reused.
        return null;
    }

    public void UpdateBounds() {
        MapZoom.Instance.SetBounds(mapBounds);
    }

    /// <summary>
    /// Starts a fade-covered rebuild when the requested player differs from the viewed one. The out
    /// flag tells the caller whether a switch began. The promise resolves after the overlay has
    /// faded back out, or immediately when no switch happens.
    /// </summary>
    public Promise SwitchToMap(Player player, string origin, out bool switchMap, bool useData = false) {      
        Deferred def = new Deferred();
        TileViewController.Instance.Hide();        
        //Switching Player Map
        if(player.Id != ViewPlayer && !transitioning) {
            Db.LogWarning("Switch Map " + origin);
            SoundManager.Instance.Play("ScoreLighthouse");
            // The flag is set before the tween starts and cleared only in the fade-out callback,
            // so the rebuild and both fades count as one transition.
            transitioning = true;
            Go.to(transitionGroup, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 1f).onComplete(a => {
                // useData rebuilds from the stored tile snapshot instead of the player's live
                // tiles and orders; a game left during the fade is not rebuilt.
                if(GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData() == null)
                    Db.Log("Switch Map: no game");
                else if(useData)
                    SetupMap(player.Id, DataHolder.Instance.GetStoredPlayerTiles(player.Id), DataHolder.Instance.GetStoredPlayerTilePlacementOrders(player.Id));
                else
                    SetupMap(player.Id, player.Tiles, player.TilePlacementOrders);
                // The fade-out takes twice the fade-in time. With a movement duration of 0.4 s,
                // that is 0.4 s in and 0.8 s out.
                Go.to(transitionGroup, ParameterHolder._.GUIMovementDuration*2, new GoTweenConfig().floatProp("alpha", 0f).onComplete(b => {
                    transitioning = false;      
                    def.Resolve();      
                }));
            }));
            // The flag is set as soon as the fade starts, before the rebuild has happened.
            switchMap = true;
        } else {
            // No switch: the promise is resolved before it is returned, so Done callbacks attached
            // later still run.
            switchMap = false;
            def.Resolve();
        }
        return def.Promise();
    }

    /// <summary>
    /// Same as SwitchToMap for callers that do not need the switch flag.
    /// </summary>
    public Promise SwitchAnimation(Player player, string origin, bool useData = false) {
        bool notNeeded;
        return SwitchToMap(player, origin, out notNeeded, useData);
    }

    /// <summary>
    /// Finds a tile's map object from the coordinate stored in the game data. The Dictionary
    /// indexer throws when no object is registered at that cell.
    /// </summary>
    public GameObject GetTileObject(int tile, Guid PlayerId) {
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

        Coordinate tileCoordinate = game.Data.LandscapeTiles[tile].Coordinate;
        Vector2 position = new Vector2(tileCoordinate.X - TileController.Centre, (tileCoordinate.Y - TileController.Centre) * -1);
        GameObject tileObject = Map[position];

        return tileObject;
    }     

    /// <summary>
    /// Direct Map lookup. This can return a drop slot as well as a tile, and throws for an empty
    /// cell.
    /// </summary>
    public GameObject GetTileObject(Vector2 position) {        
        GameObject tileObject = Map[position];
        return tileObject;
    }    

    /// <summary>
    /// Plays the income animation on one tile. The tile's non-scroll barrel icons punch one after
    /// another, each spawning a gold token. A tile without barrels punches as a whole instead. The
    /// promise resolves once the sequence is over.
    /// </summary>
    public Promise HighlightIncomeTile(GameObject tileObject, Guid PlayerId, int gold, bool pan) {		
        Deferred def = new Deferred();
        float duration = ParameterHolder.Instance.GUIMovementDuration * 1.5f;
        // The barrels' punches keep this length; duration grows to the resolve time below.
        float punch = duration;

        List<Transform> barrels = new List<Transform>();
        // Only icons cached for this tile by SetupTile are considered, so the object must be a
        // registered tile.
        foreach (MapIcon icon in MapIcons[tileObject]) {
            if(icon.type == MapIcon.IconType.Barrel && !icon.isScroll)
                barrels.Add(icon.transform);
        }

        //Focus Iconi
        if(pan) MapZoom.Instance.PanToTile(MapPosition[tileObject].x, MapPosition[tileObject].y, 0.6f).Done(delegate() {
            // Runs after the pan finishes. The else branch below does the same work without
            // panning.
            if(barrels.Count == 0) {
                Go.to(tileObject.transform, duration, new GoTweenConfig().scale(0.85f).setEaseType(GoEaseType.Punch));
                ShowIncomeEffekt(PlayerId, gold, tileObject.transform);
            } else {
                // Barrels start half a duration apart. With duration d=0.6, two barrels punch at 0
                // and 0.3.
                float delay = 0;
                for (int i = 0; i < barrels.Count; i++) {
                    var barrel = barrels[i];
                    Run.After(delay, delegate() {
                        Go.to(barrel, punch, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.Punch));
                        ShowIncomeEffekt(PlayerId, gold, barrel);
                    });
                    delay += duration * 0.5f;
                }
                // Resolve time is d + n·d/2 + d/2. For d=0.6 and two barrels that gives
                // 0.6+0.6+0.3=1.5 s. Without barrels it stays at d.
                duration += delay + (duration * 0.5f);
            }

            Run.After(duration, delegate() {
                def.Resolve();
            });
        }); else {
            // Same timing as the panned branch, started immediately.
            if(barrels.Count == 0) {
                Go.to(tileObject.transform, duration, new GoTweenConfig().scale(0.85f).setEaseType(GoEaseType.Punch));
                ShowIncomeEffekt(PlayerId, gold, tileObject.transform);
            } else {
                float delay = 0;
                for (int i = 0; i < barrels.Count; i++) {
                    var barrel = barrels[i];
                    Run.After(delay, delegate() {
                        Go.to(barrel, punch, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.Punch));
                        ShowIncomeEffekt(PlayerId, gold, barrel);
                    });
                    delay += duration * 0.5f;
                }
                duration += delay + (duration * 0.5f);
            }

            Run.After(duration, delegate() {
                def.Resolve();
            });
        }

        return def.Promise();
    }   
    
    /// <summary>
    /// Spawns a pooled gold token on the movement layer at the icon's world position, labels it
    /// with the amount, and hands it to the income animation.
    /// </summary>
    private void ShowIncomeEffekt(Guid PlayerId, int gold, Transform parent) {
        GameObject token = TrashMan.spawn(Prefabholder.Instance.GetGoldToken());		
        token.transform.SetParent(MovementLayerManager.Instance.transform);
        token.transform.localScale = Vector3.one;		
        token.transform.position = parent.position;
        Text text = token.GetComponentInChildren<Text>();
        text.text = gold + string.Empty;
        TokenAnimationHelper.Instance.GainIncome(PlayerId, gold, token, false);		
    }

    /// <summary>
    /// Stores which tile the next ActivateScroll scores. It has to be called before ActivateScroll.
    /// </summary>
    public void PrepareScroll(Guid playerId, int fieldId) {
        scrollPlayer = playerId;
        scrollField = fieldId;
    }   

    /// <summary>
    /// Uses the tile stored by PrepareScroll, while the score token goes to the playerId passed
    /// here.
    /// </summary>
    public Promise ActivateScroll(Guid playerId, int ressourceAmount, int score) {
        GameObject tileObject = GetTileObject(scrollField, scrollPlayer);
        return HighlightScroll(tileObject, playerId, score);
    }

    /// <summary>
    /// Pans to the tile, punches its scroll icon, and shows the score token. The promise resolves
    /// one punch duration after the token animation completes.
    /// </summary>
    public Promise HighlightScroll(GameObject tileObject, Guid PlayerId, int score) {
        Deferred def = new Deferred();
        float duration = ParameterHolder.Instance.GUIMovementDuration * 1.5f;

        MapIcon scroll = null;
        // Every icon is checked, so when a tile has several scroll icons the last one found is
        // used.
        foreach (MapIcon icon in MapIcons[tileObject]) {
            if(icon.isScroll)
                scroll = icon;
        }		
        
        //Focus Iconi
        MapZoom.Instance.PanToTile(MapPosition[tileObject].x, MapPosition[tileObject].y, 0.6f).Done(delegate() {
            Go.to(scroll.transform, duration, new GoTweenConfig().scale(1.25f).setEaseType(GoEaseType.Punch));			
            // Raises the scoring controller's scroll flag before the score token starts.
            ScoringController.Instance.scrollScoring = true;
            scroll.PlaySound();
            // Waiting on the score promise ties this animation's end to the token's flight, not to
            // a fixed time.
            ShowScoreEffekt(PlayerId, score, scroll.transform.position, 1.5f).Done(() => {
                Run.After(duration, delegate() {
                    def.Resolve();
                });
            });
        });

        return def.Promise();
    }    

    /// <summary>
    /// Returns the grid position midway between the extreme board coordinates of the listed tiles.
    /// Tiles at X 10 and 12 give a length of 2, so x is 1+10-Centre and the Y axis is flipped as in
    /// SetupMap.
    /// </summary>
    public Vector2 GetTileListCenter(Guid PlayerId, List<int> tileIds) {
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

        // Despite the names, highestX and highestY track the smallest coordinates and lowestX and
        // lowestY the largest. Minimums start at 36 and maximums at 0.
        float highestX = 36f, highestY = 36f, lowestX = 0f, lowestY = 0f, height, length;
        for (int i = 0; i < tileIds.Count; i++) {
            Db.Log("Tile:" + tileIds[i]);
            Coordinate tileCoordinate = game.Data.LandscapeTiles[tileIds[i]].Coordinate;
            if(tileCoordinate.X < highestX) highestX = tileCoordinate.X;
            if(tileCoordinate.X > lowestX) lowestX = tileCoordinate.X;
            if(tileCoordinate.Y < highestY) highestY = tileCoordinate.Y;
            if(tileCoordinate.Y > lowestY) lowestY = tileCoordinate.Y;
        }        

        length = lowestX - highestX;
        height = lowestY - highestY;

        // Half the span is added to the minimum, then the result is shifted by Centre and Y is
        // negated into grid space.
        return new Vector2((length*0.5f)+highestX-TileController.Centre, ((height*0.5f)+highestY-TileController.Centre)*-1);
    } 

    /// <summary>
    /// Pans and zooms to a group of tiles, then moves the real tile objects into a temporary holder
    /// so they punch as one. A score token appears at the group's centre. The promise resolves
    /// after the tiles go back.
    /// </summary>
    public Promise HighlightTiles(Guid PlayerId, List<int> tileIDs, int score, float zoom) {
        Deferred def = new Deferred();
        Db.Log("Highlight Region " + tileIDs.Count);
        SetScroll(false);
        Vector2 centerPosition = GetTileListCenter(PlayerId, tileIDs);   
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        float duration = ParameterHolder.Instance.GUIMovementDuration * 2f;
        MapZoom.Instance.PanToTile(centerPosition.x, centerPosition.y, zoom).Done(delegate() {			
            MapZoom.Instance.ZoomTo(zoom + 0.1f);	
            // Pooled holder placed at the group's centre, so scaling it scales the tiles around
            // that point.
            RectTransform squareCenter = TrashMan.spawn(BundlePrefab).GetComponent<RectTransform>();
            squareCenter.SetParent(TileHolder);
            squareCenter.localPosition = Vector3.zero;
            squareCenter.anchoredPosition = centerPosition * MapController.mapScale;
            for (int i = 0; i < tileIDs.Count; i++) {                
                Coordinate tileCoordinate = game.Data.LandscapeTiles[tileIDs[i]].Coordinate;
                Vector2 newTilePos = new Vector2(tileCoordinate.X - TileController.Centre, (tileCoordinate.Y - TileController.Centre) * -1);
                GameObject tileObject = Map[newTilePos];
                // SetParent keeps world positions by default, so the tiles do not move on screen
                // when they change parent.
                tileObject.transform.SetParent(squareCenter);
            }
            Vector3 squareCenterPosition = squareCenter.position;
            SoundManager.Instance.Play("PlaceTile");
            Go.to(squareCenter, duration, new GoTweenConfig().scale(0.95f).setEaseType(GoEaseType.Punch));		            
            // After a tenth of the duration the view starts zooming out and the score token spawns
            // at the position cached before the punch.
            Run.After(duration*0.1f, delegate() {
                MapZoom.Instance.ZoomOut(false);
                ShowScoreEffekt(PlayerId, score, squareCenterPosition, 1.5f);
            });
            // Walks backwards because each SetParent removes the child from the holder. The tiles
            // are restored before the empty holder goes back to the pool.
            Run.After(duration + 0.25f, delegate() {
                for (int i = squareCenter.childCount - 1; i >= 0; i--) {
                    squareCenter.GetChild(i).SetParent(TileHolder);
                }
                Db.Log("Despawn");
                TrashMan.despawn(squareCenter.gameObject);
                SetScroll(true);
                def.Resolve();
            });
        });

        return def.Promise();
    }

    /// <summary>
    /// Prepares a tile copy to show only one region. Icons are hidden except those whose region
    /// index matches a slot holding RegionId, and the matching slots are passed to the material as
    /// a bit mask.
    /// </summary>
    private void SetUpRegion(GameObject tileobject, int[] regionIds, int RegionId) {		
        MapIcon[] icons = tileobject.GetComponentsInChildren<MapIcon>();
        for (int i = 0; i < icons.Length; i++) {
            icons[i].gameObject.SetActive(false);
        }

        int regionPositions = 0;

        for (int i = 0; i < regionIds.Length; i++) {
            if(regionIds[i] == RegionId) {

                // Bit i is set for each matching slot. RegionIds {3,5,3} with RegionId 3 set bits
                // 0 and 2, giving 5.
                regionPositions += (int)Mathf.Pow(2f, i);
                for (int j = 0; j < icons.Length; j++) {
                    if(icons[j].region == i) icons[j].gameObject.SetActive(true);
                }
            }
        }

        if(tileobject != null) {
            var image = tileobject.GetComponent<Image>();
            if(image != null) {
                var originalMat = image.material;
                // A new material instance is created, so the shader settings apply only to this
                // copy and not to the material the tile shared.
                var mat = UnityEngine.Object.Instantiate(originalMat);
                mat.SetInt("_RegionControl", regionPositions);
                mat.SetFloat("_Smoothness", 0.05f);
                image.material = mat;
                // The image stays hidden until the callers re-enable it 0.001 s later, after the
                // new material is set.
                image.enabled = false;
            }
        }
    }   

    /// <summary>
    /// Like HighlightTiles, but the real tiles stay put. Pooled copies of them, masked to this
    /// region, are punched to double size and then despawned with their holder.
    /// </summary>
    public Promise HighlightRegion(Guid PlayerId, Region region, int score, float zoom) {
        Deferred def = new Deferred();
        List<int> tileIDs = region.TileIds;
        Db.Log("Highlight Region " + tileIDs.Count);
        SetScroll(false);
        Vector2 centerPosition = GetTileListCenter(PlayerId, tileIDs);   
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        float duration = ParameterHolder.Instance.GUIMovementDuration * 2f;
        MapZoom.Instance.PanToTile(centerPosition.x, centerPosition.y, zoom).Done(delegate() {			
            MapZoom.Instance.ZoomTo(zoom + 0.1f);						
            RectTransform squareCenter = TrashMan.spawn(BundlePrefab).GetComponent<RectTransform>();
            squareCenter.SetParent(TileHolder);
            squareCenter.localPosition = Vector3.zero;
            squareCenter.localScale = Vector3.one;
            squareCenter.anchoredPosition = centerPosition * MapController.mapScale;
            for (int i = 0; i < tileIDs.Count; i++) {
                var tileData = game.Data.LandscapeTiles[tileIDs[i]];
                Coordinate tileCoordinate = tileData.Coordinate;
                Vector2 newTilePos = new Vector2(tileCoordinate.X - TileController.Centre, (tileCoordinate.Y - TileController.Centre) * -1);
                GameObject tileObject = Map[newTilePos];
                // Copies are first parented where the original is and given its local transform,
                // so when they move into the holder they match the original on screen.
                var fxCopy = TrashMan.spawn(tileObject);
                fxCopy.transform.SetParent(tileObject.transform.parent);
                fxCopy.transform.localScale = tileObject.transform.localScale;
                fxCopy.transform.localPosition = tileObject.transform.localPosition;
                fxCopy.transform.localEulerAngles = tileObject.transform.localEulerAngles;
                fxCopy.transform.SetParent(squareCenter);
                SetUpRegion(fxCopy, tileData.RegionIds, region.Id);
                // Each closure captures its own fxCopy, declared inside the loop body, so every
                // copy is re-enabled.
                Run.After(0.001f, delegate() {
                    fxCopy.GetComponent<Image>().enabled = true;
                });
            }
            Vector3 squareCenterPosition = squareCenter.position;
            SoundManager.Instance.Play("PlaceTile");
            // A punch to scale 2, larger than the 0.95 of HighlightTiles.
            Go.to(squareCenter, duration, new GoTweenConfig().scale(2f).setEaseType(GoEaseType.Punch));		            
            Run.After(duration*0.1f, delegate() {
                ShowScoreEffekt(PlayerId, score, squareCenterPosition, 1.5f);
            });
            // Copies are despawned with the holder, so the pooled holder starts empty on its next
            // use.
            Run.After(duration + 0.25f, delegate() {
                Db.Log("Despawn");
                DespawnWithCopies(squareCenter);
                SetScroll(true);
                def.Resolve();
            });
        });

        return def.Promise();
    } 
    
    /// <summary>
    /// Resets the scroll icons on the given tile, then after panning highlights them in the
    /// region's landscape type. One movement duration later the region's masked copies punch while
    /// the view zooms out.
    /// </summary>
    public Promise HighlightScrollRegion(Guid PlayerId, Region region, int scrollTileId, float zoom) {
        Deferred def = new Deferred();
        List<int> tileIDs = region.TileIds;
        Db.Log("Highlight Region " + tileIDs.Count);
        SetScroll(false);
        Vector2 centerPosition = GetTileListCenter(PlayerId, tileIDs);
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        float duration = ParameterHolder.Instance.GUIMovementDuration * 2f;

        LandscapeTile tile = game.Data.LandscapeTiles[scrollTileId];
        Coordinate scrollCoordinate = tile.Coordinate;
        Vector2 newTilePos = new Vector2(scrollCoordinate.X - TileController.Centre, (scrollCoordinate.Y - TileController.Centre) * -1);
        GameObject tileObject = Map[newTilePos];

        MapIcon[] scrollIcons = MapIcons[tileObject];
        // Scroll icons are reset before the pan starts, so the highlight below begins from a clean
        // state.
        for (int i = 0; i < scrollIcons.Length; i++) {
            if(scrollIcons[i].isScroll) scrollIcons[i].Reset();
        }

        MapZoom.Instance.PanToTile(centerPosition.x, centerPosition.y, zoom).Done(delegate() {			
            MapZoom.Instance.ZoomTo(zoom + 0.1f);
            for (int i = 0; i < scrollIcons.Length; i++) {
                if(scrollIcons[i].isScroll) {
                    scrollIcons[i].PlaySound();
                    scrollIcons[i].HighlightScroll(region.LandscapeType);
                }
            }

            // The copies appear one movement duration after the scroll highlight starts, not at
            // the same moment.
            Run.After(ParameterHolder.Instance.GUIMovementDuration, delegate() {                          
                RectTransform squareCenter = TrashMan.spawn(BundlePrefab).GetComponent<RectTransform>();
                squareCenter.SetParent(TileHolder);
                squareCenter.localPosition = Vector3.zero;
                squareCenter.localScale = Vector3.one;
                squareCenter.anchoredPosition = centerPosition * MapController.mapScale;
                for (int i = 0; i < tileIDs.Count; i++) {
                    var tileData = game.Data.LandscapeTiles[tileIDs[i]];
                    Coordinate tileCoordinate = tileData.Coordinate;
                    Vector2 newTilePos2 = new Vector2(tileCoordinate.X - TileController.Centre, (tileCoordinate.Y - TileController.Centre) * -1);
                    GameObject tileObject2 = Map[newTilePos2];
                    var fxCopy = TrashMan.spawn(tileObject2);
                    fxCopy.transform.SetParent(tileObject2.transform.parent);
                    fxCopy.transform.localScale = tileObject2.transform.localScale;
                    fxCopy.transform.localPosition = tileObject2.transform.localPosition;
                    fxCopy.transform.localEulerAngles = tileObject2.transform.localEulerAngles;
                    fxCopy.transform.SetParent(squareCenter);                
                    SetUpRegion(fxCopy, tileData.RegionIds, region.Id);
                    Run.After(0.001f, delegate() {
                        fxCopy.GetComponent<Image>().enabled = true;
                    });
                }
                SoundManager.Instance.Play("PlaceTile");
                Vector3 squareCenterPosition = squareCenter.position;
                Go.to(squareCenter, duration, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch));		    
                // Zoom-out starts at the same moment as the punch, with no delay.
                MapZoom.Instance.ZoomOut(false);
                Run.After(duration, delegate() {
                    Db.Log("Despawn");
                    DespawnWithCopies(squareCenter);
                    SetScroll(true);
                    def.Resolve();
                });
            });
        });

        return def.Promise();
    }   

    /// <summary>
    /// Shared by both pulse coroutines and StopPulse. A pulse loop runs only while it stays true.
    /// </summary>
    private bool tutorialPulse = false;

    public void StopPulse() { tutorialPulse = false; }

    public void StartRegionPulse(Guid PlayerId, List<int> tileIDs, Region region) { StartCoroutine(PulseRegion(PlayerId, tileIDs, region)); }

    /// <summary>
    /// Tutorial pulse of a region. It pans and zooms to the tiles, builds copies under MapPreview,
    /// and scales their holder back and forth until StopPulse. It then eases back to normal size
    /// and despawns the copies.
    /// </summary>
    public IEnumerator PulseRegion(Guid PlayerId, List<int> tileIDs, Region region) {
        // Clearing the flag makes any running pulse leave its loop on its next frame. This one
        // sets it back only after its 1.5-duration wait.
        tutorialPulse = false;

        Vector2 centerPosition = GetTileListCenter(PlayerId, tileIDs);   
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

        float duration = ParameterHolder.Instance.GUIMovementDuration * 2f;

        MapZoom.Instance.PanToTile(centerPosition.x, centerPosition.y, 0.4f);
        yield return new WaitForSeconds(ParameterHolder.Instance.GUIMovementDuration * 1.5f);

        MapZoom.Instance.ZoomTo(0.5f);
        //Just for spawning size match
        RectTransform squareCenter = TrashMan.spawn(BundlePrefab).GetComponent<RectTransform>();
        // Parenting to MapPreview means Clear also despawns these copies.
        squareCenter.SetParent(MapPreview);
        squareCenter.localPosition = Vector3.zero;
        squareCenter.localScale = Vector3.one;
        squareCenter.anchoredPosition = centerPosition * MapController.mapScale;

        for (int i = 0; i < tileIDs.Count; i++) {
            var tileData = game.Data.LandscapeTiles[tileIDs[i]];
            Coordinate tileCoordinate = tileData.Coordinate;
            Vector2 newTilePos = new Vector2(tileCoordinate.X - TileController.Centre, (tileCoordinate.Y - TileController.Centre) * -1);
            GameObject tileObject = Map[newTilePos];
            var fxCopy = TrashMan.spawn(tileObject);
            fxCopy.transform.SetParent(tileObject.transform.parent);
            fxCopy.transform.localScale = tileObject.transform.localScale;
            fxCopy.transform.localPosition = tileObject.transform.localPosition;
            fxCopy.transform.localEulerAngles = tileObject.transform.localEulerAngles;
            fxCopy.transform.SetParent(squareCenter);
            // A null region keeps the copies unmasked, showing whole tiles.
            if(region != null) SetUpRegion(fxCopy, tileData.RegionIds, region.Id);
            Run.After(0.001f, delegate() {
                fxCopy.GetComponent<Image>().enabled = true;
            });
        }

        float timer = 0;
        bool animOut = true;
        tutorialPulse = true;
        // The timer runs 0 to 1 each second, so the holder takes one second to grow to 1.15 and
        // one second to shrink back. Lerp clamps the small overshoot past 1.
        while (tutorialPulse) {
            timer += Time.deltaTime;
            squareCenter.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.15f, animOut ? timer : 1f - timer);
            yield return 0;
            if(timer > 1) {
                timer = 0;
                animOut = !animOut;
            }
        }

        Vector3 scale = squareCenter.localScale;
        timer = 0;
        // Time is multiplied by 4, so the return to scale 1 takes about 0.25 s from wherever the
        // pulse stopped.
        while(timer < 1) {
            timer += Time.deltaTime * 4;
            squareCenter.localScale = Vector3.Lerp(scale, Vector3.one, timer);
            yield return 0;
        }

        DespawnWithCopies(squareCenter);
    }

    /// <summary>Despawns a pooled holder together with the tile copies in it, so its next use starts empty.</summary>
    private void DespawnWithCopies(Transform holder) {
        // Goes backwards because each despawn can take the child out of the holder.
        for (int i = holder.childCount - 1; i >= 0; i--) {
            TrashMan.despawn(holder.GetChild(i).gameObject);
        }
        TrashMan.despawn(holder.gameObject);
    }

    public void StartIconPulse(Guid PlayerId, int zoomTile, List<LandscapeObjectType> ressourceTypes, bool pulseScrolls) { StartCoroutine(PulseAllIcons(PlayerId, zoomTile, ressourceTypes, pulseScrolls)); }

    /// <summary>
    /// Tutorial pulse of the real map icons. Scroll icons are picked when pulseScrolls is set,
    /// otherwise non-scroll icons of the given resource types. They pulse by up to 25 % until
    /// StopPulse, then ease back to scale 1.
    /// </summary>
    public IEnumerator PulseAllIcons(Guid PlayerId, int zoomTile, List<LandscapeObjectType> ressourceTypes, bool pulseScrolls) {
        tutorialPulse = false;
        
        List<MapIcon.IconType> iconTypes = new List<MapIcon.IconType>();
        for (int i = 0; i < ressourceTypes.Count; i++) {
            iconTypes.Add(MapIcon.GetIconFromRessource(ressourceTypes[i]));
        }

        Vector2 centerPosition = GetTileListCenter(PlayerId, new List<int>() { zoomTile });   
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

        float duration = ParameterHolder.Instance.GUIMovementDuration * 2f;

        MapZoom.Instance.PanToTile(centerPosition.x, centerPosition.y, 0.4f);
        yield return new WaitForSeconds(ParameterHolder.Instance.GUIMovementDuration * 1.5f);

        MapZoom.Instance.ZoomTo(0.5f);
        
        List<Transform> allicons = new List<Transform>();
        foreach (KeyValuePair<GameObject, MapIcon[]> tile in MapIcons) {
            MapIcon[] icons = tile.Value;
            List<MapIcon> wanticons = new List<MapIcon>();
            for (int i = 0; i < icons.Length; i++) {                
                // pulseScrolls overrides the resource filter entirely.
                if(pulseScrolls) {
                    if(icons[i].isScroll) wanticons.Add(icons[i]);
                }
                else if(iconTypes.Contains(icons[i].type) && !icons[i].isScroll) wanticons.Add(icons[i]);
            }

            if(wanticons.Count == 0) continue;

            GameObject tileObject = tile.Key;
            Vector2 tilePos = MapPosition[tileObject];

            for (int i = 0; i < wanticons.Count; i++) {
                allicons.Add(wanticons[i].transform);
            }
        }

        float timer = 0;
        bool animOut = true;
        tutorialPulse = true;
        // Same one-second ping-pong as PulseRegion, applied to every chosen icon each frame.
        while (tutorialPulse) {
            timer += Time.deltaTime;
            for (int i = 0; i < allicons.Count; i++) {
                allicons[i].localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.25f, animOut ? timer : 1f - timer);
            }
            yield return 0;
            if(timer > 1) {
                timer = 0;
                animOut = !animOut;
            }
        }

        // All icons share one scale during the pulse, so the first icon's scale is the start value
        // for every one of them.
        Vector3 scale = allicons[0].localScale;
        timer = 0;
        while(timer < 1) {
            timer += Time.deltaTime * 4;
            for (int i = 0; i < allicons.Count; i++) {
                allicons[i].localScale = Vector3.Lerp(scale, Vector3.one, timer);
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Scores icons tile by tile. For each listed tile it pans there and punches the matching
    /// non-scroll icons half a duration apart, each with a score token. The promise resolves after
    /// the last tile's slot plus 0.25 s.
    /// </summary>
    public Promise HighlightIcons(Guid PlayerId, List<int> tileIDs, List<MapIcon.IconType> iconTypes, int scorePerIcon) {
        Deferred def = new Deferred();
        Db.Log("Highlight Icons " + tileIDs.Count);
        SetScroll(false);
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        float delay = 0;
        for (int i = 0; i < tileIDs.Count; i++) {
            Coordinate tileCoordinate = game.Data.LandscapeTiles[tileIDs[i]].Coordinate;
            Vector2 position = new Vector2(tileCoordinate.X - TileController.Centre, (tileCoordinate.Y - TileController.Centre) * -1);
            GameObject tileObject = Map[position];
            List<MapIcon> icons = new List<MapIcon>();
            Db.Log("Show Icons on " + tileObject.name);
            for (int j = 0; j < MapIcons[tileObject].Length; j++) {
                if(iconTypes.Contains(MapIcons[tileObject][j].type) && !MapIcons[tileObject][j].isScroll)
                    icons.Add(MapIcons[tileObject][j]);
            }

            // Each tile's sequence is started by a timer, so all tiles are queued now with
            // staggered delays.
            Run.After(delay, delegate() {
                MapZoom.Instance.PanToTile(position.x, position.y, 0.6f).Done(delegate() {
                    float timer = 0;
                    for (int k = 0; k < icons.Count; k++) {
                        MapIcon icon = icons[k];
                        Run.After(timer, delegate() {
                            icon.PlaySound();
                            Go.to(icon.transform, ParameterHolder.Instance.GUIMovementDuration * 1.5f, new GoTweenConfig().scale(1.25f).setEaseType(GoEaseType.Punch));
                            ShowScoreEffekt(PlayerId, scorePerIcon, icon.transform.position, 1.5f);
                        });
                        timer += ParameterHolder.Instance.GUIMovementDuration * 0.5f;
                    }
                });
            });            

            // Each tile adds 1.5 durations plus 1.5 per icon. With duration 0.4 and tiles holding
            // 2 and 1 icons, the tiles start at 0 and 1.8, and the promise resolves at 3.0+0.25 s.
            // A tile with no matching icons still gets a pan and 0.6 s.
            delay += ParameterHolder.Instance.GUIMovementDuration * 1.5f;
            delay += icons.Count * ParameterHolder.Instance.GUIMovementDuration * 1.5f;
        }
        // Scrolling comes back only at the end, once every queued sequence has had its slot.
        Run.After(delay + 0.25f, delegate() {
            SetScroll(true);
            def.Resolve();
        });

        return def.Promise();
    }    

    /// <summary>
    /// Same per-tile sequence as HighlightIcons, over every registered tile that has non-scroll
    /// icons of the resource's icon type. The number of icons found is compared with the expected
    /// count.
    /// </summary>
    public Promise HighlightAllIcons(Guid PlayerId, LandscapeObjectType ressourceType, int scorePerIcon, int iconCount) {
        Deferred def = new Deferred();
        MapIcon.IconType iconType = MapIcon.GetIconFromRessource(ressourceType);
        SetScroll(false);
        var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        float delay = 0;
        int iconsCount = 0;
        // Tiles with no matching icon are skipped entirely and add no delay.
        foreach (KeyValuePair<GameObject, MapIcon[]> tile in MapIcons) {
            MapIcon[] icons = tile.Value;
            List<MapIcon> selectedIcons = new List<MapIcon>();
            for (int i = 0; i < icons.Length; i++) {
                if(icons[i].type == iconType && !icons[i].isScroll) {
                    selectedIcons.Add(icons[i]);
                    iconsCount++;
                }
            }

            if(selectedIcons.Count == 0) continue;

            GameObject tileObject = tile.Key;
            Vector2 position = MapPosition[tileObject];

            Run.After(delay, delegate() {
                MapZoom.Instance.PanToTile(position.x, position.y, 0.6f).Done(delegate() {
                    float timer = 0;
                    for (int k = 0; k < selectedIcons.Count; k++) {
                        MapIcon icon = selectedIcons[k];
                        Run.After(timer, delegate() {
                            icon.PlaySound();
                            Go.to(icon.transform, ParameterHolder.Instance.GUIMovementDuration * 1.5f, new GoTweenConfig().scale(1.25f).setEaseType(GoEaseType.Punch));
                            ShowScoreEffekt(PlayerId, scorePerIcon, icon.transform.position, 1.5f);
                        });
                        timer += ParameterHolder.Instance.GUIMovementDuration * 0.5f;
                    }
                });
            });

            delay += ParameterHolder.Instance.GUIMovementDuration * 1.5f;
            delay += selectedIcons.Count * ParameterHolder.Instance.GUIMovementDuration * 1.5f;
        }
        Run.After(delay + 0.25f, delegate() {
            SetScroll(true);
            def.Resolve();
        });
        // A mismatch is only logged. The animation still plays for the icons that were found.
        if(iconsCount != iconCount)
            Db.LogError("Expected to score " + iconCount + " Ressources, but found " + iconsCount + " Icons");
        return def.Promise();
    }  

    /// <summary>
    /// Spawns a score token at a world position and resolves when its score animation completes.
    /// Callers chain on this to wait for the token.
    /// </summary>
    public Promise ShowScoreEffekt(Guid PlayerId, int score, Vector3 position, float scale) {
        Deferred def = new Deferred();
        GameObject token = TokenAnimationHelper.instance.GetScoreToken(position, score, scale);
        
        TokenAnimationHelper.Instance.GainScore(PlayerId, score, token).Done(delegate() {
            def.Resolve();
        });

        return def.Promise();
    }
}
