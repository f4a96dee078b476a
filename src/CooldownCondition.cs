/*
 * Passes while a named challenge is still cooling down after the user last completed it. Each
 * check also writes the configured Hours into the matching challenge and into the user's data for
 * it. Only the Challenge kind is evaluated; the Event kind throws when checked.
 */
using System;
using System.Collections.Generic;
using Engine;
using Wellezo.Economy;
public class CooldownCondition : Condition
{
	public const string ConfigKey = "TimeLimit";

	public CooldownCondition(double hours, string key, bool useLocalTime = true, CooldownType CooldownType = CooldownType.Challenge)
	{
		Hours = hours;
		CooldownKey = key;
		UseLocalTime = useLocalTime;

		// An enum value that matches neither case leaves CDType at its default, Challenge.
		switch (CooldownType) {
		case CooldownType.Challenge:
			CDType = CooldownType.Challenge;
			break;
		case CooldownType.Event:
			CDType = CooldownType.Event;
			break;
		}
	}		
	
	public string CooldownKey {get;set;}
	
	public double Hours {get;set;}
	
	public bool UseLocalTime {get;set;}
	
    public CooldownType CDType {get;set;}
    
    public enum CooldownType
    {
        Challenge,
        Event
    }

	public override bool IsValid()
	{
		switch (CDType) {
		case CooldownType.Challenge:	
			// Every challenge is scanned, and a duplicate Key is checked again until one of them
			// passes.
			List<Challenge> names = ChallengeManager.Instance.GetChallengesUnfiltered();
			foreach (Challenge c in names) {
				if (CooldownKey != c.Key)
					continue;
				
				// Hours is written before reading NextCoolTimeDate, presumably so that the date
				// reflects the configured cooldown.
				c.CooldownTime = Hours;
				
				ChallengeData data = ChallengeManager.Instance.FetchOrCreateUserData (UserManager.Instance.User, c);

				data.CooldownTime = Hours;
				
				DateTime lastCompletedTime = data.CompletedTime;
				
				DateTime start = DateTime.Now;
				
				if (!UseLocalTime) {
					start = DateTime.UtcNow;
				}
				// Both comparisons are strict. The condition holds only after completion and
				// before the cooldown end, for example completed 10:00, cool until 12:00, now
				// 11:00.
				if (start < data.NextCoolTimeDate && start > lastCompletedTime) {
					return true;
				}
			}
			break;
		case CooldownType.Event:
			throw new NotImplementedException ();
		}
		return false;
	}
}
