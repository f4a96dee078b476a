/*
 * Steps through a list of phase objects one at a time, showing only the current phase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

using RTTournaments;

public class MultiStateFeatureDrop : BasicFeatureUI
{
	public List<GameObject> phases = new List<GameObject>();
	public int currentState = 0;

	public MultiStateFeatureDrop()
	{
	}

	public override void FillNext()
	{
		if(this.currentState < this.phases.Count - 1) {
            this.currentState++;
			phases[this.currentState-1].SetActive(false);
			phases[this.currentState].SetActive(true);
		}
	}

	public override void Reset()
	{
		phases.ForEach((Action<GameObject>)((f) => {
    		f.SetActive(false);
    		return;
		}));
		// Reset needs at least one phase, because phases[0] is shown unconditionally.
		phases[0].SetActive(true);
		this.currentState = 0;
	}
}
