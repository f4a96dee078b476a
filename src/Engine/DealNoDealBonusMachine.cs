using System;

namespace Engine
{
    // Makes offers between the config's bounds (times the bet); the player takes one, or passes while tries remain. The taken offer is paid.
    public class DealNoDealBonusMachine
    {
        private Random m_random;
        private User m_user;

        public DealNoDealBonusMachine(DealNoDealConfig config)
        {
            Config = config;
        }

        public DealNoDealConfig Config { get; private set; }
        public double Low { get; private set; }
        public double High { get; private set; }
        public double Offer { get; private set; }
        public int Tries { get; private set; }

        public void Start(User user, Random random)
        {
            m_user = user;
            m_random = random;
            Low = Config.MinOffer * user.BetAmount;
            High = Config.MaxOffer * user.BetAmount;
            Tries = Config.NumPicks;
            Offer = 0;
        }

        // A new offer, whole credits between Low and High; the first is free, each next one uses a try.
        public double NextOffer()
        {
            if (Offer > 0)
            {
                Tries--;
            }
            Offer = Math.Round(Low + m_random.NextDouble() * (High - Low));
            return Offer;
        }

        // Pays the offer on the table, once: the game is over.
        public double Take()
        {
            double taken = Offer;
            m_user.UpdateResource(new Resource { Name = "Credits", Count = taken });
            Offer = 0;
            Tries = 0;
            return taken;
        }
    }
}
