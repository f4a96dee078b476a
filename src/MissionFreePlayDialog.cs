/*
 * Lists one selectable machine for each machine-unlock stage, so the player can launch it without
 * a mission. Start wires the close button and grows the dialog from zero to its authored scale.
 * Init lays the widgets out in a row, sizes the scroll area and logs the view event. Choosing a
 * widget raises OnMissionSelect and closes the dialog.
 */
using System;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;
using Collapsing;
using UnityEngine;

public class MissionFreePlayDialog : DialogView
{
    public tk2dUIScrollableArea ScrollArea;
    public Transform MissionSelectWidgetRoot;
    public GameObject MissionSelectWidgetPrefab;
    public tk2dUIItem CloseButton;
    public float WidgetMargin;

    protected LoadTarget m_loadTarget;

    public event Action OnMissionSelect;

    private void Start()
    {
        if (CloseButton != null)
        {
            CloseButton.OnClick += CloseButton_OnClick;
        }

        Vector3 newScale = transform.localScale;
        transform.localScale = Vector3.zero;
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", newScale));
    }

    public void Init()
    {
        // Shared with every widget, which writes the chosen machine into it before loading the
        // level.
        m_loadTarget = FindObjectOfType<LoadTarget>();
        float margin = WidgetMargin;

        // Add an element for each new machine unlock
        foreach (Stage stage in StageManager.Instance.Stages)
        {
            Stage.StageState state = StageManager.Instance.GetCurrentState(stage);
            // Only machine-unlock stages get a widget. The machine comes from the stage's first
            // eligible mission, so each such stage needs at least one eligible mission.
            if (stage.Type == Stage.StageType.MachineUnlock)
            {
                string machine = stage.GetEligibleMissions()[0].Machine;
                GameObject widgetGO = Util.InstantiateOnParent(MissionSelectWidgetPrefab, MissionSelectWidgetRoot);
                MissionSelectWidget widget = widgetGO.GetComponent<MissionSelectWidget>();
                float widgetWidth = widget.SelectButton.GetComponent<BoxCollider>().size.x;
                // Each widget is shifted right by the running margin, which then grows by that
                // widget's collider width plus the gap.
                widgetGO.transform.localPosition += new Vector3(margin, 0, 0);
                margin += widgetWidth + WidgetMargin;
                // Stages in the Unknown state appear locked. A null mission means no mission icon
                // and no mission start on click.
                widget.Init(m_loadTarget, machine, "FreePlay", null, state == Stage.StageState.Unknown);
                widget.OnClick += () => { if (OnMissionSelect != null) { OnMissionSelect(); } Close(); };
            }
        }

        // The total row width is scaled by 0.05 here, while MissionSelectDialog uses it unchanged;
        // a margin of 230 gives a content length of 11.5.
        ScrollArea.ContentLength = margin * 0.05f;

        LogOpenStats();
    }

    protected virtual void LogOpenStats()
    {
        StatsManager.Instance.LogEvent("missionFreePlayDialogView", new Dictionary<string, object>());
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

        // Logged on every close, including the one a widget click triggers.
        StatsManager.Instance.LogEvent("missionFreePlayDialogCancel", new Dictionary<string, object>());
    }
}
