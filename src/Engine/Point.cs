namespace Engine
{
    // A cell of the reels: X the reel, Y the visible row.
    public class Point
    {
        /// <summary>
        /// No range check: negative or off-window cells are accepted.
        /// </summary>
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }
}
