/*
 * Record of a configured game event: key, display assets, notification text, conditions and
 * modifiers, all settable only through the constructor. GameEventManager stores these and checks
 * whether each is a PromotionEvent. GetNextStartDate scans the conditions in order and uses the
 * first date-based one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameEvent
{
    public GameEvent(string key, string imageURL, Color fontColor, string comingSoon, string notifTitle,
        string notifSubtitle, List<Condition> conditions, List<Modifier> modifiers)
    {
        Key = key;
        ImageURL = imageURL;
        FontColor = fontColor;
        ComingSoon = comingSoon;
        StartNotifTitle = notifTitle;
        StartNotifSubtitle = notifSubtitle;
        Conditions = conditions;
        Modifiers = modifiers;
    }

    public string Key { get; private set; }
    public string ImageURL { get; private set; }
    public Color FontColor { get; private set; }
    public string ComingSoon { get; private set; }
    public string StartNotifTitle { get; private set; }
    public string StartNotifSubtitle { get; private set; }
    public List<Condition> Conditions { get; private set; }
    public List<Modifier> Modifiers { get; private set; }

    public string GetDialogSeenKey()
    {
        // Example: key "Spring" gives "Event_Spring_DialogSeen".
        return string.Format("Event_{0}_DialogSeen", Key);
    }

    public virtual DateTime GetNextStartDate()
    {
        // Only the first date range or day-of-week condition decides the result: a date range
        // returns its fixed start even if that has passed, and a weekday condition returns its
        // next valid date counted from now.
        foreach (Condition condition in Conditions)
        {
            if (!(condition is DateRangeCondition) && !(condition is DayOfTheWeekCondition))
            {
                continue;
            }

            if (condition is DateRangeCondition)
            {
                DateRangeCondition dateRangeCondition = condition as DateRangeCondition;
                return dateRangeCondition.StartDate;
            }

            if (condition is DayOfTheWeekCondition)
            {
                DayOfTheWeekCondition dayOfTheWeekCondition = condition as DayOfTheWeekCondition;
                return dayOfTheWeekCondition.GetNextValidDate(DateTime.Now);
            }
        }

        // With no date-based condition the event counts as starting now.
        return DateTime.Now;
    }
}
