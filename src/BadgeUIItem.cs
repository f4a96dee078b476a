/*
 * Shows one challenge entry as a badge tile. Init tilts the tile and loads its badge image, then
 * shows either the completion date, a "Failed" label, or a progress bar measured against the
 * challenge's goal. Button clicks are forwarded to OnClick listeners.
 */
using System;
using UnityEngine;
using Engine;
using System.Linq;
using System.Collections.Generic;
using Wellezo.Economy;

public class BadgeUIItem : MonoBehaviour
{
	public tk2dSprite Icon;
	public tk2dTextMesh FinishedDateText;
	public LoadingBar ProgressBar;
	public tk2dUIItem Button;

	private ChallengeData ChallengeDataObj;

	public event Action OnClick;

	/// <summary>
	/// Tilt angles in degrees, picked by grid index modulo 8, so index 9 gets 0.4.
	/// </summary>
	float[] badgeAngles = new float[] {
		-2.3f, 0.4f, -3.1f, 1.2f, 2.5f, -3.1f, 1.5f, -1.9f
	};
	
	void Awake () 
	{
		Button.OnClick += Button_OnClick;
	}

	void Start()
	{
	}

	public void Init(ChallengeData data, int index)
	{
		ChallengeDataObj = data;

		if (ChallengeDataObj.Badge != null) {
			float angle = badgeAngles[index % badgeAngles.Length];
			Icon.gameObject.transform.localRotation = Quaternion.Euler (0,0,angle);
			ChallengeManager.Instance.DisplayChallengeImage (ChallengeDataObj.Badge, Icon);
		}

		ProgressBar.gameObject.SetActive (false);
		FinishedDateText.gameObject.SetActive (false);
		// Completed takes precedence over Failed. When neither holds, the progress bar appears
		// only if a challenge with the same key is found.
		if (data.Completed)
		{
			FinishedDateText.gameObject.SetActive (true);
			FinishedDateText.text = data.CompletedTime.ToString ("MM/dd/yy");
		} 
		else if (data.Failed)
		{
			FinishedDateText.gameObject.SetActive (true);
			FinishedDateText.text = "Failed";
		}
		else
		{
			List<Challenge> availableChallenges = ChallengeManager.Instance.GetChallenges().Where(ch=> ch.Key == data.Key).ToList();
			if (availableChallenges.Count > 0)
			{
				Challenge challenge = availableChallenges[0];

				double goal = ChallengeManager.Instance.CalculateGoal (
					UserManager.Instance.User,
					challenge
					);
				double progress = data.Progress;

				ProgressBar.gameObject.SetActive (true);
				ProgressBar.Text = progress + " / " + goal;
				// This is the fraction filled; for example, progress 30 against a goal of 120
				// gives 0.25. The icon is then faded to alpha 71/255.
				ProgressBar.Value = (float)((double)progress / (double)goal);

				Icon.color = new Color(1f, 1f, 1f, 71f / 255f);
			}
		}
	}
	
	private void Button_OnClick()
	{
		if (OnClick != null)
		{
			OnClick();
		}
	}
}
