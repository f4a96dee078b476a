/*
 * Destroys the flush effect objects spawned earlier and empties both the instance list and the
 * flush spawn data, in a single step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClearFlushVFXOperation : MachineViewOperation
{
	private readonly List<GameObject> m_instances;
	private readonly List<FlushSpawnDatum> m_spawnData;

	public ClearFlushVFXOperation(SimpleMachineView view, List<GameObject> instances, List<FlushSpawnDatum> spawnData)
		: base(view)
	{
		m_instances = instances;
		m_spawnData = spawnData;
	}

	protected override IEnumerator Process()
	{
		if (m_instances != null)
		{
			foreach (GameObject instance in m_instances)
			{
				if (instance != null)
				{
					Object.Destroy(instance);
				}
			}
			// The lists are cleared in place, so every holder of the same list sees it empty.
			m_instances.Clear();
		}
		if (m_spawnData != null)
		{
			m_spawnData.Clear();
		}
		yield break;
	}
}
