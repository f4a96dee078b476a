using Engine;
using UnityEngine;

// The machine's mastery: the level's name and how many of its milestones (the machine's highest win) are passed.
public class MachineMasteryUIWidget : MonoBehaviour
{
	public tk2dTextMesh LevelName;
	public tk2dTextMesh Progress;

	private string m_machineName;

	public void Init(string machineName)
	{
		m_machineName = machineName;
		UpdateState();
	}

	public void UpdateState()
	{
		if (string.IsNullOrEmpty(m_machineName) || !gameObject.activeInHierarchy)
		{
			return;
		}
		MachineMasteryLevel level = UserManager.Instance.GetMasteryLevelForMachine(m_machineName);
		if (LevelName != null)
		{
			LevelName.text = level.Name;
			LevelName.Commit();
		}
		if (Progress != null)
		{
			Progress.text = level.Level + "/" + level.Thresholds.Count;
			Progress.Commit();
		}
	}

	private void OnEnable()
	{
		UpdateState();
	}
}
