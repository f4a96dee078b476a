/*
 * Second level-up popup layout, which also adds an optional VIP points block and a delayed VIP
 * toaster. Init must run before Open: Init picks the reward type, sets the text and sets
 * ShowingVIP, and Open reads ShowingVIP to decide whether to schedule the toaster. Both closing
 * paths go through OnClose(bool). It cancels the scheduled toaster or dismisses a toaster already
 * shown, then shrinks the dialog away or closes it at once. CloseButton shares the OK handler, so
 * it also raises OnComplete and fires the ad hook.
 */
using System;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Assets.SlotMachineLogic;

public class LevelUpV2Dialog : DialogView
{
    public tk2dSprite LevelImage;
    public tk2dTextMesh LevelText;

    public tk2dUIItem OKButton;
    public tk2dUIItem GotoMachineButton;
    public tk2dUIItem CloseButton;

    public tk2dSprite FlairTL, FlairTR, FlairBL, FlairBR;

    public GameObject RewardObject;
    public tk2dSprite RewardImage;
    public tk2dTextMesh RewardTitle, RewardText;
    public tk2dTextMesh RewardTextMiddle;

    public GameObject VIPRewardObject;
    public tk2dTextMesh VIPRewardText;

    /// <summary>
    /// VIPToaster holds the toaster this dialog opened and VIPToasterTween holds the timer that
    /// opens it, so OnClose can undo either one.
    /// </summary>
    private ToasterConfig VIPToaster;
    private Tweener VIPToasterTween;
    private bool ShowingVIP;

    private void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
        GotoMachineButton.OnClick += GotoMachineButton_OnClick;
        // The close button uses the OK handler, so both buttons behave the same.
        CloseButton.OnClick += OKButton_OnClick;
    }

    public event EventHandler OnComplete, OnGotoMap;

    public override void Open()
    {
        base.Open();

        // Each flair piece starts from a fixed offset and slides back to its scene position over
        // 0.35s after a 0.5s delay.
        HOTween.From(this.FlairTL.transform, 0.35f, new TweenParms().Prop("localPosition", new Vector3(-70f, 75f, 0f)).Delay(0.5f));
        HOTween.From(this.FlairTR.transform, 0.35f, new TweenParms().Prop("localPosition", new Vector3(70f, 75f, 0f)).Delay(0.5f));
        HOTween.From(this.FlairBL.transform, 0.35f, new TweenParms().Prop("localPosition", new Vector3(-112f, 75f, -1f)).Delay(0.5f));
        HOTween.From(this.FlairBR.transform, 0.35f, new TweenParms().Prop("localPosition", new Vector3(112f, 75f, -1f)).Delay(0.5f));

        // The level badge grows from zero after 0.5s with an overshoot, while the whole dialog
        // grows from 0.3 scale.
        HOTween.From(this.LevelImage.transform, 0.75f, new TweenParms().Prop("localScale", new Vector3(0f,0f,0f)).Delay(0.5f).Ease(EaseType.EaseOutBack));
        HOTween.From(this.transform, 0.75f, new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f)).Ease(EaseType.EaseOutBack));

        var levelUpClip = Resources.Load<AudioClip>("Audio/LevelUp");
        // The sound plays only if the clip resource loads. The clip's own length is passed so the
        // full clip plays.
        if (levelUpClip != null)
        {
            SlotsAudioManager.Instance.Play(levelUpClip, 1f, 0f, levelUpClip.length);
        }

        if (this.ShowingVIP)
        {
            // The tween moves the OK button by only 0.000001 units, so the motion can't be seen.
            // It works as a 1.4s timer whose OnComplete opens the VIP toaster. Because the tweener
            // is stored, OnClose can kill it and stop the toaster appearing after the dialog is
            // gone.
            VIPToasterTween = HOTween.From(this.OKButton.transform, 1.4f, new TweenParms().Prop("localPosition", this.OKButton.transform.localPosition + new Vector3(0.000001f,0f,0f)).OnComplete(() =>
            {
                var ui = (UILogic)FindObjectOfType(typeof(UILogic));
                // IgnoreDuration is set on the toaster config, and OnClose dismisses the toaster
                // through the toaster stored here.
                this.VIPToaster = ui.ShowVIPToaster(new ToasterConfig
                {
                    IgnoreDuration = true
                });
            }));   
        }
    }

    public event Action OnGotoNewMachine;

    private void GotoMachineButton_OnClick()
    {
        // The dialog closes without animation here, so it is gone before OnGotoNewMachine runs.
        // This path raises no OnComplete and fires no ad hook.
        this.OnClose(false);

        if (OnGotoNewMachine != null)
        {
            OnGotoNewMachine();
        }
    }

    private void OKButton_OnClick()
    {
        AdManager.Instance.TriggerAdHook("after_level_up");

        if (OnComplete != null)
        {
            OnComplete(this, System.EventArgs.Empty);
        }

        this.OnClose();
    }

    /// <summary>
    /// The UILogic is looked up with FindObjectOfType on every call. It is used only when a toaster
    /// has to be dismissed.
    /// </summary>
    public void OnClose(bool animate = true)
    {
        var ui = (UILogic)FindObjectOfType(typeof(UILogic));

        // The timer is killed first, so a toaster that hasn't appeared yet never does.
        if (VIPToasterTween != null)
        {
            VIPToasterTween.Kill();
        }

        if (this.VIPToaster != null)
        {
            ui.Toaster.DismissToaster(this.VIPToaster);
        }

        if (animate)
        {
            // The animated path shrinks the dialog to zero over 0.25s and calls Close only when
            // that tween completes.
            HOTween.To(this.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(0f, 0f, 0f)).OnComplete(() =>
            {
                this.Close();
            }));
        }
        else
        {
            this.Close();
        }
    }

    public void Init(Engine.Level newLevel, bool hasNewBet, double newBet)
    {
        // GotoMachine and Close start hidden on every Init, and only a NewMachine level with a
        // lobby machine shows them.
        GotoMachineButton.gameObject.SetActive(false);
        CloseButton.gameObject.SetActive(false);

        string type = newLevel.DialogType;

        // Check to see if the machine unlocked is ComingSoon type
        if (newLevel.DialogType == "NewMachine")
        {
            var machineFound = ConfigManager.Instance.LobbyLayout.Find(m => m.Level == newLevel.LevelNum);
            if (machineFound == null || machineFound.Name == "ComingSoon" || UserManager.Instance.GetExperiment("NoNewMachineButton") == 1)
            {
                type = "Credits";
            }
        }
        else if (newLevel.DialogType == "Bet")
        {
            if (!hasNewBet)
            {
                type = "Credits";
            }
        }

        //Previous Level
        var previousLevel = Engine.GameConfig.Instance.Levels.Find(l => l.LevelNum == newLevel.LevelNum - 1);

        switch (type)
        {
            case "Credits":
                this.RewardImage.SetSprite("Icon-Credits");
                this.RewardTextMiddle.text = "+" + newLevel.CreditGrant.ToString("n0") + " Credits";
                this.RewardTitle.text = string.Empty;
                this.RewardText.text = string.Empty;
                break;
            case "Bet":
                this.RewardImage.SetSprite("Icon-More-Credits");
                // newBet is shown with digit grouping and no decimals.
                this.RewardTextMiddle.text = "Max Bet increased to " + newBet.ToString("n0") + "!";
                this.RewardTitle.text = string.Empty;
                this.RewardText.text = string.Empty;
                break;
            case "XP":
                var previousMultiplier = previousLevel.ExpSpinMultiplier;
                var currentMultiplier = newLevel.ExpSpinMultiplier;

                //% more diamonds
                var moreX = System.Math.Floor(((currentMultiplier / previousMultiplier) - 1) * 100);

                this.RewardImage.SetSprite("Icon-More-Gems");
                this.RewardTextMiddle.text = "Bets yield " + moreX + "% more Diamonds!";
                this.RewardTitle.text = string.Empty;
                this.RewardText.text = string.Empty;
                break;
            case "DailyBonus":
                this.RewardImage.SetSprite("Icon-Bigger-Bonus");
                this.RewardTextMiddle.text = "Daily Bonus increased to " + newLevel.DailyBonus.ToString("n0") + " Credits";
                this.RewardTitle.text = string.Empty;
                this.RewardText.text = string.Empty;
                break;
            case "NewMachine":
                var machineFound = ConfigManager.Instance.LobbyLayout.Find(m => m.Level == newLevel.LevelNum);
                this.RewardImage.SetSprite("Icon-New-Machine");
                this.RewardTextMiddle.text = "New machine unlocked!";
                this.RewardTitle.text = string.Empty;
                this.RewardText.text = string.Empty;

                // When a lobby machine exists, OK is hidden and replaced by the GotoMachine and
                // Close pair. Otherwise OK stays as the only button.
                if (machineFound != null)
                {
                    this.GotoMachineButton.gameObject.SetActive(true);
                    this.CloseButton.gameObject.SetActive(true);
                    OKButton.gameObject.SetActive(false);
                }
                break;
        }

        this.RewardText.Commit();

        this.LevelText.text = newLevel.LevelNum.ToString();
        this.LevelText.Commit();

        //Vip
        if (this.VIPRewardObject != null && this.VIPRewardText != null && Engine.GameConfig.Instance.VIPPoints != null)
        {
            var vp = Engine.GameConfig.Instance.VIPPoints.FirstOrDefault(p => p.Level == newLevel.LevelNum);
            if (vp != null)
            {
                this.VIPRewardText.text = string.Format("+{0} VIP Points", vp.Points);
                this.VIPRewardObject.SetActive(true);
                ShowingVIP = true;
            }
            else
            {
                this.VIPRewardObject.SetActive(false);
            }
        }

        // Without the VIP block, the reward group moves down by 25 local units from its current y.
        if (!ShowingVIP)
        {
            RewardObject.transform.localPosition = new Vector3(RewardObject.transform.localPosition.x, RewardObject.transform.localPosition.y - 25, RewardObject.transform.localPosition.z);
        }
    }
}
