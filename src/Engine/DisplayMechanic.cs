namespace Engine
{
    // What a spin hands its view to show of a machine feature (chains broken, race moved, wild multiplier...).
    public class DisplayMechanic
    {
    }
}
