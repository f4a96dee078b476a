/*
 * Carries a feature action's outcome: the spin, the machines before and after a change, the
 * current view and any mastery update.
 */
using Engine;

public class FeatureActionResult
{
	public Spin Spin { get; set; }
	public ISlotMachine PrimaryMachine { get; set; }
	public ISlotMachine PreviousMachine { get; set; }
	public ISlotMachine ChangedMachine { get; set; }
	public SimpleMachineFeature CurrentView { get; set; }
	public bool IsPrimaryMachine { get; set; }
	public bool ForceTransition { get; set; }
	public bool UpdatedMastery { get; set; }
	public MachineMasteryLevel NewMasteryLevel { get; set; }
}
