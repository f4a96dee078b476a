/*
 * Lets a PickNConfig be spun through ISlotMachine, with each Spin call both charging and settling
 * the turn.
 */
namespace Engine
{
    // A turn takes one of the bet resource, draws one of the config's picks and grants it.
    public class PickNBonusMachine : ISlotMachine
    {
        public PickNBonusMachine(PickNConfig config)
        {
            Config = config;
        }

        public PickNConfig Config { get; private set; }
        /// <summary>
        /// No SlotConfig backs this machine, so the interface's Config is null.
        /// </summary>
        SlotConfig ISlotMachine.Config { get { return null; } }

        public string GetBetResourceName()
        {
            return Config.BetResource;
        }

        public bool ShouldAutoSpinInTransition()
        {
            return Config.AutoSpin;
        }

        public Spin Spin(double betAmount, User user, SpinOptions options)
        {
            // A null options gets a fresh SpinOptions, whose Next supplies the draw.
            options = options ?? new SpinOptions();
            Spin spin = new Spin { BetAmount = betAmount, SpinOptions = options };
            // The cost is charged before the draw and kept in the result as a count of -1.
            spin.Result.SpinCost = new Resource { Name = GetBetResourceName(), Count = -1 };
            user.UpdateResource(spin.Result.SpinCost);
            Resource pick = Config.Picks[options.Next(Config.Picks.Count)];
            // A new Resource, so the grant is not the config's own Picks entry.
            Resource won = new Resource { Name = pick.Name, Count = pick.Count };
            spin.Result.WinningResources.Add(won);
            user.UpdateResource(won);
            return spin;
        }
    }
}
