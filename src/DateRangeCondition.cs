/*
 * Passes when the local current time lies between StartDate and EndDate inclusive. The parser's
 * MaxValue and MinValue fallbacks therefore make it always fail.
 */
using UnityEngine;
using System;

public class DateRangeCondition : Condition
{
	public const string ConfigKey = "DateRange";
	
	public DateRangeCondition(DateTime startDate, DateTime endDate)
	{
		StartDate = startDate;
		EndDate = endDate;
	}
	
	public DateTime StartDate {
		get;
		set;
	}

	public DateTime EndDate {
		get;
		set;
	}

	public override bool IsValid ()
	{
		DateTime currentDate = DateTime.Now;
		return StartDate <= currentDate && currentDate <= EndDate;
	}
}
