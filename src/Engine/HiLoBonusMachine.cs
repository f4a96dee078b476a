using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // Cards 2 to 14 (ace); each guess of whether the next card is higher or lower moves one step up the win table when right
    // and ends the game when wrong. The game pays the step reached, or the top step once it is reached.
    public class HiLoBonusMachine
    {
        public const int LowestCard = 2;
        public const int HighestCard = 14;

        private Random m_random;
        private User m_user;

        public HiLoBonusMachine(HiLoConfig config)
        {
            Config = config;
        }

        public HiLoConfig Config { get; private set; }
        public List<double> WinTable { get; private set; }
        public int Card { get; private set; }
        public int Position { get; private set; }
        public bool IsOver { get; private set; }

        public double Win
        {
            get { return WinTable[Position]; }
        }

        // Deals the first card; the win table is in credits of the user's bet.
        public int Start(User user, Random random)
        {
            m_user = user;
            m_random = random;
            WinTable = Config.WinTable.Select(m => m * user.BetAmount).ToList();
            Position = 0;
            IsOver = false;
            Card = m_random.Next(LowestCard, HighestCard + 1);
            return Card;
        }

        // Only once the first card is dealt, and never past the card at that end.
        public bool CanChoose(HiLoChoice choice)
        {
            return WinTable != null && !IsOver && (choice == HiLoChoice.Hi ? Card < HighestCard : Card > LowestCard);
        }

        // Deals the next card (never the same value) and judges the guess; when the game ends, pays the win.
        public bool Choose(HiLoChoice choice)
        {
            int next = m_random.Next(LowestCard, HighestCard);
            next = next >= Card ? next + 1 : next;
            bool success = choice == HiLoChoice.Hi ? next > Card : next < Card;
            Card = next;
            if (success)
            {
                Position++;
            }
            if (!success || Position == WinTable.Count - 1)
            {
                IsOver = true;
                m_user.UpdateResource(new Resource { Name = "Credits", Count = Win });
            }
            return success;
        }
    }
}
