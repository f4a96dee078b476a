/*
 * Defines what a machine event trigger provides: start, check, status, data and clone. It also
 * builds a concrete Time or Raffle trigger from a config dictionary.
 */
using System;
using System.Collections.Generic;

public abstract class MachineEventTrigger {

	public MachineEventTriggerSeverity Severity;

	public abstract string Identifier();
	public abstract bool TriggerStart(DateTime startTime);
	public abstract bool TriggerCheck(MachineEvent machineEvent);
	public abstract string TriggerStatus();
	public abstract object TriggerData();
	public abstract MachineEventTrigger Clone();

	public MachineEventTrigger(MachineEventTriggerSeverity severity) {
		Severity = severity;
	}

	/// <summary>
	/// Reads "Type", "Severity" (default "Soft", upper-cased and parsed ignoring case) and "Meta"
	/// (default empty). Type must match a subclass's TRIGGER_TYPE, or a MachineEventException is
	/// thrown.
	/// </summary>
	public static MachineEventTrigger FromConfig(Dictionary<string, object> config) {
		string trigger = (string)MachineEventManager.TryToLoadConfig(config, "Type", null);
		MachineEventTriggerSeverity severity = (MachineEventTriggerSeverity)Enum.Parse(typeof(MachineEventTriggerSeverity), ((string)MachineEventManager.TryToLoadConfig(config, "Severity", "Soft")).ToUpper(), true);
		Dictionary<string, object> meta = (Dictionary<string, object>)MachineEventManager.TryToLoadConfig(config, "Meta", new Dictionary<string, object>());
		switch (trigger) {
			case TimeMachineEventTrigger.TRIGGER_TYPE:
				return new TimeMachineEventTrigger(severity, meta);
			case RaffleEventTrigger.TRIGGER_TYPE:
				return new RaffleEventTrigger(severity, meta);
			default:
				throw new MachineEventException("Invalid trigger config provided for machine event: " + trigger);
		}
	}
}
