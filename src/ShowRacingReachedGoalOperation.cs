using System.Collections;
using Engine;
using UnityEngine;

public class ShowRacingReachedGoalOperation : MachineViewOperation
{
	private const float FinishSeconds = 1f;

	public ShowRacingReachedGoalOperation(SimpleMachineView view)
		: base(view)
	{
		SkipBlock = true;
	}

	// A race that reached its goal plays out its finish, then the track is set up again for the next race and the machine's buttons come back.
	protected override IEnumerator Process()
	{
		RacingFeatureView racing = View.GetComponent<RacingFeatureView>();
		RacingFeature feature = View.Machine.GetFeature<RacingFeature>();
		if (racing == null || feature == null || !feature.GoalReached)
		{
			yield break;
		}
		yield return new WaitForSeconds(Mathf.Max(FinishSeconds, racing.ToasterShowTime));
		racing.ResetRaceGUI();
		// The next race (the next stage of the machine's racing configs) waits for the player's pick.
		feature.InitRace(feature.CurrentStage + 1);
		View.GetComponent<RacingFeatureDialogView>().ResetDialogs();
		View.Root.EnableDisableUIButtons(true);
	}
}
