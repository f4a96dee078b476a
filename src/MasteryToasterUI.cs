/*
 * Shows a mastery level's name and its progress in the toaster's two text fields.
 */
using Engine;
using UnityEngine;

// Slides in when the machine's mastery moves on.
public class MasteryToasterUI : MonoBehaviour
{
	public tk2dTextMesh Title;
	public tk2dTextMesh Description;

	public void UpdateUI(MachineMasteryLevel masteryLevel)
	{
		if (Title != null)
		{
			Title.text = masteryLevel.Name;
			Title.Commit();
		}
		if (Description != null)
		{
			// "Mastered!" needs no next level and every threshold passed; any other state reads
			// like "Milestone 2 of 5".
			Description.text = masteryLevel.NextLevel == null && masteryLevel.Level >= masteryLevel.Thresholds.Count
				? "Mastered!"
				: "Milestone " + masteryLevel.Level + " of " + masteryLevel.Thresholds.Count;
			Description.Commit();
		}
	}
}
