/*
 * Rolls the burst chance, draws one centre cell by weight, turns the shape's cells wild and
 * re-evaluates the winnings; a failed roll, no wild symbol or no positively weighted cell leaves
 * the spin unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Engine
{
    // A wild burst: with the chance of "WildBurstOptions" ({"Chance", "Symbol"}), a spin turns the cells of "WildBurstShape"
    // ([[reel offset, row offset], ...]) around a centre drawn with "WildBurstPositionWeights" ([[weight of each row] per reel])
    // into the wild symbol, and the window pays what it shows.
    public class WildBurstFeature : ISlotFeature
    {
        public void OnSpin(SlotMachine machine, Spin spin, User user)
        {
            SlotConfig config = machine.Config;
            JToken options = config.WildBurstOptionsVariants.Current;
            // A missing Chance counts as 1, so the burst then fires on every spin.
            if (spin.SpinOptions.NextDouble() >= ((double?)options["Chance"] ?? 1))
            {
                return;
            }
            // Falls back to a symbol named Wild, then to the first wild-typed symbol.
            Symbol wild = config.Symbols.FirstOrDefault(s => s.Name == ((string)options["Symbol"] ?? "Wild")) ?? config.Symbols.FirstOrDefault(s => s.IsWild());
            MachineSymbols window = spin.Result.MachineSymbols;
            List<Point2> cells = window.SelectMany((reel, x) => reel.Select((s, y) => new Point2 { x = x, y = y })).ToList();
            JToken weights = config.WildBurstPositionWeightsVariants == null ? null : config.WildBurstPositionWeightsVariants.Current;
            // Without a weights variant every cell weighs 1; a null entry weighs 0 and is never
            // picked.
            List<double> cellWeights = cells.Select(c => weights == null ? 1 : (double?)weights[c.x]?[c.y] ?? 0).ToList();
            double pick = spin.SpinOptions.NextDouble() * cellWeights.Sum();
            // With weights 1, 0, 3 and a draw of 0.5, pick is 2, then 1, 1, -2, so index is 2.
            int index = cellWeights.FindIndex(w => (pick -= w) < 0);
            if (wild == null || index < 0)
            {
                return;
            }
            Point2 centre = cells[index];
            // With no shape configured, only the centre cell turns wild.
            JToken shape = config.WildBurstShapeVariants == null ? new JArray((object)new JArray(0, 0)) : config.WildBurstShapeVariants.Current;
            WildBurstDisplayMechanic display = new WildBurstDisplayMechanic();
            foreach (JToken offset in shape.Children())
            {
                int x = centre.x + (int)offset[0], y = centre.y + (int)offset[1];
                // Offsets outside the window and cells already wild are skipped, so Points lists
                // only the changed cells.
                if (x >= 0 && x < window.Count && y >= 0 && y < window[x].Count && !window[x][y].IsWild())
                {
                    window[x][y] = wild;
                    display.Points.Add(new Point2 { x = x, y = y });
                }
            }
            spin.Result.DisplayMechanics.Add(display);
            spin.Result.Winnings = machine.Evaluate(window, spin.BetAmount, user, spin.SpinOptions);
        }
    }
}
