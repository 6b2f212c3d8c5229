using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace ddNet.Logic.IXS.Model
{
    /// <summary>
    /// The tiles of the game, read from Tiles.json (an embedded resource of the game assembly).
    /// </summary>
    public static class TileCatalogue
    {
        private static string json;

        /// <summary>A fresh copy of every tile, indexed by tile id.</summary>
        public static List<LandscapeTile> Load()
        {
            if (json == null)
            {
                using (Stream stream = typeof(TileCatalogue).Assembly.GetManifestResourceStream("ddNet.Logic.IXS.Model.Tiles.json"))
                using (StreamReader reader = new StreamReader(stream))
                {
                    json = reader.ReadToEnd();
                }
            }
            List<LandscapeTile> tiles = JsonConvert.DeserializeObject<List<LandscapeTile>>(json);
            foreach (LandscapeTile tile in tiles)
            {
                tile.Coordinate = new Coordinate(-1, -1);
            }
            return tiles;
        }
    }
}
