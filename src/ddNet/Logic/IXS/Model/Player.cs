using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using Newtonsoft.Json;

namespace ddNet.Logic.IXS.Model
{
    public class Player : IBasePlayer<Player, Statistics>
    {
        public const int BoardSize = 37;
        public const byte NoTile = 0xff;

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public bool IsAI { get; set; }
        /// <summary>An AI seat that the client's own AI plays, not the rules (a local game's), or whose moves come from the server (an online game's); not saved.</summary>
        [JsonIgnore]
        public bool ClientAI { get; set; }
        public bool DroppedOut { get; set; }

        public int Score { get; set; }
        public int Gold { get; set; }
        public int Income { get; set; }

        /// <summary>The tiles drawn this round, in shop slot order.</summary>
        public List<int> AvailableTiles { get; set; } = new List<int>();
        /// <summary>The price of each AvailableTiles slot; -1 = not priced (the discarded slot).</summary>
        public List<int> TilePrices { get; set; } = new List<int>();
        /// <summary>The tiles bought or kept this round that wait to be placed.</summary>
        public List<int> TilesToPlace { get; set; } = new List<int>();
        /// <summary>Queued placements: key = Y * 37 + X, value = tile id.</summary>
        public List<KeyValuePair<int, byte>> TilePlacementOrders { get; set; } = new List<KeyValuePair<int, byte>>();
        /// <summary>The board, index Y * 37 + X, holding a tile id or NoTile.</summary>
        public byte[] Tiles { get; set; }
        public Dictionary<int, Region> Regions { get; set; } = new Dictionary<int, Region>();
        /// <summary>How many of each LandscapeObjectType stand on the board.</summary>
        public int[] LandscapeObjects { get; set; } = new int[15];
        public Statistics Statistics { get; set; } = new Statistics();
        /// <summary>Whether the player bought a tile in the current purchasing turn.</summary>
        public bool Purchased { get; set; }

        public Player()
        {
            Tiles = new byte[BoardSize * BoardSize];
            for (int i = 0; i < Tiles.Length; i++)
            {
                Tiles[i] = NoTile;
            }
        }
    }
}
