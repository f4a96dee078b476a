using System.Collections.Generic;

namespace Engine
{
    // The chained cells that a spin breaks a chain of.
    public class ChainsDisplayMechanic : DisplayMechanic
    {
        public List<Point2> ChainsToBreak { get; set; } = new List<Point2>();
    }
}
