using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // Lays each item twice on the board in a random order; the picks turn tiles up to the first one whose pair is already up, which is won.
    public class FindPairBonusMachine
    {
        public FindPairBonusMachine(FindPairConfig config)
        {
            Config = config;
        }

        public FindPairConfig Config { get; private set; }

        // The tiles in pick order, the last matching an earlier one; its worth is paid to the user. nonWinnings: the tiles left face down.
        public Queue<GraphicAndResource> GetResult(User user, Random random, out Queue<GraphicAndResource> nonWinnings)
        {
            List<GraphicAndResource> board = Config.Items.Concat(Config.Items).OrderBy(i => random.Next())
                .Select(i => new GraphicAndResource { Name = i.Name, Graphic = i.Graphic, Count = i.Name == "Credits" ? i.Count * user.BetAmount : i.Count }).ToList();
            int picks = 1;
            while (picks < board.Count && !board.Take(picks).Any(t => t.Graphic == board[picks].Graphic))
            {
                picks++;
            }
            picks = Math.Min(picks + 1, board.Count);
            GraphicAndResource pair = board[picks - 1];
            user.UpdateResource(new Resource { Name = pair.Name, Count = pair.Count });
            nonWinnings = new Queue<GraphicAndResource>(board.Skip(picks));
            return new Queue<GraphicAndResource>(board.Take(picks));
        }
    }
}
