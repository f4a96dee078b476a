/*
 * Looks up the machine's multi-scatter jackpot config by the machine's name and, if there is one,
 * lets it score the spin.
 */
namespace Engine
{
    // Pays the machine's multi-scatter jackpot (see MultiScatterJackpotConfig).
    public class MultiScatterJackpotFeature : ISlotFeature
    {
        public void OnSpin(SlotMachine machine, Spin spin, User user)
        {
            MultiScatterJackpotConfig config = machine.Config.GetMultiScatterJackpotConfigForMachine(machine.Config.Name);
            if (config != null)
            {
                // The return value is dropped, because GetResult already adds the jackpot to the
                // result's winnings and records it there.
                config.GetResult(spin.Result, spin.BetAmount);
            }
        }
    }
}
