namespace Engine
{
    // A reel that lands again after the spin (a respin), and the stop curve it lands with.
    public class RespinData
    {
        public int reel { get; set; }
        /// <summary>
        /// An index into the stop curves. Nothing here checks its range.
        /// </summary>
        public int curve { get; set; }
    }
}
