/*
 * Draws a slot reel as a drum: each symbol view sits on a wedge object, the wedges are spaced
 * around a holder by a fixed angle, and spinning turns them about the x axis through the holder.
 * CreateSymbolStrip has to run first, because it builds the wedges and views and sets the
 * per-symbol angle that every other method divides or multiplies by. Each frame, Update turns the
 * wedges in small substeps, sends any view that leaves the buffered range round to the strip's
 * other end with a new symbol, and halts at the stop target. When velocity is zero, Update
 * advances FollowingCurve instead. Shift, ShiftImmediate and ShiftSymbol turn the whole holder one
 * symbol angle per step, after which ReelShiftComplete renumbers the views, and
 * ResetSymbolPositions snaps the drum after spins, curves and SetPosition.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Holoville.HOTween;
using System.Linq;
using Holoville.HOTween.Core;

public class HDReelView : SimpleReelView
{
	/// <summary>
	/// Drum radius in local units; CreateSymbolStrip uses it both to offset the holder and to work
	/// out how many symbol heights fit around the drum.
	/// </summary>
	public float ReelRadius;
	/// <summary>
	/// Degrees between neighbouring wedges. It is zero until CreateSymbolStrip sets it.
	/// </summary>
	private float SymbolRotation;
	/// <summary>
	/// One wedge per symbol view, in the same order as SymbolViews; each view's transform parent is
	/// its wedge.
	/// </summary>
	private List<GameObject> Wedges;
	
	/// <summary>
	/// Fills the views in list order from topReelIndex minus the buffer. For example, with a buffer
	/// of 1 and topReelIndex 10, the views get symbols 9, 10, 11… and visible indexes -1, 0, 1…, so
	/// buffered views sit above the top row.
	/// </summary>
	public override void SetPosition(int topReelIndex)
	{
		CurrentIndex = topReelIndex;
		StartIndex = CurrentIndex;
		int startSymbolIndex = topReelIndex - BUFFER_SYMBOL_COUNT;
		for(int i=0;i<SymbolViews.Count;i++)
		{
			int currVisibleIdx = i - BUFFER_SYMBOL_COUNT;
			SimpleSymbol symbolView = SymbolViews[i];
			symbolView.WeightedSymbol = GetSymbolSafely(startSymbolIndex + i);
			symbolView.VisibleIndex = currVisibleIdx;
		}
		ResetSymbolPositions();
	}

	protected override void Update () 
	{		
		if(VelocityY == 0)
		{
			if(FollowingCurve != null)
				UpdateCurve();
			return;
		}
		
		int simulationSteps = 1;
		// Degrees to turn this frame, kept below a full turn.
		float vel = (VelocityY * Time.deltaTime * 50 * 3) % 360;
		// Splits a large turn so that no substep moves more than half a symbol angle, which keeps
		// index changes and wraps one slot at a time. For example, with a 20 degree symbol angle,
		// a 25 degree turn gives ceil(25/10) = 3 substeps of about 8.3 degrees each.
		if(vel > SymbolRotation/2)
		{
			simulationSteps = Math.Max(1, Mathf.CeilToInt(vel / (SymbolRotation / 2)));
			vel /= simulationSteps;
		}
		
		for(int s = 0; s < simulationSteps; s++)
		{
			if(OnReelSpin != null)
				OnReelSpin(this, vel);
			
			foreach(SimpleSymbol view in SymbolViews)
			{
				float change = -vel;
				float rotation = view.transform.eulerAngles.x%360 + change;
				int newIdx = GetVisibleIndexFromPosition(rotation);
				// A view past the last buffered slot jumps a full strip's worth of wedge angles to
				// the other end and, unless OverrideSuperSymbol claims it, takes the next symbol;
				// the branch below does the same in the other direction.
				if(newIdx >= VisibleSymbolHeight + BUFFER_SYMBOL_COUNT)
				{
					change += Wedges.Count * SymbolRotation;
					newIdx = GetVisibleIndexFromPosition(rotation + Wedges.Count * SymbolRotation);
					if(!OverrideSuperSymbol(view))
						view.WeightedSymbol = GetNextSymbol();
				}
				else if(newIdx < -BUFFER_SYMBOL_COUNT)
				{
					change -= Wedges.Count * SymbolRotation;
					newIdx = GetVisibleIndexFromPosition(rotation - Wedges.Count * SymbolRotation);
					if(!OverrideSuperSymbol(view))
						view.WeightedSymbol = GetNextSymbol();
				}
				Transform wedge = view.transform.parent;
				wedge.RotateAround(SymbolHolder.transform.position, 
				                   new Vector3(1, 0, 0), 
				                   change);
				view.VisibleIndex = newIdx;
			}
			
			// Until CurrentIndex reaches MustPassIndex, the stop target is not checked at all; on
			// reaching it, the reel jumps towards StopIndex if one is set.
			if(MustPassIndex != -1)
			{
				if(CurrentIndex == MustPassIndex)
				{
					if(StopIndex != -1)
						JumpToStopTargetIndex();
					MustPassIndex = -1;
				}

			}
			else if (StopIndex != -1 && CurrentIndex == StopIndex)
			{	
				// The reel stops only when the stop queue is empty and a view at visible index 0
				// passes the check below. Stopping clears the velocity, the pending velocity and
				// the target, snaps the drum, and then fires OnReelStopped. The break skips any
				// remaining substeps.
				if(StopQueue.Count == 0)
				{
					float topSymbolStopPosition = GetVisibleStopPosition(0);
					SimpleSymbol topSymbol = SymbolViews.FirstOrDefault(symbol=>{
						return symbol.VisibleIndex == 0 && symbol.transform.localRotation.x <= topSymbolStopPosition;
					});
					if(topSymbol != null)
					{
						VelocityY = 0;
						NextVelocity = 0;
						StopIndex = -1;
						ResetSymbolPositions();
						
						if(OnReelStopped != null)
							OnReelStopped(this);
						break;
					}
				}
			}
			
		}
		
		// A velocity requested during this frame takes effect from the next frame.
		if(VelocityY != NextVelocity)
		{
			VelocityY = NextVelocity;
		}
	}
	
	/// <summary>
	/// Each call adds the curve's value, in symbol angles, to the holder's current turn rather than
	/// setting an absolute angle, so the curve describes per-step movement.
	/// </summary>
	protected override void UpdateCurve()
	{
		ElapsedCurveTime	+= Time.fixedDeltaTime;
		// At the end time, the drum is snapped and the curve is dropped. The completion callback
		// is cleared after running so that it fires only once.
		if(ElapsedCurveTime >= CurveStopTime)
		{
			ResetSymbolPositions();
			FollowingCurve = null;
			if(OnCurveCompleteCallback != null)
			{
				OnCurveCompleteCallback();
				OnCurveCompleteCallback = null;
			}
			return;
		}

		float evaluate = FollowingCurve.Evaluate(ElapsedCurveTime);
		SymbolHolder.transform.RotateAround(SymbolHolder.transform.position, 
		                                    new Vector3(1, 0, 0), 
		                                    evaluate * SymbolRotation);
	}
	
	/// <summary>
	/// Needs a view whose VisibleIndex is VisibleSymbolHeight/2. The wedge angle is mapped into
	/// -180..180 so that the holder turns back the short way.
	/// </summary>
	protected override void ResetSymbolPositions()
	{
		SimpleSymbol symbol = SymbolViews.Find(s=>{ return s.VisibleIndex == VisibleSymbolHeight/2; });

		Transform wedge = symbol.transform.parent;

		float targetRot = wedge.transform.eulerAngles.x;
		if(targetRot > 180)
			targetRot -= 360;

		SymbolHolder.transform.RotateAround(SymbolHolder.transform.position,
		                                    new Vector3(1, 0, 0),
		                                    -targetRot);
	}
	
	protected override void CreateSymbolStrip()
	{
		Wedges = new List<GameObject>();
		SymbolViews = new List<SimpleSymbol>();
		
		// The holder moves forward by the radius while each wedge is placed back by the radius, so
		// the wedges start at the same spot and are then swung around the holder.
		SymbolHolder.transform.localPosition += new Vector3(0,0,ReelRadius);
		int symbolCount = VisibleSymbolHeight + 2 * BUFFER_SYMBOL_COUNT;
		// Symbol angle equals 360 divided by the whole number of symbol heights that fit around
		// the drum. For example, a radius of 3 and a symbol height of 1 give a circumference of
		// 18.85, which truncates to 18 symbols, so each symbol takes 20 degrees.
		SymbolRotation = 360f/(int)(2*System.Math.PI*ReelRadius / SymbolHeight) ;
			
		for(int i=0;i<symbolCount;i++)
		{
			GameObject wedge = new GameObject();
			wedge.transform.parent = SymbolHolder;
			wedge.transform.localPosition = new Vector3(0, 0, -ReelRadius);
			wedge.transform.localScale = Vector3.one;
			wedge.transform.RotateAround(SymbolHolder.transform.position, 
			                             new Vector3(1, 0, 0),
			                             i * -SymbolRotation);
			Wedges.Add(wedge);
			
			SimpleSymbol symbolView = (SimpleSymbol)SimpleSymbol.Instantiate(SymbolViewPrefab);
			symbolView.ReelIndex = ReelIndex;
			symbolView.ArtSet = SymbolArtSet;
			symbolView.transform.parent = Wedges[i].transform;
			symbolView.transform.localScale = Vector3.one;
			symbolView.transform.localPosition = Vector3.zero;
			symbolView.transform.localRotation = Quaternion.identity;
			symbolView.SymbolWidth = SymbolWidth;
			symbolView.SymbolHeight = SymbolHeight;
			symbolView = InitSymbol(symbolView);
			symbolView.UpdateSortLayer(SymbolSortOrderOverride);
			
			SymbolViews.Add(symbolView);			
		}
		
		// Links the views into a ring, so the first view's Previous is the last view and the last
		// view's Next is the first.
		for(int i=0;i<SymbolViews.Count;i++)
		{
			int PreviousViewIndex = i==0? SymbolViews.Count-1 : i-1;
			int NextViewIndex = (i+1)%SymbolViews.Count;
			SymbolViews[i].Previous = SymbolViews[PreviousViewIndex];
			SymbolViews[i].Next = SymbolViews[NextViewIndex];
		}
	}


	public override float GetVisibleStopPosition(int index)
	{
		// For example, with a 20 degree symbol angle, index 0 gives 40 degrees and index 2 gives
		// 0.
		return (index-2) * -SymbolRotation;
	}
	
	/// <summary>
	/// Angles just above zero map to negative indexes, and angles just below zero wrap to positive
	/// ones. For example, with 20 degrees and a strip of 5 views, 30 gives -1, while -30 becomes
	/// 330, then 16, then 16 - 18 = -2, and finally 2.
	/// </summary>
	public override int GetVisibleIndexFromPosition(float position)
	{

		if(position < 0)
			position += 360;
		
		float index = position/SymbolRotation;
		
		int idx = (int)index;
		if(idx > VisibleSymbolHeight + 2 * BUFFER_SYMBOL_COUNT)
			idx -= (int)Math.Round(360 / SymbolRotation);
		idx *= -1;
		
		return idx;
	} 
	
	
	public override void ShiftSymbol(SimpleSymbol symbolView, 
	                                 int direction, 
	                                 GameObject shiftAnimation,
	                                 int animatingSymbolIndex, 
	                                 float shiftSymbolSpeed,
	                                 bool instant = false,
	                                 Action shiftCompletedCallback = null)
	{		
		// The target is one symbol angle further about local x in the given direction, applied on
		// top of the holder's current rotation.
		Quaternion targetRotation = SymbolHolder.transform.localRotation * Quaternion.AngleAxis(direction * SymbolRotation, Vector3.right);
						
		GameObject shiftAnimationInstance = null;
		if(instant)
		{
			SymbolHolder.transform.localRotation = targetRotation;
			ReelShiftComplete(symbolView, direction, shiftAnimationInstance, shiftCompletedCallback);
		}else{
			// Tweens the holder over shiftSymbolSpeed seconds with an overshooting ease, and
			// renumbers the views only once the tween completes.
			HOTween.To(	SymbolHolder.transform, 
			           	shiftSymbolSpeed, 
			           	new TweenParms().Prop("localRotation", targetRotation)
			           	.Ease(EaseType.EaseInOutBack)
			           	.OnComplete(() => {				    
							ReelShiftComplete(symbolView, direction, shiftAnimationInstance, shiftCompletedCallback);
						}));
		}
		
	}
	
	// The holder's turn moved every symbol one place: each takes its new place, and one past the strip's end goes round to its other end, as in Update.
	public override void ReelShiftComplete(SimpleSymbol shiftedView, 
	                                      	int direction, 
	                                      	GameObject shiftAnimationInstance,
	                                      	Action shiftCompletedCallback)
	{	
		foreach(SimpleSymbol symbolView in SymbolViews)
		{
			float wrapRotation = 0;
			int newIndex = symbolView.VisibleIndex - direction;
			if (newIndex >= VisibleSymbolHeight + BUFFER_SYMBOL_COUNT)
			{
				wrapRotation = SymbolViews.Count * SymbolRotation;
				newIndex -= SymbolViews.Count;
				// For example, with 3 visible rows, a buffer of 1 and 5 views, a view at -1
				// shifted in direction 1 lands at -2. It then wraps to 3, its wedge turns back by
				// five symbol angles, and it shows the symbol at CurrentIndex + 3.
				symbolView.WeightedSymbol = GetSymbolSafely(CurrentIndex + newIndex);
			}
			else if (newIndex < -BUFFER_SYMBOL_COUNT)
			{
				wrapRotation = -SymbolViews.Count * SymbolRotation;
				newIndex += SymbolViews.Count;
				symbolView.WeightedSymbol = GetSymbolSafely(CurrentIndex + newIndex);
			}
			
			symbolView.transform.parent.RotateAround(SymbolHolder.transform.position, new Vector3(1, 0, 0), wrapRotation);
			symbolView.VisibleIndex = newIndex;
		}
		
		if(shiftAnimationInstance != null)
			Destroy(shiftAnimationInstance);
		
		if(shiftCompletedCallback != null)
			shiftCompletedCallback();
	}
	
	/// <summary>
	/// The sign of i gives the direction and its size the number of single-symbol steps. Each step
	/// is applied at once, and OnShiftComplete runs after the last one, so i = 0 does nothing and
	/// never calls it.
	/// </summary>
	public override void ShiftImmediate(int i, int reelIndex, SimpleMachineView view)
	{
		int dir = 1;
		if(i < 0)
			dir = -1;
		
		int shifts = Math.Abs(i);
		GameObject shiftAnimation = null;
		if(view is DeluxeMachine)
			shiftAnimation = (view as DeluxeMachine).SymbolSlidingInstance;
		
		for(int s = 0; s < shifts; s++)
		{
			int shiftIndex = (int)Math.Ceiling((double)view.Machine.Config.VisibleSymbolsPerReel / 2) + dir - 1;
			ShiftSymbol(null, dir, shiftAnimation, shiftIndex, 0, true);
			if(s == shifts -1)
				view.OnShiftComplete(reelIndex, i);
		}
	}
	
	public override void Shift(int i, int reelIndex, SimpleMachineView view, 
	            				float shiftStepDelay = 0.2f,
	            				float shiftSpeed = 0.1f,
	                            Action shiftCompletedCallback = null)
	{
		UXConfig config = PlatformConstants.GetConfig<UXConfig>();

		int direction = 1;
		if(i < 0)
			direction = -1;
		
		int shifts = Math.Abs(i);
		GameObject shiftAnimation = null;
		if(view is DeluxeMachine)
			shiftAnimation = (view as DeluxeMachine).SymbolSlidingInstance;
			
		Sequence sequence = new Sequence();
		// All increments happen while the sequence is built, before Play. Each finished tween then
		// decrements the counter, so shiftCompletedCallback waits for every shift's tween.
		int totalShiftsRemaining = 0;
		for(int s = 0; s < shifts; s++)
		{			
			totalShiftsRemaining++;
			sequence.AppendCallback(()=>{
				int shiftIndex = (int)Math.Ceiling((double)view.Machine.Config.VisibleSymbolsPerReel / 2) + direction - 1;
				ShiftSymbol(null, direction, shiftAnimation, shiftIndex, shiftSpeed, false, ()=>{
					if(--totalShiftsRemaining <= 0)
					{
						if(shiftCompletedCallback != null)
							shiftCompletedCallback();
					}
				});
			});
			// Each step lasts two shiftStepDelay intervals. OnShiftComplete runs on the sequence
			// clock one delay after the last shift starts, not when its tween ends. With the
			// defaults, it runs 0.2 seconds after that start, while the tween itself ends after
			// 0.1 seconds.
			sequence.AppendInterval(shiftStepDelay);
			if(s == shifts -1)
				sequence.AppendCallback(()=>{ view.OnShiftComplete(reelIndex, i); });
			sequence.AppendInterval(shiftStepDelay);
		}
		sequence.Play();
	}
	
	/// <summary>
	/// Queues twelve linear tweens, each time seconds long, that swing the reel out by twice the
	/// signed speed and back, alternating sides three times, so the shake lasts twelve times time.
	/// </summary>
	public override void ShakeReel(float time, float speed, int direction = 1){
		float delta;
		
		delta = direction * speed;

		float localRotX = transform.localRotation.x;
		Sequence s = new Sequence();
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX + delta*2, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX - delta*2, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX+delta*2, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX-delta*2, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX+delta*2, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX-delta*2, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Append(HOTween.To(this.transform, time, new TweenParms().Prop("localRotation", new Vector3(localRotX, transform.localRotation.y, transform.localRotation.z)).Ease(EaseType.Linear)));
		s.Play();
	}
}
