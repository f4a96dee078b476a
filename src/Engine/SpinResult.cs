/*
 * Holds what one spin produced: the reel stops and visible window, the paying Winnings, each
 * feature's display and bonus data, and extra resources. Spin.AllWinnings adds those extra
 * resources to the rewards of Winnings. The lists start empty, so features can add to them without
 * null checks. Single-object entries such as MysteryReveal stay null unless a feature sets them.
 */
using System.Collections.Generic;

namespace Engine
{
    public class SpinResult
    {
        // The stop of each reel: the strip index shown on the top row.
        public List<int> FinalPositions { get; set; } = new List<int>();
        // The visible window, [reel][row].
        public MachineSymbols MachineSymbols { get; set; } = new MachineSymbols();
        /// <summary>
        /// A feature that changes the window replaces this whole list by evaluating again, as
        /// SuperStackFeature and SuperSymbolFeature do.
        /// </summary>
        public List<Winning> Winnings { get; set; } = new List<Winning>();
        public Resource SpinCost { get; set; }
        public AnticipationResults AnticipationResults { get; set; } = new AnticipationResults();
        /// <summary>
        /// Each feature adds its own entry here, for example a SuperStackDisplayMechanic.
        /// </summary>
        public List<DisplayMechanic> DisplayMechanics { get; set; } = new List<DisplayMechanic>();
        public List<BasicDropBonusFeature> ActiveFeaturesWon { get; set; } = new List<BasicDropBonusFeature>();
        public List<BasicDropBonusFeature> ActiveFeaturesDropped { get; set; } = new List<BasicDropBonusFeature>();
        public List<int> PositionShifts { get; set; } = new List<int>();
        public List<RespinData> RespinSymbolLanding { get; set; } = new List<RespinData>();
        /// <summary>
        /// Resources beyond the rewards of Winnings; Spin.AllWinnings and GetCreditsAwarded count
        /// them as well.
        /// </summary>
        public List<Resource> WinningResources { get; set; } = new List<Resource>();
        public MysteryReveal MysteryReveal { get; set; }
        public MultiScatterJackpotResult MultiScatterJackpotResult { get; set; }
        public HypeHint HypeHint { get; set; }
        public string WinningAssetName { get; set; }
        public Queue<PickRandomResult> TotalPicks { get; set; } = new Queue<PickRandomResult>();
        public int ReplayCount { get; set; }
        public bool IsLockedReelsLastSpin { get; set; }

        /// <summary>
        /// True when at least one basic drop bonus feature was won or dropped on this spin.
        /// </summary>
        public bool HasBasicBonusFeatureActivity()
        {
            return ActiveFeaturesWon.Count > 0 || ActiveFeaturesDropped.Count > 0;
        }
    }
}
