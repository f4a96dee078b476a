/*
 * Shows the daily bonus as an animated reveal. Init stores the streak, base credit, multiplier,
 * VIP credit and total, and it must run before Open, which writes these into the text meshes and
 * starts every tween and sound. Awake shrinks the streak unit, multiplier and VIP texts to zero
 * scale so that Open's scale tweens grow them into view. The total counts up by tweening the
 * Credits property, whose setter redraws TotalText, and the collect button appears only when that
 * count finishes. Clicking collect stops the tweens on this dialog, raises OnClose and then
 * closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class DailyBonusDialog : DialogView
{
  public tk2dTextMesh BonusText;
  public tk2dTextMesh MultiplierText;
  public tk2dTextMesh VIPText;
  public tk2dTextMesh TotalText;
  public tk2dSprite TitleSprite;
  public Transform StreakUnit;
  public tk2dTextMesh StreakText;
  public tk2dTextMesh StreakTextShadow;
  public List<tk2dSprite> DaySprites;
  public List<tk2dTextMesh> DayText;
  public tk2dUIItem CollectButton;
  public AudioClip DailyAudio;
  public AudioClip MultiplierAudio;
  public AudioClip VIPAudio;
  public AudioClip TotalAudio;
  public float Volume = 1f;
  public GameObject Lights;
  public GameObject Frame;
  public event Action OnClose;

  protected int Streak;
  protected int Multiplier;
  protected double CreditBase;
  protected double VIPCredit;
  protected double TotalCredits;
  private double credits;

  /// <summary>
  /// Every tween step goes through this setter, so TotalText is reformatted and committed on each
  /// frame of the count-up.
  /// </summary>
  public double Credits //For the hoTween
  {
    get { return credits; }
    set
    {
      credits = value;
      TotalText.text = Util.CreditFormat(credits, false, false, Util.DecimalFormat.NoDecimals);
      TotalText.Commit();
    }
  }

  /// <summary>
  /// The zero scales set here are the start points for the scale-to-one tweens in Open. The click
  /// handler is subscribed once per instance.
  /// </summary>
  private void Awake()
  {
    StreakUnit.gameObject.transform.localScale = new Vector3(0, 0, 0);
    MultiplierText.gameObject.transform.localScale = new Vector3(0, 0, 0);
    VIPText.gameObject.transform.localScale = new Vector3(0, 0, 0);
    Lights.gameObject.SetActive(false);
    StreakUnit.gameObject.SetActive(false);

    CollectButton.OnClick += CollectButton_OnClick;
  }

  // Use this for initialization
  void Start()
  {
  }

  /// <summary>
  /// Only stores the values. Nothing on screen changes until Open reads them.
  /// </summary>
  public void Init(int streakval, double creditBase, int multiplier, double vipCredit, double totalCredits)
  {
    Streak = streakval;
    CreditBase = creditBase;
    Multiplier = multiplier;
    VIPCredit = vipCredit;
    TotalCredits = totalCredits;
  }

  public override void Open()
  {
    MultiplierText.text = "x" + Multiplier.ToString();
    BonusText.text = Util.CreditFormat(CreditBase, false, false, Util.DecimalFormat.NoDecimals);
    VIPText.text = Util.CreditFormat(VIPCredit, false, false, Util.DecimalFormat.NoDecimals);
    TotalText.text = " ";

    // Streaks up to 5 highlight one day sprite at index Streak - 1, so Streak must be at least 1
    // and within DaySprites and DayText. For example, Streak 3 highlights DaySprites[2], marks
    // DayText[2] as "Today" and DayText[3] as "Tomorrow".
    if (Streak <= 5) //Day Sprites Version
    {
      tk2dSprite currentDaySprite = DaySprites[Streak - 1];
      tk2dTextMesh currentDayText = DayText[Streak - 1];

      tk2dTextMesh nextDayText = null;
      // When Streak equals DayText.Count, the current day is the last one and no label gets
      // "Tomorrow".
      if (DayText.Count > Streak) //Sometimes, you get to the end of the list.
      {
        nextDayText = DayText[Streak];
      }

      currentDaySprite.color = new Color(1f, 1f, 1f, 1f);
      currentDayText.color = new Color(1f, 1f, 1f, 1f);
      currentDayText.text = "Today";

      if (nextDayText != null)
      {
        nextDayText.text = "Tomorrow";
      }

      // The first pair of tweens runs from 0.25s to 1.25s, growing the sprite to 2x with a 10
      // degree tilt. The second pair starts at 1.5s, after the first has ended, and settles it at
      // 1.25x with no tilt.
      HOTween.To(currentDaySprite.transform, 1f, new TweenParms().Prop("localScale", new Vector3(2f, 2f, 2f)).Delay(.25f).Ease(EaseType.EaseInOutElastic));
      HOTween.To(currentDaySprite.transform, 1f, new TweenParms().Prop("localRotation", new Vector3(0f, 0f, 10f)).Delay(.25f).Ease(EaseType.EaseInOutElastic));

      HOTween.To(currentDaySprite.transform, 1f, new TweenParms().Prop("localScale", new Vector3(1.25f, 1.25f, 1.25f)).Delay(1.5f).Ease(EaseType.EaseOutElastic));
      HOTween.To(currentDaySprite.transform, 1f, new TweenParms().Prop("localRotation", new Vector3(0f, 0f, 0f)).Delay(1.5f).Ease(EaseType.EaseOutElastic));
    }
    else //Big Boy Version
    {
      // Streaks above 5 hide the frame, show the streak number, and fling the title and all five
      // day sprites away. The delays stagger from the centre outward: sprite 2 and the title at
      // 0.1s, sprites 1 and 3 at 0.175s, and sprites 0 and 4 at 0.25s.
      const float moveDuration = 2f;

      const float delay1 = .1f;
      const float delay2 = .175f;
      const float delay3 = .25f;

      if (Frame != null && Frame.gameObject != null)
      {
        Frame.SetActive(false);
      }

      StreakText.text = Streak.ToString();
      StreakTextShadow.text = Streak.ToString();
      StreakText.Commit();
      StreakTextShadow.Commit();
      StreakUnit.gameObject.SetActive(true);

      // The true flag makes the target relative, so the title moves 1000 units up from wherever it
      // starts.
      HOTween.To(TitleSprite.transform, moveDuration, new TweenParms().Prop("position", new Vector3(0f, 1000f, 0f), true).Delay(delay1).Ease(EaseType.Linear));

      HOTween.To(DaySprites[0].transform, moveDuration, new TweenParms().Prop("position", new Vector3(-1000f, 250f, 0f), true).Delay(delay3).Ease(EaseType.Linear));	//D[0]
      HOTween.To(DaySprites[1].transform, moveDuration, new TweenParms().Prop("position", new Vector3(-500f, 500f, 0f), true).Delay(delay2).Ease(EaseType.Linear));		//D[1]
      HOTween.To(DaySprites[2].transform, moveDuration, new TweenParms().Prop("position", new Vector3(0f, 1000f, 0f), true).Delay(delay1).Ease(EaseType.Linear));		//D[2]
      HOTween.To(DaySprites[3].transform, moveDuration, new TweenParms().Prop("position", new Vector3(500f, 500f, 0f), true).Delay(delay2).Ease(EaseType.Linear));		//D[3]
      HOTween.To(DaySprites[4].transform, moveDuration, new TweenParms().Prop("position", new Vector3(1000f, 250f, 0f), true).Delay(delay3).Ease(EaseType.Linear));		//D[4] 

      HOTween.To(DaySprites[0].transform, moveDuration, new TweenParms().Prop("localScale", new Vector3(10, 9, 0f), true).Delay(delay3).Ease(EaseType.Linear));	//D[0]
      HOTween.To(DaySprites[1].transform, moveDuration, new TweenParms().Prop("localScale", new Vector3(5, 4, 0f), true).Delay(delay2).Ease(EaseType.Linear));		//D[1]     
      HOTween.To(DaySprites[2].transform, moveDuration, new TweenParms().Prop("localScale", new Vector3(7, 10, 0f), true).Delay(delay1).Ease(EaseType.Linear));		//D[2]     
      HOTween.To(DaySprites[3].transform, moveDuration, new TweenParms().Prop("localScale", new Vector3(1, 5, 0f), true).Delay(delay2).Ease(EaseType.Linear));		//D[3]     
      HOTween.To(DaySprites[4].transform, moveDuration, new TweenParms().Prop("localScale", new Vector3(10, 3, 0f), true).Delay(delay3).Ease(EaseType.Linear));	//D[4] 

      HOTween.To(TitleSprite.transform, moveDuration, new TweenParms().Prop("rotation", new Vector3(360, 0f, 0f), true).Delay(delay1).Ease(EaseType.Linear));
      HOTween.To(DaySprites[0].transform, moveDuration, new TweenParms().Prop("rotation", new Vector3(360, 0f, 0f), true).Delay(delay3).Ease(EaseType.Linear));	//D[0]
      HOTween.To(DaySprites[1].transform, moveDuration, new TweenParms().Prop("rotation", new Vector3(0f, 360, 0f), true).Delay(delay2).Ease(EaseType.Linear));		//D[1]
      HOTween.To(DaySprites[2].transform, moveDuration, new TweenParms().Prop("rotation", new Vector3(0f, 0f, 360), true).Delay(delay1).Ease(EaseType.Linear));		//D[2]
      HOTween.To(DaySprites[3].transform, moveDuration, new TweenParms().Prop("rotation", new Vector3(90f, 360, 90), true).Delay(delay2).Ease(EaseType.Linear));		//D[3]
      HOTween.To(DaySprites[4].transform, moveDuration, new TweenParms().Prop("rotation", new Vector3(90f, 360, 90), true).Delay(delay3).Ease(EaseType.Linear));		//D[4]

      // This is not relative, so the streak unit grows from the zero scale set in Awake to exactly
      // 1.
      HOTween.To(StreakUnit.transform, moveDuration, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Delay(delay1).Ease(EaseType.EaseOutElastic));
    }

    // The timeline shared by both branches is: multiplier pops in at 1.9s and tints yellow at 3s,
    // VIP pops in at 2.9s, and the total counts up from 3.9s to 5.5s.
    HOTween.To(MultiplierText.transform, 1f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Delay(1.9f).Ease(EaseType.EaseOutElastic));
    HOTween.To(MultiplierText, .75f, new TweenParms().Prop("color", new Color(1f, .97f, .43f, 1f)).Delay(3f).Ease(EaseType.Linear));
    HOTween.To(VIPText.transform, 1f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Delay(2.9f).Ease(EaseType.EaseOutElastic));
    // PlugDouble is needed because Credits is a double. The count starts from the current credits
    // value, which is zero on the first open, and the collect button is re-enabled only when the
    // count completes.
    HOTween.To(this, 1.6f, new TweenParms().Prop("Credits", new PlugDouble(TotalCredits)).Delay(3.9f).Ease(EaseType.Linear).OnComplete(() =>
    {
      CollectButton.gameObject.SetActive(true);
    }));

    gameObject.SetActive(true);
    // Hidden right after activation so it cannot be clicked before the count-up's OnComplete shows
    // it.
    CollectButton.gameObject.SetActive(false);

    // The sounds line up with the visuals. Daily plays at 0.5s, multiplier at 1.5s, VIP at 2.5s,
    // and total plus the lights at 3.5s.
    Sequence h = new Sequence();
    h.AppendInterval(.5f);
    h.AppendCallback(() =>
    {
      SlotsAudioManager.Instance.Play(DailyAudio, Volume);
    });
    h.AppendInterval(1f);
    h.AppendCallback(() =>
    {
      SlotsAudioManager.Instance.Play(MultiplierAudio, Volume);
    });
    h.AppendInterval(1f);
    h.AppendCallback(() =>
    {
      SlotsAudioManager.Instance.Play(VIPAudio, Volume);
    });
    h.AppendInterval(1f);
    h.AppendCallback(() =>
    {
      SlotsAudioManager.Instance.Play(TotalAudio, Volume);
      Lights.gameObject.SetActive(true);
    });
    h.Play();
  }

  private void CollectButton_OnClick()
  {
    // Kills tweens whose target is this dialog, such as the Credits count-up, so that the setter
    // stops writing to TotalText after closing. OnClose fires before Close.
    HOTween.Kill(this);

    if (OnClose != null)
    {
      OnClose();
    }
    Close();
  }
}
