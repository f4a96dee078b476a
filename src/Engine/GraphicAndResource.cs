namespace Engine
{
    // A prize and the sprite that shows it.
    public class GraphicAndResource : Resource
    {
        public string Graphic { get; set; }
    }
}
