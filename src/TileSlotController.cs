/*
 * Manages the row of hand-tile slots through the purchasing and construction phases. SpawnTiles
 * fills the slots from stored slot data or from the player's tile lists; -1 marks an empty slot.
 * In construction, StartConstruction(true) creates tileToDrop and tilesToDiscard, so
 * SetCurrentTile, RemoveTempTile, CheckConfirm and Confirm need that call first. Each drop
 * re-evaluates which slot tiles can no longer be placed. Confirm then commits the recorded drops
 * and discards the unplaceable tiles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _DDNetLibs;
using ddNet.Logic.IXS;
using ddNet.Logic.IXS.Model;
using Promises;
using UnityEngine;
using UnityEngine.UI;

public class TileSlotController : zfMonoBehaviourSingleton<TileSlotController> 
{
	[SerializeField] private Transform[] slots;
	[SerializeField] private CanvasGroup[] constructionConfirm;

	/// <summary>
	/// Maps tile id to spawned object, so each id can have only one tile in the hand at a time.
	/// </summary>
	private Dictionary<int, GameObject> tiles;
	/// <summary>
	/// Tiles in slot order, with null for an empty slot on the instant spawn path so indices match
	/// slots; AddTile appends at the end instead.
	/// </summary>
	private List<GameObject> slotToTile;
	private GameObject currentTile;
	private TileDropController currentDrop;
	/// <summary>
	/// Every tile dropped on the map this construction turn, with the drop target it was placed on.
	/// </summary>
	private Dictionary<GameObject, TileDropController> tileToDrop;
	/// <summary>
	/// Slot tiles that PrepareSlots found no legal placement for; rebuilt after every drop or
	/// removal.
	/// </summary>
	private List<TileDragController> tilesToDiscard;
	/// <summary>
	/// Loop flag for HighlightRoutine; setting it false starts the fade-out.
	/// </summary>
	private bool highlight;
	private Player activePlayer;

	public Promise SpawnTiles(Player player, bool instantUpdate, bool init = false)
	{
		Deferred def = new Deferred();
		
		Clear();
		tiles = new Dictionary<int, GameObject>();
		activePlayer = player;
		GameData<Game, Player, Statistics> game = GameHolder.Instance.GetCurrentGameData();

		slotToTile = new List<GameObject>();

		// Stored slots take priority; otherwise construction shows TilesToPlace and other phases
		// show AvailableTiles.
		List<int> tileIds = DataHolder.Instance.SlotsStored(player.Id) ? new List<int>() : new List<int>(game.Data.GamePhase == GamePhase.Construction
			? player.TilesToPlace
			: player.AvailableTiles);

		if (DataHolder.Instance.SlotsStored(player.Id))
		{
			tileIds.AddRange(DataHolder.Instance.GetPlayerSlots(player.Id));
		}

		// handle instant update (spawning from database)
		int boughtTiles = 0;
		// Runs after a short delay, so the returned promise resolves only later and callers must
		// wait on it.
		Run.After(0.01f, () =>
		{
			if (instantUpdate || (game.Data.GamePhase != GamePhase.Purchasing && MainGameScreenManager.Instance.Tutorial == -1))
			{
				for (int i = 0; i < tileIds.Count; i++)
				{
					// On an instant start-of-round rebuild, a slot priced at zero or less takes
					// the next bought tile. For example, with prices [0,5,0] and one bought tile,
					// slot 0 gets it and slot 2 stays null.
					if (instantUpdate && game.Data.GamePhase == GamePhase.StartOfRound && player.TilePrices[i] <= 0)
					{
						if (player.TilesToPlace.Count > boughtTiles)
						{
							tileIds[i] = player.TilesToPlace[boughtTiles];
							boughtTiles++;
						}
						else
						{
							slotToTile.Add(null);
							continue;
						}
					}

					if (tileIds[i] != -1)
					{
						GameObject newTile = TrashMan.spawn(Prefabholder.Instance.GetTilePrefab(tileIds[i]));
						newTile.GetComponent<TileDragController>().DragTriggerDir = DragTriggerDir.None;
						newTile.GetComponent<TileDragController>().Setup(tileIds[i], player.Id);
						newTile.transform.SetParent(slots[i]);
						newTile.transform.SetAsLastSibling();
						newTile.transform.localScale = Vector3.one * 0.47f;
						RectTransform trans = newTile.GetComponent<RectTransform>();
						trans.anchoredPosition = Vector2.zero;
						tiles.Add(tileIds[i], newTile);
						slotToTile.Add(newTile);
					}
					else
					{
						slotToTile.Add(null);
					}
				}
				Db.LogWarning("SPAWN");
				def.Resolve();
			}
			else
			{
				// Animated path: each non-empty slot pulls its tile 0.25s after the previous one,
				// and the promise resolves 0.75s after the last start. Three tiles start at 0,
				// 0.25 and 0.5s and resolve at 1.5s. This path does not fill tiles or slotToTile
				// itself.
				float duration = 0f;
				
				for (int i = 0; i < tileIds.Count; i++)
				{
					int index = i;
					if (tileIds[index] != -1)
					{
						Run.After(duration, () => {
							TileAnimationHelper.Instance.PullTileFromBag(true, tileIds[index], slots[index], index, 0.47f);
						});
						
						duration += 0.25f;
					}
				}
				
				duration += .75f;

				Db.LogWarning("SPAWN");
				Run.After(duration, () => { 
					def.Resolve();
				});
			}

			if (init)
			{
				// Stores the first three ids, using -1 for any position the list does not reach.
				DataHolder._.SetupPlayerSlots(player.Id, tileIds.Count > 0 ? tileIds[0] : -1, tileIds.Count > 1 ? tileIds[1] : -1, tileIds.Count > 2 ? tileIds[2] : -1);
			}
		});
		
		return def.Promise();
	}

	public Transform GetTile(int id)
	{
		return tiles[id].transform;
	}

	/// <summary>
	/// Compares by object reference against the tile registered for the id, returning -1 if no slot
	/// holds it.
	/// </summary>
	public int GetSlotIndex(int tileId)
	{
		for (int i = 0; i < slotToTile.Count; i++)
		{
			if (slotToTile[i] == tiles[tileId])
			{
				return i;
			}
		}

		Db.LogError("Couldn't find " + tileId);
		return -1;
	}

	public int GetTileId(int slotIndex)
	{
		// Reads the first child of the slot, so it reflects what is currently parented there
		// rather than slotToTile.
		if (slots[slotIndex].childCount == 0) return -1;
		return slots[slotIndex].GetChild(0).GetComponent<TileDragController>().TileID;
	}

	public void AddTile(int tileID, GameObject tile)
	{
		tiles[tileID] = tile;
		slotToTile.Add(tile);
		tile.GetComponent<TileDragController>().DragTriggerDir = DragTriggerDir.None;
		tile.GetComponent<TileDragController>().Setup(tileID, activePlayer.Id);
	}

	public Promise DiscardTile(int tileId)
	{
		Db.LogWarning("Discard " + tileId + " " + tiles[tileId].transform.name);
		return TileAnimationHelper.Instance.PutTileIntoBag(tiles[tileId].transform, true);
	}

	/// <summary>
	/// Children are gathered into a list before any despawn, so the loop over each slot's transform
	/// finishes before the hierarchy can change.
	/// </summary>
	public void Clear()
	{
		List<GameObject> currentTiles = new List<GameObject>();
		for (int i = 0; i < slots.Length; i++)
		{
			foreach (Transform tile in slots[i])
			{
				currentTiles.Add(tile.gameObject);
			}
		}

		foreach (GameObject currentTile in currentTiles)
		{
			TrashMan.despawn(currentTile);
		}
	}

	public Promise AddTileToEmptySlot(GameObject tile)
	{
		Deferred def = new Deferred();
		
		// find empty slot
		Transform targetSlot = slots[0];
		// The scan starts at index 1 and keeps overwriting, so the last empty slot wins; slot 0 is
		// used only when no later slot is empty.
		for (int i = 1; i < slots.Length; i++)
		{
			if (slots[i].childCount == 0)
			{
				targetSlot = slots[i];
			}
		}

		tile.transform.SetParent(targetSlot);
		RectTransform trans = tile.GetComponent<RectTransform>();

		// The promise resolves when the move to the slot centre and the 0.47 scale finish.
		Go.to(trans, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig()
			.vector2Prop("anchoredPosition", Vector2.zero)
			.scale(0.47f)
			.onComplete((a) =>
			{
				def.Resolve();
			}));
		
		return def.Promise();
	}

	/// <summary>
	/// Pass setup true at the start of a turn to reset the drop and discard records; false only
	/// re-enables dragging.
	/// </summary>
	public void StartConstruction(bool setup)
	{
		if (setup)
		{
			tileToDrop = new Dictionary<GameObject, TileDropController>();
			tilesToDiscard = new List<TileDragController>();
		}
		
		for (int i = 0; i < slots.Length; i++)
		{
			// In the placement tutorial only the slot used by the current step is made draggable.
			if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Placement)
			{
				if (MainGameScreenManager.Instance.TutorialStep == 2 && i != 0)
				{
					continue;
				}
				
				if (MainGameScreenManager.Instance.TutorialStep == 5 && i != 1)
				{
					continue;
				}
			}
			
			// Slot images stop taking raycasts here, and tiles in the skipped tutorial slots keep
			// their previous state.
			slots[i].GetComponent<Image>().raycastTarget = false;
			if (slots[i].childCount > 0)
			{
				Transform tile = slots[i].GetChild(0);
				tile.GetComponent<TileDragController>().SetupConstruction(activePlayer.Id);
			}
		}
	}
	
	public void SetCurrentTile(GameObject tile, TileDropController drop)
	{
		currentTile = tile;
		currentDrop = drop;
		// Empty slots never block confirming; each occupied slot must have zero placements left,
		// that is, be in the discard list.
		tilesToDiscard.Clear();

		tileToDrop[tile] = drop;

		// Rotation is rechecked for every placed tile, not just the new one, since a new drop can
		// change what the others may do.
		MapController.Instance.HighlightSlots(false);
		foreach (KeyValuePair<GameObject,TileDropController> td in tileToDrop)
		{
			td.Key.GetComponent<TileDragController>().RecheckRotation();
		}

		bool canConfirm = true;
		for (int i = 0; i < slots.Length; i++)
		{
			if (slots[i].childCount > 0)
			{
				TileDragController tileToCheck = slots[i].GetChild(0).GetComponent<TileDragController>();
				if (MapController.Instance.PrepareSlots(tileToCheck, false) == 0)
				{
					tilesToDiscard.Add(tileToCheck);
				}
				else
				{
					canConfirm = false;
				}
			}
		}

		if (canConfirm)
		{
			EndTurnButton.Instance.Activate(MainGameScreenManager.Instance.ActiveLocalPlayer);
		}
		else
		{
			EndTurnButton.Instance.Deactivate();
		}

		if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Placement && MainGameScreenManager.Instance.TutorialStep == 3)
		{
			TutorialHelper.Instance.AdvanceTutorial(false);
		}
	}

	/// <summary>
	/// Returns false when no recorded drop uses this slot. Otherwise returns true unless another
	/// tile with a temp hold on the slot sits on a non-temporary drop.
	/// </summary>
	public bool IsTempSlotOccupied(int tileID, TileDropController slot)
	{
		int index = 0;
		foreach (KeyValuePair<GameObject, TileDropController> td in tileToDrop)
		{
			if (td.Value == slot)
			{
				foreach (KeyValuePair<GameObject,TileDropController> td2 in tileToDrop)
				{
					TileDragController other = td2.Key.GetComponent<TileDragController>();
					if (other.TileID != tileID && other.HasTempSlot(slot))
					{
						index++;
						if (!td2.Value.Temporary)
						{
							return false;
						}
					}
				}

				return true;
			}
		}
		

		return false;
	}

	public void ReturnAllTiles()
	{
		if (tileToDrop != null)
		{
			// Insertion sort by TemporaryDepth, highest first, so the deepest temporary placements
			// are returned before the ones they rest on.
			List<KeyValuePair<GameObject,TileDropController>> sorted = new List<KeyValuePair<GameObject, TileDropController>>();
			List<TileDragController> sortedTiles = new List<TileDragController>();
			foreach (var td in tileToDrop)
			{
				bool added = false;
				if (sorted.Count == 0)
				{
					sorted.Add(td);
					sortedTiles.Add(td.Key.GetComponent<TileDragController>());
				}
				else
				{
					for (int i = 0; i < sorted.Count; i++)
					{
						if (td.Value.TemporaryDepth > sorted[i].Value.TemporaryDepth && !added)
						{
							sorted.Insert(i, td);
							sortedTiles.Insert(i, td.Key.GetComponent<TileDragController>());
							added = true;
						}
					}

					if (!added)
					{
						sorted.Add(td);
						sortedTiles.Add(td.Key.GetComponent<TileDragController>());
					}
				}
			}

			for (int i = 0; i < sortedTiles.Count; i++)
			{
				sortedTiles[i].ReturnTile();
			}
		}
		else
		{
			Db.LogError("NO TILES TO RETURN!");
		}
	}

	public void RemoveTempTile(GameObject tile)
	{
		if (tileToDrop != null)
		{
			if (tileToDrop.ContainsKey(tile))
			{
				tileToDrop.Remove(tile);
			}

			foreach (KeyValuePair<GameObject,TileDropController> td in tileToDrop)
			{
				td.Key.GetComponent<TileDragController>().RecheckRotation();
			}

			// Rebuilds the discard list like SetCurrentTile, but leaves the end-turn button state
			// unchanged.
			tilesToDiscard.Clear();

			for (int i = 0; i < slots.Length; i++)
			{
				if (slots[i].childCount > 0)
				{
					TileDragController tileToCheck = slots[i].GetChild(0).GetComponent<TileDragController>();
					Db.LogWarning("Prep for " + tileToCheck.TileID);
					if (MapController.Instance.PrepareSlots(tileToCheck, false) == 0)
					{
						tilesToDiscard.Add(tileToCheck);
					}
				}
			}
		}
	}

	public bool CheckConfirm()
	{
		bool canConfirm = true;
		// Every drop is checked, with no early exit; if any check fails, all placed tiles go back.
		foreach(KeyValuePair<GameObject,TileDropController> td in tileToDrop)
		{
			if (!td.Value.CheckBeforeConfirm(td.Key.GetComponent<TileDragController>()))
			{
				canConfirm = false;
			}
		}

		if (!canConfirm)
		{
			ReturnAllTiles();
		}

		return canConfirm;
	}

	public Promise Confirm()
	{
		Deferred def = new Deferred();
		GameData<Game, Player, Statistics> game = GameHolder.Instance.GetCurrentGameData();

		// Input stays blocked from the start through the 0.5s delay until 0.6s after the drops are
		// committed.
		InputBlock._.Block(true);
		Run.After(0.5f, () =>
		{
			Player otherPlayer = game.Data.Players[MainGameScreenManager.Instance.ActiveLocalPlayer];
			List<KeyValuePair<GameObject, TileDropController>> sortedTemps = new List<KeyValuePair<GameObject, TileDropController>>();

			// Permanent drops complete during this loop. Temporary ones are collected and
			// completed afterwards in ascending TemporaryDepth, the reverse of ReturnAllTiles.
			foreach(KeyValuePair<GameObject,TileDropController> td in tileToDrop)
			{
				// place for perma tiles, sort for temp tiles
				if (td.Value.Temporary)
				{
					bool added = false;
					if (sortedTemps.Count == 0)
					{
						sortedTemps.Add(td);
					}
					else
					{
						for (int i = 0; i < sortedTemps.Count; i++)
						{
							if (td.Value.TemporaryDepth < sortedTemps[i].Value.TemporaryDepth && !added)
							{
								sortedTemps.Insert(i, td);
								added = true;
							}
						}

						if (!added)
						{
							sortedTemps.Add(td);
						}
					}
				}
				else
				{
					td.Value.CompleteDrop(td.Key.GetComponent<TileDragController>());
				}
			}

			for (int i = 0; i < sortedTemps.Count; i++)
			{
				sortedTemps[i].Value.CompleteDrop(sortedTemps[i].Key.GetComponent<TileDragController>());
			}

			for (int i = 0; i < tilesToDiscard.Count; i++)
			{
				tilesToDiscard[i].DiscardTile();
			}
			
			Run.After(0.6f, () =>
			{
				InputBlock._.Block(false);
				def.Resolve();
			});
			
			// Runs right after the resolve is scheduled, so the records are empty before the
			// promise resolves.
			tileToDrop.Clear();
		});
		
		return def.Promise();
	}

	public void SetupPurchase()
	{
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i].GetComponent<Image>().raycastTarget = true;
			// A slot accepts a shop drop only while it has no tile.
			slots[i].GetComponent<TileShopDropController>().AcceptDrop = slots[i].childCount == 0;
		}
	}

	public void HighlightEmptySlots(bool show)
	{
		if (show)
		{
			StartCoroutine(HighlightRoutine());
		}
		else
		{
			highlight = false;
		}
	}

	/// <summary>
	/// Pulses every slot image between transparent and white at 1.5 alpha per second, about 0.67s
	/// per ramp. When highlight is cleared it fades out at 2 per second and ends fully transparent.
	/// Each HighlightEmptySlots(true) call starts another routine.
	/// </summary>
	IEnumerator HighlightRoutine()
	{
		highlight = true;

		float alpha = 0;
		int direction = 1;
		while (highlight)
		{
			alpha += Time.deltaTime * 1.5f * direction;
			if ((alpha <= 0 && direction == -1) || (alpha >= 1 && direction == 1))
			{
				direction *= -1;
			}

			for (int i = 0; i < slots.Length; i++)
			{
				slots[i].GetComponent<Image>().color = new Color(alpha, alpha, alpha, alpha);
			}
			yield return 0;
		}

		while (alpha > 0)
		{
			alpha -= Time.deltaTime * 2;
			for (int i = 0; i < slots.Length; i++)
			{
				slots[i].GetComponent<Image>().color = new Color(alpha, alpha, alpha, alpha);
			}
			yield return 0;
		}

		for (int i = 0; i < slots.Length; i++)
		{
			slots[i].GetComponent<Image>().color = new Color(0, 0, 0, 0);
		}
	}
}
