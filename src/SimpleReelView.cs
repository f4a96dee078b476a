/*
 * Animates one vertical slot reel as a ring of symbol views, a few more than the visible rows,
 * that scroll over a looping list of weighted symbols. Init measures the collider, builds the ring
 * and fixes the slot geometry. Spin sets a velocity, and each Update moves every view. A view that
 * leaves the buffered range wraps to the other end and is refilled through OverrideSuperSymbol or
 * GetNextSymbol, which also advance CurrentIndex. StopAt sets a target that Update checks until
 * the top visible view is in its slot, then snaps the views and raises OnReelStopped. Curve
 * following, symbol shifting and shaking reuse the same slot positions once the reel is still.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class SimpleReelView : MonoBehaviour
{
	/// <summary>
	/// Records a WeightedSymbol whose Symbol was replaced during a spin, so ResetReel can put the
	/// original back on that shared entry.
	/// </summary>
	protected struct SymbolSwapData
	{
		public WeightedSymbol SymbolParent;

		public Symbol OriginalSymbol;

		public SymbolSwapData(WeightedSymbol parent, Symbol originalSymbol)
		{
			this.SymbolParent = parent;
			this.OriginalSymbol = originalSymbol;
		}
	}

	public BoxCollider Box;

	public Transform SymbolHolder;

	public SimpleSymbol SymbolViewPrefab;

	public float VelocityY;

	/// <summary>
	/// Number of hidden views above and below the visible rows. Init raises it to 2 when the config
	/// has SuperSymbols, before CreateSymbolStrip reads it, so it also sets the size of the ring.
	/// </summary>
	protected int BUFFER_SYMBOL_COUNT = 1;

	/// <summary>
	/// Kept in creation order; a view's place on screen is given by its VisibleIndex and position,
	/// not by its place in this list.
	/// </summary>
	protected List<SimpleSymbol> SymbolViews;

	protected float SymbolWidth;

	protected float SymbolHeight;

	protected float HalfSymbolHeight;

	protected float ReelHeight;

	/// <summary>
	/// Height of the whole ring, buffers included. With 3 visible rows of height 1 and a buffer of
	/// 1 it is 5, and GetVisibleIndexFromPosition measures from its top edge.
	/// </summary>
	protected float ExtendedReelHeight;

	/// <summary>
	/// Velocity that Update copies into VelocityY at the end of each frame, so speed changes never
	/// take effect partway through a frame's movement.
	/// </summary>
	protected float NextVelocity;

	/// <summary>
	/// Copied from the config; only the value 2 changes behaviour, in JumpToStopTargetIndex.
	/// </summary>
	protected int ModAlignSwaps;

	protected int CenterSymbolIndex;

	protected AnimationCurve FollowingCurve;

	protected float ElapsedCurveTime;

	protected float CurveStopTime;

	protected Action OnCurveCompleteCallback;

	protected int SymbolSortOrderOverride;

	protected Spin LastSpin;

	protected SlotConfig SlotConfig;

	public tk2dSpriteCollectionData SymbolArtSet
	{
		get;
		set;
	}

	public Action<SimpleReelView> OnReelStopped
	{
		get;
		set;
	}

	public Action<SimpleReelView> OnReelReset
	{
		get;
		set;
	}

	public Action<SimpleReelView, float> OnReelSpin
	{
		get;
		set;
	}

	public Action<List<SimpleSymbol>> OnCreateSymbolStrip
	{
		get;
		set;
	}

	public Action<SimpleReelView, SimpleSymbol> OnSymbolRotation
	{
		get;
		set;
	}

	/// <summary>
	/// Symbols waiting here are handed out by GetNextSymbol before the strip is read, and a stop
	/// cannot complete while any remain.
	/// </summary>
	public Queue<WeightedSymbol> StopQueue
	{
		get;
		protected set;
	}

	public List<WeightedSymbol> ReelSymbols
	{
		get;
		protected set;
	}

	protected List<SymbolSwapData> SymbolSwaps
	{
		get;
		set;
	}

	public int StartIndex
	{
		get;
		protected set;
	}

	/// <summary>
	/// Strip index of the symbol in the top visible row. It steps backwards while the velocity is
	/// positive and forwards while it is negative, wrapping into the strip's range.
	/// </summary>
	public int CurrentIndex
	{
		get;
		protected set;
	}

	/// <summary>
	/// Strip index requested by StopAt; -1 means no stop is pending.
	/// </summary>
	public int StopIndex
	{
		get;
		protected set;
	}

	/// <summary>
	/// While not -1, the jump to the stop target waits until CurrentIndex reaches this index, so a
	/// tease super symbol can scroll past completely first.
	/// </summary>
	public int MustPassIndex
	{
		get;
		protected set;
	}

	public int ReelIndex
	{
		get;
		protected set;
	}

	public int VisibleSymbolHeight
	{
		get;
		protected set;
	}

	public bool IsSpinning => VelocityY != 0f;

	protected void Start()
	{
		// Update and GetNextSymbol read StopQueue, so the reel must not spin before Unity has run
		// Start.
		StopQueue = new Queue<WeightedSymbol>();
	}

	public virtual void Init(List<WeightedSymbol> reelSymbols, int visibleSymbolHeight, int reelIndex, SlotConfig config, int symbolSortOrderOverride)
	{
		// These checks only log and execution continues; Box is read a few lines down.
		if (Box == null)
		{
			Debug.LogError("Bounds not set for Machine Reel");
		}
		if (SymbolViewPrefab == null)
		{
			Debug.LogError("SymbolView Prefab not set for Machine Reel");
		}
		if (SymbolHolder == null)
		{
			Debug.LogError("SymbolHolder not set for Machine Reel");
		}
		ReelSymbols = reelSymbols;
		ReelIndex = reelIndex;
		StartIndex = -1;
		MustPassIndex = -1;
		VisibleSymbolHeight = visibleSymbolHeight;
		CenterSymbolIndex = VisibleSymbolHeight / 2;
		ModAlignSwaps = config.ModulusAlignedSwaps;
		SymbolSortOrderOverride = symbolSortOrderOverride;
		Vector3 size = Box.size;
		ReelHeight = size.y;
		SymbolWidth = size.x;
		// Example: a Box 3 units tall with 3 visible rows gives SymbolHeight 1 and
		// HalfSymbolHeight 0.5.
		SymbolHeight = ReelHeight / (float)visibleSymbolHeight;
		HalfSymbolHeight = SymbolHeight / 2f;
		SlotConfig = config;
		if (SlotConfig.SuperSymbols != null)
		{
			BUFFER_SYMBOL_COUNT = 2;
		}
		ExtendedReelHeight = (float)(visibleSymbolHeight + 2 * BUFFER_SYMBOL_COUNT) * SymbolHeight;
		SymbolSwaps = new List<SymbolSwapData>();
		CreateSymbolStrip();
	}

	/// <summary>
	/// Places every view in its resting slot, from visible index -BUFFER_SYMBOL_COUNT downward, and
	/// fills it from the strip starting BUFFER_SYMBOL_COUNT entries above topReelIndex. Example:
	/// with a buffer of 1 and topReelIndex 0, the first view sits at index -1 and shows the last
	/// strip entry.
	/// </summary>
	public virtual void SetPosition(int topReelIndex)
	{
		CurrentIndex = topReelIndex;
		StartIndex = CurrentIndex;
		int firstIndex = topReelIndex - BUFFER_SYMBOL_COUNT;
		for (int i = 0; i < SymbolViews.Count; i++)
		{
			int visibleIndex = i - BUFFER_SYMBOL_COUNT;
			SimpleSymbol simpleSymbol = SymbolViews[i];
			simpleSymbol.WeightedSymbol = GetSymbolSafely(firstIndex + i);
			simpleSymbol.VisibleIndex = visibleIndex;
			Vector3 localPosition = simpleSymbol.transform.localPosition;
			localPosition.x = 0f;
			localPosition.y = GetVisibleStopPosition(visibleIndex);
			localPosition.z = 0f;
			simpleSymbol.transform.localPosition = localPosition;
		}
	}

	/// <summary>
	/// Undoes each SuperStack replacement that GetNextSymbol made on the shared ReelSymbols
	/// entries, then forgets them.
	/// </summary>
	public void ResetReel()
	{
		foreach (SymbolSwapData symbolSwap in SymbolSwaps)
		{
			symbolSwap.SymbolParent.Symbol = symbolSwap.OriginalSymbol;
		}
		SymbolSwaps.Clear();
		if (OnReelReset != null)
		{
			OnReelReset(this);
		}
	}

	/// <summary>
	/// The sign of magnitude sets the direction: positive scrolls the symbols down. StartIndex is
	/// kept so OverrideSuperSymbol can place tease positions relative to where this spin began.
	/// </summary>
	public void Spin(float magnitude, Spin spin = null)
	{
		LastSpin = spin;
		StopIndex = -1;
		StartIndex = CurrentIndex;
		VelocityY = magnitude;
		NextVelocity = magnitude;
	}

	/// <summary>
	/// If the reel is already still, the stop is reported at once and nothing moves. Otherwise the
	/// jump to the target is made now, or later by Update when a must-pass index is pending.
	/// </summary>
	public void StopAt(int topIndex)
	{
		if (!IsSpinning)
		{
			if (OnReelStopped != null)
			{
				OnReelStopped(this);
			}
			return;
		}
		StopIndex = WrapIndexSafely(topIndex);
		if (MustPassIndex == -1)
		{
			JumpToStopTargetIndex();
		}
	}

	/// <summary>
	/// Moves CurrentIndex ahead of StopIndex by one full ring of views, so the remaining wraps
	/// refill every view before CurrentIndex reaches StopIndex. Example: buffer 1, 3 rows, positive
	/// direction, StopIndex 10 gives 1 + 10 + 4 = 15; five more wraps then bring CurrentIndex down
	/// to 10.
	/// </summary>
	protected void JumpToStopTargetIndex()
	{
		int direction = GetDirection();
		int targetIndex = WrapIndexSafely(direction * BUFFER_SYMBOL_COUNT + StopIndex + direction * (VisibleSymbolHeight + BUFFER_SYMBOL_COUNT));
		// With a modulus of 2 the target is nudged one step so that it has the same parity as
		// CurrentIndex, making the jump an even number of entries. Example: CurrentIndex 8 and
		// target 15 become 16.
		if (ModAlignSwaps == 2 && CurrentIndex % ModAlignSwaps != targetIndex % ModAlignSwaps)
		{
			targetIndex += direction;
		}
		CurrentIndex = targetIndex;
	}

	/// <summary>
	/// With directSetting, percent is taken as the new absolute velocity instead of a fraction of
	/// the current one.
	/// </summary>
	public void ScaleSpeed(float percent, bool directSetting = false)
	{
		if (directSetting)
		{
			NextVelocity = percent;
		}
		else
		{
			NextVelocity = VelocityY * percent;
		}
	}

	public void ScaleSpeedSmooth(float percent, float time)
	{
		// HOTween finds NextVelocity by its name, so renaming that field stops this tween. Update
		// then carries the tweened value into VelocityY each frame.
		TweenParms parms = new TweenParms().Prop("NextVelocity", VelocityY * percent, isRelative: false).Ease(EaseType.EaseInOutCirc);
		HOTween.To(this, time, parms);
	}

	public void SetSymbolImageSuffix(string suffix = "")
	{
		foreach (SimpleSymbol symbolView in SymbolViews)
		{
			symbolView.SetSpriteSuffix(suffix);
		}
	}

	public void SetSymbolTint(Color color)
	{
		foreach (SimpleSymbol symbolView in SymbolViews)
		{
			symbolView.SetTint(color);
		}
	}

	/// <summary>
	/// While the reel is still, Update only plays a curve set by FollowCurve.
	/// </summary>
	protected virtual void Update()
	{
		if (VelocityY == 0f)
		{
			if (FollowingCurve != null)
			{
				UpdateCurve();
			}
			return;
		}
		int steps = 1;
		// The factor 50 scales the velocity to units per second. Example: velocity 1 at 0.02 s per
		// frame moves 1 unit.
		float distance = VelocityY * Time.deltaTime * 50f;
		// While a stop is pending, a long move is cut into pieces no longer than half a symbol, so
		// the stop check below runs often enough not to skip the stop slot. Example: distance 1.2
		// with half height 0.5 gives 3 steps of 0.4.
		if (StopIndex != -1 && distance > HalfSymbolHeight)
		{
			steps = Math.Max(1, Mathf.CeilToInt(distance / HalfSymbolHeight));
			distance /= (float)steps;
		}
		for (int i = 0; i < steps; i++)
		{
			if (OnReelSpin != null)
			{
				OnReelSpin(this, distance);
			}
			foreach (SimpleSymbol symbolView in SymbolViews)
			{
				Vector3 localPosition = symbolView.transform.localPosition;
				localPosition.y -= distance;
				int visibleIndex = GetVisibleIndexFromPosition(localPosition.y);
				// The view has passed below the bottom buffer, so it jumps up by the ring height
				// to the top and receives the next symbol. Example: 5 views of height 1; y -2.6
				// maps to index 4, is moved to 2.4 and becomes index -1.
				if (visibleIndex >= VisibleSymbolHeight + BUFFER_SYMBOL_COUNT)
				{
					localPosition.y += (float)SymbolViews.Count * SymbolHeight;
					visibleIndex = GetVisibleIndexFromPosition(localPosition.y);
					if (!OverrideSuperSymbol(symbolView))
					{
						symbolView.WeightedSymbol = GetNextSymbol();
					}
					if (OnSymbolRotation != null)
					{
						OnSymbolRotation(this, symbolView);
					}
				}
				else if (visibleIndex < -BUFFER_SYMBOL_COUNT)
				{
					localPosition.y -= (float)SymbolViews.Count * SymbolHeight;
					visibleIndex = GetVisibleIndexFromPosition(localPosition.y);
					if (!OverrideSuperSymbol(symbolView))
					{
						symbolView.WeightedSymbol = GetNextSymbol();
					}
					if (OnSymbolRotation != null)
					{
						OnSymbolRotation(this, symbolView);
					}
				}
				symbolView.transform.localPosition = localPosition;
				symbolView.VisibleIndex = visibleIndex;
			}
			// A pending must-pass index blocks the normal stop check. Reaching it makes the
			// deferred jump to the stop target, if a stop has been requested.
			if (MustPassIndex != -1)
			{
				if (CurrentIndex == MustPassIndex)
				{
					if (StopIndex != -1)
					{
						JumpToStopTargetIndex();
					}
					MustPassIndex = -1;
				}
			}
			else if (StopIndex != -1 && CurrentIndex == StopIndex && StopQueue.Count == 0)
			{
				float topSymbolStopPosition = GetVisibleStopPosition(0);
				SimpleSymbol stoppedSymbol = SymbolViews.FirstOrDefault((SimpleSymbol s) => s.VisibleIndex == 0 && s.transform.localPosition.y <= topSymbolStopPosition);
				if (stoppedSymbol != null)
				{
					VelocityY = 0f;
					NextVelocity = 0f;
					StopIndex = -1;
					ResetSymbolPositions();
					if (OnReelStopped != null)
					{
						OnReelStopped(this);
					}
					break;
				}
			}
		}
		if (VelocityY != NextVelocity)
		{
			VelocityY = NextVelocity;
		}
	}

	/// <summary>
	/// Decides whether the view being recycled shows a piece of a super symbol from one of the
	/// user's active SuperSymbolVisualBuffs. It returns true after filling the view itself, so the
	/// caller skips GetNextSymbol.
	/// </summary>
	public bool OverrideSuperSymbol(SimpleSymbol symbolView)
	{
		// A recycled view may still carry a piece from its previous pass, so that piece is cleared
		// before anything else.
		symbolView.RemoveSymbolComponentsOfType<SuperSymbolComponent>();
		SuperSymbolVisualBuff superSymbolVisualBuff = null;
		// Index that CurrentIndex will move to when the next symbol is taken.
		int nextCurrentIndex = CurrentIndex - GetDirection();
		int symbolStartIndex = -1;
		// Stopping case. The buff's rows sit BUFFER_SYMBOL_COUNT + Y entries past StopIndex, and
		// the next index is moved past the strip length when it is below StopIndex so the range
		// test works across the wrap. Example: StopIndex 10, buffer 2, Y 1, Size 2 gives rows 13
		// and 14.
		if (StopIndex != -1 && MustPassIndex == -1)
		{
			int unwrappedNextCurrentIndex = (nextCurrentIndex < StopIndex) ? (nextCurrentIndex + ReelSymbols.Count) : nextCurrentIndex;
			superSymbolVisualBuff = (UserManager.Instance.User.BuffManager.ActiveBuffs.Find(delegate(Buff b)
			{
				if (!(b is SuperSymbolVisualBuff))
				{
					return false;
				}
				SuperSymbolVisualBuff visualBuff = b as SuperSymbolVisualBuff;
				int buffStartIndex = StopIndex + BUFFER_SYMBOL_COUNT + visualBuff.Y;
				// Find stops at the first match, so symbolStartIndex ends up holding the start of
				// the matched buff.
				symbolStartIndex = buffStartIndex;
				int buffEndIndex = StopIndex + BUFFER_SYMBOL_COUNT + visualBuff.Y + visualBuff.Size;
				return !visualBuff.IsTeasedMiss && visualBuff.X <= ReelIndex && visualBuff.X + visualBuff.Size > ReelIndex && buffStartIndex <= unwrappedNextCurrentIndex && buffEndIndex > unwrappedNextCurrentIndex;
			}) as SuperSymbolVisualBuff);
		}
		else if (StartIndex != -1)
		{
			superSymbolVisualBuff = (UserManager.Instance.User.BuffManager.ActiveBuffs.Find(delegate(Buff b)
			{
				if (!(b is SuperSymbolVisualBuff))
				{
					return false;
				}
				SuperSymbolVisualBuff visualBuff = b as SuperSymbolVisualBuff;
				int teaseIndex = StartIndex - visualBuff.Size;
				foreach (int teaseOffset in visualBuff.TeaseOffsets)
				{
					teaseIndex = WrapIndexSafely(teaseIndex - (teaseOffset + visualBuff.Size));
					int unwrappedNextCurrentIndex = (nextCurrentIndex < teaseIndex) ? (nextCurrentIndex + ReelSymbols.Count) : nextCurrentIndex;
					int buffStartIndex = teaseIndex + BUFFER_SYMBOL_COUNT;
					symbolStartIndex = buffStartIndex;
					int buffEndIndex = teaseIndex + BUFFER_SYMBOL_COUNT + visualBuff.Size;
					if (visualBuff.X <= ReelIndex && visualBuff.X + visualBuff.Size > ReelIndex && buffStartIndex <= unwrappedNextCurrentIndex && buffEndIndex > unwrappedNextCurrentIndex)
					{
						// Writes MustPassIndex from inside the predicate so that a stop requested
						// later waits until the tease has scrolled by.
						MustPassIndex = WrapIndexSafely(buffStartIndex);
						return true;
					}
				}
				return false;
			}) as SuperSymbolVisualBuff);
		}
		if (superSymbolVisualBuff != null)
		{
			// Takes one strip symbol so CurrentIndex advances just as it would for an ordinary
			// refill; the symbol it returns is discarded.
			GetNextSymbol();
			int unwrappedCurrentIndex = (CurrentIndex < symbolStartIndex) ? (CurrentIndex + ReelSymbols.Count) : CurrentIndex;
			WeightedSymbol weightedSymbol = new WeightedSymbol
			{
				Symbol = superSymbolVisualBuff.SuperSymbol
			};
			// The component records the piece's column offset inside the buff and its row offset,
			// counted from the buff's start on the unwrapped index.
			symbolView.AddSymbolComponent(new SuperSymbolComponent(superSymbolVisualBuff, ReelIndex - superSymbolVisualBuff.X, unwrappedCurrentIndex - symbolStartIndex));
			symbolView.WeightedSymbol = weightedSymbol;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Positions follow the curve as a multiple of SymbolHeight away from each resting slot, so a
	/// value of 1 lowers every view by one row. Time advances by the fixed step once per call, not
	/// by the frame time.
	/// </summary>
	protected virtual void UpdateCurve()
	{
		ElapsedCurveTime += Time.fixedDeltaTime;
		if (ElapsedCurveTime >= CurveStopTime)
		{
			// When the last key's time is reached, the views are snapped back, the curve is
			// dropped and the callback is cleared after it runs, so it fires once.
			ResetSymbolPositions();
			FollowingCurve = null;
			if (OnCurveCompleteCallback != null)
			{
				OnCurveCompleteCallback();
				OnCurveCompleteCallback = null;
			}
			return;
		}
		float curveOffset = FollowingCurve.Evaluate(ElapsedCurveTime);
		foreach (SimpleSymbol symbolView in SymbolViews)
		{
			float visibleStopPosition = GetVisibleStopPosition(symbolView.VisibleIndex);
			visibleStopPosition -= SymbolHeight * curveOffset;
			Vector3 localPosition = symbolView.transform.localPosition;
			localPosition.y = visibleStopPosition;
			symbolView.transform.localPosition = localPosition;
		}
	}

	protected virtual void ResetSymbolPositions()
	{
		foreach (SimpleSymbol symbolView in SymbolViews)
		{
			Vector3 localPosition = symbolView.transform.localPosition;
			localPosition.y = GetVisibleStopPosition(symbolView.VisibleIndex);
			symbolView.transform.localPosition = localPosition;
		}
	}

	/// <summary>
	/// Queued stop symbols come first and do not move CurrentIndex. Otherwise CurrentIndex steps
	/// against the direction, and the entry for the row that is coming into view is returned:
	/// BUFFER_SYMBOL_COUNT above the new top when moving down, or just below the bottom buffer when
	/// moving up.
	/// </summary>
	protected WeightedSymbol GetNextSymbol()
	{
		if (StopQueue.Count > 0)
		{
			return StopQueue.Dequeue();
		}
		int direction = GetDirection();
		CurrentIndex = WrapIndexSafely(CurrentIndex - direction);
		WeightedSymbol weightedSymbol;
		if (direction > 0)
		{
			weightedSymbol = GetSymbolSafely(CurrentIndex - BUFFER_SYMBOL_COUNT);
		}
		else if (direction < 0)
		{
			weightedSymbol = GetSymbolSafely(CurrentIndex + VisibleSymbolHeight + BUFFER_SYMBOL_COUNT);
		}
		else
		{
			weightedSymbol = GetSymbolSafely(CurrentIndex);
		}
		// A SuperStack entry is replaced on the shared ReelSymbols object, and the original is
		// logged for ResetReel. The replacement is the spin's SuperStackDisplayMechanic symbol
		// when one exists, otherwise the first symbol of the first mechanic weight list.
		if (weightedSymbol.Symbol.Name == "SuperStack")
		{
			if (LastSpin == null)
			{
				SymbolSwaps.Add(new SymbolSwapData(weightedSymbol, weightedSymbol.Symbol));
				weightedSymbol.Symbol = SlotConfig.MechanicWeights[0][0].Symbol;
			}
			else
			{
				SuperStackDisplayMechanic superStackDisplayMechanic = LastSpin.Result.DisplayMechanics.Find((DisplayMechanic s) => s as SuperStackDisplayMechanic != null) as SuperStackDisplayMechanic;
				if (superStackDisplayMechanic == null)
				{
					SymbolSwaps.Add(new SymbolSwapData(weightedSymbol, weightedSymbol.Symbol));
					weightedSymbol.Symbol = SlotConfig.MechanicWeights[0][0].Symbol;
				}
				else
				{
					SymbolSwaps.Add(new SymbolSwapData(weightedSymbol, weightedSymbol.Symbol));
					weightedSymbol.Symbol = superStackDisplayMechanic.Symbol;
				}
			}
		}
		return weightedSymbol;
	}

	/// <summary>
	/// Brings any index into 0 to Count - 1. Example: with 20 entries, -3 becomes 17 and 45 becomes
	/// 5.
	/// </summary>
	protected int WrapIndexSafely(int index)
	{
		while (index < 0 && ReelSymbols.Count > 0)
		{
			index += ReelSymbols.Count;
		}
		if (index >= ReelSymbols.Count)
		{
			index %= ReelSymbols.Count;
		}
		return index;
	}

	protected WeightedSymbol GetSymbolSafely(int index)
	{
		return ReelSymbols[WrapIndexSafely(index)];
	}

	/// <summary>
	/// Builds one view per visible row plus the buffers at each end, and links them into a ring
	/// through Previous and Next, so the last view's Next is the first.
	/// </summary>
	protected virtual void CreateSymbolStrip()
	{
		SymbolViews = new List<SimpleSymbol>();
		int symbolCount = VisibleSymbolHeight + 2 * BUFFER_SYMBOL_COUNT;
		for (int i = 0; i < symbolCount; i++)
		{
			SimpleSymbol simpleSymbol = UnityEngine.Object.Instantiate(SymbolViewPrefab);
			simpleSymbol.ReelIndex = ReelIndex;
			simpleSymbol.ArtSet = SymbolArtSet;
			simpleSymbol.transform.parent = SymbolHolder;
			simpleSymbol.transform.localScale = Vector3.one;
			simpleSymbol.SymbolWidth = SymbolWidth;
			simpleSymbol.SymbolHeight = SymbolHeight;
			// Subclasses can adjust or swap each view here; the value returned is the one stored.
			simpleSymbol = InitSymbol(simpleSymbol);
			simpleSymbol.UpdateSortLayer(SymbolSortOrderOverride);
			SymbolViews.Add(simpleSymbol);
		}
		for (int j = 0; j < SymbolViews.Count; j++)
		{
			int previousIndex = ((j == 0) ? (SymbolViews.Count - 1) : (j - 1));
			int nextIndex = (j + 1) % SymbolViews.Count;
			SymbolViews[j].Previous = SymbolViews[previousIndex];
			SymbolViews[j].Next = SymbolViews[nextIndex];
		}
		if (OnCreateSymbolStrip != null)
		{
			OnCreateSymbolStrip(SymbolViews);
		}
	}

	protected virtual SimpleSymbol InitSymbol(SimpleSymbol symbol)
	{
		return symbol;
	}

	/// <summary>
	/// The curve runs until the time of its last key.
	/// </summary>
	public void FollowCurve(AnimationCurve curve, Action onCurveComplete)
	{
		ElapsedCurveTime = 0f;
		OnCurveCompleteCallback = onCurveComplete;
		CurveStopTime = curve[curve.length - 1].time;
		FollowingCurve = curve;
	}

	/// <summary>
	/// Centre of a row slot, measured from the middle of the Box. Example: height 3 and symbol
	/// height 1 give 1 for row 0, -1 for row 2 and 2 for row -1.
	/// </summary>
	public virtual float GetVisibleStopPosition(int index)
	{
		return ReelHeight / 2f - (float)index * SymbolHeight - HalfSymbolHeight;
	}

	public SimpleSymbol GetSymbolAtIndex(int visibleIndex)
	{
		return SymbolViews.FirstOrDefault((SimpleSymbol s) => s.VisibleIndex == visibleIndex);
	}

	public virtual void SetSymbolAtIndex(int visibleIndex, Symbol symbol)
	{
		for (int i = 0; i < SymbolViews.Count; i++)
		{
			if (SymbolViews[i].VisibleIndex == visibleIndex)
			{
				SymbolViews[i].WeightedSymbol = new WeightedSymbol
				{
					Symbol = symbol
				};
				break;
			}
		}
	}

	/// <summary>
	/// Inverse of the slot positions, measured from the top of the extended ring. The cast
	/// truncates toward zero, so a small overshoot above the top edge still yields
	/// -BUFFER_SYMBOL_COUNT. Example: extended height 5, buffer 1, y 1 gives (2.5 - 1) / 1 = 1.5,
	/// which becomes 1 and then row 0.
	/// </summary>
	public virtual int GetVisibleIndexFromPosition(float position)
	{
		return (int)((ExtendedReelHeight / 2f - position) / SymbolHeight) - BUFFER_SYMBOL_COUNT;
	}

	protected int GetDirection()
	{
		if (VelocityY == 0f)
		{
			return 0;
		}
		if (VelocityY > 0f)
		{
			return 1;
		}
		return -1;
	}

	/// <summary>
	/// Moves one view by one row: a positive direction raises it. HOTween tweens the view's
	/// ShiftingY by name, and OnUpdate copies it to the transform; the instant path sets the target
	/// directly. Only the view in the animating row gets a copy of the slide animation.
	/// </summary>
	public virtual void ShiftSymbol(SimpleSymbol symbolView, int direction, GameObject shiftAnimation, int animatingSymbolIndex, float shiftSymbolSpeed, bool instant = false, Action shiftCompletedCallback = null)
	{
		float startY = symbolView.transform.localPosition.y;
		symbolView.ShiftingY = startY;
		float targetY = startY + (float)direction * SymbolHeight;
		GameObject shiftAnimationInstance = null;
		if (shiftAnimation != null && symbolView.VisibleIndex == animatingSymbolIndex)
		{
			shiftAnimationInstance = UnityEngine.Object.Instantiate(shiftAnimation);
			shiftAnimationInstance.transform.parent = symbolView.transform;
			shiftAnimationInstance.transform.localPosition = Vector3.zero;
			shiftAnimationInstance.transform.localRotation = Quaternion.identity;
		}
		if (instant)
		{
			symbolView.transform.localPosition = new Vector3(symbolView.transform.localPosition.x, targetY, symbolView.transform.localPosition.z);
			ReelShiftComplete(symbolView, direction, shiftAnimationInstance, shiftCompletedCallback);
			return;
		}
		TweenParms parms = new TweenParms().Prop("ShiftingY", targetY).Ease(EaseType.EaseInOutBack).OnUpdate(delegate
		{
			symbolView.transform.localPosition = new Vector3(symbolView.transform.localPosition.x, symbolView.ShiftingY, symbolView.transform.localPosition.z);
		})
			.OnComplete(delegate
			{
				ReelShiftComplete(symbolView, direction, shiftAnimationInstance, shiftCompletedCallback);
			});
		HOTween.To(symbolView, shiftSymbolSpeed, parms);
	}

	/// <summary>
	/// The view's row drops by the direction. If it leaves the buffered range, it wraps around the
	/// ring and takes the strip symbol for its new row, counted from CurrentIndex, which shifting
	/// does not change. Example: 5 views and buffer 1, direction 1, row -1 becomes -2, so it moves
	/// down 5 rows to row 3.
	/// </summary>
	public virtual void ReelShiftComplete(SimpleSymbol symbolView, int direction, GameObject shiftAnimationInstance, Action shiftCompletedCallback)
	{
		Vector3 localPosition = symbolView.transform.localPosition;
		int visibleIndex = symbolView.VisibleIndex - direction;
		if (visibleIndex >= VisibleSymbolHeight + BUFFER_SYMBOL_COUNT)
		{
			localPosition.y += (float)SymbolViews.Count * SymbolHeight;
			visibleIndex -= SymbolViews.Count;
			symbolView.WeightedSymbol = GetSymbolSafely(CurrentIndex + visibleIndex);
		}
		else if (visibleIndex < -BUFFER_SYMBOL_COUNT)
		{
			localPosition.y -= (float)SymbolViews.Count * SymbolHeight;
			visibleIndex += SymbolViews.Count;
			symbolView.WeightedSymbol = GetSymbolSafely(CurrentIndex + visibleIndex);
		}
		symbolView.transform.localPosition = localPosition;
		symbolView.VisibleIndex = visibleIndex;
		if (shiftAnimationInstance != null)
		{
			UnityEngine.Object.Destroy(shiftAnimationInstance);
		}
		if (shiftCompletedCallback != null)
		{
			shiftCompletedCallback();
		}
	}

	public virtual void ShiftImmediate(int i, int reelIndex, SimpleMachineView view)
	{
		int direction = 1;
		if (i < 0)
		{
			direction = -1;
		}
		int shiftCount = Math.Abs(i);
		GameObject shiftAnimation = null;
		if (view is DeluxeMachine)
		{
			shiftAnimation = (view as DeluxeMachine).SymbolSlidingInstance;
		}
		for (int j = 0; j < shiftCount; j++)
		{
			// The animated row is the middle row, moved one row for a negative direction. Example:
			// 3 rows gives ceil(1.5) = 2, so row 2, or row 0 when the direction is -1.
			int animatingSymbolIndex = (int)Math.Ceiling((float)view.Machine.Config.VisibleSymbolsPerReel / 2f) + direction - 1;
			foreach (SimpleSymbol symbolView in SymbolViews)
			{
				ShiftSymbol(symbolView, direction, shiftAnimation, animatingSymbolIndex, 0f, instant: true);
			}
			// The machine is told once, after the last step; a shift of 0 never tells it.
			if (j == shiftCount - 1)
			{
				view.OnShiftComplete(reelIndex, i);
			}
		}
	}

	public virtual void Shift(int i, int reelIndex, SimpleMachineView view, float shiftStepDelay = 0.2f, float shiftSpeed = 0.1f, Action shiftCompletedCallback = null)
	{
		UXConfig config = PlatformConstants.GetConfig<UXConfig>();
		int direction = 1;
		if (i < 0)
		{
			direction = -1;
		}
		int shiftCount = Math.Abs(i);
		GameObject shiftAnimation = null;
		if (view is DeluxeMachine)
		{
			shiftAnimation = (view as DeluxeMachine).SymbolSlidingInstance;
		}
		Holoville.HOTween.Sequence sequence = new Holoville.HOTween.Sequence();
		// Counts one tween per view per step, so the caller's callback runs only after every tween
		// has finished.
		int totalShiftsRemaining = 0;
		for (int j = 0; j < shiftCount; j++)
		{
			totalShiftsRemaining += SymbolViews.Count;
			sequence.AppendCallback(delegate
			{
				int animatingSymbolIndex = (int)Math.Ceiling((float)view.Machine.Config.VisibleSymbolsPerReel / 2f) + direction - 1;
				foreach (SimpleSymbol symbolView in SymbolViews)
				{
					ShiftSymbol(symbolView, direction, shiftAnimation, animatingSymbolIndex, shiftSpeed, instant: false, delegate
					{
						totalShiftsRemaining--;
						if (totalShiftsRemaining <= 0 && shiftCompletedCallback != null)
						{
							shiftCompletedCallback();
						}
					});
				}
			});
			sequence.AppendInterval(shiftStepDelay);
			// The machine is told one step delay after the last step starts. With the default 0.2
			// s delay and 0.1 s tweens, those tweens have ended by then.
			if (j == shiftCount - 1)
			{
				sequence.AppendCallback(delegate
				{
					view.OnShiftComplete(reelIndex, i);
				});
			}
			sequence.AppendInterval(shiftStepDelay);
		}
		sequence.Play();
	}

	/// <summary>
	/// True only if an entry with this name on the strip is made of more than one piece.
	/// </summary>
	public bool IsSymbolMultiPieces(string name)
	{
		foreach (WeightedSymbol reelSymbol in ReelSymbols)
		{
			if (reelSymbol.TotalPieces > 1 && reelSymbol.Symbol.Name == name)
			{
				return true;
			}
		}
		return false;
	}

	public List<SimpleSymbol> GetSymbolViews()
	{
		return SymbolViews;
	}

	/// <summary>
	/// Plays twelve linear tweens, each lasting time: three cycles of up, back, down and back, to 2
	/// × speed × direction from the starting y. It ends at the starting y after 12 × time.
	/// </summary>
	public virtual void ShakeReel(float time, float speed, int direction = 1)
	{
		float offset = (float)direction * speed;
		float y = base.transform.localPosition.y;
		Holoville.HOTween.Sequence sequence = new Holoville.HOTween.Sequence();
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y + offset * 2f, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y - offset * 2f, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y + offset * 2f, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y - offset * 2f, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y + offset * 2f, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y - offset * 2f, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Append(HOTween.To(base.transform, time, new TweenParms().Prop("localPosition", new Vector3(base.transform.localPosition.x, y, base.transform.localPosition.z)).Ease(EaseType.Linear)));
		sequence.Play();
	}

	/// <summary>
	/// The loop values are used as visible rows 0 to Count - 1. Views in the top buffer, with
	/// negative rows, are not reached, and rows past the bottom buffer have no view and are passed
	/// over.
	/// </summary>
	public void SetAllVisibleSymbolsActive(bool visible)
	{
		for (int i = 0; i < SymbolViews.Count; i++)
		{
			SetVisibleSymbolActive(visible, i);
		}
	}

	public void SetVisibleSymbolActive(bool visible, int index)
	{
		SimpleSymbol symbolAtIndex = GetSymbolAtIndex(index);
		if (symbolAtIndex != null)
		{
			// For a GenericSymbol, its sprite object is toggled as well as the symbol itself.
			if (symbolAtIndex is GenericSymbol && ((GenericSymbol)symbolAtIndex).Sprite != null)
			{
				((GenericSymbol)symbolAtIndex).Sprite.gameObject.SetActive(visible);
			}
			symbolAtIndex.SetSymbolActive(visible);
		}
	}

	public float GetSymbolWidth()
	{
		return SymbolWidth;
	}

	public float GetSymbolHeight()
	{
		return SymbolHeight;
	}

	public virtual void ShowWinAnimation()
	{
	}

	public virtual void HideWinAnimation()
	{
	}

	public virtual void ShowLoseAnimation()
	{
	}

	public virtual void HideLoseAnimation()
	{
	}
}
