using System.Collections.Generic;
using Engine;
using UnityEngine;


/// <summary>
/// Admin Page for pick symbols
/// 
/// For debugging and testing purposes
/// </summary>
public class AdminPickSymbolsPage : AdminPage
{

    #region Constants

    private const string PICK_SYMBOLS_TITLE = "Pick Symbols";

    #endregion

    /// <summary>
    /// Constructor for pick symbols page
    /// </summary>
    /// <param name="controller">page controller</param>
    public AdminPickSymbolsPage(AdminController controller)
        : base(controller)
    {
    }

    #region AdminPage Overrides

    protected override string GetTitle()
    {
        return PICK_SYMBOLS_TITLE;
    }

    protected override void Draw()
    {
		if (Controller.UI.CurrentSlotMachineUI == null)
			return;
		
        GUILayout.BeginHorizontal();
        if (Controller.UI.CurrentSlotMachineUI.SlotConfig is Engine.SingleLineSlotConfig)
        {
            List<string> pickSymbolsList = new List<string>();

            // resolve machine from the scene
            ISlotMachine machine = null;
            GameLogic logic = ((GameLogic)GameObject.FindObjectOfType(typeof(GameLogic)));
            if (logic != null)
            {
                machine = logic.CurrentSlotMachine as SingleLineSlotMachine;
            }
            else
            {
                SimpleMachineRoot simpleMachineRoot = GameObject.FindObjectOfType<SimpleMachineRoot>();
                if (simpleMachineRoot != null)
                {
                    machine = (simpleMachineRoot.Logic.CurrentMachine as SingleLineSlotMachine);
                }
            }

            if (machine != null)
            {
                foreach (SingleLineSlotMachine.PayoutBucket item in
                        (machine as SingleLineSlotMachine).Buckets)
                {
                    if (item.Payout != null)
                    {
                        pickSymbolsList.Add(item.Payout.Payout.ToString());
                    }
                    else
                    {
                        pickSymbolsList.Add("Loss");
                    }
                }
            }


        }
        GUILayout.EndHorizontal();
    }

    #endregion
}
