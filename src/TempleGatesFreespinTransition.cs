/*
 * A pick screen for a free-spin transition. The player chooses one of several buttons, and the
 * chosen one is highlighted and shows the picked value from the dialog data. Three seconds later
 * the dialog is told to complete. Init must run before any click, because Clicked reads Data.
 */
using UnityEngine;
using System.Collections.Generic;
using Engine;

public class TempleGatesFreespinTransition : MonoBehaviour 
{
    public tk2dUIItem[] OptionButtons;
    private List<GameObject> TempAssets;

    private bool done;
    private PickRewardTransitionDialog Data;

    private void Start()
    {
        foreach (tk2dUIItem button in this.OptionButtons)
        {
			// Copied into a local so each handler captures its own button.
			var curButton = button;
			button.OnClick += () => {
				this.Clicked(curButton);
			};
        }

    }

    public void Init(PickRewardTransitionDialog data)
    {
        this.Data = data;
        this.done = false;

        this.TempAssets = new List<GameObject>();

        foreach (tk2dUIItem item in this.OptionButtons)
        {
            // Restores full white on every button and hides each button's first child, which
            // Clicked reveals on the picked one.
            item.GetComponentInChildren<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
            item.transform.GetChild(0).gameObject.SetActive(false);
        }
    }
    
    private void Clicked(tk2dUIItem button)
    {
        // Only the first click after Init counts.
        if (!this.done)
        {
            foreach (tk2dUIItem item in this.OptionButtons)
            {
                item.GetComponentInChildren<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            }

            button.GetComponentInChildren<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
            button.transform.GetChild(0).gameObject.SetActive(true);
            button.GetComponentInChildren<tk2dTextMesh>().text = this.Data.PickedValue;
            button.GetComponentInChildren<tk2dTextMesh>().Commit();
            // Invoke finds RaiseComplete by its name string, so renaming that method silently
            // stops the completion.
            this.Invoke("RaiseComplete", 3f);
            this.done = true;
        }
    }

    private void RaiseComplete()
    {
        this.Data.RaiseComplete();
    }
}
