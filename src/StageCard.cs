using System;
using UnityEngine;

public class StageCard : MonoBehaviour
{
	public tk2dUIItem Button;
	public tk2dTextMesh TitleText;
	public GameObject LockedRoot;
	public GameObject ActiveRoot;
	public GameObject CompletedRoot;

	public event Action<Stage> OnClick;

	public Stage Stage { get; private set; }

	public void Init(Stage stage, Stage.StageState? oldState)
	{
		Stage = stage;
		if (TitleText != null)
		{
			TitleText.text = stage.Title;
			TitleText.Commit();
		}
		if (Button != null)
		{
			Button.OnClick -= Clicked;
			Button.OnClick += Clicked;
		}
		TransitionToState(oldState ?? StageManager.Instance.GetCurrentState(stage));
	}

	public void TransitionToState(Stage.StageState state)
	{
		if (ActiveRoot != null)
		{
			ActiveRoot.SetActive(state == Stage.StageState.Active);
		}
		if (CompletedRoot != null)
		{
			CompletedRoot.SetActive(state == Stage.StageState.Completed);
		}
		if (LockedRoot != null)
		{
			LockedRoot.SetActive(state != Stage.StageState.Active && state != Stage.StageState.Completed);
		}
	}

	private void Clicked()
	{
		if (OnClick != null)
		{
			OnClick(Stage);
		}
	}
}
