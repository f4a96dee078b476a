/*
 * Base for carousel cards: a click logs a carouselClick stats event with source, category and
 * position, then runs the overridable Click.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarouselLogic : MonoBehaviour
{
	public string StatsSource;
	public string StatsCategory;
	public int StatsPosition;

	public void TriggerClick()
	{
		StatsManager.Instance.LogEvent("carouselClick", new Dictionary<string, object>
		{
			{ "source", StatsSource },
			{ "category", StatsCategory },
			{ "position", StatsPosition }
		});
		Click();
	}

	public virtual void Click()
	{
	}
}
