/*
 * Builds a machine event's settings from a config dictionary and keeps its triggers, which the
 * other methods ask in turn. The constructor reads each key through
 * MachineEventManager.TryToLoadConfig. "Triggers" must be a list of dictionaries, and each becomes
 * a MachineEventTrigger in config order. TriggerStart is called on every trigger when the event
 * starts, and TriggerCheck counts how many fire for an event. AllTriggersFired compares that count
 * with the number of triggers. Identifier, TriggerStatus and TriggerData combine the triggers' own
 * answers, so their order follows the config.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class MachineEventMetadata
{
	public string ResourceName { get; private set; }
	public double MinBet { get; private set; }
	public double DropRate { get; private set; }
	public int ResourcePerDrop { get; private set; }
	public string GamePrefab { get; private set; }
	public string MachineClass { get; private set; }
	public bool ShowBadge { get; private set; }
	public string LobbyCardBadgeSprite { get; private set; }
	public string InfoDialogBackgroundSprite { get; private set; }
	public string InfoDialogLogoSprite { get; private set; }
	public string InfoDialogGraphicSprite { get; private set; }
	public string InfoDialogCallToActionText { get; private set; }
	public string InfoDialogSubtitleText { get; private set; }
	private List<MachineEventTrigger> Triggers;

	public MachineEventMetadata(Dictionary<string, object> config)
	{
		ResourceName = (string)MachineEventManager.TryToLoadConfig(config, "ResourceName");
		MinBet = Convert.ToDouble(MachineEventManager.TryToLoadConfig(config, "MinBet", 0d, false));
		DropRate = Convert.ToDouble(MachineEventManager.TryToLoadConfig(config, "DropRate"));
		ResourcePerDrop = Convert.ToInt32(MachineEventManager.TryToLoadConfig(config, "ResourcePerDrop", 1, false));
		GamePrefab = (string)MachineEventManager.TryToLoadConfig(config, "GamePrefab");
		MachineClass = (string)MachineEventManager.TryToLoadConfig(config, "MachineClass", "BaseMachineEventBonusMachine", false);
		ShowBadge = Convert.ToBoolean(MachineEventManager.TryToLoadConfig(config, "ShowBadge", false, false));
		LobbyCardBadgeSprite = (string)MachineEventManager.TryToLoadConfig(config, "LobbyCardBadgeSprite", string.Empty, false);
		InfoDialogBackgroundSprite = (string)MachineEventManager.TryToLoadConfig(config, "InfoDialogBackgroundSprite", string.Empty, false);
		InfoDialogLogoSprite = (string)MachineEventManager.TryToLoadConfig(config, "InfoDialogLogoSprite", string.Empty, false);
		InfoDialogGraphicSprite = (string)MachineEventManager.TryToLoadConfig(config, "InfoDialogGraphicSprite", string.Empty, false);
		InfoDialogCallToActionText = (string)MachineEventManager.TryToLoadConfig(config, "InfoDialogCallToActionText", string.Empty, false);
		InfoDialogSubtitleText = (string)MachineEventManager.TryToLoadConfig(config, "InfoDialogSubtitleText", string.Empty, false);
		// Each entry of the "Triggers" list is cast to a dictionary, so an entry of any other type
		// makes the cast throw and the metadata is not built.
		Triggers = ((List<object>)MachineEventManager.TryToLoadConfig(config, "Triggers")).Select(t => MachineEventTrigger.FromConfig((Dictionary<string, object>)t)).ToList();
	}

	public MachineEventMetadata Clone()
	{
		MachineEventMetadata copy = (MachineEventMetadata)MemberwiseClone();
		// MemberwiseClone alone would leave the copy sharing the original's Triggers list, so the
		// copy gets a new list of cloned triggers.
		copy.Triggers = Triggers.Select(t => t.Clone()).ToList();
		return copy;
	}

	public string Identifier()
	{
		// Trigger identifiers are joined with underscores, so triggers "a" and "b" give "a_b".
		return string.Join("_", Triggers.Select(t => t.Identifier()).ToArray());
	}

	public bool TriggerStart(DateTime startTime)
	{
		bool started = true;
		foreach (MachineEventTrigger trigger in Triggers)
		{
			// &= does not short-circuit, so every trigger is started even after one returns false.
			// The result is true only when all of them returned true, and it is true for an empty
			// list.
			started &= trigger.TriggerStart(startTime);
		}
		return started;
	}

	public int TriggerCheck(MachineEvent machineEvent)
	{
		int fired = 0;
		foreach (MachineEventTrigger trigger in Triggers)
		{
			// Every trigger is checked even once the outcome is clear; with 2 of 3 triggers firing
			// this returns 2, which AllTriggersFired then rejects.
			fired += trigger.TriggerCheck(machineEvent) ? 1 : 0;
		}
		return fired;
	}

	public bool AllTriggersFired(int fired)
	{
		// With no triggers, a count of zero does not count as firing, so such an event never
		// completes this way. With 3 triggers, only fired == 3 returns true.
		return Triggers.Count > 0 && fired == Triggers.Count;
	}

	public string TriggerStatus()
	{
		// Statuses that are null or empty are dropped before the rest are joined by single spaces.
		return string.Join(" ", Triggers.Select(t => t.TriggerStatus()).Where(s => !string.IsNullOrEmpty(s)).ToArray());
	}

	public Dictionary<string, object> TriggerData()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		foreach (MachineEventTrigger trigger in Triggers)
		{
			// Data is keyed by each trigger's Identifier, so two triggers with the same identifier
			// leave only the later one's data.
			data[trigger.Identifier()] = trigger.TriggerData();
		}
		return data;
	}
}
