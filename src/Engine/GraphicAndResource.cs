namespace Engine
{
	// A find-pair tile: the resource it is worth and the sprite that shows it.
	public class GraphicAndResource
	{
		public string Name { get; set; }
		public double Count { get; set; }
		public string Graphic { get; set; }
	}
}
