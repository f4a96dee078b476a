using Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class Stage
{
	public enum StageState
	{
		Unknown = 0,
		Active = 1,
		Completed = 2,
		Locked = Unknown,
		Available = Active,
	}

	public enum StageType
	{
		Basic = 0,
		Hard = 1,
		Boost = 2,
		MachineUnlock = 3,
	}

	public Stage(Dictionary<string, object> value)
	{
		ID = Convert.ToInt32(value["ID"]);
		Title = value["Title"] as string;
		Description = value["Description"] as string;
		Type = (StageType)Enum.Parse(typeof(StageType), value["Type"] as string, true);

		PathData = new List<StagePathData>();
		List<object> pathList = value["PathData"] as List<object>;
		foreach (Dictionary<string, object> pathEntry in pathList)
		{
			List<object> coords = pathEntry["Coords"] as List<object>;
			Vector2 position = new Vector2(Convert.ToSingle(coords[0]), Convert.ToSingle(coords[1]));
			bool isCard = false;
			if (pathEntry.ContainsKey("IsCard"))
			{
				bool? isCardValue = pathEntry["IsCard"] as bool?;
				isCard = isCardValue.HasValue ? isCardValue.Value : false;
			}
			PathData.Add(new StagePathData(position, isCard));
		}

		Rewards = new List<Resource>();
		if (value.ContainsKey("Rewards") && value["Rewards"] != null)
		{
			List<object> rewardList = value["Rewards"] as List<object>;
			foreach (Dictionary<string, object> rewardEntry in rewardList)
			{
				Resource reward = new Resource
				{
					Name = rewardEntry["Name"] as string,
					Count = Convert.ToDouble(rewardEntry["Count"])
				};
				Rewards.Add(reward);
			}
		}

		Missions = Mission.ParseMissions(value["Missions"] as List<object>, this);
	}

	public static List<Stage> ParseStages(List<object> config)
	{
		List<Stage> stages = new List<Stage>();
		foreach (object entry in config)
		{
			Dictionary<string, object> stageValue = entry as Dictionary<string, object>;
			stages.Add(new Stage(stageValue));
		}
		return stages;
	}

	public int ID { get; private set; }
	public string Title { get; private set; }
	public string Description { get; private set; }
	public List<StagePathData> PathData { get; private set; }
	public StageType Type { get; private set; }
	public List<Resource> Rewards { get; private set; }
	public List<Mission> Missions { get; private set; }

	/// <summary>
	/// Return the missions for this stage.
	/// </summary>
	/// <returns></returns>
	public List<Mission> GetEligibleMissions()
	{
		return Missions.Where(m => Condition.AreConditionsValid(m.Conditions)).ToList();
	}
}
