/*
 * Moves an indicator along a straight track one step per increment and pulses a goal object when
 * complete. The indicator's target is always StartPoisition plus the count times StepVector.
 * Initialize takes the count from the user's stored resource so a meter resumes where it was.
 * MoveIndicator kills any running tween on the indicator before starting a new one, and the
 * particle effect plays only while a move runs.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween.Core;
using Holoville.HOTween;

public class AdventureIMP : InMachineProgressMeter
{
    public Vector3 StartPoisition;
    public Vector3 StepVector;
    public GameObject Indicator;
    public GameObject Goal;
    public ParticleSystem IndicatorMoveVFX;

    protected int m_count;

    public override void Initialize(string machineName)
    {
        base.Initialize(machineName);
        
        // Stopped at setup so the effect appears only during moves.
        IndicatorMoveVFX.Stop();

        //Synchronize our count with the reward tokens
        m_count = (int)UserManager.Instance.User.GetResource(NamespacedResource).Count;

        if (m_count > 0)
        {
            // With a zero count nothing is tweened and the indicator keeps its scene position.
            HOTween.To(Indicator.transform, StepAnimationTime, new TweenParms()
            .Prop("localPosition", StartPoisition + m_count * StepVector));
        }
    }

    public override void IncrementIndicator()
    {
        m_count++;

        MoveIndicator();
    }

    protected virtual void MoveIndicator()
    {
        IndicatorMoveVFX.Play();

        // Stops an unfinished move so quick increments don't leave two tweens driving
        // localPosition.
        HOTween.Kill(Indicator.transform);

        Sequence sequence = new Sequence(new SequenceParms().OnComplete(()=>
        {
            IndicatorMoveVFX.Stop();
        }));

        sequence.Append(HOTween.To(Indicator.transform, StepAnimationTime, new TweenParms()
            .Prop("localPosition", StartPoisition + m_count * StepVector)));
       
        sequence.Play();
    }

    public override void Complete()
    {
        StartCoroutine(CompletionAnimation());
    }

    protected virtual IEnumerator CompletionAnimation()
    {
        // Loops(-1) with Yoyo scales the goal up to 1.2 and back without end, until the kill after
        // CompletionAnimationTime.
        Tweener tweener = HOTween.To(Goal.transform, 1.0f, new TweenParms()
            .Prop("localScale", new Vector3(1.2f, 1.20f, 1.2f)).Loops(-1, LoopType.Yoyo));

        yield return new WaitForSeconds(CompletionAnimationTime);

        HOTween.Kill(Goal.transform);

        yield return null;
    }

    public override void Reset()
    {
        // The return takes one step's time per step taken, e.g. 4 steps return over 4 ×
        // StepAnimationTime, so the count is cleared only after it is read here.
        HOTween.To(Indicator.transform, StepAnimationTime * m_count, new TweenParms()
            .Prop("localPosition", StartPoisition));

        m_count = 0;
    }
}
