/*
 * Shows the payout for each fish in a memory-wheel bonus as labelled tiles. Once the machine root
 * initializes, it finds the fishing view and memory-wheel logic among the secondary machines. It
 * then refreshes the tiles after every bet and whenever the component is re-enabled. Each tile
 * shows the payout at its position for the user's current bet, coloured from config, or dimmed if
 * that fish was already chosen in a bonus round.
 */
using UnityEngine;
using System;
using Engine;
using System.Collections.Generic;

/// <summary>
/// Holds the background sprite and value text of one tile.
/// </summary>
public class FishValueContainer : MonoBehaviour {
	public tk2dSlicedSprite Container;
	public tk2dTextMesh Value;
}

public class FishingFeatureView : MonoBehaviour {
	public List<FishValueContainer> FishValueContainers;

	SimpleFishingMachine m_feature;
	SimpleMachineRoot m_root;
	SimpleMemoryWheelBonusMachine m_bonusMachineLogic;

	UILogic UI { get; set; }

	void Start() {
		SimpleMachineFeature component = GetComponent<SimpleMachineFeature>();
		if (component == null) {
			return;
		}

		m_root = component.Root;

		UI = FindObjectOfType<UILogic>();

		if (m_root != null) {
			m_root.SubscribeToInit(InitOnce);
		}
	}

	/// <summary>
	/// If several secondary machines match, the last one found is kept.
	/// </summary>
	void InitOnce() {
		foreach (SimpleMachineRoot.SecondaryMachine secondaryMachine in m_root.SecondaryMachines) {
			SimpleFishingMachine feature = secondaryMachine.View as SimpleFishingMachine;
			if (feature != null) {
				m_feature = feature;
			}
		}

		foreach (ISlotMachine machine in m_root.Logic.SecondaryMachines) {
			SimpleMemoryWheelBonusMachine logic = machine as SimpleMemoryWheelBonusMachine;
			if (logic != null) {
				m_bonusMachineLogic = logic;
			}
		}

		m_root.PostBetAction += UpdateValues;
		UpdateValues();
	}

	void OnEnable() {
		if (m_bonusMachineLogic != null) {
			UpdateValues();
		}
	}

	void UpdateValues() {

		int index = 0;
		// payouts and config.Payouts are read by the same index, so the i-th non-null container
		// shows the i-th payout; null containers are skipped without advancing index.
		List<double> payouts = m_bonusMachineLogic.GetPayouts(UserManager.Instance.User.BetAmount);
		SimpleMemoryWheelConfig config = m_bonusMachineLogic.Config;

		// True only when the last spin ran on a machine other than the primary one.
		bool bonusRound = m_root.LastSpinResult != null && !m_root.LastSpinResult.IsPrimaryMachine && m_root.LastSpinResult.ChangedMachine != m_root.LastSpinResult.PrimaryMachine;
		foreach (var value in FishValueContainers) {
			if (value == null || value.Value == null) {
				continue;
			}

			SimpleMemoryWheelPayout payout = config.Payouts[index];
			value.Value.text = Util.CreditFormat(payouts[index], false); 

			if (bonusRound && m_feature.AllChosenFish.Contains(index)) {
				value.Value.color = new Color(1f,1f,1f,0.5f);
				value.Container.color = new Color(1f,1f,1f,0.5f);
				index++;
				continue;
			}

			// Colours are stored as "r:g:b:a" on a 0-255 scale and parsed with the invariant
			// culture; e.g. "255:128:0:255" becomes (1, 0.502, 0, 1).
			String[] textColorValues = payout.TextColor.Split(':');
			float r = float.Parse(textColorValues[0],System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			float g = float.Parse(textColorValues[1],System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			float b = float.Parse(textColorValues[2],System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			float a = float.Parse(textColorValues[3],System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			value.Value.color = new Color(r/255, g/255, b/255, a/255);

			String[] wedgeColorValues = payout.WedgeColor.Split(':');
			r = float.Parse(wedgeColorValues[0],System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			g = float.Parse(wedgeColorValues[1],System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			b = float.Parse(wedgeColorValues[2],System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			a = float.Parse(wedgeColorValues[3],System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			value.Container.color = new Color(r/255, g/255, b/255, a/255);

			index++;
		}
	}
}
