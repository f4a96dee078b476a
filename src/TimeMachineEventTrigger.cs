/*
 * Time-based trigger that fires once RoundTimeInS seconds have passed since the start time, and
 * reports the time left as a label.
 */
using System;
using System.Collections.Generic;

public sealed class TimeMachineEventTrigger : MachineEventTrigger {

	public const string TRIGGER_TYPE = "Time";

	private int RoundTimeInS;
	private DateRangeCondition Condition;

	public TimeMachineEventTrigger(MachineEventTriggerSeverity severity) : base(severity) { }

	public TimeMachineEventTrigger(MachineEventTriggerSeverity severity, Dictionary<string, object> metaConfig) : base(severity) {
		RoundTimeInS = Convert.ToInt32(MachineEventManager.TryToLoadConfig(metaConfig, "RoundTimeInS", null));
	}

	public override string Identifier() {
		// Empty until TriggerStart has set a window.
		return Condition != null ? Condition.StartDate.ToString() : string.Empty;
	}

	public override bool TriggerStart(DateTime startTime) {
		// Returns false if the window has already ended, e.g. a start time more than RoundTimeInS
		// seconds in the past.
		Condition = new DateRangeCondition(startTime, startTime.AddSeconds(RoundTimeInS));
		return !IsOver();
	}
	
	public override bool TriggerCheck(MachineEvent machineEvent) {
		return IsOver();
	}
	
	public override string TriggerStatus() {
		// Examples: 1.5 days left gives "1 Day", 5h 3m 9s gives "5:03:09", and 4m 7s gives
		// "04:07"; an ended or unstarted round gives "Ready".
		TimeSpan secondsTill = !IsOver() ? Condition.EndDate - DateTime.Now : TimeSpan.Zero;
		if (secondsTill.TotalSeconds <= 0) {
			return "Ready";
		} else if (secondsTill.TotalDays > 1) {
			double days = Math.Floor(secondsTill.TotalDays);
			string label = days == 1 ? "Day" : "Days";
			return string.Format("{0} {1}", days, label);
		} else if (secondsTill.TotalHours > 1) {
			return string.Format("{0}:{1:00}:{2:00}", (int)Math.Floor(secondsTill.TotalHours), secondsTill.Minutes, secondsTill.Seconds);
		} else {
			return string.Format("{0:00}:{1:00}", (int)Math.Floor(secondsTill.TotalMinutes), secondsTill.Seconds);
		}
	}

	public override object TriggerData() {
		return null;
	}
	
	public override MachineEventTrigger Clone() {
		MachineEventTrigger copy = new TimeMachineEventTrigger(this.Severity) {
			RoundTimeInS = this.RoundTimeInS,
		};
		return copy;
	}
	
	/// <summary>
	/// A trigger that was never started counts as over.
	/// </summary>
	private bool IsOver() {
		if (Condition == null) {
			return true;
		}
		return DateTime.Now > Condition.EndDate;
	}
}
