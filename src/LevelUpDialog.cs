/*
 * Fills in and animates a level-up reward popup, then reports which button the player pressed.
 * Init turns the level's DialogType into one reward layout and sets the sprite, text, level label
 * and optional VIP badge. Open plays the entrance tweens and the sound. The OK button fires the
 * "after_level_up" ad hook, raises OnComplete and closes the dialog. The go-to-machine button
 * closes the dialog and raises OnGotoNewMachine instead, without raising OnComplete.
 */
using System;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;

public class LevelUpDialog : DialogView
{
    public tk2dSprite RewardImage;
    public tk2dTextMesh RewardText;
    public tk2dTextMesh LevelText;

    public tk2dUIItem OKButton;
    public tk2dUIItem GotoMachineButton;

    public tk2dSprite FlairTL, FlairTR, FlairBL, FlairBR;

    public GameObject VIPInfo;
    public tk2dTextMesh VIPPointText;

    private void Start()
    {
        // The button handlers are attached in Start, so clicks reach this dialog only after Unity
        // has run Start on it.
        OKButton.OnClick += OKButton_OnClick;
        GotoMachineButton.OnClick += GotoMachineButton_OnClick;
    }

    public event EventHandler OnComplete, OnGotoMap;

    public override void Open()
    {
        base.Open();

        // HOTween.From moves each flair piece to the given offset and tweens it back to its scene
        // position. The top pair starts after 0.7s and the bottom pair after 0.9s, so they slide
        // in one after the other.
        HOTween.From(this.FlairTL.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-91.54235f, 12.71515f, 7.016357f)).Delay(0.7f));
        HOTween.From(this.FlairBL.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-133.8969f, -21.07611f, 3.7f)).Delay(0.9f));
        HOTween.From(this.FlairTR.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(88.20316f, 12.71515f, 7.016357f)).Delay(0.7f));
        HOTween.From(this.FlairBR.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(136.4521f, -21.07611f, 3.7f)).Delay(0.9f));

        // The reward image grows from 0.3 scale after 0.5s, while the whole dialog grows from 0.3
        // over 1s with an EaseOutBack overshoot.
        HOTween.From(this.RewardImage.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f)).Delay(0.5f).Ease(EaseType.EaseOutBack));
        HOTween.From(this.transform, 1f, new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f)).Ease(EaseType.EaseOutBack));

        SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);
    }

    public event Action OnGotoNewMachine;

    private void GotoMachineButton_OnClick()
    {
        // The dialog closes before the subscribers run, so a listener that opens a machine finds
        // the popup already closed.
        Close();
        if (OnGotoNewMachine != null)
        {
            OnGotoNewMachine();
        }
    }

    private void OKButton_OnClick()
    {
        // The ad hook fires before OnComplete is raised and before the dialog closes.
        AdManager.Instance.TriggerAdHook("after_level_up");

        if (OnComplete != null) {
            OnComplete(this, System.EventArgs.Empty);
        }
        Close();
    }

    public void Init(Engine.Level newLevel, bool hasNewBet)
    {
        // Each Init resets the single-button layout first. The NewMachine case can show the second
        // button and move OK to x -81, and without this reset that layout would carry over to the
        // next level-up.
        GotoMachineButton.gameObject.SetActive(false);

        Vector3 pos = OKButton.transform.localPosition;
        pos.x = -4.153309f;
        OKButton.transform.localPosition = pos;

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

        // A type matching no case leaves the reward sprite and text as an earlier Init set them.
        switch (type)
        {
            case "Credits":
                this.RewardImage.SetSprite("coins_large");
                // The "n0" format adds digit grouping with no decimals. For example, a grant of
                // 50000 shows as "50,000" under a comma-grouping culture.
                this.RewardText.text = "You have received\r\n" + newLevel.CreditGrant.ToString("n0") + " Credits!";
                break;
            case "Bet":
                this.RewardImage.SetSprite("levelup_imageMaxbet");
                this.RewardText.text = "Your Maximum bet\r\namount has increased!";
                break;
            case "XP":
                this.RewardImage.SetSprite("levelup_imageDiamond");
                this.RewardText.text = "Your bets will now\r\nyield more diamonds!";
                break;
            case "DailyBonus":
                this.RewardImage.SetSprite("coins_large");
                this.RewardText.text = "Your Daily Bonus\r\nis now " + newLevel.DailyBonus + " Credits!";
                break;
            case "NewMachine":
                this.RewardImage.SetSprite("levelup_imageNewmachine");
                this.RewardText.text = "You have unlocked\r\na new slot machine!";

                // The go-to-machine button appears only when the lobby has a machine for this
                // level. OK then moves to x -81 so that both buttons fit.
                if (ConfigManager.Instance.LobbyLayout.Find(b => b.Level == newLevel.LevelNum) != null)
                {
                    this.GotoMachineButton.gameObject.SetActive(true);

                    pos.x = -81f;
                    OKButton.transform.localPosition = pos;
                }
                break;
        }
        this.RewardText.Commit();

        this.LevelText.text = "Level " + newLevel.LevelNum;
        this.LevelText.Commit();

        // When either VIP field is unassigned or the config has no VIP points table, the method
        // returns here and VIPInfo keeps whatever active state it had before.
        if (this.VIPInfo == null || VIPPointText == null)
            return;

        if (Engine.GameConfig.Instance.VIPPoints == null)
            return;

        // Only the first VIP entry for this level number is used. Without a match the badge is
        // hidden.
        var vp = Engine.GameConfig.Instance.VIPPoints.FirstOrDefault(p => p.Level == newLevel.LevelNum);
        if (vp != null)
        {
            this.VIPPointText.text = string.Format("+{0}\nVIP", vp.Points);
            this.VIPInfo.SetActive(true);
        }
        else
        {
            this.VIPInfo.SetActive(false);
        }
    }
}
