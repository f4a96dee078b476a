/*
 * Fills the payout labels on a machine info card. Each inspector entry pairs a payout key with a
 * text mesh. Init looks the key up in the config's payouts and writes that payout's amount,
 * formatted by CreditFormat, into the mesh. Entries with no matching payout keep their text.
 */
using UnityEngine;
using Engine;
using System;

public class IndividualMachineInfoPanel : MonoBehaviour
{
	[Serializable]
	public class PayoutEntry
	{
		public string Key;
		public tk2dTextMesh TextMeshes;
	}
	
	public PayoutEntry[] PayoutTextMeshes;
	
	
	void Start ()
	{
		
	}

	public void Init(Engine.SlotConfig config)
	{
		if(PayoutTextMeshes != null)
		{
			int index = 0;
			foreach(var textMesh in PayoutTextMeshes)
			{
				if(textMesh != null)
				{
					// Takes the first payout whose Key equals the entry's key.
					var payout = config.Payouts.Find(t => t.Key == textMesh.Key);
					if(payout != null)
						textMesh.TextMeshes.text = payout.Amount.CreditFormat();
				}
				index++;
			}
		}
	}
}
