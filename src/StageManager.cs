using Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StageManager 
{
	protected static StageManager instance = null;

	public static StageManager Instance
	{
		get { return instance ?? (instance = new StageManager()); }
	}

	public List<Stage> Stages { get; private set; }
	public Dictionary<int, Stage> StagesByID { get; private set; }
	public Stage LastCompletedStage { get; set; }

	public void SetStages(List<Stage> newStages)
	{
		Stages = newStages;
		Stages.Sort((s1, s2) => s1.ID - s2.ID);

		StagesByID = new Dictionary<int, Stage>();
		foreach (Stage stage in Stages)
		{
			StagesByID[stage.ID] = stage;
		}
	}

	public Stage.StageState GetCurrentState(Stage stage)
	{
        User user = UserManager.Instance.User;

        if (user.Stages.ContainsKey(stage.ID))
        {
            return user.Stages[stage.ID].Completed ? Stage.StageState.Completed : Stage.StageState.Active;
        }
		else if (stage.ID == 1)
		{
			ActivateStage(stage);
			return Stage.StageState.Active;
		}
		else
		{
			return Stage.StageState.Unknown;
		}
	}

	public void ActivateStage(Stage stage)
    {
        User user = UserManager.Instance.User;

        if (!user.Stages.ContainsKey(stage.ID))
        {
			user.Stages[stage.ID] = new StageData
			{
				ID = stage.ID,
				Completed = false,
                CompletedTime = DateTime.MinValue
			};
        }
        else
        {
            Debug.LogWarning("Tried to activate stage which was already active: " + stage.ID);
        }
    }

    public Stage GetActiveStage()
    {
        // Order by ID, return the first Stage with a state of Active.
		if (Stages != null)
        {
            foreach (Stage stage in Stages)
            {
                Stage.StageState state = GetCurrentState(stage);
                if (state == Stage.StageState.Active)
                {
                    return stage;
                }
                else if (state == Stage.StageState.Unknown)
                {
                    ActivateStage(stage);
                    return stage;
                }
            }
		}

        return null;
	}

    public void CompleteActiveStage()
    {
        User user = UserManager.Instance.User;

        Stage activeStage = GetActiveStage();
        if (activeStage != null)
        {
            CompleteStage(activeStage);
        }
    }

    public void CompleteStage(Stage stage, bool grantRewards = true)
    {
        User user = UserManager.Instance.User;

        StageData stageData = user.Stages[stage.ID];
		stageData.Completed = true;
        stageData.CompletedTime = DateTime.Now;

        if (grantRewards)
        {
            user.UpdateResources(stage.Rewards);
			foreach (Resource reward in stage.Rewards)
			{
				user.Stats.TrackGenericInflow(reward.Name, "StageComplete", reward.Count);
			}
	        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1.0f, 0.0f, -1.0f, null);
        }

        LastCompletedStage = stage;

        if (StagesByID.ContainsKey(stage.ID + 1))
        {
            Stage nextStage = StagesByID[stage.ID + 1];
            ActivateStage(nextStage);
        }
    }

	public void SkipToStage(int stageTarget)
	{
		SkipToStage(stageTarget, false);
	}

	/// <summary>
	/// Warp through the Stage progression, optionally granting all passed Stage rewards to land on a specific stageTarget.
	/// </summary>
	/// <param name="stageTarget">If 0, this method does nothing.</param>
	/// <param name="grantRewards">Determines whether we call StageManager.CompleteStage, causing Users to recieve Stage rewards.</param>
	public void SkipToStage(int stageTarget, bool grantRewards)
	{
		if (stageTarget > 0)
		{
			foreach (Stage stage in Stages)
			{
				Stage.StageState currentState = GetCurrentState(stage);
				
				if (currentState != Stage.StageState.Completed && stage.ID < stageTarget)
				{
					CompleteStage(stage, grantRewards);
				}
			}
		}
	}
}
