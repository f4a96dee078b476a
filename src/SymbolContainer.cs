/*
 * Shows one symbol tile for symbol upgrades: its art, its level and next upgrade cost, and either
 * an upgrade button or a second info button. A symbol's level is a user resource keyed by machine
 * name plus symbol name, and the displayed level is that count plus one. Init wires the buttons
 * once and calls Reset, which redraws the tile from the current count. An upgrade updates the
 * level text and refreshes the reels of any HourlyBonusMachineRoot in the scene.
 */
using System;
using UnityEngine;
using Engine;

public class SymbolContainer : MonoBehaviour
{
    public tk2dSprite SymbolPic = null;

    public tk2dTextMesh SymbolLevel = null;
    public tk2dTextMesh UpgradeCost = null;

    public tk2dSprite UpgradeIcon = null;

    public tk2dUIItem UpgradeButton = null;
    public tk2dUIItem InfoButton = null;
    public tk2dUIItem InfoButton2 = null;

    public void Init(Symbol symbol, tk2dSpriteCollectionData artset, SlotConfig config, DialogView dialog)
    {
        string machineName = config.Name;

        // Buttons are wired only when the machine has a name; each lambda captures this symbol,
        // config and art set.
        if (machineName != null)
        {
            UpgradeButton.OnClick += () => UpgradeSymbol(symbol, config, artset);

            InfoButton.OnClick += () => ShowSymbolInfoDialog(symbol, artset, config, dialog);
            InfoButton2.OnClick += () => ShowSymbolInfoDialog(symbol, artset, config, dialog);
        }

        Reset(symbol, artset, config);
    }

    protected void UpgradeSymbol(Symbol symbol, SlotConfig config, tk2dSpriteCollectionData artset)
    {
        if (UserManager.Instance.CanUpgradeSymbol(symbol, config, true))
        {
            UserManager.Instance.UpgradeSymbol(symbol, config, "SymbolUpgradeDialog");
            // Only the level text is redrawn here; Reset redraws the cost and the button state.
            SymbolLevel.text = (UserManager.Instance.User.GetResource(config.Name + symbol.Name).Count + 1).ToString();

            HourlyBonusMachineRoot machineRoot = UnityEngine.Object.FindObjectOfType<HourlyBonusMachineRoot>();

            if (machineRoot != null)
            {
                // Every reel of the main machine view is treated as an UpgradeableReelView so it
                // redraws with the new symbol level.
                foreach (SimpleReelView currentReel in machineRoot.MainMachineView.Reels)
                {
                    (currentReel as UpgradeableReelView).UpdateSymbols();
                }
            }
        }
    }

    protected void ShowSymbolInfoDialog(Symbol symbol, tk2dSpriteCollectionData artset, SlotConfig config, DialogView dialog)
    {
        UILogic UI = UnityEngine.Object.FindObjectOfType<UILogic>();
        var symDialog = UI.DialogManager.CreateDialog<SymbolInfoDialog>("SymbolInfoDialog", "DialogPrefabs/");
        if (symDialog != null)
        {
            symDialog.Init(symbol, artset, config);
            UI.DialogManager.Queue(symDialog);
        }
        // The calling dialog closes after the info dialog is queued, so the info dialog takes its
        // place.
        dialog.Close();
    }

    public void Reset(Symbol symbol, tk2dSpriteCollectionData artset, SlotConfig config)
    {
        string machineName = config.Name;

        if (UpgradeCost != null)
        {
            // The cost list is indexed by the current count, e.g. count 0 shows
            // SymbolUpgradeCosts[0], the price of reaching level 2.
            UpgradeCost.text = config.SymbolUpgradeCosts[(int)UserManager.Instance.User.GetResource(config.Name + symbol.Name).Count].ToString();
        }

        if (SymbolPic != null && artset != null && machineName != null)
        {
            UserManager.Instance.SetUpgradedSymbolAsset(symbol, SymbolPic, artset, machineName);
        }

        if (SymbolLevel != null)
        {
            SymbolLevel.text = (UserManager.Instance.User.GetResource(machineName + symbol.Name).Count + 1).ToString();
        }

        if (machineName != null)
        {
            // One of the upgrade button and the second info button is shown and the other hidden,
            // so the tile keeps one action either way.
            if (UserManager.Instance.CanUpgradeSymbol(symbol, config, false))
            {
                UpgradeButton.gameObject.SetActive(true);
                InfoButton2.gameObject.SetActive(false);
            }
            else
            {
                UpgradeButton.gameObject.SetActive(false);
                InfoButton2.gameObject.SetActive(true);
            }
        }

        // When level (count + 1) reaches the number of listed costs, the cost and icon are hidden,
        // e.g. with 4 costs a count of 3 shows level 4 and hides them.
        if (UserManager.Instance.User.GetResource(machineName + symbol.Name).Count + 1 >= config.SymbolUpgradeCosts.Count)
        {
            UpgradeCost.gameObject.SetActive(false);
            UpgradeIcon.gameObject.SetActive(false);
        }
    }
}
