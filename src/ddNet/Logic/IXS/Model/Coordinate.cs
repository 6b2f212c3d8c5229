namespace ddNet.Logic.IXS.Model
{
    /// <summary>
    /// A cell of a player's 37 x 37 board; the castle stands at (18, 18) and Y grows downward.
    /// </summary>
    public class Coordinate
    {
        public int X { get; set; }
        public int Y { get; set; }

        public Coordinate()
        {
        }

        public Coordinate(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
