/*
 * After the feature's start delay, sets the multiplier from the spin's mechanic, activates the
 * feature view and runs its deactivation inside this operation. A skip during that run forces
 * deactivation at once.
 */
using System.Collections;
using Engine;
using UnityEngine;

public class ShowRandomWildMultiplierOperation : MachineViewOperation
{
	private readonly RandomWildMultiplierDisplayMechanic m_mechanic;
	private RandomWildMultiplierFeatureView m_feature;
	/// <summary>
	/// True only while the feature is activated and its deactivation hasn't finished; a skip acts
	/// only in that window.
	/// </summary>
	private bool m_active;

	public ShowRandomWildMultiplierOperation(SimpleMachineView view, RandomWildMultiplierDisplayMechanic mechanic)
		: base(view)
	{
		m_mechanic = mechanic;
		Skippable = true;
	}

	protected override IEnumerator Process()
	{
		m_feature = View.GetComponent<RandomWildMultiplierFeatureView>();
		if (m_feature == null || m_mechanic == null || !m_mechanic.IsActiveInSpin)
		{
			yield break;
		}
		if (m_feature.StartDelay > 0f)
		{
			yield return new WaitForSeconds(m_feature.StartDelay);
		}
		m_feature.Multiplier = m_mechanic.Multiplier;
		m_feature.Activate();
		m_active = true;
		// The deactivation is stepped manually, so it runs as part of this operation and stops
		// when the operation is skipped.
		IEnumerator deactivate = m_feature.Deactivate(false);
		while (deactivate.MoveNext())
		{
			yield return deactivate.Current;
		}
		m_active = false;
	}

	protected override void OnSkipped()
	{
		if (m_active && m_feature != null)
		{
			m_active = false;
			// Clears the flag first, so deactivation is started only once.
			m_feature.StartDeactivate(true);
		}
	}
}
