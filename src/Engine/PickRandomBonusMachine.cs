using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // Hides the config's items under the pickables in a random order; the picks reveal them in that order up to the first EndBonus.
    public class PickRandomBonusMachine
    {
        public PickRandomBonusMachine(PickRandomConfig config)
        {
            Config = config;
        }

        public PickRandomConfig Config { get; private set; }

        // The picks' rewards in order (credits are bet multiples), paid to the user at once; nonWinnings: what stays hidden, credits first.
        public Queue<Resource> GetResult(User user, Random random, out Queue<Resource> nonWinnings)
        {
            List<Resource> board = Config.Items.OrderBy(i => random.Next()).Select(i => new Resource { Name = i.Name, Count = i.Name == "Credits" ? i.Count * user.BetAmount : i.Count }).ToList();
            int end = board.FindIndex(r => r.Name == "EndBonus");
            List<Resource> picks = board.Take(end < 0 ? board.Count : end + 1).ToList();
            nonWinnings = new Queue<Resource>(board.Skip(picks.Count).OrderBy(r => r.Name == "EndBonus"));
            user.UpdateResources(picks.Where(r => r.Name != "EndBonus"));
            return new Queue<Resource>(picks);
        }
    }
}
