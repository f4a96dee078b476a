namespace Engine
{
    // A ball pays its bucket's reward times the ball's multiplier (credits also times the bet); a ball that never lands pays the expire credits.
    public class PachinkoBonusMachine
    {
        public PachinkoBonusMachine(PachinkoConfig config)
        {
            Config = config;
        }

        public PachinkoConfig Config { get; private set; }

        public PachinkoReward LandInBucket(double bet, double multiplier, string bucketName, User user)
        {
            PachinkoConfig.Bucket bucket = Config.Buckets.Find(b => b.Name == bucketName) ?? new PachinkoConfig.Bucket { Name = bucketName };
            double count = bucket.Count * multiplier * (bucket.Reward == "Credits" ? bet : 1);
            return new PachinkoReward { Bucket = bucketName, Reward = new Resource { Name = bucket.Reward, Count = count } };
        }

        public PachinkoReward BallExpire(double bet, double multiplier)
        {
            return new PachinkoReward { Reward = new Resource { Name = "Credits", Count = Config.ExpireMultiplier * multiplier * bet } };
        }
    }
}
