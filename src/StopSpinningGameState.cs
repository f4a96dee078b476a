/*
 * Schedules and tracks the stopping of each reel after a spin. On entry it computes one stop time
 * per reel from the configured gaps, anticipation results, super-symbol buffs and respin landings.
 * It then registers view timers that stop each reel and that show highlights, start buildup audio
 * and change the music. View events can shorten the schedule: another spin press stops every reel
 * at once and cancels the effects, and touching a reel zeroes a stop timer. Once the view has
 * reported every reel stopped, the state moves to MysteryRevealState or
 * PreBonusCheckAnimationState.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

public class StopSpinningGameState : SlotsGameState
{
    // Precomputed timers.
    private List<int> InstantStops;
    /// <summary>
    /// Timers that stop reels; their Time can be zeroed to stop early.
    /// </summary>
    private List<TimerEntry> StopTimers;
    /// <summary>
    /// Highlight and anticipation timers, invalidated when the player spins again.
    /// </summary>
    private List<TimerEntry> EffectTimers;

    /// <summary>
    /// Count of OnSpinComplete events; reaching ReelCount ends the state.
    /// </summary>
    private int ReelsStopped;
    private bool UserStopped;

    public StopSpinningGameState(List<int> instantStops = null, bool userStopped = false)
    {
        ReelsStopped = 0;
        // Reels listed here stop at time 0 instead of on the schedule; null means none.
        InstantStops = instantStops ?? new List<int>();
        UserStopped = userStopped;
    }

    public override void EnterState()
    {
        View.OnSpinComplete += UIBridge_OnSpinComplete;
        View.OnReelTouched += UIBridge_OnReelTouched;
        View.OnSpin += View_OnSpin;

        SlotMachine.Config.ResetSymbolHitCounts();

        // Precompute all the stops.
        StopTimers = new List<TimerEntry>();
        EffectTimers = new List<TimerEntry>();
        float time = 0.0f;
        bool anticipates = false;

        // If we instant stop on a super symbol buff, fill in the extra
        // spaces.
        SuperSymbolVisualBuff buff = null;
        // Looks for an active super-symbol buff whose span, X to X + Size - 1, covers an
        // instant-stop reel; the variable keeps the result for the last entry.
        foreach (int i in InstantStops) {
            buff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b =>
                    b is SuperSymbolVisualBuff
                    && ((SuperSymbolVisualBuff)b).X <= i
                    && ((SuperSymbolVisualBuff)b).X + ((SuperSymbolVisualBuff)b).Size > i) as SuperSymbolVisualBuff;
        }

        // The whole span of that buff is added to the instant stops so the super symbol's reels
        // stop together: X 1 and Size 3 add reels 1, 2 and 3.
        if (buff != null) {
            for (int i = buff.X; i < buff.X + buff.Size; i++) {
                if (!InstantStops.Contains(i))
                    InstantStops.Add(i);
            }
        }
        // One sync object is handed to every reel under a super-symbol buff so the view can
        // coordinate their stops.
        SyncReelStopData syncData = new SyncReelStopData();
        bool firstSSTrigger = true;
        for (int i = 0; i < SlotMachine.Config.ReelCount; ++i)
        {
            int curIndex = i;
            var superSymbolBuff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b => b is SuperSymbolVisualBuff && ((SuperSymbolVisualBuff)b).X <= i && ((SuperSymbolVisualBuff)b).X + ((SuperSymbolVisualBuff)b).Size > i) as SuperSymbolVisualBuff;
            bool superSymbolBuffHere = (superSymbolBuff != null);
            // Set when this reel ends an anticipation run, so its stop also stops the anticipation
            // sounds.
            bool lastAnticipate = false;

            if (!InstantStops.Contains(curIndex))
            {
                bool anticipate = LastSpin.Result.AnticipationResults.Reels.Contains(i);
                var superSymbolAnticipation = LastSpin.Result.AnticipationResults.SuperSymbols.Find(ss => ss.ReelIndex == i);

                // Anticipation effects are dropped when a mystery reveal will follow.
                if (LastSpin.Result.MysteryReveal != null)
                {
                    anticipate = false;
                    superSymbolAnticipation = null;
                }

                if (anticipate || superSymbolAnticipation != null)
                {
                    // Show reel anticipation highlight.
                    if (superSymbolAnticipation != null)
                    {
                        EffectTimers.Add(View.AddTimerEntry(time, () => View.ShowSuperSymbolHighlight(curIndex, superSymbolAnticipation.Size)));

                        // A super symbol of Size n starting here ends an anticipation run if the
                        // reel n - 1 further on does not anticipate; for a plain reel the check is
                        // the next reel.
                        if (!LastSpin.Result.AnticipationResults.Reels.Contains(i + superSymbolAnticipation.Size - 1))
                        {
                            lastAnticipate = true;
                        }
                    }
                    else if (anticipate)
                    {
                        EffectTimers.Add(View.AddTimerEntry(time, () => View.ShowReelHighlight(curIndex)));

                        if (!LastSpin.Result.AnticipationResults.Reels.Contains(i + 1))
                        {
                            lastAnticipate = true;
                        }
                    }

                    // Speed up the reels and fire up audio.
                    if (!anticipates)
                    {
                        // Buildup audio and the faster reel speed start once, half a second after
                        // the first anticipating reel's scheduled time.
                        EffectTimers.Add(View.AddTimerEntry(time + 0.5f,
                            () =>
                            {
                                SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get("AnticipationBuildup"));
                                View.ChangeReelSpeeds(SlotMachine.Config.AnticipationSpinningSpeed);
                            }));
                        anticipates = true;
                    }
                    // Lengthen the space between reel stops.
                    if (!superSymbolBuffHere || firstSSTrigger)
                        time += SlotMachine.Config.AnticiationSpinTimeBetweenEachStop * GameLogic.SpinSpeedModifier;
                }

                // Every reel after the first adds the normal gap. Under a super-symbol buff only
                // the first such reel adds gaps, so the rest of its span stop at the same time.
                // With a 0.2 gap, modifier 1 and a buff over reels 2 and 3, reels 0 to 4 stop at
                // 0, 0.2, 0.4, 0.4 and 0.6.
                if (i != 0)
                {
                    if (!superSymbolBuffHere || firstSSTrigger)
                        time += SlotMachine.Config.SpinTimeBetweenEachStop * GameLogic.SpinSpeedModifier;
                }
                if (superSymbolBuffHere) {
                    firstSSTrigger = false;
                }
            }

            List<int> antSymbols = new List<int>();
            AnticipationResults ant = LastSpin.Result.AnticipationResults;
            // Rows of anticipation symbols are collected only from reel RequiredSymbolCountForVFX
            // - 1 onward, each row once; with a requirement of 3, reels 0 and 1 pass an empty
            // list.
            if (i >= ant.RequiredSymbolCountForVFX - 1) {
                List<Point2> anticipatingReelSymbols = LastSpin.Result.AnticipationResults.Symbols.FindAll(v => v.x == i);
                foreach (Point2 point in anticipatingReelSymbols) {
                    if (!antSymbols.Contains(Convert.ToInt32(point.y))) {
                        antSymbols.Add(Convert.ToInt32(point.y));
                    }
                }
            }

            SyncReelStopData currentSync = null;
            if (superSymbolBuffHere) {
                currentSync = syncData;
            }

            List<RespinData> respins = LastSpin.Result.RespinSymbolLanding.Where(a => a.reel == curIndex).ToList();
            // The closure captures this reel's index, sounds flag, rows and respin list, so each
            // timer stops its own reel; instant-stop reels fire at 0 whatever the schedule.
            StopTimers.Add(View.AddTimerEntry(InstantStops.Contains(curIndex) ? 0.0f : time, () =>
                {
                    if (lastAnticipate)
                    {
                        View.StopSounds();
                    }
                    bool respin = false;
                    int curve = 0;
                    // Only the first respin entry for this reel supplies the curve.
                    if (respins.Count > 0) {
                        respin = true;
                        curve = respins[0].curve;
                    }
                    View.StopSpinning(curIndex, false, antSymbols, currentSync, UserStopped, LastSpin.Result.AnticipationResults, respin, curve);
                    View.HideAllHighlights();
                }));
            if (respins.Count > 0) {
                // A respin landing pushes every later reel back by RespinStopDuration.
                time += View.RespinStopDuration;
            }

            // It's kind of hacky right now, but change the music so it is
            // over by the time of the last reel stop.
            if (SlotMachine.Config.StopMusicBeforeFinalReel && i == SlotMachine.Config.ReelCount - 2)
            {
                // Fires at 95% of the normal gap after the second-to-last reel, just before the
                // last reel would stop without anticipation or respin delays.
                StopTimers.Add(View.AddTimerEntry(time + SlotMachine.Config.SpinTimeBetweenEachStop * GameLogic.SpinSpeedModifier * 0.95f,
                    () => GameLogic.Background.SendMessage("SpinEndInstant", SendMessageOptions.DontRequireReceiver)));
            }
        }

        base.EnterState();
    }

    private void View_OnSpin(object sender, EventArgs e)
    {
        // A new spin press while stopping zeroes every stop timer, so all reels stop at once. It
        // also invalidates the effect timers, so highlights and buildup audio are not started.
        for (int i = 0; i < StopTimers.Count; i++)
        {
            StopTimers[i].Time = 0.0f;
        }
        foreach (TimerEntry entry in EffectTimers)
        {
            entry.Valid = false;
        }
    }

    public override void ExitState()
    {
        View.OnSpin -= View_OnSpin;
        View.OnSpinComplete -= UIBridge_OnSpinComplete;
        View.OnReelTouched -= UIBridge_OnReelTouched;

        base.ExitState();
    }

    private void UIBridge_OnReelTouched(object sender, ReelTouchedEventArgs e)
    {
        // Touching a reel zeroes the stop timer at the event's reel index, so that timer fires
        // early.
        StopTimers[e.ReelIndex].Time = 0.0f;
    }

    private void UIBridge_OnSpinComplete(object sender, SpinCompleteEventArgs e)
    {
        // Counts stop reports from the view; the next state is chosen only on the report that
        // brings the count to ReelCount.
        ReelsStopped++;

        if (ReelsStopped == SlotMachine.Config.ReelCount)
        {
            View.SpinningComplete();

            if (LastSpin.Result.MysteryReveal != null)
            {
                StateMachine.TransitionTo(new MysteryRevealState());
            }
            else
            {
                StateMachine.TransitionTo(new PreBonusCheckAnimationState());
            }
        }
    }
}
