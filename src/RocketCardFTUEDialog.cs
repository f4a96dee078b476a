/*
 * Four-pane tutorial dialog. Init starts on pane 1, stores whether cards are being granted, wires
 * the buttons, draws the view and logs a view event. The arrows step CurrentPane between 1 and 4,
 * and each step redraws the panes and buttons. The album button appears only on pane 4 when not
 * granting; it closes this dialog and opens the album. Every close goes through the overridden
 * Close, which logs before closing.
 */
using System.Collections.Generic;
using UnityEngine;

public class RocketCardFTUEDialog : DialogView
{
    public tk2dUIItem CloseButton;
    public tk2dUIItem AlbumButton;
    public tk2dUIItem LeftButton;
    public tk2dUIItem RightButton;
    public tk2dUIItem Pane1;
    public tk2dUIItem Pane2;
    public tk2dUIItem Pane3;
    public tk2dUIItem Pane4;

    protected int CurrentPane;
    protected bool IsGranting;

    public void Init(bool isGranting = false)
    {
        this.CurrentPane = 1;
        this.IsGranting = isGranting;

        this.SetListeners();
        this.PopulateView();

        StatsManager.Instance.LogEvent("RocketCardFTUEDialogView", new Dictionary<string, object>
            {
                { "IsFirstTime", this.IsGranting }
            });
    }

    void SetListeners()
    {
        this.LeftButton.OnClick += LeftButton_OnClick;
        this.RightButton.OnClick += RightButton_OnClick;
        this.CloseButton.OnClick += CloseButton_OnClick;
        this.AlbumButton.OnClick += AlbumButton_OnClick;
    }

    void PopulateView()
    {
        this.PopulatePanes();
        this.PopulateButtons();
    }

    void PopulatePanes()
    {
        for (int i = 1; i <= 4; i++)
        {
            // Finds fields Pane1 to Pane4 by reflection and shows only the pane that matches
            // CurrentPane.
            tk2dUIItem pane = this.GetType().GetField("Pane" + i).GetValue(this) as tk2dUIItem;
            if (pane != null)
            {
                pane.gameObject.SetActive(this.CurrentPane == i);
            }
        }
    }

    void PopulateButtons()
    {
        this.LeftButton.gameObject.SetActive(this.CurrentPane > 1);
        this.RightButton.gameObject.SetActive(this.CurrentPane < 4);
        // CurrentPane > 3 means pane 4 only, and never while granting.
        this.AlbumButton.gameObject.SetActive(!this.IsGranting && this.CurrentPane > 3);
    }

    void LeftButton_OnClick()
    {
        // The bounds checks keep CurrentPane within 1 to 4 even if a hidden arrow is clicked.
        if (this.CurrentPane > 1)
        {
            this.CurrentPane--;
            this.PopulateView();
        }
    }

    void RightButton_OnClick()
    {
        if (this.CurrentPane < 4)
        {
            this.CurrentPane++;
            this.PopulateView();
        }
    }

    void CloseButton_OnClick()
    {
        this.Close();
    }

    void AlbumButton_OnClick()
    {
        this.Close();
        RocketCardManager.Instance.ShowAlbum(null, null);
    }

    public override void Close()
    {
        // The close and album buttons both call this override, so every close logs this event
        // first.
        StatsManager.Instance.LogEvent("RocketCardFTUEDialogClose", new Dictionary<string, object>
            {
                { "IsFirstTime", this.IsGranting }
            });

        base.Close();
    }
}
