/*
 * Match-X pick bonus. It builds a pick config from the required match count and the result list
 * and wraps it in a MatchXPickFeature. InitUI loads the match-three overlay prefab under the slot
 * UI's feature layer and registers its BasicFeatureUI. PlayBonusFeature resets an overlay and
 * queues a pick dialog built from the pick feature and the spin.
 */
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class MatchXBonusFeatureModifier : BaseBonusFeatureModifier
{
	public MatchXBonusFeatureModifier(List<object> machines, string featureName, int matchesRequired, double dropRate, double hitRate, string collectionName, List<object> results) :
		base(machines, featureName, dropRate, hitRate)
	{
		PickMatchThreeBonusConfig config = new PickMatchThreeBonusConfig(matchesRequired, results);
		CollectionName = collectionName;
		PickFeature = new MatchXPickFeature(config);
	}

	public MatchXPickFeature PickFeature { get; protected set; }
	/// <summary>
	/// Read back from the pick config rather than stored separately.
	/// </summary>
	public int MatchesRequired => PickFeature.Config.RewardRequiredPicks;
	public string CollectionName { get; set; }

	public const string ConfigKey = "MatchXPickBonus";

	public override string GetBonusType()
	{
		return ConfigKey;
	}
	
	public override void InitUI(SimpleMachineRoot root)
	{
		GameObject bonusFeatureUI = Resources.Load("BonusFeatureEvents/MatchThree/MatchThreeBonusEventUI") as GameObject;
		GameObject uiLoaded =
			Util.InstantiateOnParent(bonusFeatureUI, root.UI.CurrentSlotMachineUI.BasicFeatureUILayer.transform);

		root.UI.CurrentSlotMachineUI.BasicFeatureUI = uiLoaded.GetComponent<BasicFeatureUI>();
	}

	public override void PlayBonusFeature(SimpleMachineView view, Spin spin)
	{
		// Finds a BasicFeatureUI in the scene rather than using the one InitUI registered; the
		// reset is skipped when none is found.
		BasicFeatureUI ui = GameObject.FindObjectOfType<BasicFeatureUI>();
		if (ui != null)
		{
			ui.Reset();
		}
		
		MatchXBasicBonusFeatureDialogView dialog = view.Root.UI.DialogManager.CreateDialog<MatchXBasicBonusFeatureDialogView>("MatchThreeBonusDialog", "DialogPrefabs/");
		if (dialog != null)
		{
			dialog.CreateView(this.PickFeature, view.Root);
			dialog.Spin(-spin.Result.SpinCost.Count);
			view.Root.UI.DialogManager.Queue(dialog, false);
		}
	}
}
