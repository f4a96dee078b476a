/*
 * Runs a purchase-bonus wheel: each spin consumes one token and adds a weighted random multiplier
 * of the user's last currency purchase to a running credit total. Init parses the slices, hooks
 * the spin button, resets and fills the wheel, then brings the view in. A click picks the result
 * in GetResult and starts the wheel; FixedUpdate polls until the wheel stops, pays out, flashes
 * the winning slice and stores tokens and earnings. When no tokens remain, GameOver moves the
 * earnings into the user's credits and shows the closing dialog.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic; //used for holding the list of wheel prizes
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

[System.Serializable]
public class WheelPurchaseSweetener : PurchaseSweetener
{
    public class PurchaseSweetenerWheelSliceData : SpinningWheelSlice
    {
        public PurchaseSweetenerWheelSliceData() : base()
        {
            TextColor = "0:0:0:255";
        }

        public override string GetText()
        {
            // A multiplier of 0.25 is shown as "25%".
            return Mathf.RoundToInt(Multiplier * 100).ToString() + "%";
        }

        public float Weight { get; set; }
        public float Multiplier { get; set; }
    }

    public class PurchaseSweetenerWheelResult : PurchaseSweetenerReward
    {
        public PurchaseSweetenerWheelResult() : base() { }

        public Resource Resource { get; set; }
        public double Amount { get; set; }
        public int AmountIndex { get; set; }
    }

    /// <summary>
    /// Filled by ParseData; list positions are the slice indices shared by the wheel, GetResult and
    /// the payout code.
    /// </summary>
    List<PurchaseSweetenerWheelSliceData> SliceData = new List<PurchaseSweetenerWheelSliceData>();
    
    public GameObject View;
    public GameObject SpinVFX;
    public GameObject StartSpinVFX;

    public List<SpinningWheel> Wheels;
    public tk2dSprite WheelTicker;

    public tk2dSprite Dimmer;
    public tk2dUIItem SpinButton;
    public tk2dTextMesh ButtonText;
    public tk2dSprite ButtonColor;

    public AudioClip BackgroundSoundClip;
    private AudioSource BackgroundSound;
    public AudioSource SpinSound;
    public AudioSource WinSound;

    public GameObject WinAnimation;

    public AudioSource DialogSound;
    
    public tk2dTextMesh PurchaseAmount;
    public tk2dTextMesh CreditsEarned;

    public tk2dSprite WinFlashWheelInner;
    public tk2dSprite WinFlashWheelOuter;

    public tk2dSprite JackpotWinFlashWheelInner;
    public tk2dSprite JackpotWinFlashWheelOuter;

    public tk2dFont WheelTextFont;

    private double credits;
    public double CreditValue
    {
        get { return credits; }
        set
        {
            credits = value;
            // Setting this updates the on-screen total; FixedUpdate tweens it by name so the
            // earnings count up.
            CreditsEarned.text = Util.CreditFormat(value, false, false, Util.DecimalFormat.NoDecimals);
        }
    }

    public GameObject WinDialog;
    public GameObject RegularWinLayer;
    
    public tk2dTextMesh WinText;
    public tk2dUIItem CloseButton;
    
    private List<MegaWheelPayout> SlicePayoutsData;

    private float WheelSliceRads;
    private bool IsSpinning = false;
    private float ElapsedTime;

    private int StopIndexPayout;
    private Resource Reward;

    private Vector3 WheelLocation;

    private bool HasFinished;
    private double PurchaseSweetenerTokens;

    private double CreditsEarnedValue;

    public event Action OnComplete;

    private string StatsName = "WheelPurchaseSweetener";

    private bool Instant;

    private float barAlpha;

    private void Start()
    {
    }

    /// <summary>
    /// Starts the wheel and setups the page. This function expects a json dictionary that conforms to the config live data model
    /// </summary>
    public override void Init(Dictionary<string, object> data, Action onCompleteAction, bool showStartupAnimation = false)
    {
        ParseData(data);
        OnComplete = onCompleteAction;
        // Instant is true when showStartupAnimation is true, and then AnimatedIn places the wheel
        // without tweens.
        Instant = showStartupAnimation;
        
        if (SpinButton != null)
        {
            // SpinButton_OnClick removes this handler on each spin and FixedUpdate adds it back
            // while tokens remain.
            this.SpinButton.OnClick += SpinButton_OnClick;
        }

        this.Setup();
        this.AnimatedIn();

        StatsManager.Instance.QuickEvent(StatsName + "LoadComplete");
    }

    private void ParseData(Dictionary<string, object> data)
    {
        // Each entry must carry Multiplier, Weight and SliceSize; repeated calls append to the
        // existing list.
        foreach (Dictionary<string, object> sliceData in data["WheelSlices"] as List<object>)
        {
            PurchaseSweetenerWheelSliceData slice = new PurchaseSweetenerWheelSliceData();
            slice.Multiplier = Convert.ToSingle(sliceData["Multiplier"]);
            slice.Weight = Convert.ToSingle(sliceData["Weight"]);
            slice.SliceSize = Convert.ToInt32(sliceData["SliceSize"]);
            SliceData.Add(slice);
        }
    }
    
    /// <summary>
    /// Displays the current context as the quickpick wheel
    /// </summary>
    private void Setup()
    {
        this.ResetWheel();
        
        // Only the first wheel is filled and spun, although ResetWheel resets every wheel in the
        // list.
        Wheels[0].PopulateWheel(SliceData.Select(x => x as SpinningWheelSlice).ToList());
        
        this.View.SetActive(false);
        // Token count and earnings so far come from user resources, and FixedUpdate writes both
        // back after each spin.
        this.PurchaseSweetenerTokens = UserManager.Instance.User.GetResource("PurchaseSweetenerToken").Count;
        this.CreditsEarnedValue = UserManager.Instance.User.GetResource("PurchaseSweetenerCreditsEarned").Count;
        double purchaseAmount = UserManager.Instance.User.GetResource("PurchaseSweetenerLastCurrencyPurchase").Count;
        this.PurchaseAmount.text = Util.CreditFormat(purchaseAmount, false, false, Util.DecimalFormat.NoDecimals);
        this.CreditsEarned.text = Util.CreditFormat(CreditsEarnedValue, false, false, Util.DecimalFormat.NoDecimals);
        // Assigns the field, not CreditValue, because the text was set on the line above.
        this.credits = CreditsEarnedValue;

        BackgroundSound = SlotsAudioManager.Instance.Loop(BackgroundSoundClip);
        SlotsAudioManager.Instance.Play(BackgroundSound);
    }
    
    /// <summary>
    /// Animates the quickpick wheel in
    /// </summary>
    private void AnimatedIn()
    {
        var screenLocation = this.gameObject.transform.localPosition;
        
        if (Instant)
        {
            this.WheelLocation = new Vector3(screenLocation.x, screenLocation.y, screenLocation.z);
        }
        else
        {
            // Starts 500 units below the resting position; the tween below moves it up by the same
            // 500 over one second.
            this.WheelLocation = new Vector3(screenLocation.x, screenLocation.y - 500, screenLocation.z);
        }

        this.gameObject.transform.localPosition = this.WheelLocation;
        this.View.SetActive(true);
    
        if (!Instant)
        {
            HOTween.To(this.gameObject.transform, 1f, new TweenParms().Prop("localPosition", this.gameObject.transform.localPosition + new Vector3(0, 500, 0)));
            HOTween.To(Dimmer, 1f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 0.8f)));
            // The button fades in after a one-second delay, once the wheel has arrived.
            HOTween.To(ButtonText, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Delay(1f));
            HOTween.To(ButtonColor, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Delay(1f));
        }
        else
        {
            Dimmer.color = new Color(0f, 0f, 0f, 0.8f);
            ButtonText.color = new Color(1f, 1f, 1f, 1f);
            ButtonColor.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    
    /// <summary>
    /// Called when the overlay UI object is enabled; hides the wheel view until it is animated in
    /// </summary>
    private void OnEnable()
    {
        this.View.SetActive(false);
        this.StartSpinVFX.SetActive(true);
    }

    /// <summary>
    /// Wheel OnSpinButtonClicked function
    /// </summary>
    private void SpinButton_OnClick()
    {
        // Removing the handler first blocks further clicks until FixedUpdate has paid out this
        // spin.
        this.SpinButton.OnClick -= SpinButton_OnClick;

        // Figure out where the wheel should land.
        var result = GetResult();
        StopIndexPayout = result.AmountIndex;
        Reward = result.Resource;

        Wheels[0].SpinWheel(StopIndexPayout);
        ElapsedTime = 0;

        IsSpinning = true;

        this.SpinVFX.SetActive(true);
        this.StartSpinVFX.SetActive(false);

        this.ButtonText.color = new Color(0.5f, 0.5f, 0.5f, 1f);

        SpinSound.gameObject.SetActive(true);
        SlotsAudioManager.Instance.Play(SpinSound);

        HasFinished = false;

        // Only the local count drops here; FixedUpdate stores it in the user's resources when the
        // wheel stops.
        this.PurchaseSweetenerTokens--;

        WinFlashWheelInner.gameObject.SetActive(false);
        WinFlashWheelOuter.gameObject.SetActive(false);
        JackpotWinFlashWheelInner.gameObject.SetActive(false);
        JackpotWinFlashWheelOuter.gameObject.SetActive(false);

        StatsManager.Instance.QuickEvent(StatsName + "SpinClick");
    }
    
    private PurchaseSweetenerWheelResult GetResult()
    {
        PurchaseSweetenerWheelResult result = null;
        Resource reward = new Resource() { Name = "Credits", Count = 0 };
        
        //Add up all of the probability weights. They won't always add up to 100, so we need to scale them.
        double totalWeight = 0;
        foreach (var sliceData in this.SliceData)
        {
            totalWeight += sliceData.Weight;
        }

        //Choose a spot in the range of 0 - the total weight. 
        System.Random rand = new System.Random();
        // NextDouble lies in [0, 1), so the roll lies in [0, totalWeight).
        double randResult = rand.NextDouble() * totalWeight;

        int sliceNum = 0;
        double amount = 0;
        //Determine where that spot intersects with the weights
        foreach (var sliceData in this.SliceData)
        {
            // Walks the slices subtracting each weight: with weights 50, 30, 20 and a roll of 65,
            // the first test fails, 15 remains, and 15 < 30 selects slice 1. If every weight is 0
            // no slice matches, sliceNum ends at the slice count and the reward stays 0.
            if(randResult < sliceData.Weight)
            {
                // The reward Count holds the slice multiplier, not a credit amount; FixedUpdate
                // scales it by the purchase.
                reward = new Resource() { Name = "Credits", Count = sliceData.Multiplier };
                amount = sliceData.Multiplier;
                break;
            }

            sliceNum++;
            randResult -= sliceData.Weight;
        }
        
        result = new PurchaseSweetenerWheelResult()
        {
            Resource = reward,
            Amount = amount,
            AmountIndex = sliceNum
        };

        return result;
    }
    
    private void FixedUpdate()
    {
        if (!IsSpinning)
        {
            return;
        }
        var elapsed = Time.deltaTime;
        ElapsedTime += elapsed;

        // HasFinished makes the payout run once per spin; SpinButton_OnClick sets it false again.
        if(!Wheels[0].IsWheelSpinning() && !HasFinished)
        {
            HasFinished = true;

            IsSpinning = false;

            this.SpinSound.Stop();

            WinSound.gameObject.SetActive(true);
            SlotsAudioManager.Instance.Play(WinSound);

            var currWager = UserManager.Instance.User.GetResource("PurchaseSweetenerLastCurrencyPurchase").Count;
            // For example a 0.25 multiplier on a last purchase of 4000 adds 1000 to the earnings.
            CreditsEarnedValue += (Reward.Count * currWager);
            // Counts the displayed total up to the new earnings over three seconds through the
            // CreditValue setter.
            HOTween.To(this, 3f, new TweenParms().Prop("CreditValue", new PlugDouble(CreditsEarnedValue)).Ease(EaseType.Linear));
            
            tk2dSprite winFlashWheelInner = WinFlashWheelInner;
            Vector3 offset =  new Vector3(0, -0.9f, 0.00001f);
            
            // A slice of size 1 uses the jackpot flash sprite and a lower offset.
            if (SliceData[StopIndexPayout].SliceSize == 1)
            {
                winFlashWheelInner = JackpotWinFlashWheelInner;
                
                offset =  new Vector3(0, -1f, 0.00001f);
            }
            
            winFlashWheelInner.gameObject.SetActive(true);
            // Parenting the flash to the winning slice's text mesh makes it follow that slice's
            // position.
            winFlashWheelInner.transform.parent = Wheels[0].GetWheelTextMesh(StopIndexPayout).transform;
            winFlashWheelInner.transform.localPosition = offset;
            winFlashWheelInner.transform.localScale = new Vector3(1f, 1f, 1f);
            winFlashWheelInner.transform.localRotation =  Quaternion.Euler(new Vector3(0, 0, 0));


            BarAlpha = 0.0f;
            // Fades the flash sprites in, out, in and out again, 0.7 seconds per step and 2.8
            // seconds in all, through the BarAlpha setter.
            HOTween.To(this, 0.7f, new TweenParms().Prop("BarAlpha", 1.0f, false).OnComplete(() =>
            {
                    HOTween.To(this, 0.7f, new TweenParms().Prop("BarAlpha", 0.0f, false).OnComplete(() => {

                        HOTween.To(this, 0.7f, new TweenParms().Prop("BarAlpha", 1.0f, false).OnComplete(() => {

                            HOTween.To(this, 0.7f, new TweenParms().Prop("BarAlpha", 0.0f, false));

                        }));

                    }));
            }));

            UserManager.Instance.User.SetResource("PurchaseSweetenerToken", this.PurchaseSweetenerTokens);
            UserManager.Instance.User.SetResource("PurchaseSweetenerCreditsEarned", CreditsEarnedValue);

            var data = new Dictionary<string, object>()
            {
                {"CreditSlice", this.SliceData[StopIndexPayout].Multiplier}
            };

            StatsManager.Instance.LogEvent(StatsName + "Results", data);
            // Reward.Count is the multiplier here, not the credits added.
            StatsManager.Instance.AppendHeartbeatStatsData("Inflow", StatsName, Reward.Count);
            // With tokens left the button is hooked again for the next spin; otherwise the session
            // ends.
            if (PurchaseSweetenerTokens > 0)
            {
                this.SpinVFX.SetActive(false);

                if (SpinButton != null)
                {
                    this.SpinButton.OnClick += SpinButton_OnClick;

                }
            }
            else
            {
                this.GameOver();
            }
        }
    }

    /// <summary>
    /// Resets the wheel
    /// </summary>
    private void ResetWheel()
    {
        this.IsSpinning = false;
        this.ElapsedTime = 0f;
        foreach (var wheel in Wheels)
        {
            wheel.ResetWheel();
        }
       
        // Dimmer and button start transparent so AnimatedIn can fade them in.
        Dimmer.color = new Color(0f, 0f, 0f, 0f);
        ButtonText.color = new Color(1f, 1f, 1f, 0f);
        ButtonColor.color = new Color(1f, 1f, 1f, 0f);

        this.SpinVFX.SetActive(false);
        
        this.WinDialog.SetActive(false);
        // Pushes the dialog 7 units back on z; GameOver's tween moves it forward by the same 7
        // when it is shown.
        WinDialog.transform.localPosition =  WinDialog.transform.localPosition + new Vector3(0f, 0f, -7f);

        WinFlashWheelInner.gameObject.SetActive(false);
        WinFlashWheelOuter.gameObject.SetActive(false);
        JackpotWinFlashWheelInner.gameObject.SetActive(false);
        JackpotWinFlashWheelOuter.gameObject.SetActive(false);
    }

    public void Reset()
    {

    }

    /// <summary>
    /// Shows the game over dialog
    /// </summary>
    public void GameOver()
    {
        // Clears the stored earnings and adds the local total to the user's credits before the
        // dialog appears.
        UserManager.Instance.User.SetResource("PurchaseSweetenerCreditsEarned", 0);
        UserManager.Instance.User.Credits += CreditsEarnedValue;

        if (BackgroundSound != null)
        {
            BackgroundSound.Stop();
        }

        Sequence dialogSequence = new Sequence();
        dialogSequence.AppendInterval(1.5f);
        dialogSequence.AppendCallback(() =>
        {
            WinDialog.SetActive(true);
            HOTween.To(WinDialog.transform, 1f, new TweenParms().Prop("localPosition", WinDialog.transform.localPosition + new Vector3(0f, 0f, 7f)));

            this.WinText.text = Util.CreditFormat(CreditsEarnedValue, false, false, Util.DecimalFormat.NoDecimals);
            this.RegularWinLayer.SetActive(true);
            if (DialogSound != null)
            {
                DialogSound.gameObject.SetActive(true);
                SlotsAudioManager.Instance.Play(DialogSound);
            }

            // ClearEvents drops any earlier handlers so only OnOkClick responds to the close
            // button.
            this.CloseButton.ClearEvents();
            this.CloseButton.OnClick += this.OnOkClick;
        });
        dialogSequence.Play();

    }

    private void OnOkClick()
    {
        // Unhooked first so the completion callback runs at most once per hook.
        this.CloseButton.OnClick -= OnOkClick;

        if (OnComplete != null)
        {
            OnComplete();
        }
    }

    public float BarAlpha
    {
        get
        {
            return barAlpha;
        }
        set
        {
            // Applies the same alpha to all four flash sprites, skipping any that are unset,
            // whether or not they are active.
            barAlpha = value;

            if (WinFlashWheelInner != null)
            {
                WinFlashWheelInner.color = new Color(1, 1, 1, value);
            }
                
            if (WinFlashWheelOuter != null)
            {
                WinFlashWheelOuter.color = new Color(1, 1, 1, value);
            }
                
            if (JackpotWinFlashWheelInner != null)
            {
                JackpotWinFlashWheelInner.color = new Color(1, 1, 1, value);
            }

            if (JackpotWinFlashWheelOuter != null)
            {
                JackpotWinFlashWheelOuter.color = new Color(1, 1, 1, value);
            }
        }
    }
}
