/*
 * Builds the multi-scatter jackpot presentation on a machine. SetupFeatureOnMachine loads the
 * MultiScatterJackpotUI prefab, instantiates it under the machine and adds a
 * MultiScatterJackpotFeatureView. It then copies the prefab's jackpot modules, win graphic and
 * glow VFX into that view. The prefab's UseTopView flag picks the top or side layout, and
 * ModifyMachineScale applies that layout to the reel container. The jackpot UI is then placed at
 * the chosen layout's offset.
 */
using UnityEngine;
using Engine;

public class MultiScatterJackpotFeatureMachineSetting
{
	public Vector3 machinePosition;
	public Vector3 machineScale;
	public Vector3 machineJackpotUI;
}

public class MultiScatterJackpotFeatureSetupScript : GenericFeatureSetupScript
{
	private MultiScatterJackpotFeatureMachineSetting NormalViewSetting;
	private MultiScatterJackpotFeatureMachineSetting TopViewSetting;
	private MultiScatterJackpotFeatureMachineSetting SideViewSetting;
	private MultiScatterJackpotFeatureMachineSetting CurrentViewSetting;
	/// <summary>
	/// Starts true, and is replaced by the prefab's flag during SetupFeatureOnMachine before the
	/// layout is applied.
	/// </summary>
	private bool UseTopView = true;

	public MultiScatterJackpotFeatureSetupScript() : base()
	{
		NormalViewSetting = new MultiScatterJackpotFeatureMachineSetting() {
			machinePosition = new Vector3(0f, -6.7f, 0f),
			machineScale = new Vector3(1.325f, 1.325f, 1f),
			machineJackpotUI = new Vector3(0, 0, 0)
		};

		// The top layout keeps the y scale at 1 and lowers the reels. The side layout keeps the x
		// scale at 1 and shifts the reels left.
		TopViewSetting = new MultiScatterJackpotFeatureMachineSetting() {
            machinePosition = new Vector3(0f, -9f, 0f),
            machineScale = new Vector3(1.325f, 1f, 1f),
			machineJackpotUI = new Vector3(-26, 14.3f, -10)
		};

		SideViewSetting = new MultiScatterJackpotFeatureMachineSetting() {
            machinePosition = new Vector3(-5f, -6.7f, 0f),
            machineScale = new Vector3(1f, 1.325f, 1f),
			machineJackpotUI = new Vector3(13.8f, 7.8f, -10)
		};
	}
	
	public override void SetupFeatureOnMachineRoot(GenericMachineRoot root)
	{
		base.SetupFeatureOnMachineRoot(root);
	}
	
	public override void SetupFeatureOnMachine(GenericMachineRoot root, GenericMachine machine)
	{
		base.SetupFeatureOnMachine(root, machine);
		
		var MultiScatterJackpotUIPrefab = root.LoadAsset<GameObject>("MultiScatterJackpotUI");
        var instance = Util.InstantiateOnParent(MultiScatterJackpotUIPrefab, machine.transform);
        var multiScatterJackpotUIScript = instance.GetComponent<MultiScatterJackpotUI>();
		var multiScatterJackpotView = machine.gameObject.AddComponent<MultiScatterJackpotFeatureView>();

		multiScatterJackpotView.JackpotModules = multiScatterJackpotUIScript.JackpotModules;
		multiScatterJackpotView.WinGraphic = multiScatterJackpotUIScript.WinGraphic;
		multiScatterJackpotView.JackpotModuleGlowVFX = multiScatterJackpotUIScript.JackpotModuleGlowVFX;
		UseTopView = multiScatterJackpotUIScript.UseTopView;
        // Must run after UseTopView is read and before the UI is positioned, because
        // CurrentViewSetting is assigned only inside ModifyMachineScale.
        ModifyMachineScale();
		instance.transform.localPosition = CurrentViewSetting.machineJackpotUI;
	}

	public override void ModifyMachineScale()
	{
		// Chooses between top and side layouts only, and writes that layout's position and scale
		// to the reel container.
		CurrentViewSetting = TopViewSetting;

        if (!UseTopView)
        {
            CurrentViewSetting = SideViewSetting;
        }

        m_machine.ReelContainer.transform.localPosition = CurrentViewSetting.machinePosition;
        m_machine.ReelContainer.transform.localScale = CurrentViewSetting.machineScale;
    }
}
