/*
 * Initialises the view's expanding wild component, if it has one, and finishes in a single step.
 */
using System.Collections;
using UnityEngine;

public class ShowExpandingWildOperation : MachineViewOperation
{
	public ShowExpandingWildOperation(SimpleMachineView view)
		: base(view)
	{
	}

	protected override IEnumerator Process()
	{
		ExpandingWildFeatureView expandingWildFeatureView = base.View.GetComponent<ExpandingWildFeatureView>();
		if (expandingWildFeatureView != null)
		{
			expandingWildFeatureView.Init(base.View);
		}
		yield break;
	}
}
