/*
 * Drives the on-screen side of a locked-reels respin feature on a slot machine view, and disables
 * the whole machine view at init if the engine feature or its config is missing. After each spin,
 * HandleLockedReelsTrigger reads the first active LockedReelBuff for this machine and bet
 * resource. On the first turn it spawns the trigger VFX, clears the win display, switches to
 * feature music and sets up the multiplier text. On later turns it shows win VFX and pulses the
 * multiplier. When no turns remain it shows a big-win completion VFX from the credits gathered in
 * CurrentTotalCreditWins and returns to base music, and CompleteEndVFXEarly can fast-forward that
 * VFX.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Holoville.HOTween;

public class LockedReelsFeatureView : MonoBehaviour
{
    #region feature properties
    //Prefab Visual Properties
    public GameObject VFXOnTrigger;
    public GameObject VFXOnWin;
    public GameObject VFXOnComplete;
    public GameObject VFXFirstMultiplierReplacement;

    public bool VFXTriggerComplete { get; set; }             //Denotes when the initial spawned VFX has completed and after all win VFX have finished.
    public bool TriggerVFXStarted { get; set; }              //Denotes the start of any VFX spawned, used for pause until initial spawn VFX is displayed
    /// <summary>
    /// Sum of credits from every spin with a credit payout that HandleLockedReelsTrigger has seen.
    /// ShowCompleteVFX sets it to zero after its big-win check, and CompleteEndVFXEarly does so
    /// after finishing a roll-up.
    /// </summary>
    public double CurrentTotalCreditWins { get; private set; }
    public float DelayBeforeFirstRespin;          //Time in seconds before the first spin is able to occur

    /// <summary>
    /// Seconds the completion VFX takes to count credits up. The big-win sequence holds for this
    /// plus one second before zooming out, and CompleteEndVFXEarly jumps the sequence to this time.
    /// </summary>
    public float EndBigWinRollUpTime;
    /// <summary>
    /// When true, the trigger VFX is deactivated with SetActive(false), not destroyed, once
    /// DelayBeforeFirstRespin has passed. It stays referenced in SpawnedVFX until the last turn
    /// destroys it.
    /// </summary>
    public bool ShouldDestroyTriggerVFXBeforeRespin;

    public bool DisableAnticipationDuringRespin;
    /// <summary>
    /// When true, ShowWin skips the win VFX and the multiplier update on a spin whose engine result
    /// has OnSpinEnd set.
    /// </summary>
    public bool DisableLastSpinWinPrefabFromShowing;

    //Multiplier Animation Time (GO Tweens)
    [Header("Multiplier Animation Timing")]
    public float AniScaleUpTime;
    /// <summary>
    /// Seconds the multiplier text holds at its enlarged scale between the scale-up and the bounce
    /// back down.
    /// </summary>
    public float AniDelayTime;
    public float AniScaleDownTime;
    /// <summary>
    /// Delay in seconds before ShowWinVFX runs after a credit win. The multiplier text updates at
    /// once, without this delay.
    /// </summary>
    public float AniDisplaySparkTime;
    /// <summary>
    /// Multiplies only x and y of the text scale, so a scale of (1,1,1) grows to (4,4,1) and z
    /// stays flat.
    /// </summary>
    private const float MULTIPLIER_ANIMATION_SCALE_AMOUNT = 4.0f;

    //locked reels feature engine feature
    public LockedReelsFeature MachineFeature { get; set; }

    [Header("Feature Audio")]
    public bool DisableDefaultReelSpinSoundDuringRespin;        //Optionally disables reel spin sound during respin, useful for features that are constantly playing audio
    public AudioClip FeatureMusic;                              //MP3 to be loop during feature
    public AudioMixerGroup MusicMixerGroup;                     //Music Mixer Group
    public AudioClip FeatureEnterSound;                         //MP3 for feature entry
    public AudioMixerGroup EnterMixerGroup;
    public AudioClip FeatureExitSound;                          //MP3 for feature exit
    public AudioMixerGroup ExitMixerGroup;
    public List<AudioClip> WinningStreakAudio;                  //List of MP3s to play at each streak - very low volume
    public AudioMixerGroup StreakAudioMixer;
    public float CrossFadeTime;                                 //Time in seconds for the cross-fading in and out of music
    #endregion

    #region shared references
    /// <summary>
    /// Live instances spawned from the prefabs above. SpawnedVFX also keeps StartTriggerVFXSequence
    /// from spawning a second trigger VFX while one exists.
    /// </summary>
    private GameObject SpawnedVFX { get; set; }
    private GameObject SpawnedWinVFX { get; set; }
    private GameObject SpawnedCompleteVFX { get; set; }
    private GameObject SpawnedFirstMultiplierReplacementVFX { get; set; }
    private SimpleMachineView MachineView { get; set; }
    /// <summary>
    /// Credit total being counted up on the completion VFX. Zero means no roll-up is pending, which
    /// is how CompleteEndVFXEarly picks between destroying the VFX and skipping to the end of the
    /// count.
    /// </summary>
    private double EndingTotal { get; set; }
    /// <summary>
    /// Timeline of the completion VFX: hold for the roll-up, zoom out, then play the exit sound and
    /// destroy.
    /// </summary>
    private Sequence LockedReelsBigWinSequence { get; set; }
    /// <summary>
    /// Text mesh found inside the spawned trigger VFX. It stays null when that VFX has no
    /// tk2dTextMesh, and every multiplier update then does nothing.
    /// </summary>
    private tk2dTextMesh MultiplierText { get; set; }
    /// <summary>
    /// Index of the next clip in WinningStreakAudio. It wraps to 0 after the last clip.
    /// </summary>
    private int StreakAudioIndex { get; set; }
    #endregion

    /// <summary>
    /// Also used as the gap between starting the zoom-out and destroying the completion VFX.
    /// </summary>
    private const float SCALE_ZOOM_SPEED = 0.2f; // when zoom to, buffer time

    #region methods
    /// <summary>
    /// Setup waits for the machine view's init callback because MachineView.Machine and its config
    /// are read in IsFeatureProperlyLoaded.
    /// </summary>
    private void Start()
    {
        MachineView = GetComponent<SimpleMachineView>();
        MachineView.SubscribeToInit(() =>
        {
            if (IsFeatureProperlyLoaded())
            {
                InitOnce();
            }
            else
            {
                MachineView.gameObject.SetActive(false);
            }
        });
    }

    public void HandleLockedReelsTrigger()
    {
        // Only buffs valid for this machine's name and bet resource count, filtered down to
        // LockedReelBuff. Only the first one is handled, because the loop below breaks after one
        // pass.
        var lockedReelBuff = UserManager.Instance.User.BuffManager.GetValidActiveBuffs(MachineView.Machine.Config.Name, MachineView.Machine.Config.BetResource).Where(b => b is LockedReelBuff).ToList();

        // Runs before the turn checks, so credits from the trigger spin and the final spin are
        // both added before ShowCompleteVFX reads the total.
        if(MachineView.LastSpinResult.Spin.Result.Winnings.FirstOrDefault(win => win.Payout.IsCredits) != null)
        {
            CurrentTotalCreditWins += MachineView.LastSpinResult.Spin.GetCreditsAwarded();
        }

        foreach (LockedReelBuff buffEntry in lockedReelBuff) {
            var buff = (LockedReelBuff)buffEntry;
            // Equal counts mean no turn has been used yet. With TotalTurns 3, a TurnsRemaining of
            // 3 takes this branch and 2 or lower goes to ShowWin. The non-zero test sends a buff
            // with zero turns down the win path instead.
            if (buff.TotalTurns == buff.TurnsRemaining && buff.TurnsRemaining != 0)
            {
                StartTriggerVFXSequence();
                ResetWinGUI(); 
                // Clears any roll-up total left from an earlier completion so CompleteEndVFXEarly
                // does not act on it.
                EndingTotal = 0;

                TransitionToFeatureMusic();
                PlayFeatureEnterSound();
                // Must follow StartTriggerVFXSequence because it reads the text mesh from
                // SpawnedVFX.
                InitMultiplierText();
            }
            else 
            {
                ShowWin();
            }            

            // Checked after the first-turn or win branch, so the final spin shows its own win and
            // then the completion. With TotalTurns 3 and turns reaching 0, earlier spins get
            // streak audio and the last one gets completion instead.
            if (buff.TurnsRemaining == 0)
            {
                // The trigger VFX is removed before the completion VFX is spawned, so the two
                // never overlap.
                DestroyVFX(SpawnedVFX);
                ShowCompleteVFX();

                TransitionBackToBaseMachineMusic();
                MachineView.Root.UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false); // Set win temporily to normal display due to extra animation will wrong to show.
            }
            else
            {
                //Play audio for each additinal spin
                PlayWinningStreakAudio();
            }
            break;
        }
    }

    /// <summary>
    /// Acts only while a completion sequence and VFX both exist. With EndingTotal 0, it destroys
    /// the VFX and completes the sequence. Otherwise it jumps the sequence to EndBigWinRollUpTime.
    /// With EndBigWinRollUpTime 5, the first interval is 6 seconds, so the zoom-out comes one
    /// second after the jump, and the credit display is pushed straight to the final total.
    /// </summary>
    public void CompleteEndVFXEarly()
    {
        if (LockedReelsBigWinSequence != null && SpawnedCompleteVFX != null)
        {
            if (EndingTotal == 0)
            {
                DestroyVFX(SpawnedCompleteVFX);
                if (LockedReelsBigWinSequence != null)
                {
                    LockedReelsBigWinSequence.Complete();
                }
            }
            else
            {
                LockedReelsBigWinSequence.GoToAndPlay(EndBigWinRollUpTime);
                var creditScript = SpawnedCompleteVFX.GetComponentInChildren<CreditAmountTarget>();
                if (creditScript != null)
                {
                    creditScript.SetAmount(EndingTotal);
                    // A 0.01 second count-up shows the final amount almost at once.
                    creditScript.Increment(EndingTotal, false, .01f);
                    creditScript.CleanSound();
                    // Totals are cleared only when a credit script was found, so a second call
                    // then takes the EndingTotal == 0 branch.
                    CurrentTotalCreditWins = 0;
                    EndingTotal = 0;
                }
            }
        }
    }

    /// <summary>
    /// Runs for every turn after the first, whether or not the spin won credits.
    /// </summary>
    private void ShowWin()
    {
        if (MachineView.LastSpinResult.Spin.Result.Winnings.FirstOrDefault(win => win.Payout.IsCredits) != null)
        {
            DestroyVFX(SpawnedWinVFX);
            if (MachineFeature.LockedReelResult.OnSpinEnd && DisableLastSpinWinPrefabFromShowing)
            {
                Debug.LogWarning("skipping ShowWinVFX due to prefab override");
            }
            else
            {
                // Invoke finds the method by its name string, so renaming ShowWinVFX stops the win
                // VFX from appearing, with no compile error.
                Invoke("ShowWinVFX", AniDisplaySparkTime);
                UpdateMultiplierText();
                UpdateMultiplierAnimation();
            }
        }
        // The first-multiplier placeholder is removed on the first later turn, win or no win.
        DestroyVFX(SpawnedFirstMultiplierReplacementVFX);
    }

    private void InitOnce()
    {
        if (VFXOnTrigger == null)
        {
            Debug.LogWarning("No VFXOnTrigger linked for locked reels.  Is this intended?");
        }

        // The streak sound sequence starts from the first clip.
        StreakAudioIndex = 0;
    }

    private void PlayWinningStreakAudio()
    {
        if (WinningStreakAudio != null && WinningStreakAudio.Count > 0)
        {
            // PlayUnique returns the audio source, which is then routed to the streak mixer group
            // when one is set.
            var winStreakAudio = SlotsAudioManager.Instance.PlayUnique(WinningStreakAudio[StreakAudioIndex]);
            if (StreakAudioMixer != null) { winStreakAudio.outputAudioMixerGroup = StreakAudioMixer; }
            
            StreakAudioIndex++;
            // With 3 clips, the index cycles 0, 1, 2, 0 across consecutive respins.
            if (StreakAudioIndex >= WinningStreakAudio.Count)
            {
                //reset back to first audio clip on each consecutive round
                StreakAudioIndex = 0;
            }
        }
    }

    /// <summary>
    /// Needs SpawnedVFX to exist, so it does nothing when VFXOnTrigger is unset.
    /// </summary>
    private void InitMultiplierText()
    {
        if (SpawnedVFX != null)
        {
            MultiplierText = SpawnedVFX.GetComponentInChildren<tk2dTextMesh>();
            if (MultiplierText != null)
            {
                MultiplierText.text = "x" + MachineFeature.CurrentMultiplier;

                // When a replacement prefab is set, it stands in for the first multiplier value
                // and the text is blanked until UpdateMultiplierText writes it again.
                if (VFXFirstMultiplierReplacement != null)
                {
                    SpawnedFirstMultiplierReplacementVFX = Util.InstantiateOnParent(VFXFirstMultiplierReplacement, MachineView.transform);
                    MultiplierText.text = string.Empty;
                }
            }
        }
    }

    private void UpdateMultiplierText()
    {
        if (MultiplierText != null)
        {
            MultiplierText.text = "x" + MachineFeature.CurrentMultiplier;
        }
    }

    private void UpdateMultiplierAnimation()
    {
        if (MultiplierText != null)
        {
            HOTween.Complete (MultiplierText);
            // Current scale is saved so the bounce returns the text to the size it had before the
            // pulse.
            var normalScale = new Vector3(MultiplierText.transform.localScale.x, 
                                          MultiplierText.transform.localScale.y, 
                                          MultiplierText.transform.localScale.z);
            
            var newScale = new Vector3(MultiplierText.transform.localScale.x * MULTIPLIER_ANIMATION_SCALE_AMOUNT, 
                                       MultiplierText.transform.localScale.y * MULTIPLIER_ANIMATION_SCALE_AMOUNT, 
                                       MultiplierText.transform.localScale.z);
                        
            //Animation Sequence
            var sequence = new Sequence();
            // The pulse takes AniScaleUpTime + AniDelayTime + AniScaleDownTime seconds: an ease-in
            // cubic grow, a hold, then a bounce back to normal scale.
            sequence.Append(HOTween.To(MultiplierText.transform, AniScaleUpTime, new TweenParms().Prop("localScale", newScale).Ease(EaseType.EaseInCubic)));
            sequence.AppendInterval(AniDelayTime);
            sequence.Append(HOTween.To(MultiplierText.transform, AniScaleDownTime, new TweenParms().Prop("localScale", normalScale).Ease(EaseType.EaseOutBounce)));
            sequence.Play();                         
        }
    }

    private void TransitionToFeatureMusic()
    {
        if (MachineView.Music != null && FeatureMusic != null) //Uses FeatureMusic to prevent fade to a empty/silent song
        {
            var fadeInMusic = SlotsAudioManager.Instance.Loop(FeatureMusic, 0f, 0f);
            if (MusicMixerGroup != null) { fadeInMusic.outputAudioMixerGroup = MusicMixerGroup; }

            // The new looping source is passed to the root's crossfade, which runs over
            // CrossFadeTime seconds.
            MachineView.Root.CrossfadeTo(fadeInMusic, CrossFadeTime);
        }
    }

    private void TransitionBackToBaseMachineMusic()
    {
        // Same guard as on entry, so a machine without FeatureMusic crossfades neither in nor out.
        if (MachineView.Music != null && FeatureMusic != null) //Use FeatureMusic to prevent crossFade Feature Music and into empty song
        {
            var fadeInMusic = SlotsAudioManager.Instance.Loop(MachineView.Music, 0f, 0f);
            if (MachineView.MusicMixerGroup != null) { fadeInMusic.outputAudioMixerGroup = MachineView.MusicMixerGroup; }
            MachineView.Root.CrossfadeTo(fadeInMusic, CrossFadeTime);
        }
    }

    /// <summary>
    /// reset the GUI update instant to current credits before start the big win animation.
    /// </summary>
    private void ResetWinGUI()
    {
        // Set win temporily to normal display due to extra animation will wrong to show.
        MachineView.Root.UI.CurrentSlotMachineUI.CompleteUpdateWin();
        MachineView.Root.UI.CurrentSlotMachineUI.UpdateWin(0);
    }

    /// <summary>
    /// Checks in order: machine view, engine feature, then config. Assigns MachineFeature as a side
    /// effect, so the other methods depend on this having returned true.
    /// </summary>
    private bool IsFeatureProperlyLoaded()
    {
        if (MachineView == null)
        {
            Debug.LogError("Failed to initialize LockedReelsFeatureView because the machine view is not linked to this feature.");
            return false;
        }
        
        MachineFeature = MachineView.Machine.GetFeature<LockedReelsFeature>();
        if (MachineFeature == null)
        {
            Debug.LogError("LockedReelsFeature Not found in engine?!");
            return false;
        }

        var lockedReelsConfigs = MachineView.Machine.Config.LockedReelsConfigs;
        if (lockedReelsConfigs == null)
        {
            Debug.LogError("Missing LockedReels feature tab in the for: " + MachineView.Machine.Config.Name);
            return false;
        }

        return true;
    }

    private void StartTriggerVFXSequence()
    {
        TriggerVFXStarted = true;
        VFXTriggerComplete = false;

        // Skips spawning when a trigger VFX already exists, so a repeated first-turn call does not
        // stack instances.
        if (VFXOnTrigger != null && SpawnedVFX == null)
        {
            SpawnedVFX = Util.InstantiateOnParent(VFXOnTrigger, MachineView.transform);
            if (SpawnedVFX != null)
            {
                var sequence = new Sequence();
                //first interval IS buffer time.
                sequence.AppendInterval(DelayBeforeFirstRespin);
                // Runs after DelayBeforeFirstRespin, flipping the two public flags so outside code
                // waiting on them can let the first respin start.
                sequence.AppendCallback(() =>
                {
                    TriggerVFXStarted = false;
                    VFXTriggerComplete = true;
                    if(ShouldDestroyTriggerVFXBeforeRespin)
                    {
                        if (SpawnedVFX != null) { SpawnedVFX.SetActive(false); }
                    }
                });
                sequence.Play();
            }
        }
    }

    /// <summary>
    /// The field passed in is not cleared. Later null checks on it depend on UnityEngine.Object
    /// equality reporting destroyed objects as null.
    /// </summary>
    private void DestroyVFX(GameObject spawnedVFX)
    {
        if (spawnedVFX != null)
        {
            Destroy(spawnedVFX);
        }
    }

    /// <summary>
    /// Each call spawns a new instance. ShowWin destroys the previous one first.
    /// </summary>
    private void ShowWinVFX()
    {
        if (VFXOnWin != null)
        {
            SpawnedWinVFX = Util.InstantiateOnParent(VFXOnWin, MachineView.transform);           
        }       
    }

    private void ShowCompleteVFX()
    {
        // Needs a completion prefab, a positive credit total and no completion VFX already
        // showing. Otherwise only the exit sound plays.
        if (VFXOnComplete != null && CurrentTotalCreditWins > 0 && SpawnedCompleteVFX == null)
        {
            // Total win as a multiple of the bet. For example, 5000 credits on a 100 bet gives 50,
            // which is compared with the machine's BigWinThreshold.
            double totalXWin = CurrentTotalCreditWins / MachineView.LastSpinResult.Spin.BetAmount;
            if (totalXWin >= MachineView.Machine.Config.BigWinThreshold) 
            {
                SpawnedCompleteVFX = Util.InstantiateOnParent(VFXOnComplete, MachineView.transform);
                var creditScript = SpawnedCompleteVFX.GetComponentInChildren<CreditAmountTarget>();
                
                //Credit Roll Increment
                if (creditScript != null)
                {
                    // EndingTotal is set only when the VFX has a credit script, so without one,
                    // CompleteEndVFXEarly takes its destroy path.
                    EndingTotal = CurrentTotalCreditWins;
                    creditScript.Increment(EndingTotal, false, EndBigWinRollUpTime);
                    MachineView.Root.UI.CurrentSlotMachineUI.UpdateCreditsManual(UserManager.Instance.User.Credits, EndBigWinRollUpTime);
                }

                //Credit Zoom
                MachineView.Root.UI.ZoomScaleFrom(SpawnedCompleteVFX, 0f, SCALE_ZOOM_SPEED);

                //Credit Sequence
                LockedReelsBigWinSequence = new Sequence();
                // Timeline: with EndBigWinRollUpTime 3, the zoom-out starts at 4 seconds, and the
                // exit sound and destroy follow at 4.2 seconds.
                LockedReelsBigWinSequence.AppendInterval(EndBigWinRollUpTime + 1f);
                LockedReelsBigWinSequence.AppendCallback(() =>
                {
                    //Zoom out before destroy
                    if (SpawnedCompleteVFX != null) 
                    {
                        MachineView.Root.UI.ZoomScaleTo(SpawnedCompleteVFX, 0f, SCALE_ZOOM_SPEED);
                    }
                });
                LockedReelsBigWinSequence.AppendInterval(SCALE_ZOOM_SPEED);
                LockedReelsBigWinSequence.AppendCallback(() =>
                {
                    PlayFeatureExitSound();
                    if (SpawnedCompleteVFX != null)
                    {
                        // The callback uses the credit script found when the VFX was spawned, to
                        // stop its sound before the object is destroyed.
                        if(creditScript != null)
                        {
                            creditScript.CleanSound();
                        }
                        DestroyVFX(SpawnedCompleteVFX);
                    }
                });
                LockedReelsBigWinSequence.Play();
            }
            // Cleared whether or not the big-win threshold was met, so the next feature round
            // starts its total from zero.
            CurrentTotalCreditWins = 0;
        }
        else {
            PlayFeatureExitSound();
        }
    }

    private void PlayFeatureEnterSound()
    {
        if (FeatureEnterSound != null)
        {
            var enterVFXSFX = SlotsAudioManager.Instance.PlayUnique(FeatureEnterSound);
            if (EnterMixerGroup != null) { enterVFXSFX.outputAudioMixerGroup = EnterMixerGroup; }
        }
    }
    
    private void PlayFeatureExitSound()
    {
        if (FeatureExitSound != null)
        {
            var exitVFXSFX = SlotsAudioManager.Instance.PlayUnique(FeatureExitSound);
            if (ExitMixerGroup != null) { exitVFXSFX.outputAudioMixerGroup = ExitMixerGroup; }
        }
    }
    #endregion
}
