/*
 * Drives the intro animation for the PreFSWheelMachine bonus with one HOTween Sequence. Quick mode
 * only slides the quick panel and the selection-remaining panel in and out. Standard mode also
 * shows a title and two panels, with a timed series of voice lines that read out the bonus symbol
 * count and the number of prizes. Process only builds and starts the sequence. The operation stays
 * open until the sequence's final callback calls Complete, which AutoComplete being false depends
 * on.
 */
using System;
using System.Collections;
using Engine;
using UnityEngine;
using Holoville.HOTween;

public class PreFSWheelBonusOperation : MachineOperation
{
    public PreFSWheelMachine View;
    /// <summary>
    /// The sequence is public and is replaced on each run, so outside code sees only the latest
    /// one.
    /// </summary>
    public Sequence InfoAnimationSequence;
    private bool QuickBonusMode;
    /// <summary>
    /// These are local-position targets for panels leaving the screen. OffScreenXLeft is the x
    /// value used by every exit tween in both sequences.
    /// </summary>
    private float OffScreenTop = 20f;
    private float OffScreenXLeft = -60f;
    public PreFSWheelBonusOperation(PreFSWheelMachine view, bool quickBonusMode)
    {
        Skippable = false;
        SkipBlock = true;
        AutoComplete = false;
        View = view;
        QuickBonusMode = quickBonusMode;
    }

    protected override IEnumerator Process()
    {
        // Both branches return at once, and the sequence keeps running after this coroutine has
        // ended.
        if (QuickBonusMode)
        {
            PlayQuickBonusSequence();
        }
        else
        {
            PlayStandardBonusSequence();
        }
        yield break;
    }

    private void PlayQuickBonusSequence()
    {
        // The section is enabled before tweening so its transform is on screen while it moves in,
        // and it is disabled again by the callback after its exit tween.
        View.InitOrDisableGUISection("QuickGUI", true);

        InfoAnimationSequence = new Sequence();
        //Move Selected Bonus into visibility
        InfoAnimationSequence.Append(HOTween.To(View.QuickGUI.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 0, View.QuickGUI.transform.localPosition.z)).Ease(EaseType.EaseInBack)));
        // This is the time the quick panel stays centred before it slides left.
        InfoAnimationSequence.AppendInterval(2.0f);
        //Exit quick selected
        InfoAnimationSequence.Append(HOTween.To(View.QuickGUI.transform, 0.20f, new TweenParms().Prop("localPosition", new Vector3(OffScreenXLeft, 0, View.QuickGUI.transform.localPosition.z)).Ease(EaseType.EaseInBack)));
        InfoAnimationSequence.AppendCallback(() =>
        {
            View.InitOrDisableGUISection("QuickGUI", false);
        });

        // The selection-remaining panel enters only after the quick panel has left and been
        // disabled, because Append places each tween after everything already in the sequence.
        InfoAnimationSequence.Append(HOTween.To(View.SelectionRemainingGUI.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0, 0, View.SelectionRemainingGUI.transform.localPosition.z)).Ease(EaseType.EaseInBack)));
        InfoAnimationSequence.AppendInterval(0.5f);
        //Exit selection remaining
        InfoAnimationSequence.Append(HOTween.To(View.SelectionRemainingGUI.transform, 0.20f, new TweenParms().Prop("localPosition", new Vector3(OffScreenXLeft, 0, View.SelectionRemainingGUI.transform.localPosition.z)).Ease(EaseType.EaseInBack)));

        //Clean Up and Bail
        InfoAnimationSequence.AppendCallback(() =>
        {
            // Completing from the last callback ties the operation's end to the end of the
            // animation, not to Process returning.
            Complete();
        });

        //Start BonusStart Sequence
        InfoAnimationSequence.Play();
    }

    private void PlayStandardBonusSequence()
    {
        // Starting at zero makes the first panel's Insert run alongside the title fly-in instead
        // of after it.
        float currXFromStart = 0;

        //Configuration
        InfoAnimationSequence = new Sequence();

        //Begin
        InfoAnimationSequence.AppendCallback(() =>
        {
            // Both GUI sections are turned on inside the first callback, so they become active
            // when the sequence starts playing rather than while it is being built.
            View.InitOrDisableGUISection("StartGUI", true);
            View.InitOrDisableGUISection("RemainingGUI", true);

            View.PlayMachineAudio(View.Config.Name, "vo_bonus_welcome", string.Empty, false);
        });
        //Complete Flyin from top
        InfoAnimationSequence.Append(HOTween.To(View.StartTitle.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0, 1, 0)).Ease(EaseType.Linear)));

        //Move Part 1 into visible mode
        InfoAnimationSequence.Insert(currXFromStart, HOTween.To(View.StartPart1.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0)).Ease(EaseType.EaseInBack)));
        //Play for 2 seconds
        currXFromStart = InfoAnimationSequence.AppendInterval(2.0f);
        //Exit Header
        currXFromStart = InfoAnimationSequence.Append(HOTween.To(View.StartPart1.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(OffScreenXLeft, 0, 0)).Ease(EaseType.EaseInBack)));

        //Move Part II of Feature Start into visibility
        InfoAnimationSequence.Insert(currXFromStart, HOTween.To(View.StartPart2.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0)).Ease(EaseType.EaseInBack)));
        // HOTween's AppendInterval and Append return the sequence's new length. Reusing that value
        // as the insert time makes each voice line fire where its preceding pause ends, so the
        // clips are spaced by the interval lengths.
        InfoAnimationSequence.InsertCallback(currXFromStart, () =>
        {
            View.PlayMachineAudio(View.Config.Name, "vo_you_landed", string.Empty, true);
        });
        currXFromStart = InfoAnimationSequence.AppendInterval(0.5f);
        InfoAnimationSequence.InsertCallback(currXFromStart, () =>
        {
            // The two-digit format pads single digits, for example 7 becomes "07", and the result
            // is passed with the vo_number_ prefix.
            string numString = string.Format("{0:00}", View.CurrentBonusSymbolsNum);
            View.PlayMachineAudio(View.Config.Name, "vo_number_", numString, true);
        });
        currXFromStart = InfoAnimationSequence.AppendInterval(0.5f);
        InfoAnimationSequence.InsertCallback(currXFromStart, () =>
        {
            View.PlayMachineAudio(View.Config.Name, "vo_bonus_symbols", string.Empty, true);
        });
        currXFromStart = InfoAnimationSequence.AppendInterval(1.0f);
        InfoAnimationSequence.InsertCallback(currXFromStart, () =>
        {
            View.PlayMachineAudio(View.Config.Name, "vo_you_awarded", string.Empty, true);
        });
        currXFromStart = InfoAnimationSequence.AppendInterval(1.0f);
        InfoAnimationSequence.InsertCallback(currXFromStart, () =>
        {
            string selectedNum;
            // When any bonuses were previously eliminated, that count is read out instead of the
            // selected count.
            if (View.BonusResult.PreviouslyEliminated.Count > 0)
            {
                selectedNum = string.Format("{0:00}", View.BonusResult.PreviouslyEliminated.Count);
            }
            else
            {
                selectedNum = string.Format("{0:00}", View.BonusResult.Selected.Count);
            }
            View.PlayMachineAudio(View.Config.Name, "vo_number_", selectedNum, true);
        });

        currXFromStart = InfoAnimationSequence.AppendInterval(0.5f);
        InfoAnimationSequence.InsertCallback(currXFromStart, () =>
        {
            // Exactly one selected bonus plays the singular prize line; two or more play the
            // plural line.
            if (View.BonusResult.Selected.Count > 1)
            {
                View.PlayMachineAudio(View.Config.Name, "vo_prizes", string.Empty, true);
            }
            else
            {
                View.PlayMachineAudio(View.Config.Name, "vo_prize", string.Empty, true);
            }
        });

        currXFromStart = InfoAnimationSequence.AppendInterval(1.0f);
        InfoAnimationSequence.InsertCallback(currXFromStart, () =>
        {
            View.PlayMachineAudio(View.Config.Name, "vo_bonus_round_start", string.Empty, true);
        });

        //Exit Part II
        InfoAnimationSequence.Append(HOTween.To(View.StartPart2.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(OffScreenXLeft, 0, 0)).Ease(EaseType.EaseInBack)));
        // The title and start section are hidden only after part two has slid off.
        InfoAnimationSequence.AppendCallback(() =>
        {
            View.StartTitle.SetActive(false);
            View.InitOrDisableGUISection("StartGUI", false);
        });
        //Move Selected Bonus into visibility
        currXFromStart = InfoAnimationSequence.Append(HOTween.To(View.SelectionRemainingGUI.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0)).Ease(EaseType.EaseInBack)));
        // This is how long the selection-remaining panel stays centred before its exit tween.
        InfoAnimationSequence.AppendInterval(0.5f);
        //Exit Selected Bonus
        InfoAnimationSequence.Append(HOTween.To(View.SelectionRemainingGUI.transform, 0.20f, new TweenParms().Prop("localPosition", new Vector3(OffScreenXLeft, 0, 0)).Ease(EaseType.EaseInBack)));
        //Clean Up and Bail
        InfoAnimationSequence.AppendCallback(() =>
        {
            // This is the only place the standard path completes the operation.
            Complete();
        });

        //Start BonusStart Sequence
        InfoAnimationSequence.Play();

    }


}
