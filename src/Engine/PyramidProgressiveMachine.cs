using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // Each row hides its items in a random order; picks reveal them until MoveUp (on to the next row), EndBonus or a jackpot, which ends the game.
    // The credits found and the jackpot (the user's progressive amount, then reset) are paid.
    public class PyramidProgressiveMachine
    {
        public PyramidProgressiveMachine(PyramidProgressiveConfig config)
        {
            Config = config;
        }

        public PyramidProgressiveConfig Config { get; private set; }

        // The picks in order (not paid yet); nonWinnings: what stays hidden, row by row (the rest of each row played, then the rows not reached).
        public Queue<Resource> GetResult(User user, Random random, out Queue<Resource> nonWinnings)
        {
            List<Resource> picks = new List<Resource>();
            List<Resource> hidden = new List<Resource>();
            bool playing = true;
            foreach (List<Resource> level in Config.Levels)
            {
                List<Resource> row = level.OrderBy(i => random.Next()).Select(i => new Resource { Name = i.Name, Count = i.Name == "Credits" ? i.Count * user.BetAmount : i.Count }).ToList();
                int end = playing ? row.FindIndex(r => r.Name != "Credits") : -1;
                int count = !playing ? 0 : end < 0 ? row.Count : end + 1;
                picks.AddRange(row.Take(count));
                hidden.AddRange(row.Skip(count));
                playing = playing && end >= 0 && row[end].Name == "MoveUp";
            }
            nonWinnings = new Queue<Resource>(hidden);
            return new Queue<Resource>(picks);
        }

        // Pays the picks once they are all shown (the view shows the jackpot before it resets); returns the credits paid.
        public double Award(IEnumerable<Resource> picks, User user)
        {
            double credits = user.Credits;
            foreach (Resource pick in picks)
            {
                if (pick.Name == "Credits")
                {
                    user.UpdateResource(pick);
                }
                else if (pick.Name.EndsWith("Jackpot"))
                {
                    user.UpdateResource(new Resource { Name = "Credits", Count = user.GetJackpot(Config.Name, pick.Name, 0) });
                    user.UpdateResource(new Resource { Name = "JackpotsWon", Count = 1 });
                    if (GameConfig.Instance != null)
                    {
                        user.ResetJackpot(Config.Name, pick.Name);
                    }
                }
            }
            return user.Credits - credits;
        }
    }
}
