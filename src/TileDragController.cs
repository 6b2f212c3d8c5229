/*
 * Makes a map tile in the UI draggable from its rack or shop spot onto drop slots, and handles
 * rotating it, returning it and sending the final placement. OnBeginDrag checks the game phase and
 * whether the tile can go anywhere, and arms the drag. OnDrag waits until the pointer passes a
 * distance threshold on an allowed axis before StartDragging lifts the tile onto the movement
 * layer. The tile then follows the pointer until a drop slot calls SetSnap, after which SnapToDrop
 * parents it into that slot. OnEndDrag either tweens it home through ReturnTile or leaves it
 * snapped for DragSuccess, FinalDrop and PlaceTile or DiscardTile. The static draggedObject and
 * rotating fields are shared by every tile, so only one drag proceeds at a time and a rotation
 * asked for mid-tween is queued.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Promises;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using ddNet.BaseLogic;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using System.Collections;
using Assets.Scripts.Shared;
using _DDNetLibs;

public class TileDragController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	/// <summary>
	/// Pointer position when the drag was armed; OnDrag measures the trigger distance from it.
	/// </summary>
	private Vector3 startMousePosition;
	public DragState DragState;
	/// <summary>
	/// Shared by all tiles: OnBeginDrag refuses a new drag while this tile's DragState is not
	/// Waiting, and Clear and FinalDrop reset it to null.
	/// </summary>
	public static TileDragController draggedObject;
	/// <summary>
	/// The home parent, position, sibling index and scale are captured by StartDragging (except
	/// from a shop drop) and restored by ReturnTile's tween.
	/// </summary>
	private Transform startParentTransform;
	private Vector2 startPosition;
	private int startIndex;
	private float startScale;
	/// <summary>
	/// Set by SnapToDrop and DragSuccess; OnEndDrag returns the tile home only while this is false.
	/// </summary>
	private bool dragsuccess = false;
	private int shopDropID;
	public bool inShopDrop { get; private set; }
	/// <summary>
	/// True during StartDragging's scale tween and NoOtherOptions' shake; it blocks rotation
	/// clicks, ClearSnap and a second shake.
	/// </summary>
	private bool animating = false;
	/// <summary>
	/// True for the whole ReturnTile tween; SnapToDrop and ClearSnap do nothing meanwhile.
	/// </summary>
	private bool returning = false;
	/// <summary>
	/// Static, so one tile's rotation tween makes SetOrientation on any tile queue its request.
	/// </summary>
	public static bool rotating = false;
	private TileDropController snapDrop;
	/// <summary>
	/// Queued orientation to apply after the current rotation tween; -1 means none.
	/// </summary>
	private int setOrientation;
	/// <summary>
	/// Pointer axes that may start a drag; None also makes OnBeginDrag and OnEndDrag do nothing,
	/// which is how Purchase, ReturnTile and FinalDrop lock the tile.
	/// </summary>
	public DragTriggerDir DragTriggerDir = DragTriggerDir.None;

	public bool isLocal;
	public int TileID;
	public Guid PlayerID;

	private bool purchaseAble;
	private TilePurchaseController purchaseController;

	/// <summary>
	/// Slots built for the temporary placement; each one whose RemoveTemporaryTile(TileID) returns
	/// true is also removed from the map when the placement is torn down.
	/// </summary>
	private List<TileDropController> temporarySlots;

	private CanvasGroup newTileMarker;
	private bool showNewTileMarker;
	private CanvasGroup rotateMarker;
	private bool showRotateMarker;


	public static void Clear() {
		draggedObject = null;
	}

	/// <summary>
	/// Reinitialises a pooled tile for a rack: the click now rotates, any queued orientation is
	/// dropped, and both markers exist once per instance and start hidden.
	/// </summary>
	public void Setup(int tileID, Guid playerID) {

		TileID = tileID;	
		PlayerID = playerID;

		var button = GetComponent<Button>();
		inShopDrop = false;
		// Listeners are cleared first so calling Setup again on the same instance does not stack a
		// second rotate handler.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => ClickToRotate() );
		button.enabled = true;

		setOrientation = -1;

		// The marker is spawned only the first time and kept as a child; its 256 size matches the
		// sizeDelta DragSuccess gives the tile.
		if(newTileMarker == null) {
			var marker = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>.Instance.GetNewTileMarker(), Vector3.zero, new Quaternion());
			marker.transform.SetParent(transform);
			marker.transform.localScale = Vector3.one;
			marker.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			marker.GetComponent<RectTransform>().sizeDelta = Vector2.one * 256;
			newTileMarker = marker.GetComponent<CanvasGroup>();
		}
		newTileMarker.alpha = 0;

		if(rotateMarker == null) {
			var marker = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>.Instance.GetRotateMarker(), Vector3.zero, new Quaternion());
			marker.transform.SetParent(transform);
			marker.transform.localScale = Vector3.one;
			marker.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			marker.GetComponent<RectTransform>().sizeDelta = Vector2.one * 256;
			rotateMarker = marker.GetComponent<CanvasGroup>();
		}
		rotateMarker.alpha = 0;

		HighlightNewTile(false);
		HighlightRotation(false);
	
	}

	/// <summary>
	/// Enables dragging in both directions without changing TileID.
	/// </summary>
	public void SetupConstruction(Guid playerId) {
		GetComponent<Button>().enabled = true;
		DragTriggerDir = DragTriggerDir.Both;		
		inShopDrop = false;
		PlayerID = playerId;
	}

	public void SetupPurchase(int tileId, Guid playerId, bool purchaseable, TilePurchaseController purchaseController) {
		TileID = tileId;
		PlayerID = playerId;
		this.purchaseController = purchaseController;
		inShopDrop = false;
		DragTriggerDir = DragTriggerDir.Both;		
		purchaseAble = purchaseable;
	}

	/// <summary>
	/// Locks dragging before asking the purchase controller to buy into the shop slot stored by
	/// PlaceInShopDrop.
	/// </summary>
	public Promise Purchase() {
		DragTriggerDir = DragTriggerDir.None;		
		return purchaseController.Purchase(shopDropID);
	}

	public int GetOrientation() {
		// Only multiples of 90 are recognised, so this must be read after a rotation tween
		// finishes; any other angle reads as 0.
		int rotation = Mathf.RoundToInt(transform.localEulerAngles.z);
		// Rounding first lets an angle such as 89.8 from an unfinished tween count as 90, giving
		// 1.
		if( rotation % 360 == 270 ) {
			return 3;
		} else if ( rotation % 360 == 180 ) {
			return 2;
		} else if( rotation % 360 == 90 ) {
			return 1;
		} 
		return 0;
	}

	/// <summary>
	/// The target angle is chosen so each step is a quarter turn: from 270 (orientation 3) asking
	/// for 0 tweens to 360 instead of back through 180, and from 0 asking for 3 tweens to -90
	/// instead of 270.
	/// </summary>
	public void SetOrientation(int orientation) {
		// Only the latest request is kept; ResetRotation replays it when the running tween ends.
		if(rotating) {
			setOrientation = orientation;
			return;
		}
		float rotation = 0;
		switch(orientation) {
			case 0: rotation = GetOrientation() == 3 ? 360 : 0; break;
			case 1: rotation = 90; break;
			case 2: rotation = 180; break;
			case 3: rotation = GetOrientation() == 0 ? -90 : 270; break;
		}
		Vector3 rot = Vector3.forward * rotation;
		rotating = true;
		// Child map icons update during the tween; ResetRotation switches them off again 0.1
		// seconds after it ends.
		UpdateIcons(true);
		Go.to(transform, 0.25f, new GoTweenConfig()
		.localEulerAngles(rot)
		.onComplete(
			(tween) => ResetRotation()
		));
	}

	/// <summary>
	/// Lets the icons refresh for 0.1 seconds and then stops their updates.
	/// </summary>
	public void SetupIcons() {
		UpdateIcons(true);
		Run.After(0.1f, () => UpdateIcons(false));
	}

	private void UpdateIcons(bool update) {
		var icons = GetComponentsInChildren<MapIcon>();
		for(int i = 0;i<icons.Length;++i) {
			icons[i].SetUpdate(update);
		}
	}

	/// <summary>
	/// Runs when a rotation tween completes; the modulo keeps the stored angle below 360, so the
	/// 360 from a short turn becomes 0.
	/// </summary>
	private void ResetRotation() {

		float rotation = transform.localEulerAngles.z % 360;

		// Cleared before replaying the queue, otherwise the replayed SetOrientation would just
		// queue itself again.
		rotating = false;

		transform.localEulerAngles = Vector3.forward * rotation;

		if(setOrientation != -1) {
			SetOrientation(setOrientation);
			setOrientation = -1;
		}

		// The temporary tile is rebuilt after each turn so its slot data, the discard list and the
		// end turn button follow the new orientation.
		if(snapDrop != null) {
			zfMonoBehaviourSingleton<MapController>.Instance.SetupTemporaryTile(gameObject, snapDrop.tilePosition, snapDrop);
			TileSlotController.Instance.SetCurrentTile(gameObject, snapDrop);
		}

		Run.After(0.1f, () => UpdateIcons(false));
		
	}

	/// <summary>
	/// Called when the tile hovers a slot; only a change of slot rebuilds the temporary placement,
	/// plays the sound and shows the markers, and hovering the same slot again just keeps the
	/// reference.
	/// </summary>
	public void SetSnap(TileDropController snap) {

		if(snapDrop != snap) {
			if(temporarySlots != null) {
				for(int i=0;i<temporarySlots.Count;++i) {
					if(temporarySlots[i].RemoveTemporaryTile(TileID)) {
						zfMonoBehaviourSingleton<MapController>.Instance.RemoveSlot(temporarySlots[i]);
					}
				}
				temporarySlots.Clear();
			}

			// AddTemporarySlot adds to this list without a null check, so it must exist before any
			// slot is added for the new placement.
			temporarySlots = new List<TileDropController>();
			zfMonoBehaviourSingleton<MapController>.Instance.SetupTemporaryTile(gameObject, snap.tilePosition, snap);
			MonoBehaviourSingleton<SoundManager>.Instance.Play("TilePlace");
			
			HighlightNewTile(true);
			HighlightRotation(snap.HasOrientationOptions());
		}
		snapDrop = snap;
	}

	/// <summary>
	/// Only the slot currently snapped to may release the tile, and not while it scales or returns;
	/// the tile goes back to the movement layer to follow the pointer.
	/// </summary>
	public void ClearSnap(TileDropController snap) {	
		if(snapDrop == snap && !animating && !returning) {
			snapDrop = null;
			HighlightNewTile(false);
			HighlightRotation(false);
			transform.SetParent(MovementLayerManager.Instance.transform);	
			dragsuccess = false;
		}
	}

	public bool GetDragSuccess() {
		return dragsuccess;
	}


	public void OnBeginDrag(PointerEventData eventData) {

		// A different tile that is still mid-drag blocks this one.
		if(draggedObject != null && draggedObject.DragState != DragState.Waiting)
			return;

		if(DragTriggerDir == DragTriggerDir.None)
			return;

		var game = GameHolder.Instance.GetCurrentGameData();


		// In purchasing, any other dragged tile is sent home first; a tile that cannot be bought
		// only shakes and is not armed.
		if(game.Data.GamePhase == GamePhase.Purchasing) {

			if(draggedObject != null && draggedObject != this) {
				draggedObject.ReturnTile();
			}

			if(purchaseAble) {
				if(!inShopDrop)
					CommerceController.Instance.ShowShopPreview(purchaseController.Price);
				TileSlotController.Instance.HighlightEmptySlots(true);
			} else {
				if(!animating)
					NoOtherOptions();
				return;
			}


		} else if(game.Data.GamePhase == GamePhase.Construction) {

			// During the placement tutorial a snapped tile cannot be picked up again.
			if(MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Placement && snapDrop != null)
				return;



			// On another player's map the current player is highlighted and the tile shakes
			// instead of dragging.
			if(!MapController.Instance.IsPlayerMap) {
				if(!animating) {

					TurnOrderController.Instance.HighlightCurrentPlayer();

					NoOtherOptions();
				}
				return;
			}		

			// An existing temporary placement is kept, and the drag refused, if any of its slots
			// is occupied; otherwise it is torn down so a new one can be built.
			if(temporarySlots != null && temporarySlots.Count > 0) {
				for(int i=0;i<temporarySlots.Count;++i) {
					if(TileSlotController.Instance.IsTempSlotOccupied(TileID, temporarySlots[i])) {
						if(!animating)
							NoOtherOptions();						
						return;
					}	
				}	

				MapController.Instance.RemoveTemporaryTile(TileID);

				for(int i=0;i<temporarySlots.Count;++i) {
					if(temporarySlots[i].RemoveTemporaryTile(TileID)) {
						MapController.Instance.RemoveSlot(temporarySlots[i]);
					}
				}
				temporarySlots.Clear();
			}
			// Zero prepared slots means the tile has nowhere to go, so it shakes and stays put.
			if(MapController.Instance.PrepareSlots(this, true) == 0) {		
				if(!animating)
					NoOtherOptions();		
				return;		
			}
		} 

	
		// TriggerDist means armed but not yet moving; map scrolling stays off until OnEndDrag.
		startMousePosition = Input.mousePosition;	
		DragState = DragState.TriggerDist;
		draggedObject = this;
		MapController.Instance.SetScroll(false);


	}

	public bool HasTempSlot(TileDropController slot) {
		if(temporarySlots != null && temporarySlots.Count > 0 && temporarySlots.Contains(slot)) {
			return true;
		}
		return false;
	}

	public void OnDrag(PointerEventData eventData) {
		if(draggedObject == null)
			return;

		// Movement that does not start a drag is forwarded to the enclosing scroll list.
		var scrollRect = GetComponentInParent<ScrollRect>();	

		if(DragState == DragState.NoLongClick) {
			return;
		} else if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Placement && snapDrop != null) {
			SnapToDrop();
		} else if(DragState == DragState.TriggerDist) {
			// X is tested first, so a diagonal move past the threshold on both axes follows the
			// horizontal rule: with a threshold of 20 and a Vertical-only tile, a move of (25, 30)
			// becomes NoLongClick, after which OnDrag ignores the rest of this gesture.
			Vector3 dist = Input.mousePosition - startMousePosition;
			if(Math.Abs(dist.x) >= ParameterHolder.Instance.DragTriggerDist) {
				if(DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Horizontal) {
					StartDragging();
					DragState = DragState.Dragging;
				} else {
					DragState = DragState.NoLongClick;
					if(scrollRect != null)
						scrollRect.SendMessage("OnDrag", eventData);
				}				
			} else if(Math.Abs(dist.y) >= ParameterHolder.Instance.DragTriggerDist) {
				if(DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Vertical) {
					StartDragging();
					DragState = DragState.Dragging;
				} else {
					DragState = DragState.NoLongClick;
					if(scrollRect != null)
						scrollRect.SendMessage("OnDrag", eventData);
				}	
			} else {
				if(scrollRect != null)
					scrollRect.SendMessage("OnDrag", eventData);
			}
		} else if(DragState == DragState.Dragging) {
			// Unsnapped, or snapped but still scaling or returning: the tile follows 25 pixels
			// above the pointer, converted through the main camera at the canvas plane distance in
			// camera space, and any temporary placement is removed.
			if(snapDrop == null || animating || returning) {
				Canvas canvas = zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.GetComponent<Canvas>();
				if(canvas.renderMode == RenderMode.ScreenSpaceCamera) {
					Vector3 position = Input.mousePosition + new Vector3(0, 25, 0);
					position.z = canvas.planeDistance;
					transform.position = Camera.main.ScreenToWorldPoint(position);
				} else {
					transform.position = Input.mousePosition + new Vector3(0, 25, 0);
				}
				MapController.Instance.RemoveTemporaryTile(TileID);
				if(temporarySlots != null && temporarySlots.Count > 0) {
					for(int i=0;i<temporarySlots.Count;++i) {
						if(temporarySlots[i].RemoveTemporaryTile(TileID)) {
							MapController.Instance.RemoveSlot(temporarySlots[i]);
						}
					}	
					temporarySlots.Clear();			
				}
			} else {		
				SnapToDrop();
			}
		}

		
	}

	/// <summary>
	/// Marks the tile as sitting in shop slot slotID, which Purchase later uses, and enables the
	/// purchase end-turn action.
	/// </summary>
	public void PlaceInShopDrop(int slotID) {
		inShopDrop = true;
		shopDropID = slotID;
		MonoBehaviourSingleton<SoundManager>.Instance.Play("TilePlace");
		EndTurnButton.Instance.ActivatePurchase(MainGameScreenManager.Instance.ActiveLocalPlayer, PlayerID, TileID);
	}

	/// <summary>
	/// The lift happens only when unsnapped, not already on the movement layer and not rotating, so
	/// repeated calls only redo the reparenting below.
	/// </summary>
	private void StartDragging() {	
		if (snapDrop == null && transform.parent != MovementLayerManager.Instance.transform && !rotating) {

			MonoBehaviourSingleton<SoundManager>.Instance.Play("Drag");

			// From a shop drop the earlier rack position is kept, so ReturnTile goes back to the
			// rack, not the shop slot.
			if(!inShopDrop) {
				startParentTransform = transform.parent;
				startPosition = GetComponent<RectTransform>().anchoredPosition;
				startIndex = transform.GetSiblingIndex();
				startScale = transform.localScale.x;
			}
			dragsuccess = false;

			inShopDrop = false;

			animating = true;

			GameData<Game, Player, Statistics> currentGameData = GameHolder.Instance.GetCurrentGameData();

			// With a tile preview open, the preview is cleared and the scale jumps to the map zoom
			// (construction) or 0.47 at once instead of tweening.
			if(TileViewController.Instance.transform.childCount > 0) {
				TileViewController.Instance.Clear();
				float goalScale = currentGameData.Data.GamePhase == GamePhase.Construction ? MapZoom.Instance.GetZoom() : 0.47f;
				transform.localScale = new Vector3(goalScale, goalScale, goalScale);
				animating = false;
				SnapToDrop();
			} else {
				Go.to(transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig()
				.scale(currentGameData.Data.GamePhase == GamePhase.Construction ? MapZoom.Instance.GetZoom() : 0.47f)
				.onComplete(
					(tween) => {
						animating = false;
						SnapToDrop();
					}
				));
			}

			
		}
		
		// World position is kept while reparenting, and raycasts are turned off so slots under the
		// pointer receive the pointer events rather than the tile.
		transform.SetParent(MovementLayerManager.Instance.transform, true);
		GetComponent<Image>().raycastTarget = false;
		EndTurnButton.Instance.Deactivate();

	}
				

	public void OnEndDrag(PointerEventData eventData) {		
		if(DragTriggerDir == DragTriggerDir.None)
			return;
		
		// Both other branches end in Waiting; only an unsnapped real drag is sent home.
		if(DragState == DragState.Dragging && !dragsuccess) {
			Db.Log("Drop");
			ReturnTile();		
		} else {				
			if(!dragsuccess) {
				DragState = DragState.Waiting;
			} else {
				DragState = DragState.Waiting;
			}			
		}

		TileSlotController.Instance.HighlightEmptySlots(false);
		GetComponent<Image>().raycastTarget = true;
		MapController.Instance.SetScroll(true);
	}

	/// <summary>
	/// Tweens the tile for 0.5 seconds to fill targetcontainer, adds it to the map in construction,
	/// and resolves the returned promise after that.
	/// </summary>
	public Promise DragSuccess(RectTransform targetcontainer) {		
		Deferred def = new Deferred();
		var currentGameData = GameHolder.Instance.GetCurrentGameData();
		DragTriggerDir = DragTriggerDir.Both;
		dragsuccess = true;
		bool construction = currentGameData.Data.GamePhase == GamePhase.Construction;
		transform.SetParent(targetcontainer);
		GetComponent<Image>().raycastTarget = true;
		Go.to(transform.GetComponent<RectTransform>(), 0.5f, new GoTweenConfig()
		.scale(construction ? 1 : 0.47f)
		.vector2Prop("sizeDelta", Vector2.one*256)
		.vector2Prop("anchoredPosition", Vector2.zero)
		.onComplete(
			(a) => {
				if(construction) {
					MapController.Instance.AddToMap(transform);
				}
				DragState = DragState.Waiting;
				def.Resolve();
			}));
		
		return def.Promise();
	}

	/// <summary>
	/// Undoes the phase-specific preview (shop price or temporary map placement), releases any slot
	/// and tweens the tile back to the home captured by StartDragging.
	/// </summary>
	public void ReturnTile() {

		if(GameHolder.Instance.GetCurrentGameData().Data.GamePhase == GamePhase.Construction) {
			EndTurnButton.Instance.Deactivate();					
		}
		if(GameHolder.Instance.GetCurrentGameData().Data.GamePhase == GamePhase.Purchasing) {
			CommerceController.Instance.HideShopPreview();
			EndTurnButton.Instance.ActivatePurchase(MainGameScreenManager.Instance.ActiveLocalPlayer, Guid.Empty, -1);		
			inShopDrop = false;
		} else {
			HighlightNewTile(false);
			HighlightRotation(false);
			MapController.Instance.HighlightSlots(false);
			MapController.Instance.RemoveTemporaryTile(TileID);
			if(temporarySlots != null) {
				for(int i=0;i<temporarySlots.Count;++i) {
					if(temporarySlots[i].RemoveTemporaryTile(TileID)) {
						MapController.Instance.RemoveSlot(temporarySlots[i]);
					}
				}
				temporarySlots.Clear();			
			}
			TileSlotController.Instance.RemoveTempTile(gameObject);	
		}

		// Dragging stays locked until the tween completes and restores Both.
		DragTriggerDir = DragTriggerDir.None;
		if(snapDrop != null) {
			snapDrop.ReleaseTile();
			snapDrop = null;
		}
		returning = true;
		transform.SetParent(startParentTransform);			
		transform.SetSiblingIndex(startIndex);
		Go.to(transform.GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig()
		.vector2Prop("anchoredPosition", startPosition)
		.scale(startScale)
		.onComplete(
			(tween) => {
				DragTriggerDir = DragTriggerDir.Both;
				DragState = DragState.Waiting;	
				GetComponent<Image>().raycastTarget = true;
				returning = false;
				MonoBehaviourSingleton<SoundManager>.Instance.Play("TilePlace");
				// SetSnap does not check returning, so a slot may have been assigned during the
				// tween; it is released again here.
				if(snapDrop != null) {
					snapDrop.ReleaseTile();
					snapDrop = null;
				}
			}
		));	
	}

	/// <summary>
	/// Fits the tile into its slot at full scale with the slot's size; skipped while returning.
	/// </summary>
	private void SnapToDrop() {
		if(snapDrop != null && !returning) {
			transform.SetParent(snapDrop.transform);
			transform.localScale = Vector3.one;
			RectTransform rect = GetComponent<RectTransform>();
			rect.anchoredPosition = Vector2.zero;	
			rect.sizeDelta = snapDrop.GetComponent<RectTransform>().sizeDelta;
			MapController.Instance.AddToPreview(transform);
			dragsuccess = true;		
		}
	}

	/// <summary>
	/// Records a slot in the temporary placement and gives it this tile's ID and depth; null slots
	/// are ignored.
	/// </summary>
	public void AddTemporarySlot(TileDropController slot, int depth) {
		if(slot != null) {
			temporarySlots.Add(slot);
			slot.SetupTemporary(TileID, depth);
		}
	}


	/// <summary>
	/// Locks the tile for good: no drags or raycasts, and the shared drag is released.
	/// </summary>
	public void FinalDrop() {
		DragTriggerDir = DragTriggerDir.None;
		GetComponent<Image>().raycastTarget = false;
		DragState = DragState.Waiting;
		draggedObject = null;

		HighlightNewTile(false);
		HighlightRotation(false);
	}

	/// <summary>
	/// Map offsets become grid indices with y flipped: with Centre c, (2, 3) gives (c+2, c-3). The
	/// tile leaves its rack data before the request is sent with its current orientation.
	/// </summary>
	public void PlaceTile(int xPos, int yPos) {
		if(MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Placement)
			return;
		int x = xPos + TileController.Centre;
		int y = yPos * -1 + TileController.Centre;
		DataHolder.Instance.RemoveTileFromSlot(PlayerID, TileID);
		MessageManager.Instance.RequestPlaceTile(PlayerID, TileID, x, y, GetOrientation());
	}

	public void DiscardTile() {
		DataHolder.Instance.RemoveTileFromSlot(PlayerID, TileID);
		// Uses the same request as placing, with -1, -1 as the position.
		MessageManager.Instance.RequestPlaceTile(PlayerID, TileID, -1, -1, GetOrientation());
	}

	/// <summary>
	/// Recomputes the slot's legal orientations and shows the rotate marker only if there is a
	/// choice.
	/// </summary>
	public void RecheckRotation() {
		if(snapDrop != null) {			
			snapDrop.SetLegalOrientations(this);
			HighlightNewTile(true);
			HighlightRotation(snapDrop.HasOrientationOptions());
		}
	}

	public void ClickToRotate() {
		// A snapped, idle tile turns to the slot's next legal orientation; otherwise a click opens
		// the tile preview.
		if(snapDrop != null && !returning && !animating && !rotating) {

			snapDrop.SetLegalOrientations(this);
			snapDrop.SetNextOrientation(this);

			// In the placement tutorial, a rotation at step 4, or of tile 17 at step 6, advances
			// the tutorial.
			if(MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Placement) {
				if(MainGameScreenManager.Instance.TutorialStep == 4) {
					zfMonoBehaviourSingleton<TutorialHelper>.Instance.AdvanceTutorial(false);
				}
				if(MainGameScreenManager.Instance.TutorialStep == 6 && TileID == 17) {
					zfMonoBehaviourSingleton<TutorialHelper>.Instance.AdvanceTutorial(false);
				}
			}

		} else {
			TileViewController.Instance.ShowLocalTile(TileID);
		}
		
	}

	/// <summary>
	/// A 30-degree punch wobble that keeps animating set so callers checking it do not start a
	/// second one; the promise resolves when it ends.
	/// </summary>
	public Promise NoOtherOptions() {		
		Deferred def = new Deferred();		
		animating = true;
		Vector3 rot = transform.localEulerAngles + Vector3.forward*30;
		Go.to(transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig()
		.localEulerAngles(rot)
		.setEaseType(GoEaseType.Punch)
		.onComplete(
			(tween) => {
				animating = false;
				def.Resolve();
			}
		));
		return def.Promise();	
	}

	/// <summary>
	/// The coroutine pulses the marker while the flag stays true and fades it out once the flag is
	/// set to false.
	/// </summary>
	public void HighlightNewTile(bool show) {
		showNewTileMarker = show;
		if(showNewTileMarker) {
			StartCoroutine(AnimateNewTileMarker());
		}
	}

	public void HighlightRotation(bool show) {
		showRotateMarker = show;
		if(showRotateMarker) {
			StartCoroutine(AnimateRotateMarker());
		}
	}

	/// <summary>
	/// Each fade in or out takes one second, so a full pulse lasts two; after the flag is cleared
	/// the current alpha fades to 0 in half a second, e.g. from 0.6 to 0.
	/// </summary>
	private IEnumerator AnimateRotateMarker() {
		float timer = 0;
		bool isIn = true;
		while(showRotateMarker) {
			timer += Time.deltaTime;
			// On the way out timer still counts up, so 1 - timer lowers alpha from 1 to 0.
			rotateMarker.alpha = Mathf.Lerp(0, 1, isIn ? timer : (1-timer));
			yield return 0;
			if(timer >= 1) {
				isIn = !isIn;
				timer = 0;
			}
		}
		timer = 0;
		float alpha = rotateMarker.alpha;
		while(timer < 1) {
			timer += Time.deltaTime * 2;
			rotateMarker.alpha = Mathf.Lerp(alpha, 0, timer);
			yield return 0;
		}
	}

	/// <summary>
	/// Same pulse as the rotate marker but twice as fast: half a second per fade.
	/// </summary>
	private IEnumerator AnimateNewTileMarker() {
		float timer = 0;
		bool isIn = true;
		while(showNewTileMarker) {
			timer += Time.deltaTime * 2;
			newTileMarker.alpha = Mathf.Lerp(0, 1, isIn ? timer : (1-timer));
			yield return 0;
			if(timer >= 1) {
				isIn = !isIn;
				timer = 0;
			}
		}
		timer = 0;
		float alpha = newTileMarker.alpha;
		while(timer < 1) {
			timer += Time.deltaTime * 2;
			newTileMarker.alpha = Mathf.Lerp(alpha, 0, timer);
			yield return 0;
		}
	}
}
