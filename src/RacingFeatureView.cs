using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class RacingFeatureView : MonoBehaviour
{
    // Postfix for animation name for the alternative contender which should appear occasionally.
    private const string SECONDARY_CONTENDER_ANIMATION_NAME_EXTENSION = "b";

    // List of racing contenders
    public List<GameObject> Contenders;
    
    // List of colours matching each contender view
    public List<Color> ContenderColors;
    
    // Reference to the object that shows the users feature progress/currently selected contender and shows the progress marker 
    public GameObject GoalProgressIcon;
    
    // Reference to the feature progress marker start position 
    public Transform GoalStartTransform;
    
    // Reference to the goal progress marker end position 
    public Transform GoalEndTransform;
    
    // Top-level of the RacingFeatureView object hierarchy; holds GameDialogs
    public GameObject FeatureView;
    
    // Holds references to generic game dialogs
    public GameObject GameDialogs;

    // Reference to finish line object
    public GameObject FinishLine;
    
    // Racing in the lead UI
    public GameObject InTheLeadToaster;
    
    // Boost on a big win UI 
    public GameObject BigWinBoostToaster;
    
    // Instructions UI 
    public GameObject InstructionsToaster;
    
    // Reference to a small reward
    public GameObject SmallReward;
    
    // Reference to a medium reward
    public GameObject MediumReward;
    
    // Reference to a marker for a small reward on the feature progress marker 
    public GameObject SmallRewardMiniMapMarker;
    
    // Reference to a marker for a medium reward on the feature progress marker
    public GameObject MediumRewardMiniMapMarker;

    // Parenting object for a feature processes marker 
    public GameObject MiniMapContainer;
    
    // Parenting object for all dynamic UI elements such as rewards, contenders, etc.
    public GameObject DynamicContentContainer;

    // Fly a small coin away VFX on win
    public GameObject VFX_Coin;

    public AudioClip ContenderMoveSound;

    // Distance in pixels per one movement unit for the contender view
    public float DistancePerMoveUnit;

    // Minimal offset in seconds for the contender to play rotating animation
    public float ContenderAnimationRotationMinSpeed;

    // Maximal offset in seconds for the contender to play rotating animation
    public float ContenderAnimationRotationMaxSpeed;

    // Speed in seconds for the contender to move on advancement towards the finish line
    public float ContenderMoveSpeed;

    // Y position for SmallReward and MediumReward
    public float RewardPositionY;

    // X position where rewards first appear in the feature
    public float RewardStartShowPositionX;

    // An x offset between the leading the contender and the reward so they aren't overlapping 
    public float RewardToLeadingContenderOffsetX;

    // Time in which the dynamic content scrolls forward to the right limit
    public float DynamicContainerScrollTime;

    // Time in which the dynamic content scrolls back to the left limit
    public float DynamicContainerScrollTimeBack;

    // Position where content should be scrolled to on  completion (basically reset on game zoomed out to see all content)
    public float DynamicContentScrollLeftLimit;

    // Left-most position the DynamicContentContainer moves to
    public float DynamicContentScrollRightLimit;

    // Offset distance of the finish line
    public float FinishLineOffsetX;

    // Speed to fly the reward to leading contender
    public float RewardFlyInSpeed;

    // Darkness to set the sprite colour to of contenders contenders
    public float ContenderDarkness;

    // Time to perform toaster zoom up/down
    public float ToasterZoomTime;

    // Time how long to show a toaster
    public float ToasterShowTime;

    // Time how long to show instructions toaster
    public float InstructionToasterShowTime;

    // Time between contender blinks when it collects the reward
    public float ContenderCollectRewardBlinkSpeed;

    // Number of contender blinks when it/we collects the reward
    public float ContenderNumberOfBlinks;

    // Position increase where sprite are off the screen
    private const float OUT_OF_SCREEN_RIGHT = 35f;

    //Reward disappear time
    private const float REWARD_FADE_TIME = 1f;
    
    // Position of goal progress icon that represents the selected contender at the start of the feature
    private float GoalProgressIconPositionX { get; set; }

    // Distance in X pixels from goal start transform to goal end transform
    private float StartToEndDistanceX { get; set; }

    // Reference to a list of **instances** of small rewards which are shown on the mini map (rendered)
    private List<GameObject> SmallMiniMapRewardIndicators { get; set; }

    // Reference to a list of **instances** of medium rewards which are shown on the mini map (rendered)
    private List<GameObject> MediumMiniMapRewardsIndicators { get; set; }

    // List of leading contender X positions between 0 and finish line, where finish line is the end position of the race track
    private List<float> ContenderPositionsX { get; set; }

    // Not allow to run fly in twice
    private bool RewardAlreadyIn { get; set; }

    // Is the race in progress?
    private bool RaceStarted { get; set; }

    // This scripts gameDialogViewScript
    private RacingFeatureDialogView FeatureDialogViewScript { get; set; }
    
    // The MachineView script
    private SimpleMachineView MachineView { get; set; }

    // Reference to the scroll bar element that is being forward/backward whenever a player is reached a reward that can be collected
    // This presents the illusion as if the character is moving forward on the track
    private Sequence DynamicContentScrollSequence { get; set; }
    
    // The racing feature from the engine
    private RacingFeature MachineFeature { get; set; }

    // Logic layer
    private UILogic UI;
    
    // The name of the slot machine GameObject
    private string MachineName;
    
    // The contender that the user selected contender to play the Racing Feature
    private int SelectedContender;

    // Reference to the script that drives the scrolling background 
    private ScrollingBackgroundView ScrollingBackgroundViewScript { get; set; }

    private void Start ()
    {
        // These lookups need SimpleMachineView, RacingFeatureDialogView and
        // ScrollingBackgroundView on this same GameObject.
        MachineView = GetComponent<SimpleMachineView>();
        UI = MachineView.Root.UI;
        FeatureDialogViewScript = GetComponent<RacingFeatureDialogView>();

        MachineName = MachineView.Machine.Config.Name;
        MachineFeature = MachineView.Machine.GetFeature<RacingFeature>();
        
        // Background scrolling
        ScrollingBackgroundViewScript = GetComponent<ScrollingBackgroundView>();

        // After we're properly initialized, we should do the actual init. Else disable the machine view
        if (IsFeatureProperlyLoaded())
        {
            // Initialisation is deferred until the machine view is initialised, and it runs only
            // if every check passed.
            MachineView.SubscribeToInit(() => { InitOnce(MachineView.Machine.Config.RacingConfigs); });
        }
        else
        {
            // A missing component or config disables the whole machine view, so InitOnce is never
            // registered.
            MachineView.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// This runs on machine view init. It builds the mini-map markers for the current stage, hooks
    /// the bet and lobby events, and hides the toasters and contender particles.
    /// </summary>
    private void InitOnce(List<RacingConfig> featureConfigs)
    {
        SmallMiniMapRewardIndicators = new List<GameObject>();
        MediumMiniMapRewardsIndicators = new List<GameObject>();
        ContenderPositionsX = new List<float>();

        // Calculate the goal progress icon start x position
        GoalProgressIconPositionX = GoalProgressIcon.transform.localPosition.x;
        // Calculate the distance in pixels between the start to end goal progress icon positions
        StartToEndDistanceX = Math.Abs(GoalProgressIconPositionX - GoalEndTransform.localPosition.x);

        // Create small and medium checkpoints on the mini map
        InitMiniMapCheckpoints(featureConfigs[MachineFeature.CurrentStage]);

        // Bet change action registration
        MachineView.Root.PreBetAction += OnBetChange;

        // Action registration for stopping the race on going out of the feature
        UI.PreGotoLobbyAction += OnGotoLobby;
    
        // The toasters stay hidden until ShowToaster activates them.
        InTheLeadToaster.SetActive(false);
        BigWinBoostToaster.SetActive(false);
        InstructionsToaster.SetActive(false);

        foreach (GameObject contender in Contenders)
        {
            var contenderVfx = contender.GetComponentInChildren<ParticleSystem>();
            EnableDisableContenderVFX(contenderVfx, false);
        }
    }

    /// <summary>
    /// We should log sufficient warnings if anything is wrong with our components, so the end user is aware
    /// of any missing child components on the feature
    /// </summary>
    private bool IsFeatureProperlyLoaded()
    {
        // Basic setup
        if (MachineView == null)
        {
            Debug.LogWarning("Failed to initialize Racing FeatureView because the SimpleMachineView " +
                             "could not be found");
            return false;
        }
        // FeatureSetup
        if (FeatureDialogViewScript == null)
        {
            Debug.LogWarning("Failed to find RacingFeatureDialogView script. It should be attached to the " +
                             "'Dialogs' game object in the RacingFeatureView.");
            return false;
        }
        if (ScrollingBackgroundViewScript == null)
        {
            Debug.LogWarning("Failed to find ScrollingBackgroundView script.");
            return false;
        }

        // The config list is checked only for null, so an empty list passes.
        var featureConfig = MachineView.Machine.Config.RacingConfigs;
        if (featureConfig == null)
        {
            // everything should fail if the config in the ConfigTable was unable to load.
            Debug.LogWarning("Missing feature tab in the Racing for: " + MachineView.Machine.Config.Name);
            return false;
        }
        if (MachineFeature == null)
        {
            Debug.LogWarning("RacingFeature does not exist in the engine?!");
            return false;
        }

        return true;
    }
    
    // Start race after user clicked complete (used by RacingFeatureDialogView).
    public void StartRace()
    {
        // RaceStarted is set before InitContenderAnimations because the contender coroutines exit
        // as soon as the flag is false.
        UpdateRaceStatus(true);

        // Initialize scroll and starts scrolling
        ScrollingBackgroundViewScript.InitSeamlessBackground(FeatureView.transform);

        InitContenderAnimations();
        InitDynamicContentAnimations();

        // The instructions use their own hold time instead of ToasterShowTime.
        ShowToaster(InstructionsToaster, InstructionToasterShowTime);
    }

    /// <summary>
    /// Races the contenders towards the finish line. Displays races and checks if player reached any rewards.
    /// </summary>
    public void UpdateProgressView()
    {
        // This must run first because it refills ContenderPositionsX. FlyRewardIn and
        // ShowPassedFinishLine read that list with Max(), and Max() throws on an empty list.
        UpdateContenderView();

        // Updates goal progress indicator position
        UpdateMiniMapGoalIconProgress(MachineFeature.Progress);

        // We should show the Big Win Boost Toaster. Note we won't increment the winnings in it until after
        // we've shown the toaster
        if (BigWinBoost())
        {
            // The reward display is deferred by ToasterShowTime, so the reward animations start as
            // the Big Win toaster zooms out.
            var sequence = new Sequence();
            // Wait for toaster to zoom down
            sequence.AppendInterval(ToasterShowTime);
            sequence.AppendCallback(() =>
            {
                // After the toaster has zoomed down, we update the rewards like normal
                UpdateRewardDisplay();
            });
            sequence.Play();
        }
        // Otherwise we update the rewards immediately
        else
        {
            // Update positions of 2 rewards
            UpdateRewardDisplay();
        }

        // If Goal Marker reached end - stop the race
        if (MachineFeature.GoalReached)
        {
            // The race is completed in this update even when the reward display is deferred.
            CompleteRace();
        }
        
        // The move sound plays on every progress update, whether or not a reward was reached.
        SlotsAudioManager.Instance.Play(ContenderMoveSound, 1f);
    }

    // Callback for RacingFeatureDialogView on a contender hilighted.
    // Displays contender which user picked in the bottom corner.
    public void HandleContenderSelected(int selectedContender)
    {
        var goalProgressIcon = GoalProgressIcon.GetComponentInChildren<tk2dSprite>();
        // ContenderColors is indexed like Contenders, so the two lists must line up.
        goalProgressIcon.color = ContenderColors[selectedContender];
        SelectedContender = selectedContender;
    }

    // Resets race buttons on the feature initialisation
    public void ResetRaceGUI()
    {
        // Move the finish line out of the scene
        FinishLine.transform.localPosition = new Vector3(OUT_OF_SCREEN_RIGHT, FinishLine.transform.localPosition.y,
            FinishLine.transform.localPosition.z);
        
        ResetContenderPosition();
        ResetAwardPositions();
        // 1.0 restores full colour on all contenders.
        SetContendersColor(1.0f);
        ScrollingBackgroundViewScript.ResetScrollingBackgroundView();
    }

    /// <summary>
    /// Every contender's sprite gets the grey level sameRBGValue with full alpha, except the one at
    /// normalizeIndex, which stays white. An index of -1 exempts none. For example, 1.0 restores
    /// all contenders, while a darkness of 0.5 greys all but the selected one.
    /// </summary>
    private void SetContendersColor(float sameRBGValue, int normalizeIndex = -1)
    {
        for (int i = 0; i < Contenders.Count; i++)
        {
            var spriteRenderer = Contenders[i].GetComponentInChildren<tk2dSprite>(true);
            if (normalizeIndex >= 0 && normalizeIndex == i)
            {
                spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
            else
            {
                spriteRenderer.color = new Color(sameRBGValue, sameRBGValue, sameRBGValue, 1.0f);
            }
        }
    }

    /// <summary>
    /// This reads the racing display mechanic of the last spin, and without one nothing is shown.
    /// For each reward, a loss fades it and blinks the leader. Otherwise a fly-in and a win can
    /// both run in one update, with the fly-in first.
    /// </summary>
    private void UpdateRewardDisplay()
    {
        var displayMechanic = (RacingDisplayMechanic)MachineView.LastSpinResult.Spin.Result.DisplayMechanics
            .FirstOrDefault(m => m is RacingDisplayMechanic);
        if (displayMechanic != null)
        {
            if (displayMechanic.ShowMediumRewardAnimationLoss)
            {
                RewardFadeAway(MediumReward);
                BlinkLeadingContender();
            }
            else
            {
                if (displayMechanic.ShowPreMediumRewardAnimation)
                {
                    FlyRewardIn(MediumReward);
                }

                if (displayMechanic.ShowMediumRewardAnimation)
                {
                    FlyRewardWin(MediumReward);
                    // The same RewardAmount is shown whichever reward was won.
                    ShowInTheLeadToaster(displayMechanic.RewardAmount);
                    BlinkLeadingContender(true);
                }
            }

            if (displayMechanic.ShowSmallRewardAnimationLoss)
            {
                RewardFadeAway(SmallReward); 
                BlinkLeadingContender();
            }
            else
            {
                if (displayMechanic.ShowPreSmallRewardAnimation)
                {
                    FlyRewardIn(SmallReward);
                }

                if (displayMechanic.ShowSmallRewardAnimation)
                {
                    FlyRewardWin(SmallReward);
                    ShowInTheLeadToaster(displayMechanic.RewardAmount);
                    BlinkLeadingContender(true);
                }
            }
        }
    }

    /// <summary>
    /// This blinks the leading contender, or the player's pick on a win, by toggling it inactive
    /// and active.
    /// </summary>
    private void BlinkLeadingContender(bool isPlayerWin = false)
    {
        // The leader is the view furthest right. Ties go to the earlier entry in Contenders,
        // because LINQ ordering is stable.
        GameObject leadContenderView =
            (from contender in Contenders orderby contender.transform.localPosition.x descending select contender)
            .FirstOrDefault();
        
        // Assuming contenders are disabled, otherwise accidental blinks happen
        int leadContenderIndex = Contenders.IndexOf(leadContenderView);
        int contenderToBlink = leadContenderIndex;
        if (isPlayerWin)
        {
            // On a player win, the player's pick blinks instead of the leader.
            contenderToBlink = SelectedContender;
        }

        var sequence = new Sequence();
        // ContenderNumberOfBlinks is a float, so a fractional value rounds up; for example, 2.5
        // gives 3 blinks. Each blink takes 2 × ContenderCollectRewardBlinkSpeed and ends with the
        // contender visible.
        for (int i = 0; i < ContenderNumberOfBlinks; i++)
        {
            sequence.AppendCallback(() =>
            {
                Contenders[contenderToBlink].SetActive(false);
            });
            sequence.AppendInterval(ContenderCollectRewardBlinkSpeed);
            sequence.AppendCallback(() =>
            {
                Contenders[contenderToBlink].SetActive(true);
            });
            sequence.AppendInterval(ContenderCollectRewardBlinkSpeed);
        }
        sequence.Play();
    }
    
    // Displays Big Win Boost toaster if we earned a big amount
    private bool BigWinBoost()
    {
        var creditsWon = MachineView.LastSpinResult.Spin.GetCreditsAwarded();
        var betAmount = (double)MachineView.LastSpinResult.Spin.BetAmount;

        // This is the win-to-bet multiple as a double; for example, 500 credits on a bet of 25
        // gives 20. With a zero bet, a positive win gives infinity and shows the toaster, while a
        // zero win gives NaN and does not.
        var ratio = creditsWon/betAmount;

        // Enable Big Win Boost if big enough win
        if (ratio >= MachineView.Machine.Config.BigWinThreshold)
        {
            // This check has a side effect: it shows the toaster before returning true.
            ShowToaster(BigWinBoostToaster);
            return true;
        }
        return false;
    }
    
    // Zoom in/out animation for a toaster
    private void ShowToaster(GameObject toaster, float customTime = 0)
    {
        var sequence = new Sequence();
        sequence.AppendCallback(() =>
        {
            toaster.SetActive(true);
            UI.ZoomScaleFrom(toaster, 0, ToasterZoomTime);
        });
        // Zero means "use ToasterShowTime", so an explicit zero hold time can't be requested.
        if (customTime != 0)
        {
            sequence.AppendInterval(customTime);
        }
        else
        {
            sequence.AppendInterval(ToasterShowTime);
        }
        sequence.AppendCallback(() =>
        {
            UI.ZoomScaleTo(toaster, 0, ToasterZoomTime, false);
        });
        sequence.Play();
    }

    // Shows the in the lead toaster and increments its reward amount
    private void ShowInTheLeadToaster(double rewardAmount)
    {
        ShowToaster(InTheLeadToaster);
        // ShowToaster only activates the toaster inside its sequence callback. Activating it here
        // lets GetComponentInChildren, which skips inactive objects, find the CreditAmountTarget
        // right away.
        InTheLeadToaster.SetActive(true);

        var creditAmountTarget = InTheLeadToaster.GetComponentInChildren<CreditAmountTarget>();
        creditAmountTarget.Increment(rewardAmount, false, 1f);
    }

    // Displays finish line and calls StopRace()
    private void CompleteRace()
    {
        // Move finish line to the screen
        ShowPassedFinishLine();

        // Stop scrolling Sun/Cloud image and Track
        StopRace();
    }

    // Stops Race
    private void StopRace()
    {
        // Disable the UI buttons
        MachineView.Root.EnableDisableUIButtons(false);
        UpdateRaceStatus(false);
        // This stops the looping scroll so it no longer drives the container while the container
        // is tweened back to the left limit.
        DynamicContentScrollSequence.Clear();
        HOTween.To(DynamicContentContainer.transform, 
            1.0f,
            new TweenParms()
                .Prop("localPosition", new Vector3(DynamicContentScrollLeftLimit, 
                    DynamicContentContainer.transform.localPosition.y, DynamicContentContainer.transform.localPosition.z))
                .Ease(EaseType.Linear));
    }

    // Switch RaceStarted
    private void UpdateRaceStatus(bool raceStart)
    {
        RaceStarted = raceStart;
        // The background scrolls only while the race is marked as started.
        ScrollingBackgroundViewScript.IsEnabledScrolling = raceStart;
    }

    // Resets both reward positions before race started
    private void ResetAwardPositions()
    {
        SmallReward.transform.localPosition = new Vector3(OUT_OF_SCREEN_RIGHT, RewardPositionY,
            SmallReward.transform.localPosition.z);
        
        MediumReward.transform.localPosition = new Vector3(OUT_OF_SCREEN_RIGHT, RewardPositionY,
            SmallReward.transform.localPosition.z);
    }

    /// <summary>
    /// Moves finish line to the screen
    /// </summary>
    private void ShowPassedFinishLine()
    {
        float leaderPositionX = ContenderPositionsX.Max();
        float finishLinePositionX = leaderPositionX + FinishLineOffsetX;

        // The finish line is placed off-screen right first, so the tween always flies it in from
        // the right whatever its previous position.
        FinishLine.transform.localPosition = new Vector3(OUT_OF_SCREEN_RIGHT, FinishLine.transform.localPosition.y,
            FinishLine.transform.localPosition.z);

        HOTween.To(FinishLine.transform, RewardFlyInSpeed,
                new TweenParms()
                    .Prop("localPosition",
                        new Vector3(FinishLineOffsetX, FinishLine.transform.localPosition.y,
                            FinishLine.transform.localPosition.z))
                    .Ease(EaseType.EaseOutExpo));
    }

    /// <summary>
    /// Moves the given reward closer to the leading contender
    /// </summary>
    private void FlyRewardIn(GameObject reward)
    {
        // Update positions of 2 rewards
        float leaderPositionX = ContenderPositionsX.Max();
        
        // Any running tween on the reward is finished first, so it doesn't fight the new one and
        // localPosition holds its settled value.
        HOTween.Complete(reward.transform);
        
        // The first call after a win or loss flies the reward in from off-screen. Later calls only
        // nudge it closer as the leader advances.
        if (RewardAlreadyIn == false)
        {
            float rewardFlyInToPositionX = leaderPositionX + RewardStartShowPositionX;
            
            reward.transform.localPosition = new Vector3(OUT_OF_SCREEN_RIGHT, RewardPositionY,
                reward.transform.localPosition.z);
        
            HOTween.To(reward.transform, RewardFlyInSpeed,
                    new TweenParms()
                        .Prop("localPosition",
                            new Vector3(rewardFlyInToPositionX, reward.transform.localPosition.y,
                                reward.transform.localPosition.z))
                        .Ease(EaseType.Linear));

            RewardAlreadyIn = true;
        }
        else
        {
            float rewardPositionX = 0;
            
            // Decides too which reward we need to move closer to the contender
            if (reward == SmallReward)
            {
                // This gives the reward position in race distance units. For example, progress
                // 0.25 on a finish line of 200 puts it at 50.
                rewardPositionX = MachineFeature.SmallRewardProgress*
                                  MachineFeature.CurrentRacingConfig.FinishLineDistance;
            }
            else if (reward == MediumReward)
            {
                rewardPositionX = MachineFeature.MediumRewardProgress*
                                  MachineFeature.CurrentRacingConfig.FinishLineDistance;
            }

            // Find distance between contender and reward
            var leadingContender = MachineFeature.GetLeadingContender();
            float distanceBetweenRewardAndContender = rewardPositionX - leadingContender.CurrentDistance;
            float remainingDistanceBetweenRewardAndContenderAfterMove = distanceBetweenRewardAndContender -
                                                                        leadingContender.CurrentMoveAmount;
            // This is the share of the gap to the reward that is still left after this move. For
            // example, a gap of 50 and a move of 10 give 40/50 = 0.8, so the reward target becomes
            // 0.8 × RewardStartShowPositionX.
            float currentMoveProgress = (remainingDistanceBetweenRewardAndContenderAfterMove/
                                         distanceBetweenRewardAndContender);
            float flyOutMultiplier = RewardStartShowPositionX*currentMoveProgress;

            // The reward only ever moves left here. If it already sits at or left of the target,
            // it stays where it is.
            if (reward.transform.localPosition.x > flyOutMultiplier)
            {
                // If reward is too close to contender
                if (flyOutMultiplier < RewardToLeadingContenderOffsetX + leaderPositionX ||
                    currentMoveProgress <= 0)
                {
                    flyOutMultiplier = RewardToLeadingContenderOffsetX + leaderPositionX;
                }
                HOTween.To(reward.transform, ContenderMoveSpeed,
                    new TweenParms()
                        .Prop("localPosition",
                            new Vector3(flyOutMultiplier, reward.transform.localPosition.y,
                                reward.transform.localPosition.z))
                        .Ease(EaseType.Linear));
            }
        }
    }

    /// <summary>
    /// The reward scales down to 0 over REWARD_FADE_TIME, then is parked off-screen right.
    /// </summary>
    private void RewardFadeAway(GameObject reward)
    {
        var sequence = new Sequence();
        sequence.AppendCallback(() =>
        {
            UI.ZoomScaleTo(reward,  0, REWARD_FADE_TIME, true);
        });
        sequence.AppendInterval(REWARD_FADE_TIME);
        sequence.AppendCallback(() =>
        {
            // Move reward to the side where it can't be seen
            reward.transform.localPosition = new Vector3(OUT_OF_SCREEN_RIGHT, RewardPositionY,
                reward.transform.localPosition.z);
        });
        sequence.Play();

        // The flag is cleared at once, not after the fade, so a fly-in in a later update starts
        // fresh from off-screen.
        RewardAlreadyIn = false;
    }

    /// <summary>
    /// The reward flies to (0, 10) with the coin VFX placed at its start position. It is then
    /// parked off-screen and the VFX is hidden.
    /// </summary>
    private void FlyRewardWin(GameObject reward)
    {   
        VFX_Coin.SetActive(true);
        VFX_Coin.transform.localPosition = reward.transform.localPosition;
        
        // Any running fly-in or nudge tween is finished first, so the win flight starts from the
        // reward's settled position.
        HOTween.Complete(reward.transform);

        Sequence rewardWinFlySequence = new Sequence();
        rewardWinFlySequence.Append(HOTween.To(reward.transform, RewardFlyInSpeed,
            new TweenParms()
                .Prop("localPosition",
                    new Vector3(0, 10, reward.transform.localPosition.z))
                .Ease(EaseType.EaseInExpo)));
        rewardWinFlySequence.AppendCallback(() =>
        {
            // Move the reward out of the scene
            reward.transform.localPosition = new Vector3(OUT_OF_SCREEN_RIGHT, RewardPositionY,
                reward.transform.localPosition.z);
            VFX_Coin.SetActive(false);
        });
        rewardWinFlySequence.Play();

        // The flag is cleared right away, so the next fly-in starts from off-screen instead of
        // nudging.
        RewardAlreadyIn = false;
    }

    /// <summary>
    /// This rebuilds the small and medium mini-map markers for one stage's config.
    /// </summary>
    private void InitMiniMapCheckpoints(RacingConfig currentConfig)
    {
        var currentFinishLineDistance = currentConfig.FinishLineDistance;
        
        // Calculate how many rewards need to be placed on the mini map
        var smallRewardDistance = currentFinishLineDistance * currentConfig.SmallRewardFrequency;

        // Create small rewards on mini map
        SpawnMiniMapMarkers(SmallMiniMapRewardIndicators, SmallRewardMiniMapMarker, 
            currentFinishLineDistance, smallRewardDistance, 1.0f);

        // Create medium rewards on mini map
        var mediumRewardDistance = currentFinishLineDistance*currentConfig.MediumRewardFrequency;
        SpawnMiniMapMarkers(MediumMiniMapRewardsIndicators, MediumRewardMiniMapMarker, 
            currentFinishLineDistance, mediumRewardDistance, 0.5f);
    }

    private void SpawnMiniMapMarkers(List<GameObject> indicators, GameObject marker, 
        float currentFinishLineDistance, float distancePerReward,
        float zOffset)
    {
        // How many mini map marker should we create
        int numberOfRewards = (int) (currentFinishLineDistance/distancePerReward);

        // 2nd progress marker is a bit too low -> fix it with offset
        float goalProgressIconYFix = GoalProgressIcon.transform.localPosition.z + zOffset;

        // Convert distancePerReward to distance on the mini map in pixels
        float distancePerReWardMiniMap = StartToEndDistanceX*distancePerReward/currentFinishLineDistance;

        // Destroy old rewards
        foreach (GameObject i in indicators)
        {
            // Previous markers are destroyed so that running this again doesn't stack duplicates.
            Destroy(i);
        }
        indicators.Clear();

        // Create mini map markers based on the calculated number of rewards
        for (int i = 0; i < numberOfRewards; i++)
        {
            var markerInstance = Util.InstantiateOnParent(marker, MiniMapContainer.transform);

            // Move progress markers to the correct positions
            var markerLocalPosition = markerInstance.transform.localPosition;
            // Marker i sits (i + 1) spacings from the start, so no marker sits on the start. When
            // the distance divides evenly, the last marker lands on the end; for example, 300
            // pixels and 4 markers give 75, 150, 225 and 300.
            markerInstance.transform.localPosition = new Vector3(GoalStartTransform.localPosition.x + distancePerReWardMiniMap + distancePerReWardMiniMap * i,
                markerLocalPosition.y, goalProgressIconYFix);
            
            // Save for future removal
            indicators.Add(markerInstance);
        }
    }

    //=========================================================================
    // Start :: Goal Marker events (confirm dialog) to reset race for a user
    //=========================================================================

    // Processes a Change Bet event
    private void OnBetChange(Action action)
    {
        // During a race, the bet change is handed to the dialog instead of running now, and
        // confirming also resets the race.
        if (RaceStarted)
        {
            var dialog = UI.ShowGenericDialog("Restart Race?",
                "Changing your bet mid-race will end the race early. Do you want to reset the race?", action, true,
                true);
            dialog.ActionButton.OnClick += RaceResetByUser;
        }
        else
        {
            // Outside a race, the bet change goes through at once.
            action.Invoke();
        }
    }

    // Resets race if a user clicked ok on the confirmation dialog
    private void RaceResetByUser()
    {
        // Stops race
        StopRace();

        // Resets GUI elements to the default position
        ResetRaceGUI();

        // Resets the feature dialogs
        FeatureDialogViewScript.ResetDialogs();

        // Resets engine data to initial values
        MachineFeature.InitRace(0);

        // This redraws the contenders, mini-map and rewards from the engine's reset state.
        UpdateProgressView();
    }
    
    // Processes a Go-to-Lobby event
    private void OnGotoLobby(Action action)
    {
        if (RaceStarted)
        {
            var dialog = UI.ShowGenericDialog("Quit Race?",
                "You are in a middle of a race! All progress will be lost.  Are you sure you want to quit?", action, true, true);
            // Confirming the quit also drops this handler.
            dialog.ActionButton.OnClick += LobbyActionReset;
        }
        else
        {
            // The handler is unsubscribed before leaving, so it isn't left registered on the UI.
            LobbyActionReset();
            action.Invoke();
        }
    }

    // Removes the go-to-lobby action registration
    private void LobbyActionReset()
    {
        UI.PreGotoLobbyAction -= OnGotoLobby;
    }
    
    //=========================================================================
    // End :: Goal Marker events
    //=========================================================================
    
    //=========================================================================
    // Start :: Coroutines For Animations
    //  
    // Animating background track and contender animation were rewritten as a Seamless background animation with the help
    // of two Sequences initiated through HOTween plugin
    //=========================================================================

    // Presents illusion of movement by constantly moving background sprites and stopping at part of the track, where the player reward was
    private void InitDynamicContentAnimations()
    {
        // Any previous scroll is killed so that a second StartRace doesn't run two loops on the
        // same container.
        if (DynamicContentScrollSequence != null)
        {
            DynamicContentScrollSequence.Kill();
        }
        DynamicContentScrollSequence = new Sequence();
        DynamicContentScrollSequence.AppendCallback(() =>
        {
            // The background direction flag flips at the start of each leg to match the
            // container's movement.
            ScrollingBackgroundViewScript.IsScrollingBackwards = false;
        });
        DynamicContentScrollSequence.Append(HOTween.To(DynamicContentContainer.transform, DynamicContainerScrollTime,
            new TweenParms()
                .Prop("localPosition",
                    new Vector3(DynamicContentScrollRightLimit, DynamicContentContainer.transform.localPosition.y,
                        DynamicContentContainer.transform.localPosition.z))
                .Ease(EaseType.Linear)));
        DynamicContentScrollSequence.AppendCallback(() =>
        {
            ScrollingBackgroundViewScript.IsScrollingBackwards = true;
        });
        DynamicContentScrollSequence.Append(HOTween.To(DynamicContentContainer.transform, DynamicContainerScrollTimeBack,
            new TweenParms()
                .Prop("localPosition",
                    new Vector3(DynamicContentScrollLeftLimit, DynamicContentContainer.transform.localPosition.y,
                        DynamicContentContainer.transform.localPosition.z))
                .Ease(EaseType.Linear)));
        DynamicContentScrollSequence.Play();
        // -1 repeats the right-and-back cycle until StopRace clears it.
        DynamicContentScrollSequence.loops = -1;
    }

    /// <summary>
    /// This starts one sprite-swap coroutine per contender and turns on its particles. The
    /// coroutines end on their own once RaceStarted is false.
    /// </summary>
    private void InitContenderAnimations()
    {

        foreach (GameObject contenderView in Contenders)
        {
            StartCoroutine(StartAnimateContender(contenderView));

            var contenderVfx = contenderView.GetComponentInChildren<ParticleSystem>();
            EnableDisableContenderVFX(contenderVfx, true);
        }
    }

    // Animates contender by changing their sprite to animation state after some time
    public IEnumerator StartAnimateContender(GameObject contenderView)
    {
        var contenderSprite = contenderView.GetComponent<tk2dSprite>();
        string originalSprite = contenderSprite.CurrentSprite.name;

        // The loop runs until the race stops or FeatureView is destroyed. Each half of the cycle
        // waits a random time between the min and max seconds.
        while (FeatureView != null && RaceStarted)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(ContenderAnimationRotationMinSpeed, ContenderAnimationRotationMaxSpeed));

            // Change sprite to animation state
            contenderSprite.SetSprite(originalSprite + SECONDARY_CONTENDER_ANIMATION_NAME_EXTENSION);
            // Every contender's coroutine recolours all contenders, always keeping the selected
            // one at full colour.
            SetContendersColor(ContenderDarkness, SelectedContender);

            yield return new WaitForSeconds(UnityEngine.Random.Range(ContenderAnimationRotationMinSpeed, ContenderAnimationRotationMaxSpeed));
            
            contenderSprite.SetSprite(originalSprite);
            SetContendersColor(ContenderDarkness, SelectedContender);
        }
    }

    // Moves goal progress icon to a new location
    private void UpdateMiniMapGoalIconProgress(float progress)
    {
        // Relative position of current contender from 0 to 1 based on current distance/finish line distance
        GoalProgressIcon.transform.localPosition = new Vector3(
            GoalProgressIconPositionX + (progress * StartToEndDistanceX),
            GoalProgressIcon.transform.localPosition.y,
            GoalProgressIcon.transform.localPosition.z);
    }

    // Moves contender view towards the finish line
    private void UpdateContenderView()
    {
        // The list is rebuilt on every update, so index i matches the engine's contender i.
        ContenderPositionsX.Clear();

        for (int i = 0; i < MachineFeature.RacingContenders.Count; i++)
        {
            // Start animation to move contender
            HOTween.Complete(Contenders[i].transform);
            // Screen x = DistancePerMoveUnit × DistanceAdvantage; for example, 12 × 3 = 36. Index
            // i assumes Contenders lines up with the engine's contenders and has at least as many
            // entries.
            ContenderPositionsX.Add(DistancePerMoveUnit * MachineFeature.RacingContenders[i].DistanceAdvantage);
            HOTween.To(Contenders[i].transform, ContenderMoveSpeed,
                new TweenParms()
                    .Prop("localPosition",
                        new Vector3(ContenderPositionsX[i], Contenders[i].transform.localPosition.y,
                            Contenders[i].transform.localPosition.z))
                    .Ease(EaseType.EaseOutExpo));
        }
    }

    /// <summary>
    /// Every contender is tweened back to x 0 and has its particles turned off.
    /// </summary>
    private void ResetContenderPosition()
    {
        ContenderPositionsX.Clear();
        
        for (int i = 0; i < Contenders.Count; i++)
        {
            // Start animation to move contender
            HOTween.Complete(Contenders[i].transform);
            // ContenderPositionsX is kept filled with zeros, so Max() still has values after a
            // reset.
            ContenderPositionsX.Add(0);
            HOTween.To(Contenders[i].transform, ContenderMoveSpeed,
                new TweenParms()
                    .Prop("localPosition",
                        new Vector3(ContenderPositionsX[i], Contenders[i].transform.localPosition.y,
                            Contenders[i].transform.localPosition.z))
                    .Ease(EaseType.EaseOutExpo));

            var contenderVfx = Contenders[i].GetComponentInChildren<ParticleSystem>();
            EnableDisableContenderVFX(contenderVfx, false);
        }
    }

    /// <summary>
    /// Contenders without a ParticleSystem child are skipped.
    /// </summary>
    private void EnableDisableContenderVFX(ParticleSystem particle, bool enable)
    {
        if (particle != null)
        {
            particle.enableEmission = enable;
        }
    }
    //=========================================================================
    // End :: Coroutines For Animations
    //=========================================================================

    private void OnDestroy()
    {
        // Removing a delegate that is no longer registered does nothing, so calling
        // LobbyActionReset here is fine even after a lobby exit.
        MachineView.Root.PreBetAction -= OnBetChange;
        LobbyActionReset();
    }
}
