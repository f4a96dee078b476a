/*
 * Drives an experience bar and level readout. Setting Exp recomputes the level and fill fraction,
 * clips the bars, sizes the glow and updates the texts. BarAlpha fades the three glow sprites
 * together. StartAnimation tweens Exp toward a new value, capped at the highest level's
 * requirement, while fading the glow in. It counts overlapping tweens in animating, so the
 * fade-out and final text happen only when the last tween finishes. HOTween drives BarAlpha and
 * Exp by property name, so those names must stay as they are.
 */
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

public class LevelUI : MonoBehaviour
{
  public tk2dTextMesh LevelDisplay;
  public tk2dTextMesh NextLevel;
  public tk2dClippedSprite LevelBar;
  public tk2dClippedSprite LevelBrightBar;
  public tk2dSlicedSprite LevelGlowBar;
  public tk2dClippedSprite LevelGlowBar2;
  public GameObject Diamonds;
  public tk2dTextMesh LevelText;

  public bool ShowLevelText = false;

  public string MaxLevelText { get; set; }

  /// <summary>
  /// Number of Exp grow tweens still running.
  /// </summary>
  private int animating = 0;

  private void Start()
  {
    if (LevelBrightBar != null) 
    {
      LevelBrightBar.gameObject.SetActive(false);
    }

    if (LevelGlowBar != null) 
    {
      LevelGlowBar.gameObject.SetActive(false);
    }

    if (LevelGlowBar2 != null) 
    {
      LevelGlowBar2.gameObject.SetActive(false);
    }

    BarAlpha = 0f;
  }

  public void ClearAnimations()
  {
    animating = 0;
    BarAlpha = 0f;
  }

  /// <summary>
  /// The pending fade-out tween. It is killed when a new animation starts so it cannot hide the
  /// glow in the middle of that animation.
  /// </summary>
  Tweener existingExpGrow = null;

  public void StartAnimation(double newExp, float delay)
  {
    // This comparison runs before the cap, so a raw value equal to the current exp skips
    // everything, including the glow.
    if (newExp == this.Exp)
    {
      return;
    }

    if (LevelBrightBar != null) 
    {
      LevelBrightBar.gameObject.SetActive(true);
    }

    if (LevelGlowBar != null) 
    {
      LevelGlowBar.gameObject.SetActive(true);
    }

    if (LevelGlowBar2 != null) 
    {
      LevelGlowBar2.gameObject.SetActive(true);
    }

    if (existingExpGrow != null)
    {
      HOTween.Kill(existingExpGrow);
      existingExpGrow = null;
    }

    // Fades the glow in over 0.2 s after the delay and plays the collect sound when the fade
    // starts.
    HOTween.To(this, 0.2f, new TweenParms().Delay(delay + 0.2f).Prop("BarAlpha", 1f, false).OnStart(() => { 
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/Diamonds_Collect") as AudioClip, 0.4f);
    }));

    Level highestLevel = GameConfig.Instance.HighestLevel();

    //Once a user's exp is greater than the required for the highest level, cap it off so that their exp bar
    //doesn't "overflow"/erroneously display
    if (newExp > highestLevel.RequiredExp)
    {
      newExp = highestLevel.RequiredExp;
    }

    // After capping, a user already at maximum exp gets no grow tween.
    if (newExp != this.Exp)
    {
      animating++;

      HOTween.To(this, 1f, new TweenParms().Delay(delay + 0.2f).Prop("Exp", new PlugDouble(newExp))
        .OnComplete(() => 
        {
          this.Exp = newExp;
          animating--;

          // Only the last of several overlapping tweens finalizes the text and fades the glow out.
          if (animating == 0) 
          {
            this.FinalizeExp();

            existingExpGrow = HOTween.To(this, 0.7f, new TweenParms().Prop("BarAlpha", 0f, false).OnComplete(() =>
            {
              if (LevelBrightBar != null) LevelBrightBar.gameObject.SetActive(false);
              if (LevelGlowBar != null) LevelGlowBar.gameObject.SetActive(false);
              if (LevelGlowBar2 != null) LevelGlowBar2.gameObject.SetActive(false);
              existingExpGrow = null;
            }));
          }
        })
      );
    }
    else if (animating == 0)
    {
      this.FinalizeExp();

      existingExpGrow = HOTween.To(this, 0.7f, new TweenParms().Prop("BarAlpha", 0f, false).Delay(delay + 0.2f).OnComplete(() =>
      {
        if (LevelBrightBar != null) LevelBrightBar.gameObject.SetActive(false);
        if (LevelGlowBar != null) LevelGlowBar.gameObject.SetActive(false);
        if (LevelGlowBar2 != null) LevelGlowBar2.gameObject.SetActive(false);
        existingExpGrow = null;
      }));
    }
  }

  /// <summary>
  /// Overridable so subclasses can draw the fill differently; the base version clips LevelBar's
  /// width to the level fraction.
  /// </summary>
  protected virtual void FillBar(LevelWithPercentage level)
  {
    if (LevelBar != null)
    {
      LevelBar.ClipRect = new Rect(0, 0, level.Percent, 1);
    }
  }

  private float barAlpha = 0;
  public float BarAlpha 
  { 
    get 
    {
      return barAlpha;
    }
    set 
    {
      barAlpha = value;
      if (LevelGlowBar != null)
      {
        LevelGlowBar.color = new Color(1f, 1f, 1f, value);
      }

      if (LevelBrightBar != null)
      {
        LevelBrightBar.color = new Color(1f, 1f, 1f, value);
      }

      if (LevelGlowBar2 != null)
      {
        LevelGlowBar2.color = new Color(1f, 1f, 1f, value);
      }
    }
  }

  private double exp;
  public double Exp 
  { 
    get 
    {
      return exp;
    }
    set
    {
      exp = value;
      LevelWithPercentage levelAndPercent = GameConfig.Instance.CalculateLevelForExp(value);
      Level nextLevel = GameConfig.Instance.Levels.Find(l => l.LevelNum == levelAndPercent.Level.LevelNum + 1);
      float percentageDone = levelAndPercent.Percent;

      this.FillBar(levelAndPercent);
      if (this.LevelBrightBar != null) 
      {
        this.LevelBrightBar.ClipRect = new Rect(0, 0, percentageDone, 1);
      }

      if (this.LevelGlowBar2 != null) 
      {
        this.LevelGlowBar2.ClipRect = new Rect(0, 0, percentageDone, 1);
      }

      // The glow width runs from 20 at 0% to 226 at 100%, so 50% gives 123. The clamp keeps any
      // negative fraction at 20.
      float glowLen = 20f + (206f * percentageDone);
      if (glowLen < 20f) glowLen = 20f;
      if (this.LevelGlowBar != null) 
      {
        this.LevelGlowBar.dimensions = new Vector2(glowLen, 57f);
      }

      if (this.LevelDisplay != null) 
      {
        // Values above one billion are abbreviated.
        var abbreviate = exp > 1000000000;
        this.LevelDisplay.text = Util.CreditFormat(exp, false, abbreviate, Util.DecimalFormat.NoDecimals);
        this.LevelDisplay.Commit();
      }

      // When no next level exists, shows MaxLevelText, or "MAX LEVEL!" if that is null.
      string nextleveltext = MaxLevelText != null ? MaxLevelText : "MAX LEVEL!";
      if (nextLevel != null) nextleveltext = "Next: " + Util.CreditFormat(nextLevel.RequiredExp, true, true, Util.DecimalFormat.NoDecimals);
      if (this.NextLevel != null) 
      {
        this.NextLevel.text = nextleveltext;
        this.NextLevel.Commit();
      }

      if (this.ShowLevelText)
      {
        this.LevelText.text = "Level " + levelAndPercent.Level.LevelNum;
      }
      else
      {
        this.LevelText.text = levelAndPercent.Level.LevelNum.ToString();
      }
    }
  }

  /// <summary>
  /// Rewrites only the exp text from the stored value, without recomputing the bars.
  /// </summary>
  public void FinalizeExp()
  {
    if (this.LevelDisplay != null) 
    {
      var abbreviate = exp > 1000000000;
      this.LevelDisplay.text = Util.CreditFormat(exp, false, abbreviate, Util.DecimalFormat.NoDecimals);
      this.LevelDisplay.Commit();
    }
  }
}
