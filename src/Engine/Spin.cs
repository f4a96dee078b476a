/*
 * A spin's bet, random options and result, with the credits it paid summed over both winning lists
 * of that result.
 */
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class Spin
    {
        public double BetAmount { get; set; }
        public SpinOptions SpinOptions { get; set; }
        public SpinResult Result { get; set; } = new SpinResult();

        // Every resource the spin granted (credits, free spins, bonus rounds...).
        public List<Resource> AllWinnings()
        {
            // The rewards of Winnings come first, with null rewards dropped, and then the extra
            // WinningResources.
            return Result.Winnings.Where(w => w.Reward != null).Select(w => w.Reward).Concat(Result.WinningResources).ToList();
        }

        public double GetCreditsAwarded()
        {
            // Sums the counts of the entries named exactly "Credits", giving 0 when there are
            // none.
            return AllWinnings().Where(r => r.Name == "Credits").Sum(r => r.Count);
        }
    }
}
