using UnityEngine;
using System.Collections.Generic;
using System;
using ddNet.Logic.IXS.Model;

/// <summary>
/// Per-player snapshot of player data, tiles, placement orders and slots, plus the completed
/// regions; keyed lookups throw for players not stored.
/// </summary>
public class DataHolder : zfMonoBehaviourSingleton<DataHolder>
{
	/// <summary>
	/// Private variables
	/// </summary>
	
		/// <summary>
		/// Player collection dictionary
		/// </summary>
		
		private Dictionary<Guid, Player> playerData;
		
		/// <summary>
		/// Player tile collection dictionary
		/// </summary>
		
		private Dictionary<Guid, byte[]> playerTiles;
		
		/// <summary>
		/// Player tile placement dictionary
		/// </summary>
		
		private Dictionary<Guid, List<KeyValuePair<int,byte>>> playerTilePlacementOrders;
		
		/// <summary>
		/// Player slots
		/// </summary>
		
		private Dictionary<Guid, int[]> playerSlots;
	
		/// <summary>
		/// Completed regions
		/// </summary>
		
		private List<int> completedRegions;
	
	
	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear()
	{
		// Must run before CompleteRegion or IsRegionCompleted, which do not create
		// completedRegions.
		playerData = new Dictionary<Guid, Player>();
		playerTiles = new Dictionary<Guid, byte[]>();
		playerTilePlacementOrders  = new Dictionary<Guid, List<KeyValuePair<int,byte>>>();
		playerSlots = new Dictionary<Guid, int[]>();
		completedRegions = new List<int>();
	}
	
	
	/// <summary>
	/// Gets the stored player.
	/// </summary>
	/// <returns>The stored player.</returns>
	/// <param name="playerId">Player identifier.</param>
	public Player GetStoredPlayer( Guid playerId )
	{
		return playerData[playerId];
	}
	
	
	/// <summary>
	/// Gets the stored player tiles.
	/// </summary>
	/// <returns>The stored player tiles.</returns>
	/// <param name="playerId">Player identifier.</param>
	public byte[] GetStoredPlayerTiles( Guid playerId )
	{
		return playerTiles[playerId];
	}
	
	
	/// <summary>
	/// Gets the stored player tile placement orders.
	/// </summary>
	/// <returns>The stored player tile placement orders.</returns>
	/// <param name="playerId">Player identifier.</param>
	public List<KeyValuePair<int,byte>> GetStoredPlayerTilePlacementOrders( Guid playerId )
	{
		return playerTilePlacementOrders[playerId];
	}
	
	
	/// <summary>
	/// Stores the player.
	/// </summary>
	/// <param name="playerId">Player identifier.</param>
	/// <param name="player">Player.</param>
	public void StorePlayer( Guid playerId, Player player )
	{
		// Lazy creation leaves playerSlots and completedRegions alone; these have their own setup.
		if (playerData == null)
		{
			playerData = new Dictionary<Guid, Player>();
			playerTiles = new Dictionary<Guid, byte[]>();
			playerTilePlacementOrders  = new Dictionary<Guid, List<KeyValuePair<int,byte>>>();
		}
		
		playerData[playerId] = player;
		
		// Tiles and placement orders are copied element by element, so later changes to the player
		// object do not alter the stored lists.
		byte[] tiles = new byte[player.Tiles.Length];
		
		for (int i = 0; i < player.Tiles.Length; i++)
		{
			tiles[i] = player.Tiles[i];
		}
		
		playerTiles[playerId] = tiles;
		
		List<KeyValuePair<int,byte>> orders = new List<KeyValuePair<int,byte>>();
		
		for (int j = 0; j < player.TilePlacementOrders.Count; j++)
		{
			KeyValuePair<int, byte> tuple = new KeyValuePair<int, byte>(player.TilePlacementOrders[j].Key, player.TilePlacementOrders[j].Value);
			orders.Add( tuple );
		}
		
		playerTilePlacementOrders[playerId] = orders;
	}
	
	
	/// <summary>
	/// Stores all players.
	/// </summary>
	public void StoreAllPlayers()
	{
		GameData<Game, Player, Statistics> data = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

		for (int i = 0; i < data.Data.PlayerGuidsSorted.Count; i++)
		{
			Guid player = data.Data.PlayerGuidsSorted[i];
			StorePlayer(player, data.Data.Players[player]);
		}
	}
	
	
	/// <summary>
	/// Gets the player slots.
	/// </summary>
	/// <returns>The player slots.</returns>
	/// <param name="PlayerId">Player identifier.</param>
	public int[] GetPlayerSlots( Guid PlayerId )
	{
		return playerSlots[PlayerId];
	}
	
	
	/// <summary>
	/// Determines whether slots are stored for the specified player.
	/// </summary>
	/// <returns><c>true</c>, if slots are stored, <c>false</c> otherwise.</returns>
	/// <param name="player">Player.</param>
	public bool SlotsStored( Guid player )
	{
		if (playerSlots != null)
		{
			return playerSlots.ContainsKey( player );
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Sets up the player slots.
	/// </summary>
	/// <param name="PlayerId">Player identifier.</param>
	/// <param name="slot1">Slot1.</param>
	/// <param name="slot2">Slot2.</param>
	/// <param name="slot3">Slot3.</param>
	public void SetupPlayerSlots( Guid PlayerId, int slot1, int slot2, int slot3 )
	{
		if (playerSlots == null)
		{
			playerSlots = new Dictionary<Guid, int[]>();
		}
		
		// Exactly three slots; -1 marks an empty slot.
		int[] slots = new []{slot1, slot2, slot3};
		playerSlots[PlayerId] = slots;
	}
	
	
	/// <summary>
	/// Removes the tile from slot.
	/// </summary>
	/// <param name="PlayerId">Player identifier.</param>
	/// <param name="tileID">Tile I.</param>
	public void RemoveTileFromSlot( Guid PlayerId, int tileID )
	{
		if (playerSlots != null && playerSlots.ContainsKey( PlayerId ))
		{
			int[] slots = playerSlots[PlayerId];
			for (int i = 0; i < slots.Length; i++)
			{
				// Clears every slot holding that tile, not only the first.
				if (slots[i] == tileID)
				{
					slots[i] = -1;
				}
			}
			
			playerSlots[PlayerId] = slots;
		}
	}
	
	
	/// <summary>
	/// Adds the tile to slots.
	/// </summary>
	/// <param name="PlayerId">Player identifier.</param>
	/// <param name="tileId">Tile identifier.</param>
	public void AddTileToSlots( Guid PlayerId, int tileId, int slotId = -1 )
	{
		if (playerSlots != null && playerSlots.ContainsKey( PlayerId ))
		{
			int[] slots = playerSlots[PlayerId];
			
			if (slotId >= 0)
			{
				// An explicit slotId overwrites that slot even if it is filled; it must be 0 to 2.
				slots[slotId] = tileId;
			}
			else
			{
				bool set = false;
				for (int i = 0; i < slots.Length; i++)
				{
					// Fills only the first empty slot; if none is empty the tile is dropped
					// silently.
					if (slots[i] == -1 && !set)
					{
						slots[i] = tileId;
						set = true;
					}
				}
			}

			playerSlots[PlayerId] = slots;
		}
	}
	
	
	/// <summary>
	/// Completes the region.
	/// </summary>
	/// <param name="regionId">Region identifier.</param>
	public void CompleteRegion( int regionId )
	{
		// Duplicate region ids are ignored.
		if (!completedRegions.Contains( regionId ))
		{
			completedRegions.Add( regionId );
		}
	}
	
	
	/// <summary>
	/// Determines whether the specified region is completed.
	/// </summary>
	/// <returns><c>true</c> if the specified region is completed; otherwise, <c>false</c>.</returns>
	/// <param name="regionId">Region identifier.</param>
	public bool IsRegionCompleted( int regionId )
	{
		return completedRegions.Contains( regionId );
	}
}
