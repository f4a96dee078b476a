/*
 * Holds a set of weekdays and passes when today's local weekday is one of them. It can also report
 * the earliest upcoming date that falls on one of those days.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Engine;
using UnityEngine;
using System.Linq;
public class DayOfTheWeekCondition : Condition
{
	public const string ConfigKey = "DayOfTheWeek";
	
	public DayOfTheWeekCondition(IEnumerable<string> days)
	{
		Days = new HashSet<DayOfWeek>();
		
		foreach (string day in days)
		{
			// Names are matched case-insensitively, so "monday" and "Monday" become the same
			// entry. An unknown name throws.
			Days.Add((DayOfWeek)Enum.Parse(typeof(DayOfWeek), day, true));
		}
	}
	
	public HashSet<DayOfWeek> Days {
		get;
		private set;
	}
	
	public override bool IsValid()
	{
		DayOfWeek day = DateTime.Now.DayOfWeek;
		return Days.Contains(day);
	}

	/// <summary>
	/// The date is taken from Util.GetNextWeekday for each day, and the earliest one is returned
	/// with its time stripped. With no days, indexing the empty list throws.
	/// </summary>
	public DateTime GetNextValidDate(DateTime startDate)
	{
		List<DateTime> nextDayDates = new List<DateTime>();
		foreach (DayOfWeek day in Days)
		{
			nextDayDates.Add(Util.GetNextWeekday(startDate, day));
		}

		nextDayDates.Sort(delegate(DateTime d1, DateTime d2) {
			return d1.CompareTo(d2);
		});

		return nextDayDates[0].Date;
	}
}
