using System.Collections.Generic;

namespace Engine
{
    // The cells that a spin's wild burst turned wild.
    public class WildBurstDisplayMechanic : DisplayMechanic
    {
        public List<Point2> Points { get; set; } = new List<Point2>();
    }
}
