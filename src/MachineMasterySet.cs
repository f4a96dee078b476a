/*
 * For each mastery level, one scene object for the achieved state and one for the unachieved
 * state, editable in the Unity inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MachineMasterySet : MonoBehaviour
{
	[Serializable]
	public class LevelState
	{
		public GameObject StateAchieved;
		public GameObject StateUnachieved;
	}

	public string MasterySetName;
	public List<LevelState> Levels = new List<LevelState>();
}
