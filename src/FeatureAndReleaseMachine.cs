/*
 * Modifier naming machines to feature with a lobby card; GameEventManager.AddEvent maps each
 * listed machine to the owning promotion event's key.
 */
using System.Collections.Generic;

public class FeatureAndReleaseMachine : Modifier
{
	public FeatureAndReleaseMachine(List<object> machineList, string lobbyCard)
	{
		this.Machines = new List<string>();
		foreach (object obj in machineList)
		{
			this.Machines.Add(obj as string);
		}
		this.LobbyCard = lobbyCard;
	}

	public List<string> Machines;

	public string LobbyCard;

	public const string ConfigKey = "FeatureAndReleaseMachine";
}
