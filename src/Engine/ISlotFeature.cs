/*
 * For turns a machine's config into feature objects, one for each setting present, and the list's
 * order is the order in which Play calls OnSpin. Play first runs every ISlotFeature in
 * machine.Features. It then finds the locked reels, breaking chains and racing features by type,
 * because these are called through their own methods. Everything runs on the same SpinResult, so
 * each step sees what the earlier ones left in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Engine
{
    // A feature that plays along with a reel machine's spins: it sees each spin once the reels have stopped, before the wins are paid.
    public interface ISlotFeature
    {
        /// <summary>
        /// Play calls this once per spin, in the order of machine.Features.
        /// </summary>
        void OnSpin(SlotMachine machine, Spin spin, User user);

        // The features that a machine's config asks for.
        static List<object> For(SlotConfig config)
        {
            // The list is of object because LockedReelsFeature does not implement ISlotFeature;
            // Play filters with OfType and looks such features up by type.
            List<object> features = new List<object>();
            if (config.LockedReelsConfigs != null)
            {
                JToken token = config.LockedReelsConfigs;
                // LockedReelsConfigs may be one object or an array, and only an array's first
                // element is used. Replace makes JSON lists such as Multipliers [1,2] replace the
                // default { 1 } instead of being appended to it, which would give [1,1,2].
                features.Add(new LockedReelsFeature((token is JArray ? token.First : token).ToObject<LockedReelsConfig>(new JsonSerializer { ObjectCreationHandling = ObjectCreationHandling.Replace }), config.Name));
            }
            // An empty list adds no feature here, and the same holds for mystery symbols and
            // random wild multipliers below.
            if (config.RacingConfigs != null && config.RacingConfigs.Count > 0)
            {
                features.Add(new RacingFeature(config.RacingConfigs));
            }
            if (config.ChainLayout != null)
            {
                features.Add(new BreakingChainsSlotFeature(config.ChainLayout));
            }
            if (config.MultiScatterJackpotConfigVariant != null)
            {
                features.Add(new MultiScatterJackpotFeature());
            }
            if (config.MysterySymbolConfigs != null && config.MysterySymbolConfigs.Count > 0)
            {
                features.Add(new MysterySymbolFeature());
            }
            // Super stacks need both mechanic weights and a stack symbol somewhere on the reel
            // layout.
            if (config.MechanicWeights != null && config.MechanicWeights.Count > 0 && config.Layout.Any(reel => reel.Any(s => s.Symbol.Name == SuperStackFeature.StackName)))
            {
                features.Add(new SuperStackFeature());
            }
            if (config.SuperSymbols != null)
            {
                features.Add(new SuperSymbolFeature());
            }
            if (config.WildBurstOptionsVariants != null)
            {
                features.Add(new WildBurstFeature());
            }
            // An empty string counts the same as no expanding wild.
            if (!string.IsNullOrEmpty(config.ExpandingWild))
            {
                features.Add(new ExpandingWildFeature());
            }
            if (config.RandomWildMultipliers != null && config.RandomWildMultipliers.Count > 0)
            {
                features.Add(new RandomWildMultiplierFeature());
            }
            return features;
        }

        // Plays the machine's features on a spin whose reels have stopped: the window changes first (mystery symbols...; locked reels
        // kept their stop), then the wins of locked spins are multiplied, and the features that follow the wins move on.
        static void Play(SlotMachine machine, Spin spin, User user)
        {
            // The result is read once before the features run, and the later steps all use this
            // same object.
            SpinResult result = spin.Result;
            foreach (ISlotFeature feature in machine.Features.OfType<ISlotFeature>())
            {
                feature.OnSpin(machine, spin, user);
            }
            LockedReelsFeature locked = machine.GetFeature<LockedReelsFeature>();
            if (locked != null)
            {
                // This runs after every OnSpin, so it multiplies the wins as those features left
                // them.
                locked.OnSpinEnd(machine, spin, user);
            }
            BreakingChainsSlotFeature chains = machine.GetFeature<BreakingChainsSlotFeature>();
            if (chains != null)
            {
                // The symbols of winning lines and scatters become the cells that break chains;
                // any other kind of winning adds no cells.
                chains.BreakChains(result, result.Winnings.SelectMany(WinningCells).Select(s => new Point2 { x = s.x, y = s.y }));
            }
            RacingFeature racing = machine.GetFeature<RacingFeature>();
            if (racing != null)
            {
                // The spin's own PRNG is used when it is set; otherwise a new Random is seeded
                // from SpinOptions.Next(int.MaxValue).
                racing.Race(spin, user, spin.SpinOptions.PRNG ?? new Random(spin.SpinOptions.Next(int.MaxValue)));
            }
        }

        private static IEnumerable<SymbolWithPosition> WinningCells(Winning winning)
        {
            // Winnings that are neither a line nor a scatter give no cells.
            return winning is WinningLine ? ((WinningLine)winning).GetWinningPaylineSymbols(true) : winning is WinningScatter ? ((WinningScatter)winning).Symbols : Enumerable.Empty<SymbolWithPosition>();
        }
    }
}
