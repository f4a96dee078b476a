/*
 * Shows a prize-wheel bonus whose landing slice comes in through Init rather than from the spin.
 * Start builds the config, machine and BonusStateMachine from the ConfigAsset bytes and records a
 * position 500 units below the view. Init takes the stop index, reward and bet, resets the wheel,
 * slides it into place and arms the spin button. A click spins WheelObj to the stored index.
 * FixedUpdate polls until the wheel stops and then calls GameOver once with the reward count.
 * GameOver shows a regular or jackpot win dialog and raises OnComplete 5.5 s later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Holoville.HOTween;
using System.Globalization;
using Engine;

public class MegaWheelBonusView : BonusView, IBonusView {
    public SpinningWheel WheelObj;
    public GameObject View;
    public GameObject SpinVFX;
    public GameObject StartSpinVFX;
    public tk2dSprite WheelTicker;
    public tk2dSprite Dimmer;
    public tk2dUIItem SpinButton;
    public tk2dTextMesh ButtonText;
    public tk2dSprite ButtonColor;
    public AudioSource SpinSound;
    public GameObject WinAnimation;
    public AudioSource DialogSound;

    /// <summary>
    /// Optional. When it is assigned, Init shows it only for configs with a jackpot and a bet at or
    /// above the progressive minimum.
    /// </summary>
    public tk2dSprite GrandJackpotSlice;


    public GameObject WinDialog;
    public GameObject RegularWinLayer;
    public GameObject JackpotWinLayer;
    public tk2dTextMesh WheelMultiplierText;
    public tk2dTextMesh BetMultiplierText;
    public tk2dTextMesh WinText;
    public tk2dTextMesh WedgeText;
    public tk2dBaseSprite WedgeArt;


    private Engine.MegaWheelConfig Config;
    private Engine.MegaWheelBonusMachine Machine;
    
    private List<double> SlicePayouts;
    private List<MegaWheelPayout> SlicePayoutsData;
    private double Bet = 0;
    private double[] Payouts;
    
    private float WheelSliceRads;
    private bool IsSpinning;
    private bool IsSlowing;

    private float RotationInRadians;
    private float Speed;
    private float ElapsedTime;

    /// <summary>
    /// Payout index the wheel must land on. It is used both to spin WheelObj and to read the
    /// winning slice in GameOver.
    /// </summary>
    private int StopIndex;
    /// <summary>
    /// Its Count is passed to GameOver as the win amount.
    /// </summary>
    Resource Reward;
    public event Action OnComplete;
    /// <summary>
    /// ResetWheel moves the view to this point, 500 units below its Start position, so the 500-unit
    /// upward tween in Init brings it back there.
    /// </summary>
    Vector3 WheelLocation;

    // Use this for initialization
    void Start () 
    {
        TextAsset theString = ConfigAsset;
        Stream st = new MemoryStream(theString.bytes);
        Config = MegaWheelConfig.FromFile(st);
        Machine = new Engine.MegaWheelBonusMachine(Config);
        StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

        Vector3 theWheelLocation = gameObject.transform.localPosition;
        WheelLocation = new Vector3(theWheelLocation.x, theWheelLocation.y - 500, theWheelLocation.z);
    }

    void OnEnable()
    {
        // On every enable the panel stays hidden until Init shows it.
        View.SetActive(false);
        StartSpinVFX.SetActive(true);
        ChangeSnapshot();
    }

    /// <summary>
    /// The handler unsubscribes itself first, so only one spin can start per Init, and Init
    /// subscribes it again.
    /// </summary>
    void SpinButton_OnClick()
    {
        SpinButton.OnClick -= SpinButton_OnClick;
        WheelObj.SpinWheel(StopIndex);
        IsSpinning = true;
        SpinVFX.SetActive(true);
        StartSpinVFX.SetActive(false);
        ButtonText.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        SpinSound.gameObject.SetActive(true);
        SlotsAudioManager.Instance.Play(SpinSound);
        HasFinished = false;
    }

    /// <summary>
    /// Guard that lets the stop handling in FixedUpdate run only once per spin.
    /// </summary>
    bool HasFinished = false;
    float WhenToStopSpinning = 0f;
    /// <summary>
    /// Polls the wheel on each physics step while IsSpinning. The first step that finds WheelObj
    /// stopped clears IsSpinning and calls GameOver. Inside FixedUpdate, Time.deltaTime returns the
    /// fixed timestep.
    /// </summary>
    void FixedUpdate()
    {
        if (!IsSpinning) { return; }

        float deltaTime = Time.deltaTime;
        ElapsedTime += deltaTime;

        if (!WheelObj.IsWheelSpinning() && !HasFinished)
        {
            HasFinished = true;
            Debug.Log("MT - Stopped at speed: " + Speed + " with fixed update time of " + Time.deltaTime);
            IsSpinning = false;
            GameOver(Reward.Count);
        }
    }

    /// <summary>
    /// Puts the view back in its pre-spin state: off screen, with dimmer and button invisible and
    /// effects and dialog hidden.
    /// </summary>
    void ResetWheel()
    {
        IsSpinning = IsSlowing = false;
        ElapsedTime = 0f;
        WheelObj.ResetWheel();
        gameObject.transform.localPosition = WheelLocation;
        Dimmer.color = new Color(0f, 0f, 0f, 0f);
        ButtonText.color = new Color(1f, 1f, 1f, 0f);
        ButtonColor.color = new Color(1f, 1f, 1f, 0f);
        SpinVFX.SetActive(false);
        WinDialog.SetActive(false);
        // The dialog is pushed 7 units back here and GameOver's tween brings it 7 forward, so each
        // Init followed by one GameOver leaves its depth unchanged.
        WinDialog.transform.localPosition += new Vector3(0, 0, -7f);
    }

    /// <summary>
    /// Reads Config, so it needs Start to have run. progressiveConfig is dereferenced only when
    /// Config.HasJackpot() is true, because of the &amp;&amp; short-circuit.
    /// </summary>
    public void Init(int index, Resource winnings, List<double> slicePayouts, double bet)
    {
        StopIndex = index;
        Reward = winnings;
        SlicePayouts = slicePayouts;
        Bet = bet;

        ResetWheel();

        // Init wheel locations
        List<SpinningWheelSlice> slices = Config.Payouts.Select(x => x as SpinningWheelSlice).ToList();
        WheelObj.PopulateWheel(slices);

        // Init jackpot wedge
        ProgressiveJackpotConfig progressiveConfig = GameConfig.Instance.GetProgressiveConfigForMachine(Config.Name);
        if (GrandJackpotSlice != null) { 
            if (Config.HasJackpot() && Bet >= progressiveConfig.MinBet)
            {
                GrandJackpotSlice.gameObject.SetActive(true);
            }
            else
            {
                GrandJackpotSlice.gameObject.SetActive(false);
            }
        }
        // Over 1 s the view rises 500 units and the dimmer darkens to 0.8 alpha, and then the
        // button fades in over the next second.
        HOTween.To(gameObject.transform, 1f, new TweenParms().Prop("localPosition", gameObject.transform.localPosition + new Vector3(0f, 500f, 0f)));
        HOTween.To(Dimmer, 1f, new TweenParms().Prop("color",new Color(0f, 0f, 0f, 0.8f)));
        HOTween.To(ButtonText, 1f, new TweenParms().Prop("color",new Color(1f, 1f, 1f, 1f)).Delay(1f));
        HOTween.To(ButtonColor, 1f, new TweenParms().Prop("color",new Color(1f, 1f, 1f, 1f)).Delay(1f));
        View.SetActive(true);
        // SpinButton is optional; without it, nothing in this view can start a spin.
        if(SpinButton != null)
			SpinButton.OnClick += SpinButton_OnClick;
    }

    public void Reset()
    {
    }
    
    /// <summary>
    /// Stops the spin sound, fades background audio over 2 s and, after 1.5 s, fills the win dialog
    /// from the slice at StopIndex.
    /// </summary>
    public void GameOver(double amount)
    {
        SpinSound.Stop();
        GameLogic glogic = (GameLogic)FindObjectOfType(typeof(GameLogic));
        glogic.FadeBGAudioToZero(2f);
        if (WinAnimation != null) { Instantiate(WinAnimation); }
        Sequence seq = new Sequence();
        seq.AppendInterval(1.5f);
        seq.AppendCallback(()=>
        {
            // Calculate winnings
            MegaWheelPayout winSlice = Config.Payouts[StopIndex];

            // Trigger to show winning view
            WinDialog.SetActive(true);
            HOTween.To(WinDialog.transform, 1f, new TweenParms().Prop("localPosition", WinDialog.transform.localPosition + new Vector3(0f, 0f, 7f)));
            WinText.text = Util.CreditFormat(amount, false, false, Util.DecimalFormat.NoDecimals);
            ProgressiveJackpotConfig progressiveConfig = GameConfig.Instance.GetProgressiveConfigForMachine(Config.Name);
            // The jackpot layer is used only when the landed slice is a GrandJackpot and the bet
            // met the progressive minimum; otherwise the slice is shown as a multiplier.
            if (winSlice.JackpotType == "GrandJackpot" && Bet >= progressiveConfig.MinBet) { 
                RegularWinLayer.SetActive(false);
                JackpotWinLayer.SetActive(true);
            }
            else
            {
                RegularWinLayer.SetActive(true);
                JackpotWinLayer.SetActive(false);
                // The multiplier is amount / Bet as a double, so amount 500 with Bet 50 gives
                // "10".
                WheelMultiplierText.text = (amount / Bet).ToString();
                BetMultiplierText.text = (Bet).ToString();

                // The multiplier is stacked one character per line for the wedge, so "10" becomes
                // 1, a newline, then 0.
                string t = (amount / Bet).ToString();
                string t2 = "";
                t2 += t[0];
                for(int i = 1; i < t.Length; i ++)
                {
                    t2 += "\n";
                    t2 += t[i];
                }
                WedgeText.text = t2;

                // Color and set text
                string[] tColors = winSlice.TextColor.Split(':');
                float tR = float.Parse(tColors[0], CultureInfo.InvariantCulture.NumberFormat);
                float tG = float.Parse(tColors[1], CultureInfo.InvariantCulture.NumberFormat);
                float tB = float.Parse(tColors[2], CultureInfo.InvariantCulture.NumberFormat);
                float tA = float.Parse(tColors[3], CultureInfo.InvariantCulture.NumberFormat);
                WedgeText.color = new Color(tR / 255f, tG / 255f, tB / 255f, tA / 255f);

                string[] wColors = winSlice.WedgeColor.Split(':');
                float wR = float.Parse(wColors[0], CultureInfo.InvariantCulture.NumberFormat);
                float wG = float.Parse(wColors[1], CultureInfo.InvariantCulture.NumberFormat);
                float wB = float.Parse(wColors[2], CultureInfo.InvariantCulture.NumberFormat);
                float wA = float.Parse(wColors[3], CultureInfo.InvariantCulture.NumberFormat);
                WedgeArt.color = new Color(wR / 255f, wG / 255f, wB / 255f, wA / 255f);
            }
            // Play our winvfx sound
            if (DialogSound != null)
            {
                DialogSound.gameObject.SetActive(true);
                SlotsAudioManager.Instance.Play(DialogSound);
            }
        });
        // OnComplete fires 4 s after the dialog appears, which is 5.5 s after GameOver starts.
        seq.AppendInterval(4f);
        seq.AppendCallback(()=>{
            if(OnComplete != null){ OnComplete(); }
        });
        seq.Play();
    }

    /// <summary>
    /// Lets subclasses raise OnComplete, since C# allows an event to be invoked only inside the
    /// class that declares it.
    /// </summary>
    protected void RaiseComplete()
    {
        if (OnComplete != null) { OnComplete(); }
    }
}
