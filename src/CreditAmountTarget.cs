/*
 * Shows a credit amount in a text field, either set at once or rolled up over time with HOTween.
 * Increment builds a Sequence: an optional delay, a looping roll-up sound, and a linear tween of
 * RollupAmount, whose setter redraws the text on every step. After the tween, the loop sound stops
 * and an ending chime plays before CompleteCallback fires. A new SetAmount or Increment first
 * kills any running sequence and its loop sound.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class CreditAmountTarget : MonoBehaviour
{
  public event Action CompleteCallback;
  
  public tk2dTextMesh TextField = null;
  
  [Header("Audio")]
  public AudioClip RollUpLoopAudio;
  public float RollUpVolume = 1.0f;
  public AudioMixerGroup MusicMixerGroup;
  public AudioClip EndingChimeAudio;
  public float EndingChimeVolume = 1.0f;
  public AudioMixerGroup EndingChimeMixerGroup;
  
  [Space(10)]
  public float StartRollupDelay = 0.0f;
  public bool IsDelta = false;
  public float RollUpTimeOverride = 0.0f;
  
  private Sequence m_tweenSequence;
  
  /// <summary>
  /// The value the current or last roll-up ends at; delta increments add to this, not to the
  /// displayed value.
  /// </summary>
  private double m_targetAmount;
  
  private double m_rollup;

  private AudioSource RollUpLoopSource { get; set; }
  private AudioSource EndingChimeAudioSource { get; set; }
    
  /// <summary>
  /// HOTween drives this property by name in Increment, so renaming it breaks the tween.
  /// </summary>
  public double RollupAmount
  {
    get { return m_rollup; }
    set
    {
      m_rollup = value;
      FormatAmount( m_rollup );
    }
  }

  void Start ()
  {

  }
  
  public void SetAmount ( double creditAmount )
  {
    if ( m_tweenSequence != null )
    {
      m_tweenSequence.Kill();
      CleanSound();
    }
    
    m_targetAmount = creditAmount;
    FormatAmount( creditAmount );
  }
  
  public void Increment( double creditAmount, bool delta = false, float durationSeconds = 1.0f)
  {
    if ( m_tweenSequence != null )
    {
      m_tweenSequence.Kill();
      CleanSound();
    }
    
    // A positive RollUpTimeOverride replaces any duration passed in.
    if ( RollUpTimeOverride > 0.0f )
    {
      durationSeconds = RollUpTimeOverride;
    }
    
    double amount = 0.0f;
    if (!delta)
    {
      amount = creditAmount;
    }
    else
    {
      // For example, a target of 500 with a delta of 200 rolls to 700, even if the display is
      // still partway to 500.
      amount = m_targetAmount + creditAmount;
    }
    
   
    m_targetAmount = amount;
    m_tweenSequence = new Sequence();
    
    m_tweenSequence.AppendInterval( StartRollupDelay );
    m_tweenSequence.AppendCallback( ()=>
    {
      // Sounds play only for a positive target, so rolling to 0 is silent.
      if ( RollUpLoopAudio != null && m_targetAmount > 0 )
      {
          RollUpLoopSource = SlotsAudioManager.Instance.Loop( RollUpLoopAudio );
          RollUpLoopSource.volume = RollUpVolume;
          if ( MusicMixerGroup != null )
          {
            RollUpLoopSource.outputAudioMixerGroup = MusicMixerGroup;
          }
      }
    } );
    
    m_tweenSequence.Append( HOTween.To(this, durationSeconds,
      new TweenParms().Prop("RollupAmount", new PlugDouble( m_targetAmount ) ).Ease( EaseType.Linear )
    ));
    
    

    // Stops the loop sound before the chime plays and the completion callback runs.
    m_tweenSequence.AppendCallback( CleanSound );
   
    
    
    

    m_tweenSequence.AppendCallback( ()=>
    {
      if ( EndingChimeAudio != null && m_targetAmount > 0 )
      {
          EndingChimeAudioSource = SlotsAudioManager.Instance.PlayUnique( EndingChimeAudio );
          EndingChimeAudioSource.volume = EndingChimeVolume;
          if ( EndingChimeMixerGroup != null )
          {
            EndingChimeAudioSource.outputAudioMixerGroup = EndingChimeMixerGroup;
          }
      }
      if ( CompleteCallback != null )
      {
          CompleteCallback();
      }
    } );
    m_tweenSequence.Play();


  }
  
  public void CleanSound()
  {
    if ( RollUpLoopSource != null )
    {
      RollUpLoopSource.Stop();
    }
  }
  
  void OnDestroy()
  {
    if ( m_tweenSequence != null )
    {
      m_tweenSequence.Complete();
    }
  }
  
  private void FormatAmount( double creditAmount  )
  {
    if ( TextField != null )
    {
      TextField.text = Util.CreditFormat( creditAmount, false, false , Util.DecimalFormat.NoDecimals);
    }
  }
}
