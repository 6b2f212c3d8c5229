namespace ddNet.Logic.IXS.Model
{
    /// <summary>
    /// The phases of a round. Names that stand twice in the callers share one value.
    /// </summary>
    public enum GamePhase
    {
        MatchterStarts = 0,
        /// <summary>Income is paid and three tiles are drawn per player.</summary>
        StartOfRound = 1,
        /// <summary>Every player prices two of the drawn tiles and discards the third.</summary>
        SetPrice = 2,
        /// <summary>In turn order each player may buy one tile from another player's shop.</summary>
        Purchasing = 3,
        /// <summary>Every player places the tiles bought or kept.</summary>
        Construction = 4,
        /// <summary>The round's scoring cards are evaluated; also the phase of an ended game.</summary>
        END_TURN = 5
    }

    public enum LandscapeType
    {
        PASTURE,
        WATER,
        MOUNTAIN,
        DESERT
    }

    /// <summary>
    /// The icons a tile field can carry; the value indexes Player.LandscapeObjects.
    /// </summary>
    public enum LandscapeObjectType
    {
        Fortress = 0,
        GoldenBull = 1,
        Homestead = 2,
        Lighthouse = 3,
        Sheep = 4,
        Ship = 5,
        Whiskey = 6,
        BRIDGE = 7,
        Resource = 8,
        Meeple = 9,
        Gold = 10,
        Tile = 11,
        House = 12,
        Shop = 13,
        Coin = 14
    }

    /// <summary>
    /// A side of a tile; the value is also the index of that side's field in a tile's Fields,
    /// Roads and RegionIds (index 4 is the centre).
    /// </summary>
    public enum Position
    {
        Up = 0,
        Right = 1,
        Down = 2,
        Left = 3
    }
}
