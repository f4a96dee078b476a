/*
 * A card that shows a stage's title, its description and one of three state objects, and passes
 * button clicks on as OnClick with the stage. Init shows the old state when one is given, else the
 * stage manager's current state, so a caller can show the earlier state first and move to the new
 * one later with TransitionToState.
 */
using System;
using UnityEngine;

public class StageCard : MonoBehaviour
{
	public tk2dTextMesh TitleText;
	public tk2dTextMesh DescriptionText;
	public GameObject LockedState;
	public GameObject ActiveState;
	public GameObject CompletedState;
	public tk2dUIItem Button;

	public event Action<Stage> OnClick;

	public Stage Stage { get; private set; }

	public void Init(Stage stage, Stage.StageState? oldState)
	{
		Stage = stage;
		if (TitleText != null)
		{
			TitleText.text = stage.Title;
		}
		if (DescriptionText != null)
		{
			DescriptionText.text = stage.Description;
		}
		if (Button != null)
		{
			Button.OnClick += () =>
			{
				if (OnClick != null)
				{
					OnClick(Stage);
				}
			};
		}
		TransitionToState(oldState ?? StageManager.Instance.GetCurrentState(stage));
	}

	public void TransitionToState(Stage.StageState state)
	{
		if (LockedState != null)
		{
			// Unknown shows the locked object, and a state that matches none of the three hides
			// all three objects.
			LockedState.SetActive(state == Stage.StageState.Unknown);
		}
		if (ActiveState != null)
		{
			ActiveState.SetActive(state == Stage.StageState.Active);
		}
		if (CompletedState != null)
		{
			CompletedState.SetActive(state == Stage.StageState.Completed);
		}
	}
}
