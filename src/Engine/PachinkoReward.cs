namespace Engine
{
    // What a ball won: the bucket it landed in (none when it expired) and the resource.
    public class PachinkoReward
    {
        public string Bucket { get; set; }
        public Resource Reward { get; set; }
    }
}
