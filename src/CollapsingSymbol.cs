/*
 * Controls a symbol's visual states and its HOTween animations. Awake hides the destroyed, idle
 * and match children so that only the active state shows. ShowDestroyedState swaps active for
 * destroyed and can destroy the object. The two factory methods build Sequences for the caller to
 * play.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;

public class CollapsingSymbol : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject ActiveState;
	public UnityEngine.GameObject DestroyedState;
	public UnityEngine.GameObject IdleState;
	public UnityEngine.GameObject MatchState;

	public string SymbolName {get; set;}

	private void Awake()
	{
		if (DestroyedState != null) 
		{
			DestroyedState.SetActive(false);
		}
		if (IdleState != null)
		{
			IdleState.SetActive(false);
		}
		if(MatchState != null)
		{
			MatchState.SetActive(false);
		}
	}

	/// <summary>
	/// The coroutine only waits durationSeconds when a destroyed state exists; without one,
	/// destruction happens at once. ActiveState must be assigned.
	/// </summary>
	public IEnumerator ShowDestroyedState(float durationSeconds, bool destroy)
	{
		ShowMatchState(false);
		ActiveState.SetActive(false);
		if (DestroyedState != null)
		{
			DestroyedState.SetActive(true);
			yield return new UnityEngine.WaitForSeconds(durationSeconds);
		}
		if (destroy) {
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	public void ShowMatchState(bool visible)
	{
		if (MatchState != null)
		{
			MatchState.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// Scales ActiveState to 1.3 over 0.2 s with ease-out, holds for delayDuringGrow, then returns
	/// to 1 over 0.2 s. For example, a delay of 0.5 gives 0.9 s in total. onComplete must be
	/// non-null, because it is called unchecked when the sequence finishes.
	/// </summary>
	public Sequence CreateGrowAnimation(Action onComplete, float delayDuringGrow)
	{
		Sequence result = new Sequence(new SequenceParms()
			        .OnComplete((e) => { onComplete(); }));
		result.Append(HOTween.To(ActiveState.transform, 0.2f, new TweenParms()
			.Prop("localScale", new UnityEngine.Vector3(1.3f, 1.3f, 1.0f),false)
			.Ease(EaseType.EaseOutQuad)));
		result.AppendInterval(delayDuringGrow);
		result.Append(HOTween.To(ActiveState.transform, 0.2f, new TweenParms()
			.Prop("localScale", new UnityEngine.Vector3(1.0f, 1.0f, 1.0f), false)
			.Ease(EaseType.EaseInQuad)));

		return result;
	}

	/// <summary>
	/// Rotates the whole symbol about Z to +20, -20, +20, -20 and back to 0 degrees, 0.1 s per
	/// step, 0.5 s in total. The grow animation, by contrast, scales only ActiveState.
	/// </summary>
	public Sequence CreateWigglerAnimation(Action onComplete)
	{
		Sequence result = new Sequence(new SequenceParms()
			        .OnComplete((e) => { onComplete(); }));
		result.Append(HOTween.To (transform, 0.1f, new TweenParms()
			.Prop("localRotation", UnityEngine.Quaternion.AngleAxis (20.0f, UnityEngine.Vector3.forward))));
		result.Append(HOTween.To (transform, 0.1f, new TweenParms()
			.Prop("localRotation", UnityEngine.Quaternion.AngleAxis (-20.0f, UnityEngine.Vector3.forward))));
		result.Append(HOTween.To (transform, 0.1f, new TweenParms()
			.Prop("localRotation", UnityEngine.Quaternion.AngleAxis (20.0f, UnityEngine.Vector3.forward))));
		result.Append(HOTween.To (transform, 0.1f, new TweenParms()
			.Prop("localRotation", UnityEngine.Quaternion.AngleAxis (-20.0f, UnityEngine.Vector3.forward))));
		result.Append(HOTween.To (transform, 0.1f, new TweenParms()
			.Prop("localRotation", UnityEngine.Quaternion.AngleAxis (0.0f, UnityEngine.Vector3.forward))));

		return result;
	}
}
