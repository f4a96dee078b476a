/*
 * Destroys each live object in the given effect list, then empties the list in place so every
 * holder of it sees it cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClearVFXInstanceOperation : MachineViewOperation
{
	private readonly List<GameObject> m_instances;

	public ClearVFXInstanceOperation(SimpleMachineView view, List<GameObject> instances)
		: base(view)
	{
		m_instances = instances;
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
			m_instances.Clear();
		}
		yield break;
	}
}
