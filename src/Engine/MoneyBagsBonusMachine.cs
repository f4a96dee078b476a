using System;
using System.Linq;

namespace Engine
{
    // Each offer lights two or three different bags: the prize is the sum of their values, the offer that prize times the bet.
    // The player takes one, or passes while tries remain; the taken offer is paid.
    public class MoneyBagsBonusMachine
    {
        private Random m_random;
        private User m_user;

        public MoneyBagsBonusMachine(MoneyBagsConfig config)
        {
            Config = config;
        }

        public MoneyBagsConfig Config { get; private set; }
        public int Prize { get; private set; }
        public double Offer { get; private set; }
        public int Tries { get; private set; }

        public void Start(User user, Random random)
        {
            m_user = user;
            m_random = random;
            Tries = Config.NumPicks;
            Prize = 0;
            Offer = 0;
        }

        public double NextOffer()
        {
            if (Offer > 0)
            {
                Tries--;
            }
            int bags = m_random.Next(2, 4);
            Prize = Config.BagValues.OrderBy(v => m_random.Next()).Take(bags).Sum();
            Offer = Prize * m_user.BetAmount;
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
