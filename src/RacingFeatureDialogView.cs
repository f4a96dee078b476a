/*
 * Start binds each contender button to its index and passes the choice to the race view and to the
 * machine's RacingFeature. The start button hides the selection dialog and starts the race, and
 * ResetDialogs shows the dialog again.
 */
using System.Collections.Generic;
using UnityEngine;

// The race's dialogs: the player picks a contender, then starts the race.
public class RacingFeatureDialogView : MonoBehaviour
{
	public GameObject SelectContenderDialog;
	public List<tk2dUIItem> ContenderButtons;
	public tk2dUIItem StartButton;

	private void Start()
	{
		RacingFeatureView race = GetComponent<RacingFeatureView>();
		for (int i = 0; ContenderButtons != null && i < ContenderButtons.Count; i++)
		{
			// A fresh copy on each pass, since every lambda would otherwise share the loop's i.
			int contender = i;
			ContenderButtons[i].OnClick += () =>
			{
				race.HandleContenderSelected(contender);
				GetComponent<SimpleMachineView>().Machine.GetFeature<Engine.RacingFeature>().SelectedContender = contender;
			};
		}
		if (StartButton != null)
		{
			StartButton.OnClick += () =>
			{
				SelectContenderDialog.SetActive(false);
				race.StartRace();
			};
		}
	}

	public void ResetDialogs()
	{
		if (SelectContenderDialog != null)
		{
			SelectContenderDialog.SetActive(true);
		}
	}
}
