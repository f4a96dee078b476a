/*
 * Shows the eligible missions of one stage as a horizontal, scrollable row of widgets, along with
 * the stage description and its credit, energy and upgrade-token rewards. Start subscribes the
 * close button and tweens the dialog's scale up from zero over half a second. Init must be called
 * to fill the content. m_stage and m_statsType are set in Init, or by a subclass beforehand, and
 * are read by the widgets and by the view and cancel analytics. Selecting any widget raises
 * OnMissionSelect and then closes the dialog.
 */
using System;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;
using Collapsing;
using UnityEngine;

public class MissionSelectDialog : DialogView
{
    public tk2dTextMesh CreditReward;
    public tk2dTextMesh UpgradeTokenReward;
    public tk2dTextMesh EnergyReward;
    public tk2dSprite CreditRewardSprite;
    public tk2dSprite UpgradeTokenRewardSprite;
    public tk2dSprite EnergyRewardSprite;
    public tk2dUIScrollableArea ScrollArea;
    public Transform MissionSelectWidgetRoot;
    public GameObject MissionSelectWidgetPrefab;
    public tk2dTextMesh Description;
    public tk2dUIItem CloseButton;
    public float WidgetMargin;

    protected Stage m_stage;
    protected LoadTarget m_loadTarget;
    /// <summary>
    /// Passed to each widget, which builds its select event name from it, such as
    /// "missionSelectDialogSelect". Subclasses overwrite it before calling Init.
    /// </summary>
    protected string m_statsType = "Select";

    public event Action OnMissionSelect;

    private void Start()
    {
        if (CloseButton != null)
        {
            CloseButton.OnClick += CloseButton_OnClick;
        }

        // The authored scale is captured before zeroing so the tween has a target.
        Vector3 newScale = transform.localScale;
        transform.localScale = Vector3.zero;
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", newScale));
    }

    public void Init(Stage stage)
    {
        m_stage = stage;
        m_loadTarget = FindObjectOfType<LoadTarget>();
        if (Description != null && Description.gameObject != null)
        {
            Description.text = stage.Description;
        }
        // With WidgetMargin 10 and two widgets 100 wide, the widgets sit at +10 and +120. The
        // final margin, 230, becomes the scroll length.
        float margin = WidgetMargin;

        // Add an element for each new mission
        foreach (Mission mission in m_stage.GetEligibleMissions())
        {
            GameObject widgetGO = Util.InstantiateOnParent(MissionSelectWidgetPrefab, MissionSelectWidgetRoot);
            MissionSelectWidget widget = widgetGO.GetComponent<MissionSelectWidget>();
            float widgetWidth = widget.SelectButton.GetComponent<BoxCollider>().size.x;
            widgetGO.transform.localPosition += new Vector3(margin, 0, 0);
            margin += widgetWidth + WidgetMargin;
            widget.Init(m_loadTarget, mission.Machine, m_statsType, mission);
            // The handler runs at the start of the widget's click coroutine, before its delayed
            // level load, so listeners see the selection and the dialog closes right away.
            widget.OnClick += () => { if (OnMissionSelect != null) { OnMissionSelect(); } Close(); };
        }

        // Only CreditReward is checked here; the other five reward objects are used without a
        // check.
        if (CreditReward != null && CreditReward.gameObject != null)
        {
            CreditReward.gameObject.SetActive(false);
            CreditRewardSprite.gameObject.SetActive(false);
            EnergyReward.gameObject.SetActive(false);
            EnergyRewardSprite.gameObject.SetActive(false);
            UpgradeTokenReward.gameObject.SetActive(false);
            UpgradeTokenRewardSprite.gameObject.SetActive(false);

            // Everything is hidden first, so a reward type the stage lacks stays hidden. Names
            // other than the three cases are ignored, and a repeated name shows only its last
            // count.
            foreach (Engine.Resource reward in stage.Rewards)
            {
                switch (reward.Name)
                {
                    case "Energy":
                        EnergyReward.gameObject.SetActive(true);
                        EnergyRewardSprite.gameObject.SetActive(true);
                        EnergyReward.text = "+" + Util.CreditFormat(reward.Count, false, false, Util.DecimalFormat.NoDecimals);
                        break;
                    case "UpgradeTokens":
                        UpgradeTokenReward.gameObject.SetActive(true);
                        UpgradeTokenRewardSprite.gameObject.SetActive(true);
                        UpgradeTokenReward.text = "+" + Util.CreditFormat(reward.Count, false, false, Util.DecimalFormat.NoDecimals);
                        break;
                    case "Credits":
                        CreditReward.gameObject.SetActive(true);
                        CreditRewardSprite.gameObject.SetActive(true);
                        CreditReward.text = "+" + Util.CreditFormat(reward.Count, false, false, Util.DecimalFormat.NoDecimals);
                        break;
                }
            }
        }

        ScrollArea.ContentLength = margin;

        // Called last so the overriding MissionCompleteDialog finds m_stage already set.
        LogOpenStats();
    }

    protected virtual void LogOpenStats()
    {
        StatsManager.Instance.LogEvent("missionSelectDialogView",
            new Dictionary<string, object> { { "stage", m_stage.ID } });
    }

    protected void CloseButton_OnClick()
    {
        Close();
    }

    /// <seealso cref="DialogView.Close">
    public override void Close()
    {
        if (CloseButton != null && CloseButton.gameObject != null)
        {
            CloseButton.OnClick -= CloseButton_OnClick;
        }
        base.Close();

        // Logged on every close, including the one a widget selection triggers.
        StatsManager.Instance.LogEvent("missionSelectDialogCancel",
            new Dictionary<string, object> { { "stage", m_stage.ID } });
    }
}
