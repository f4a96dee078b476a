/*
 * Shows a level number and an experience fill bar for a user. After ListenForChanges it re-reads
 * the user's Exp every second, turns it into a level and fraction through the game config, writes
 * the label and sizes the fill sprite against the background sprite. An ExpandToArea on the same
 * object triggers an immediate refresh when it expands.
 */
using System.Collections;
using Engine;
using UnityEngine;

public class LevelView : LevelUI
{
	public tk2dSlicedSprite FillSlice;
	public tk2dSlicedSprite BackgroundSlice;
	public bool LevelNumberOnly = false;

	private float BarWidth { get; set; }
	private User User { get; set; }


	private void Start()
	{
		ExpandToArea expand = GetComponent<ExpandToArea>();
		if (expand != null)
		{
			expand.OnExpanded += () =>
			{
				if (User != null)
				{
					OnExpChanged(User.Exp);
				}
			};
		}
	}

	public void ListenForChanges(User user)
	{
		User = user;
		StartCoroutine(CheckForXPUpdate());
	}

	private IEnumerator CheckForXPUpdate()
	{
		while (true)
		{
			OnExpChanged(User.Exp);
			yield return new WaitForSeconds(1.0f);
		}
	}

	void OnExpChanged(double exp)
	{
		var level = GameConfig.Instance.CalculateLevelForExp(exp);

		if (LevelText != null)
		{
			if (LevelNumberOnly)
			{
				LevelText.text = level.Level.LevelNum.ToString();
			}
			else
			{
				LevelText.text = string.Format("Level {0}", level.Level.LevelNum);
			}
			
		}
		FillBar(level);
	}

	protected override void FillBar(LevelWithPercentage level)
	{

		if (FillSlice != null)
		{
			FillSlice.dimensions = new Vector2(GetBarWidth() * level.Percent, FillSlice.dimensions.y);
		}
	}

	private float GetBarWidth()
	{
		if (BackgroundSlice != null)
		{
			// The background width is read again on every call so the fill follows resizes.
			// Without a background the last cached width is used, which is zero until one has been
			// read.
			BarWidth = BackgroundSlice.dimensions.x;
		}

		return BarWidth;
	}
}
