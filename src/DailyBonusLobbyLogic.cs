/*
 * Drives the lobby's timed bonus button. A coroutine counts down until the user's bonus interval
 * has passed since their last collection, then switches the button to its collectable look. A
 * click collects the bonus, saves, restarts the countdown and plays the rewards. The click handler
 * and the coroutine share the user's LastCollection and DailyBonusMinuteDuration. The coroutine
 * also owns the looping bounce tween held in CollectionButtonLoop, and kills it before each new
 * countdown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;

public class DailyBonusLobbyLogic : MonoBehaviour
{
    public DooberEmitter CoinEmitter;
    public tk2dUIItem CollectButton;
    public tk2dUIItem WatchButton;
    public FlyupText FlyupTextPrefab;
    public GameObject BonusButton;
    public tk2dTextMesh NextBonusInText;
    public tk2dTextMesh CollectText;
    public tk2dTextMesh BonusText;

    /// <summary>
    /// When true, availability is shown by toggling BonusButton; when false, by swapping the
    /// collect button's sprite and bouncing it.
    /// </summary>
    public bool VideoUI = false;
    
    private UILogic UI { get; set; }
    private Sequence CollectionButtonLoop { get; set; }

    void Start()
    {
        UI = FindObjectOfType<UILogic>();
        CollectButton.OnClick += CollectButton_OnClick;
    }

    void OnEnable()
    {
        StartCoroutine(BuildCollectionTimer());
    }

    void OnDestroy()
    {
        CollectButton.OnClick -= CollectButton_OnClick;
    }

    void CollectButton_OnClick()
    {
        var user = UserManager.Instance.User;

        // Clicks during the countdown fall through and do nothing; the coroutine uses the opposite
        // comparison to decide when to stop waiting.
        if ((DateTime.Now - user.LastCollection) > TimeSpan.FromMinutes(user.DailyBonusMinuteDuration))
        {
            var collectedResource = user.CollectBonus();

            UserManager.Instance.Save(true);

            // Restarting the coroutine puts the button back into its countdown state and stops any
            // running bounce loop.
            StartCoroutine(BuildCollectionTimer());

            if (collectedResource != null)
            {
                SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/CreditsRollUp"));

                StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "dailyBonus", collectedResource.Count);

                StatsManager.Instance.LogEvent(
                    "collectDailyBonus",
                    new Dictionary<string, object>
                    {
                        { "playerLevel", user.Level.LevelNum.ToString() },
                        { "credits", collectedResource.Count.ToString() }
                    },
                    false, 0L, true
                );

                if (CoinEmitter != null)
                {
                    CoinEmitter.Emit(60, 3, Rect.MinMaxRect(-50, 100, 50, 40));
                }

                // The buff is taken out so the two flyups split the total: a collected count of
                // 1200 with a buff of 200 shows "+1000 Credits".
                var originalCreditResource = collectedResource.Count - user.DailyBonusCreditBuff;
                var flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;

                if (flyup != null)
                {
                    flyup.Fire("+" + (originalCreditResource) + " Credits", new Vector3(240.0954f, -164.8704f, 412f));
                }

                var vipConfig = PlatformConstants.GetConfig<VIPConfig>();
                int vipTierIndex = user.CalculateVIPTier(vipConfig.Tiers);
                VIPTier vipTier = vipConfig.Tiers[vipTierIndex];

                // The VIP extra is computed on the unbuffed amount: with 1000 and a
                // DailyBonusPercent of 0.1 it is 100. It is added straight to Credits and saved
                // again. Math.Round rounds midpoints to the even neighbour.
                var extraResource = System.Math.Round(originalCreditResource * vipTier.DailyBonusPercent);

                user.Credits += extraResource;

                UserManager.Instance.Save(true);

                // Continuing the example, 200 + 100 shows "+300 Bonus"; no bonus flyup appears
                // when both parts are zero.
                var allCredits = user.DailyBonusCreditBuff + extraResource;

                if (allCredits > 0)
                {
                    var bonusFlyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;

                    bonusFlyup.Fire("+" + (allCredits) + " Bonus", new Vector3(240.0954f, -140f, 412f));
                }

                // Subtracts the collected count from the current balance, which already includes
                // the VIP extra, and compares the result against the level's low-balance
                // threshold.
                if (user.Credits - collectedResource.Count < user.Level.LowBalanceThreshold0)
                {
                    user.GrantWinPoints(user.Level.WinPointsOnCollect);
                }

                IncentiveManager.Instance.FlushAndCreateDailyBonusIncentive();
                ChallengeManager.Instance.OnCollectHourly();

                if (UI != null && UI.CurrentSlotMachineUI != null)
                {
                    UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false);
                }
            }
        }
    }

    IEnumerator BuildCollectionTimer()
    {
        if(VideoUI)
        {
            if (BonusButton != null)
            {
                BonusButton.gameObject.SetActive(false);
            }
        }
        else
        {
            CollectButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_gray");
        }

        NextBonusInText.gameObject.SetActive(true);
        CollectText.gameObject.SetActive(false);
        BonusText.gameObject.SetActive(false);

        // The bounce tween moves the button relative to where it is, so after killing it the scale
        // and local position are reset to fixed values to undo any offset left mid-animation.
        if (CollectionButtonLoop != null)
        {
            CollectionButtonLoop.Kill();
            CollectionButtonLoop = null;

            CollectButton.transform.localScale = Vector3.one;
            CollectButton.transform.localPosition = new Vector3(5.443512f, -6.63501f, 0);
        }

        var user = UserManager.Instance.User;

        // Polls once a second and recomputes the remaining time from the clock on each pass, so
        // the display does not drift from the real elapsed time.
        while ((DateTime.Now - user.LastCollection) < TimeSpan.FromMinutes(user.DailyBonusMinuteDuration))
        {
            var remaining = TimeSpan.FromMinutes(user.DailyBonusMinuteDuration) - (DateTime.Now - user.LastCollection);

            WatchButton.gameObject.SetActive(false);
            CollectButton.gameObject.SetActive(true);

            // Only format arguments 1 and 2 are used, giving minutes and seconds: 4 minutes 7
            // seconds left shows "04:07".
            CollectButton.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
            CollectButton.GetComponentInChildren<tk2dTextMesh>().Commit();

            yield return new WaitForSeconds(1);
        }

        WatchButton.gameObject.SetActive(false);
        CollectButton.gameObject.SetActive(true);

        if(VideoUI)
        {
            if (BonusButton != null)
            {
                BonusButton.gameObject.SetActive(true);
            }
        }
        else
        {
            CollectButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_green");

            // Loops(-1) repeats forever. Each cycle rises 15 units in 0.3 s, drops 15 back with an
            // elastic ease in 0.5 s, then waits 1 s, so it ends where it started.
            CollectionButtonLoop = new Sequence(new SequenceParms().Loops(-1));

            CollectionButtonLoop.Append(HOTween.To(CollectButton.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 15, 0), true).Ease(EaseType.EaseInOutSine)));
            CollectionButtonLoop.Append(HOTween.To(CollectButton.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, -15, 0), true).Ease(EaseType.EaseOutElastic)));
            CollectionButtonLoop.AppendInterval(1);
            CollectionButtonLoop.Play();
        }

        // Clears the countdown text and swaps the labels to the collect state.
        CollectButton.GetComponentInChildren<tk2dTextMesh>().text = string.Empty;
        CollectButton.GetComponentInChildren<tk2dTextMesh>().Commit();

        NextBonusInText.gameObject.SetActive(false);
        CollectText.gameObject.SetActive(true);
        BonusText.gameObject.SetActive(true);
        yield return null;
    }
}
