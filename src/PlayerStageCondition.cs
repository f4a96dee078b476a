/*
 * Passes when the player's stage lies in MinStage to MaxStage inclusive, with a max below 1
 * meaning unbounded.
 */
using System.Linq;

public class PlayerStageCondition : Condition
{
	public const string ConfigKey = "PlayerStage";

	public PlayerStageCondition(int min, int max)
	{
		MinStage = min;
		MaxStage = max < 1 ? int.MaxValue : max;
	}

	public int MinStage { get; private set; }

	public int MaxStage { get; private set; }

	public override bool IsValid()
	{
		StageManager stages = StageManager.Instance;
		if (stages.Stages == null || stages.Stages.Count == 0)
		{
			return false;
		}
		Stage active = stages.GetActiveStage();
		// With no active stage, the player counts as one past the last stage, so a last ID of 7
		// gives 8.
		int stage = active != null ? active.ID : stages.Stages.Last().ID + 1;
		return stage >= MinStage && stage <= MaxStage;
	}
}
