/// <summary>
/// Severity of a machine event trigger; SOFT is its only value.
/// </summary>
public enum MachineEventTriggerSeverity
{
	SOFT
}
