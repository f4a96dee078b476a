using System.Collections.Generic;

namespace Engine
{
	// The cells whose chain a spin broke (one each).
	public class ChainsDisplayMechanic : DisplayMechanic
	{
		public List<Point2> ChainsToBreak { get; set; } = new List<Point2>();
	}
}
