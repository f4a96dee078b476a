/*
 * Drives one slot reel by scrolling a looping strip of weighted symbols through tweens on the
 * ReelPosition property, whose setter wraps the value, keeps one pooled SymbolView for each strip
 * index from one row above the window to one row below it, and places them. StartSpin loops the
 * position endlessly. CompleteSpinAt measures the result rows and stacks around them, copies them
 * through swap records into a stretch of strip ahead of the reel, tweens onto that stretch,
 * settles and raises OnSpinCompleted. The Swaps and StickySwaps lists are shared state that
 * EnsureExistanceOfVisibleSymbols reads every time it builds a view, so replacements survive views
 * being recycled as the strip scrolls. Sticky, melting and sync-hidden overlays are kept per
 * visible row beside the strip views and are driven by buffs read from UserManager. Symbols and
 * VisibleSymbols must be assigned before any positioning, spinning or swapping.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;


public class ReelView : MonoBehaviour
{
    /// <summary>
    /// Its SymbolView component is passed to SymbolViewPool.GetSymbolView for every strip view and
    /// sticky overlay this reel creates.
    /// </summary>
    public GameObject SymbolPrefab;
    public bool DebugOutput;
    /// <summary>
    /// Speed for HOTween's speed-based tweens, in ReelPosition units (symbol rows) per second;
    /// ChangeReelSpeeds overwrites it and ShakeReel uses a fifth of it.
    /// </summary>
    public float SpinSpeed = 20f;
    /// <summary>
    /// Local reel area, drawn rightward and downward from the origin; each row is Size.y /
    /// VisibleSymbols tall.
    /// </summary>
    public Vector2 Size;
    /// <summary>
    /// Default stop clip loaded in Start; CompleteSpinAt plays it unless anticipation symbols
    /// supply a hit sound.
    /// </summary>
    AudioClip StopSound;

    /// <summary>
    /// Tween driving the current spin, replaced by ChangeReelSpeeds and killed by
    /// CancelSpinAnimation; settle, bounce and shake tweens are not stored here.
    /// </summary>
    IHOTweenComponent CurrentTween;
    /// <summary>
    /// Background sprite names; InitSymbol picks one at random for each view, or none when the list
    /// is empty.
    /// </summary>
    public List<string> SymbolBG;
    public tk2dSpriteCollectionData ArtSet;
    /// <summary>
    /// Pending replacements keyed by strip index (Target). Every newly built view consults them, so
    /// a swap recorded before its row scrolls into range still shows. Cleared at the start of every
    /// CompleteSpinAt.
    /// </summary>
    List<SwappedIndex> Swaps = new List<SwappedIndex>();
    /// <summary>
    /// Sticky replacements keyed by Source strip index; they win over Swaps when a view is built
    /// and are cleared after the first leg of StartSpin or by WipeStickySymbols.
    /// </summary>
    List<StickySwappedIndex> StickySwaps = new List<StickySwappedIndex>();
    /// <summary>
    /// Pooled views for strip indices near the window, each tagged with CurrentReelIndex; null
    /// until Symbols is assigned.
    /// </summary>
    List<SymbolView> symbolViews;
    /// <summary>
    /// Overlay views fixed to a visible row (CurrentStickyPos) rather than a strip index, so the
    /// ReelPosition setter never moves them.
    /// </summary>
    List<SymbolView> stickySymbolViews;

    /// <summary>
    /// True while idle. New views copy its inverse into Spinning, and CancelSpinAnimation uses it
    /// to turn repeated stops into no-ops.
    /// </summary>
    bool Completed = true;

    public GameObject StickyEffect;
    public SwapAnimationDoober SwapAnimationDoober;

    public bool AvoidEdgeWilds;
    public GameObject SyncHiddenPrefab;
    public string MachineName;
    public int ReelIndex;
    /// <summary>
    /// Supplies stop bounce timings, ModulusAlignedSwaps, FullStopOnSpinClick and the fallback
    /// weights for SuperStack symbols.
    /// </summary>
    public SlotConfig SlotConfig;
    public bool DisableClipping;

    /// <summary>
    /// Easing for ShakeReel when UseShakeCurve is set; the shake then runs as a single tween shaped
    /// by this curve.
    /// </summary>
    public AnimationCurve ShakeCurve = new AnimationCurve();
    public bool UseShakeCurve;

    /// <summary>
    /// Kept so MeltingStickySymbols can destroy the animation it created on a later call.
    /// </summary>
    GameObject MeltingAnimationInstance;
    /// <summary>
    /// Kept so DestroyRespinAnimations can remove the landing animation after a respin stop.
    /// </summary>
    GameObject RespinLandingAnimationInstance;

    public event EventHandler OnReelTouched;
    public event EventHandler OnSpinCompleted;
    public event EventHandler OnSpinStarted;
    
    /// <summary>
    /// Expects a BoxCollider on this GameObject; the optional tk2dUIItem click is forwarded as
    /// OnReelTouched and unsubscribed in OnDestroy.
    /// </summary>
    void Start()
    {
        StopSound = Resources.Load("Audio/Reel_Stop") as AudioClip;
        
		tk2dUIItem item = GetComponent<tk2dUIItem>();
		if (item != null)
			item.OnClick += ReelTouched;

		BoxCollider col = GetComponent<BoxCollider>();
		// Size is measured down from the origin, so the collider center sits at half width and
		// negative half height: Size (2, 6) gives a center of (1, -3) and a size of (2, 6, 0).
		col.center = new Vector3(Size.x / 2, (Size.y / 2) * -1, -0.1f);
		col.size = new Vector3(Size.x, Size.y, 0);
    }

    /// <summary>
    /// Fractional strip index shown in the top row, kept in [0, symbols.Count) by the ReelPosition
    /// setter.
    /// </summary>
    float reelPosition = 0f;
    /// <summary>
    /// Set by StartSpin; CompleteSpinAt and ChangeReelSpeeds use it to choose direction. Downward
    /// spins decrease ReelPosition.
    /// </summary>
    bool CurrentlySpinningDownward;

    public AudioClipReferences AudioReferences { get; set; }

    /// <summary>
    /// Target of every reel tween. The setter wraps the value, refreshes the set of views, then
    /// places each view by its distance from the top row.
    /// </summary>
    public float ReelPosition
    {
        get
        {
            return reelPosition;
        }
        set
        {
            if (DebugOutput)
                Debug.Log(value + " Frame Time: " + Time.frameCount);
            // C# % keeps the sign, so negatives are lifted by adding the count: with 20 symbols,
            // -3.5 stays -3.5 and then becomes 16.5, while 43 becomes 3.
            value = value % symbols.Count;
            while (value < 0)
                value += symbols.Count;
            reelPosition = value;
            if (DebugOutput)
            {
                Debug.Log(reelPosition);
                Debug.Log("---");
            }
            int lastSymbol = Convert.ToInt32(Math.Floor(value));
            int nextSymbol = lastSymbol - 1;
            if (nextSymbol < 0)
                nextSymbol += symbols.Count;
            float percentBetween = value - lastSymbol;
            

            // Runs before positioning so that views leaving range are released and newly needed
            // indices have views.
            EnsureExistanceOfVisibleSymbols();
            foreach (SymbolView view in symbolViews)
            {
                //Determine view position relative to reel position

                //End + 1 because we start dislaying symbols at the position higher than that which the top of the reel is displaying
                float relativeIndex = view.CurrentReelIndex - reelPosition;
                //If we're displaying symbols past the end of the list move them back to the top
                if (view.CurrentReelIndex > reelPosition + VisibleSymbols + 1)
                {
                    // Wrap case near the start of the strip: at position 0.5 with 3 visible and 20
                    // symbols, index 19 is the row above the top, so 18.5 becomes -1.5.
                    relativeIndex -= symbols.Count;
                }

                //Move symbols displayed at a point less than -2 down to the bottom
                if (view.CurrentReelIndex < reelPosition - 2)
                {
                    // Wrap case near the end of the strip: at position 19.2 with 20 symbols, index
                    // 0 gives -19.2, lifted to 0.8, so it sits just below the top row.
                    relativeIndex += symbols.Count;
                }
                
                //Position symbols
                view.transform.localPosition = new Vector3(0, (Size.y / VisibleSymbols) * relativeIndex * -1, -0.01f);
                view.CalculateClipping();
            }
        }
    }
    
    /// <summary>
    /// Keeps one view for each strip index from one row above the top visible row to one row past
    /// the bottom, VisibleSymbols + 2 indices in all, and returns the other views to the pool.
    /// </summary>
    public void EnsureExistanceOfVisibleSymbols()
    {
        string output;
        // With position 0.3, 20 symbols and 3 visible, start -1 wraps to 19 and the loop yields
        // 19, 0, 1, 2, 3.
        int start = Convert.ToInt32(Math.Floor(reelPosition)) - 1;
        
        //wrap and offset start for reference, [-1] has to resolve to symbols.Count - 1
        if (start < 0) start += symbols.Count;
        
        output = "Pos:" + reelPosition + " Expected symbols: ";
        List<int> indices = new List<int>();

        //Calculate expected indices
        for (int i = start; i < start + VisibleSymbols + 2; i++)
        {
            indices.Add(i % symbols.Count);
            output += (i % symbols.Count) + ",";
        }
        
        if (DebugOutput)
            Debug.Log(output);

        //Release symbols outside of expected indices
        List<SymbolView> toRemove = new List<SymbolView>();
        foreach (SymbolView view in symbolViews)
        {
            if (!indices.Contains(view.CurrentReelIndex))
                toRemove.Add(view);
        }
        foreach (SymbolView view in toRemove)
        {
            if (DebugOutput)
                Debug.Log("Releasing: " + view.CurrentReelIndex);
            SymbolViewPool.Instance.ReleaseSymbolView(view);
            symbolViews.Remove(view);
        }

        //Ensure existance of required symbols
        foreach (int index in indices)
        {
            if (symbolViews.Find(s => s.CurrentReelIndex == index) != null)
                continue;
            // A fresh view takes the strip symbol first. A StickySwap for its index overrides
            // that, otherwise a Swap targeting it does, otherwise only the resource icon for its
            // own index is applied.
            SymbolView view = SymbolViewPool.Instance.GetSymbolView(SymbolPrefab.GetComponent<SymbolView>());
            view.ArtSet = ArtSet;
            view.CurrentReelIndex = index;

            view.SetParts(symbols[index].SubPiecePosition, symbols[index].TotalPieces, 0);
            view.Symbol = HideSymbolIfNecessary(Symbols[index].Symbol, index);
            SwappedIndex swap = Swaps.Find(s => s.Target == index);

            StickySwappedIndex sticky = StickySwaps.Find(s => s.Source == index);

            // Only init the symbol once we can sure that its going to be in view, otherwise we get off screen actors instantiating into bad positions
            InitSymbol(view);
            
            if (sticky != null)
            {
                view.SwappedSymbol = sticky.SwappedSymbol;
            }
            else if (swap != null)
            {
                // Source -1 marks an override from SwapSymbol(Symbol, ...), whose piece data
                // travels in the record instead of coming from the strip.
                if (swap.Source < 0)
                {
                    view.SetSwappedParts(swap.SubPartOverride, swap.TotalPartsOverride, swap.DimensionPartsOverride);
                    view.SwappedSymbol = HideSymbolIfNecessary(swap.SymbolOverride, swap.Source);
                }
                else
                {
                    view.SetSwappedParts(symbols[swap.Source].SubPiecePosition, symbols[swap.Source].TotalPieces, 0);
                    view.SwappedSymbol = HideSymbolIfNecessary(symbols[swap.Source].Symbol, swap.Source);

                    // Resource icons follow the source index for strip-to-strip swaps; a list
                    // shorter than the index leaves the view without an icon.
                    if (ResourceGrantSymbols != null && ResourceGrantSymbols.Count > swap.Source)
                        view.ResourceGrantIcon = ResourceGrantSymbols[swap.Source];
                }
            }
            else
            {
                if (ResourceGrantSymbols != null && ResourceGrantSymbols.Count > index)
                    view.ResourceGrantIcon = ResourceGrantSymbols[index];
            }

            
            symbolViews.Add(view);
            if (DebugOutput)
                Debug.Log("Adding: " + view.CurrentReelIndex);
        }
    }

    /// <summary>
    /// Resolves placeholder symbol types into what gets drawn. pos -1 bypasses this so overrides
    /// show as given. HiddenWild draws a random Standard strip symbol outside the three excluded
    /// names, so a recreated view may show a different one. SuperStack shows the stacked symbol of
    /// this reel's SuperStackVisualBuff, or a random entry of the first mechanic weight list when
    /// no such buff is active.
    /// </summary>
    private Symbol HideSymbolIfNecessary(Symbol symbol, int pos)
    {
        if (pos == -1) // Symbols starting with pos == -1 are overrides, they shouldn't be treated normally
            return symbol;
        switch (symbol.Type)
        {
            case "HiddenWild":
            {
                List<WeightedSymbol> output = symbols.FindAll(s => s.Symbol.Type == "Standard" && 
                                                                                                                            s.Symbol.Name != "Exp" && s.Symbol.Name != "Freespin" && s.Symbol.Name != "BonusRound");
                // Integer Random.Range excludes the upper bound, so each filtered entry can be
                // picked; an empty filtered list throws here.
                return output[UnityEngine.Random.Range(0, output.Count)].Symbol;
            }
            case "SuperStack":
            {
                SuperStackVisualBuff stack = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b => b is SuperStackVisualBuff && (b as SuperStackVisualBuff).ReelIndex == ReelIndex) as SuperStackVisualBuff;
                if (stack != null)
                    return stack.StackedSymbol;
                else
                {
                    var temp = SlotConfig.MechanicWeights[0][UnityEngine.Random.Range(0, SlotConfig.MechanicWeights[0].Count)].Symbol;
                    return temp;
                }
            }
            default:
                return symbol;
        }        
    }

    /// <summary>
    /// Parents the view to the reel and sizes it to one cell while handing it the whole reel Size
    /// for clipping; Spinning mirrors the current spin state.
    /// </summary>
    public void InitSymbol(SymbolView view)
    {
        view.transform.parent = transform;
        view.transform.localRotation = Quaternion.identity;
        if (SymbolBG.Count > 0)
        {
            int BGIndex = UnityEngine.Random.Range(0, SymbolBG.Count);
            view.SymbolBGName = SymbolBG[BGIndex];
        }
        else
            view.SymbolBGName = null;
        view.ReelSize = Size;
        view.Size = new Vector3(Size.x, Size.y / VisibleSymbols, 0);
        view.Spinning = !Completed;
        view.DisableClipping = DisableClipping;
    }

    /// <summary>
    /// Marks the reel as spinning and runs a two-leg sequence: a relative move of one full window,
    /// then an endless linear loop. StickySwaps are cleared only after the first leg, so sticky
    /// replacements stay drawn while they scroll out of the window.
    /// </summary>
    public void StartSpin(float speed, bool downward = true)
    {
        CurrentlySpinningDownward = downward;

        Completed = false;

        Sequence seq = new Sequence();
        // Downward means decreasing ReelPosition: updirection -1 gives a relative move of
        // -VisibleSymbols at speed SpinSpeed. With SpeedBased, the second argument of HOTween.To
        // is a speed in units per second, not a duration.
        int updirection = downward ? -1 : 1;

        seq.Append(HOTween.To(this, SpinSpeed * -updirection, new TweenParms().Prop("ReelPosition", updirection * VisibleSymbols, true).SpeedBased().Ease(EaseType.Linear)));
        seq.AppendCallback(new TweenDelegate.TweenCallback(() =>
           {
               StickySwaps.Clear();
           }));
        // The huge relative target with Loops(-1) keeps the reel moving until CancelSpinAnimation
        // kills the sequence.
        seq.Append(HOTween.To(this, SpinSpeed * -updirection, new TweenParms().Prop("ReelPosition", updirection * 10000000, true).SpeedBased().Loops(-1).Ease(EaseType.Linear)));

        seq.Play();
        CurrentTween = seq;
        foreach (SymbolView v in symbolViews)
        {
            v.Spinning = !Completed;
        }
    }

    /// <summary>
    /// Works only while spinning. It replaces the whole sequence with one endless loop at the new
    /// speed, so a pending first leg and its StickySwaps clearing callback are dropped.
    /// </summary>
    public void ChangeReelSpeeds(float speed)
    {
        if (Completed)
            return;
        SpinSpeed = speed;
        if (CurrentTween != null)
            CurrentTween.Kill();
        CurrentTween = HOTween.To(this, speed, new TweenParms().Prop("ReelPosition", CurrentlySpinningDownward ? -10000d : 10000d, true).SpeedBased().Loops(-1).Ease(EaseType.Linear));
    }

    /// <summary>
    /// Assigning a strip starts fresh view lists, builds views for the current position and then
    /// places them at position 0; most methods here index into this list.
    /// </summary>
    public List<WeightedSymbol> Symbols
    {
        get
        {
            return symbols;
        }
        set
        {
            symbols = value;
            symbolViews = new List<SymbolView>();
            stickySymbolViews = new List<SymbolView>();
            EnsureExistanceOfVisibleSymbols();
            ReelPosition = 0;
        }
    }
    /// <summary>
    /// Optional resource icons, matched to strip symbols by index.
    /// </summary>
    public List<Resource> ResourceGrantSymbols { get; set; }
    private List<WeightedSymbol> symbols;
    
    /// <summary>
    /// Drops the icon list and strips icons from live views; views built later get none because the
    /// list is null.
    /// </summary>
    public void ClearResourceGrantSymbols()
    {
        ResourceGrantSymbols = null;
        foreach(SymbolView view in symbolViews)
        {
            if (view.ResourceGrantIcon != null)
            {
                view.ResourceGrantIcon = null;
            }
        }
    }

    /// <summary>
    /// Paints super-symbol pieces above the current rows for each SuperSymbolVisualBuff covering
    /// this reel column, teased misses included. From 2 * VisibleSymbols rows above the rounded
    /// position it writes one Size-tall block per tease offset, then steps up by Size plus that
    /// offset: Size 2, position 10, 3 visible, offsets [1, 2] and 20 symbols give blocks at 4-5 and
    /// then 1-2.
    /// </summary>
    public void UpdateTeaseSwapSymbols()
    {
        List<Buff> teaseBuffs = UserManager.Instance.User.BuffManager.ActiveBuffs.FindAll(b =>
                                                                                          {
                                                                                              if (!(b is SuperSymbolVisualBuff))
                                                                                                  return false;
                                                                                              SuperSymbolVisualBuff ss = (SuperSymbolVisualBuff)b;
                                                                                              return ss.X <= ReelIndex && ss.X + ss.Size > ReelIndex;
                                                                                          });
        foreach (Buff teaseBuff in teaseBuffs)
        {
            SuperSymbolVisualBuff superSymbolBuff = teaseBuff as SuperSymbolVisualBuff;
            if (superSymbolBuff == null)
                continue;

            int pos = (int)Math.Round(reelPosition) - VisibleSymbols * 2;
            foreach (int teaseOffset in superSymbolBuff.TeaseOffsets)
            {
                for (int part = 0; part < superSymbolBuff.Size; part++)
                {
                    // Pieces are numbered column by column from 1: (ReelIndex - X) * Size + part +
                    // 1 out of Size squared, so on the buff's second column with Size 2, part 0 is
                    // piece 3 of 4.
                    SwapSymbol(superSymbolBuff.SuperSymbol, pos + part,
                        (ReelIndex - superSymbolBuff.X) * superSymbolBuff.Size + part + 1,
                        superSymbolBuff.Size * superSymbolBuff.Size,
                        superSymbolBuff.Size);
                }
                pos -= superSymbolBuff.Size + teaseOffset;
                pos = (pos + symbols.Count) % symbols.Count;
            }
        }
    }

    /// <summary>
    /// Tells each live view to drop its swapped art and forgets every swap record, so views built
    /// later show the plain strip.
    /// </summary>
    public void ClearSwappedSymbols()
    {
        foreach (SymbolView view in symbolViews)
        {
            view.MarkSwappedSymbolForClear();
        }
        Swaps.Clear();
    }

    /// <summary>
    /// Keeps swaps whose target lies in the rounded window and undoes the rest: position 18.6 with
    /// 20 symbols and 3 visible keeps targets 19, 0 and 1.
    /// </summary>
    public void ClearNonVisibleSwappedSymbols()
    {
        List<int> visible = new List<int>();
        int pos = Convert.ToInt32(Math.Round(reelPosition));
        for (int i = 0; i < VisibleSymbols; i++)
        {
            visible.Add((pos + i) % symbols.Count);
        }

        List<SwappedIndex> toRemove = new List<SwappedIndex>();
        foreach (SwappedIndex swap in Swaps)
        {
            if (visible.Contains(swap.Target))
                continue;

            SymbolView view = symbolViews.Find(s => s.CurrentReelIndex == swap.Target);
            if (view != null)
            {
                view.SetSwappedParts(0, 0, 0);
                view.SwappedSymbol = null;
            }
            toRemove.Add(swap);
        }
        foreach (SwappedIndex index in toRemove)
        {
            Swaps.Remove(index);
        }
    }
    
        
    /// <summary>
    /// Both indices are wrapped with PosAt. The record is stored even when the target has no view
    /// yet, and EnsureExistanceOfVisibleSymbols applies it once that index comes into range.
    /// </summary>
    public void SwapSymbol(int source, int swapTarget)
    {
        source = PosAt(source);
        swapTarget = PosAt(swapTarget);

        SwappedIndex swap = new SwappedIndex();
        swap.Source = source; 
        swap.Target = swapTarget;

        Swaps.Add(swap);
        SymbolView view = symbolViews.Find(s => s.CurrentReelIndex == swapTarget);
        if (view != null)
        {
            view.SetSwappedParts(symbols[source].SubPiecePosition, symbols[source].TotalPieces, 0);
            view.SwappedSymbol = HideSymbolIfNecessary(symbols[source].Symbol, source);
            if (ResourceGrantSymbols != null && ResourceGrantSymbols.Count > swap.Source)
                view.ResourceGrantIcon = ResourceGrantSymbols[swap.Source];
        }
    }
    
    /// <summary>
    /// Stores an override with Source -1. The part arguments describe one piece of a multi-cell
    /// symbol; zeros are used for ordinary single-cell art.
    /// </summary>
    public void SwapSymbol(Symbol replace, int swapTarget, int subPartOverride = 0, int totalPartsOverride = 0, int dimensionPartsOverride = 0)
    {
        // Adding the count once only covers targets down to -count, so the extra check handles the
        // rest: with 20 symbols, 25 becomes 5, -5 becomes 15, and -25 gives -5 and then 15.
        swapTarget = (swapTarget + symbols.Count) % symbols.Count;
        if (swapTarget < 0)
            swapTarget += symbols.Count;

        SwappedIndex swap = new SwappedIndex();
        swap.Source = -1;
        swap.Target = swapTarget;
        swap.SymbolOverride = replace;
        swap.SubPartOverride = subPartOverride;
        swap.TotalPartsOverride = totalPartsOverride;
        swap.DimensionPartsOverride = dimensionPartsOverride;

        Swaps.Add(swap);
        SymbolView view = symbolViews.Find(s => s.CurrentReelIndex == swapTarget);
        if (view != null)
        {
            view.SetSwappedParts(subPartOverride, totalPartsOverride, dimensionPartsOverride);
            view.SwappedSymbol = HideSymbolIfNecessary(replace, -1);
        }
    }

    /// <summary>
    /// Matches live views by their current SwappedSymbol using == and sets both their base and
    /// swapped symbol; swap records keep the old symbol.
    /// </summary>
    public void ReplaceSymbols(Symbol existing, Symbol toReplace)
    {
        foreach (SymbolView view in symbolViews)
        {
            if (existing == view.SwappedSymbol)
            {
                view.SwappedSymbol = toReplace;
                view.Symbol = toReplace;
            }
        }
    }
    
    /// <summary>
    /// Returns what the reel will show at strip index pos when the stop puts target in the top row.
    /// A non-teased super-symbol buff covering this column and row pos - target wins, otherwise the
    /// wrapped strip symbol is used: target 7 and pos 9 check row 2.
    /// </summary>
    public Symbol SymbolAtPos(int pos, int target)
    {
        SuperSymbolVisualBuff buff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b =>
                                                                                            {
                                                                                                if (!(b is SuperSymbolVisualBuff))
                                                                                                    return false;
                                                                                                SuperSymbolVisualBuff ss = b as SuperSymbolVisualBuff;
                                                                                                return 
                                                                                                    !ss.IsTeasedMiss && 
                                                                                                    ss.X <= ReelIndex && ss.X + ss.Size > ReelIndex &&
                                                                                                    ss.Y <= pos - target && ss.Y + ss.Size > pos - target;
                                                                                            }) as SuperSymbolVisualBuff;
        if (buff != null)
                return buff.SuperSymbol;
        else
            return symbols[PosAt(pos)].Symbol;
    }

    public void ShowSpinningSymbols(bool value)
    {
        // AllowSpinningArt is set on the SymbolView type, so the change reaches the views of every
        // reel, not only this one.
        SymbolView.AllowSpinningArt = value;
        foreach (SymbolView view in symbolViews)
        {
            if (view.Spinning && !value)
            {
                view.Spinning = view.Spinning;
            }
        }
    }

    /// <summary>
    /// Stops only the stored spin tween; settle and bounce tweens started by CompleteSpinAt keep
    /// running. Calls while idle return at once.
    /// </summary>
    public void CancelSpinAnimation()
    {
        if (Completed)
        {
            return;
        }
        
        Completed = true;
        if (CurrentTween != null)
        {
            CurrentTween.Pause();
            CurrentTween.Kill();
        }
        CurrentTween = null;
        
    }

    /// <summary>
    /// Stops the reel with strip index position in the top row. It measures the connected-symbol
    /// runs around the result to get the swap zone, finds a landing offset ahead of the reel and
    /// copies the swap zone there through swap records. It then tweens onto that stretch, settles
    /// and returns the landing offset it used.
    /// </summary>
    public int CompleteSpinAt(int position, bool immediate = false, List<int> anticipationSymbols = null, SyncReelStopData syncData = null, 
        bool userStopped = false, AnticipationResults anticipationResults = null, bool respinStop = false,
        AnimationCurve respinStopCurve = null, float respinStopDuration = 1, GameObject respinLandingAnimation = null, AudioClip respinLandingAudio = null, int minLandingZone = 0) 
    {
        CancelSpinAnimation();
        
        float finalPos;
        int direction;
        if (CurrentlySpinningDownward)
        {
            // Downward, the reel stops at least a full window below the whole current position:
            // position 12.4 with 3 visible gives 9 before the landing and down-run shifts.
            finalPos = (float) Math.Floor(reelPosition) - VisibleSymbols;
            direction = 1;
        }
        else
        {
            finalPos = (float)Math.Floor(reelPosition) + VisibleSymbols;
            direction = -1;
        }
        // Default clip; the loop below replaces it with the hit sound of the first visible result
        // row that yields one.
        AudioClip sound = StopSound;
        // Old swaps are cleared before this stop records its own.
        ClearSwappedSymbols();

        //Figure out how many symbols of the same type the stop position has offset immediately above it (remove 1 for the stops position)
        bool found = false;
        // Counts connected symbols directly above the top result row so that a stack cut by the
        // window edge is copied whole: if pos-1 and pos-2 are connected and pos-3 is not, the
        // count is 2.
        int swapZoneUpwardSearch = 0;
        if (SymbolAtPos(position, position).ConnectedSymbol)
        {
            while (!found)
            {
                if (SymbolAtPos(position - swapZoneUpwardSearch - 1, position).ConnectedSymbol)
                    swapZoneUpwardSearch++;
                else
                    found = true;
            }
        }
        //Figure out how many symbols are downwards from the pos (remove 1 for the stops position)
        found = false;
        // The same count below the bottom result row, position + VisibleSymbols - 1.
        int swapZoneDownSearch = 0;
        if (SymbolAtPos(position + VisibleSymbols - 1, position).ConnectedSymbol)
        {
            while (!found)
            {
                if (SymbolAtPos(position + VisibleSymbols + swapZoneDownSearch, position).ConnectedSymbol)
                    swapZoneDownSearch++;
                else
                    found = true;
            }
        }
        // Upward spins reach the result from the other side, so the two runs trade roles.
        if (!CurrentlySpinningDownward)
        {
            int temp = swapZoneDownSearch;
            swapZoneDownSearch = swapZoneUpwardSearch;
            swapZoneUpwardSearch = temp;
        }

        // Up 2, down 1 and 3 visible make a swap zone of 6 rows.
        int swapZoneSize = swapZoneDownSearch + swapZoneUpwardSearch + VisibleSymbols;
        bool foundLanding = false;
        
        //We start searching for our landing zone two symbols after our legitimate swap zone
        int landingSearch = 0;
        // Advances the landing offset while both rows at the near edge, or both rows at the far
        // edge of a swap-zone-long stretch, are connected symbols, so copied stacks do not merge
        // with stacks already on the strip. After five tries it falls back to 0.
        int recursionPrevention = 0;
        while (!foundLanding)
        {
            ++recursionPrevention;
            if (recursionPrevention > 5)
            {
                Debug.LogError("BAILING DUE TO SEARCHING TOO FAR");
                landingSearch = 0;
                break;
            }
            
            //Find start of a series of symbols that won't match with our end zone
            if (SymbolAtPos(Convert.ToInt32(Math.Floor(reelPosition) - landingSearch*direction), position).ConnectedSymbol &&
                SymbolAtPos(Convert.ToInt32(Math.Floor(reelPosition) - landingSearch*direction - 1), position).ConnectedSymbol)
            {
                ++landingSearch;
            }                //We have found two non-matching symbols, start searching for a matching group long enough to use for our end zone
            else if (SymbolAtPos(Convert.ToInt32(Math.Floor(reelPosition) - (swapZoneSize + landingSearch)*direction), position).ConnectedSymbol
                && SymbolAtPos(Convert.ToInt32(Math.Floor(reelPosition) - (swapZoneSize + landingSearch)*direction - 1), position).ConnectedSymbol)
            {
                ++landingSearch;
            }
            else
            {
                foundLanding = true;
            }
        }

        // The first reel to stop with a shared, unset syncData records its runs and offset; later
        // reels using the same object adopt them instead of their own values.
        if (syncData != null)
        {
            if (!syncData.DataIsSet)
            {
                syncData.UpwardsSearch = swapZoneUpwardSearch;
                syncData.DownwardSearch = swapZoneDownSearch;
                syncData.LandingZoneOffset = landingSearch;
                syncData.DataIsSet = true;
            }
            else
            {
                swapZoneUpwardSearch = syncData.UpwardsSearch;
                swapZoneDownSearch = syncData.DownwardSearch;
                landingSearch = syncData.LandingZoneOffset;
            }
        }
        
        // Recomputed because synced run lengths may differ from this reel's own.
        swapZoneSize = swapZoneDownSearch + swapZoneUpwardSearch + VisibleSymbols;

        // With ModulusAlignedSwaps of 2 or more, the source and landing zones must start on the
        // same residue modulo that value. With 2, a source starting at 7 and a landing zone
        // starting at 12 differ, so the offset grows by one and the landing start moves to 11.
        if (SlotConfig.ModulusAlignedSwaps >= 2)
        {

            //Figure out if we are aligned with our stop position mod symbols.Count as we need to be for proper swaps 
            int swapZoneModStart;
            int landingZoneModStart;
            if (!CurrentlySpinningDownward)
            {
                swapZoneModStart = position - swapZoneDownSearch + swapZoneUpwardSearch;
                landingZoneModStart = (int)reelPosition - swapZoneDownSearch + landingSearch + swapZoneSize;
            }
            else
            {
                swapZoneModStart = position - swapZoneUpwardSearch*direction;
                landingZoneModStart = (int)reelPosition - (landingSearch + swapZoneSize)*direction;
            }
            while(landingZoneModStart < 0)
                landingZoneModStart += symbols.Count;

            if (swapZoneModStart%SlotConfig.ModulusAlignedSwaps != landingZoneModStart%SlotConfig.ModulusAlignedSwaps)
            {
                ++landingSearch;
            }

            // An offset below minLandingZone is raised by a whole modulus step, which keeps the
            // alignment just reached.
            if (SlotConfig.ModulusAlignedSwaps > 1 && landingSearch < minLandingZone)
            {
                landingSearch += SlotConfig.ModulusAlignedSwaps;
            }


            // Compares rows -2, -1, VisibleSymbols and VisibleSymbols + 1, counted from the start
            // of each zone. Where the source row is Blank and the landing row is not, the offset
            // moves one full modulus step and the check repeats, up to ten rounds.
            bool foundSwapOverlap = false;
            recursionPrevention = 0;
            while (!foundSwapOverlap)
            {
                if (!CurrentlySpinningDownward)
                {
                    swapZoneModStart = position - swapZoneDownSearch + swapZoneUpwardSearch;
                    landingZoneModStart = (int)reelPosition - swapZoneDownSearch + landingSearch + swapZoneSize;
                }
                else
                {
                    swapZoneModStart = position - swapZoneUpwardSearch * direction;
                    landingZoneModStart = (int)reelPosition - (landingSearch + swapZoneSize) * direction;
                }

                int wrapOffSetStart = -2;
                int wrapOffEnd = VisibleSymbols + 2;
                foundSwapOverlap = true;
                
                for (int i = wrapOffSetStart; i < wrapOffEnd; i++)
                {
                    // skip checking the things that will be swapped 
                    if (i >= 0 && i < VisibleSymbols)
                        continue;

                    
                    int swapWrappedPos = swapZoneModStart + i;
                    if (swapWrappedPos < 0)
                        swapWrappedPos = swapWrappedPos + symbols.Count;
                    else if (swapWrappedPos >= symbols.Count)
                        swapWrappedPos = swapWrappedPos - symbols.Count;

                    if(symbols[swapWrappedPos].Symbol.Name == "Blank")
                    {
                        int landingZoneWrapped = landingZoneModStart + i;
                        if (landingZoneWrapped < 0)
                            landingZoneWrapped = landingZoneWrapped + symbols.Count;
                        else if (landingZoneWrapped >= symbols.Count)
                            landingZoneWrapped = landingZoneWrapped - symbols.Count;

                        if (symbols[landingZoneWrapped].Symbol.Name != "Blank")
                        {
                            landingSearch += SlotConfig.ModulusAlignedSwaps;
                            foundSwapOverlap = false;
                            break;
                        }
                    }
                }
                recursionPrevention++;
                if (recursionPrevention > 10)
                {
                    Debug.LogError("BAILING DUE TO SEARCHING TOO FAR FOR MODULUS SWAPS");
                    break;
                }
            }
        }

        bool swapped = false;
        // Records one swap per swap-zone row. Downward, position 12.4 with 3 visible, one
        // connected row above, none below and offset 0 gives targets 8-11 for sources position-1
        // to position+2, and the reel stops at 9, so the copy of position sits in the top row.
        for (int i = 0; i < swapZoneSize; i++)
        {
            // Rows under a non-teased super-symbol buff get the matching piece instead of the
            // strip symbol. Row i - swapZoneUpwardSearch is counted from the result's top row, so
            // on the buff's second column with Size 2 and that row equal to Y, this is piece 1 * 2
            // + 0 + 1 = 3 of 4.
            SuperSymbolVisualBuff superSymbolBuff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b =>
                {
                    if (!(b is SuperSymbolVisualBuff))
                        return false;
                    SuperSymbolVisualBuff ss = (SuperSymbolVisualBuff)b;
                    return
                        !ss.IsTeasedMiss &&
                        ss.X <= ReelIndex && ss.X + ss.Size > ReelIndex &&
                        ss.Y <= i - swapZoneUpwardSearch && ss.Y + ss.Size > i - swapZoneUpwardSearch;
                }) as SuperSymbolVisualBuff;
            if (superSymbolBuff != null)
            {
                SwapSymbol(superSymbolBuff.SuperSymbol, PosAt(Convert.ToInt32(Math.Floor(ReelPosition)) - landingSearch - swapZoneSize + i),
                    (
                    ReelIndex - superSymbolBuff.X)*superSymbolBuff.Size + ((i - swapZoneUpwardSearch) - superSymbolBuff.Y) + 1,
                    superSymbolBuff.Size*superSymbolBuff.Size,
                    superSymbolBuff.Size);
                
            }
            else if (!CurrentlySpinningDownward)
                SwapSymbol(position - swapZoneDownSearch + swapZoneUpwardSearch + i, (int)reelPosition - swapZoneDownSearch + landingSearch + swapZoneSize + i);
            else
                SwapSymbol(position - swapZoneUpwardSearch*direction + i, (int) reelPosition - (landingSearch + swapZoneSize)*direction + i);
            
            // Only the result's visible rows count, and only until a clip has loaded. A SuperStack
            // row uses its stack symbol's hit sound, otherwise the anticipation hit sound,
            // otherwise the row's own; rows with no name are skipped.
            if (i >= swapZoneUpwardSearch && i < VisibleSymbols + swapZoneUpwardSearch && !swapped)
            {
                string tempSound = string.Empty;
                Symbol symbol = symbols[PosAt(position - swapZoneUpwardSearch*direction + i)].Symbol;
                string antSound = null;
                if (anticipationResults != null)
                {
                    antSound = anticipationResults.HitSound;
                }

                if (symbol.Name == "SuperStack")
                {
                    SuperStackVisualBuff stack = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b => b is SuperStackVisualBuff && ((SuperStackVisualBuff)b).ReelIndex == ReelIndex) as SuperStackVisualBuff;
                    if (stack != null)
                        tempSound = stack.StackedSymbol.HitSound;
                }
                else if(antSound != null)
                {
                    tempSound = antSound;
                }
                else
                {
                    tempSound = symbols[PosAt(position - swapZoneUpwardSearch * direction + i)].Symbol.HitSound;
                }

                if (string.IsNullOrEmpty(tempSound))
                    continue;

                // Loads from the current slot bundle when it holds the asset, otherwise from the
                // machine-specific Resources folder, falling back to the shared Audio folder.
                if (SlotLoader.LatestLoader != null && SlotLoader.LatestLoader.Bundle.Contains(tempSound))
                    sound = SlotLoader.LatestLoader.Bundle.LoadAsset(tempSound) as AudioClip;
                else
                    sound = Resources.Load(MachineName + "Audio/" + tempSound) as AudioClip ?? Resources.Load("Audio/" + tempSound) as AudioClip;

                if (sound != null)
                    swapped = true;
            }
        }
        // Downward, the tween ends at floor(position) - VisibleSymbols - backShift, which is the
        // landing zone start plus swapZoneUpwardSearch, so the copied result fills the window.
        int backShift = swapZoneDownSearch + landingSearch;
        HOTween.To(this, SpinSpeed * direction, 
            new TweenParms().Prop("ReelPosition", finalPos - reelPosition - (backShift * direction), true).SpeedBased().OnComplete(new TweenDelegate.TweenCallback(() =>
            {
                // The stop sound is skipped while sticky overlays exist. The hit sound found above
                // plays only when anticipationSymbols is given and non-empty.
                if (stickySymbolViews.Count == 0)
                {
                    SlotsAudioManager.Instance.Play(anticipationSymbols != null && anticipationSymbols.Count > 0 ? sound : StopSound, 0.5f);
                }
                if (anticipationSymbols != null)
                {
                    DisplayAnticipatingSymbols(position, anticipationSymbols);
                }

                // Three endings, each finishing with SpinComplete: at once when the user stopped
                // and the config asks for a full stop; a curved respin settle; otherwise a
                // down-then-up bounce.
                if (userStopped && SlotConfig.FullStopOnSpinClick)
                {
                    SpinComplete();
                }
                else if (respinStop && respinStopCurve != null)
                {
                    float distance = 0.5f;
                    float compression = 0.25f;
                    float expansion = 0.25f;

                    if (respinLandingAnimation != null)
                    {
                        RespinLandingAnimationInstance = Instantiate(respinLandingAnimation) as GameObject;
                        RespinLandingAnimationInstance.transform.parent = transform;
                        RespinLandingAnimationInstance.transform.localPosition = Vector3.zero;
                    }

                    if (respinLandingAudio != null)
                    {
                        SlotsAudioManager.Instance.Play(respinLandingAudio, 1f);
                    }

                    // Moves ReelPosition by a relative 0.5 over respinStopDuration, shaped by
                    // respinStopCurve; the landing animation created above sits at the reel origin
                    // until DestroyRespinAnimations.
                    HOTween.To(this, respinStopDuration, new TweenParms().Prop("ReelPosition", distance, true).Ease(respinStopCurve).OnComplete(new TweenDelegate.TweenCallback(() =>
                    {
                        SpinComplete();
                    })));
                }
                else
                {
                    // A zero config value keeps the default: distance 0.5, down time 0.2 s, up
                    // time 0.2 s. The bounce moves -distance and then +distance, so the reel ends
                    // at the landing position.
                    float stopBounceDistance = 0.5f;
                    float compression = 0.2f;
                    float stopBounceUpTime = 0.2f;

                    if(SlotConfig.StopBounceDistance != 0)
                    {
                        stopBounceDistance = SlotConfig.StopBounceDistance;
                    }

                    if (SlotConfig.StopBounceDownTime != 0)
                    {
                        compression = SlotConfig.StopBounceDownTime;
                    }

                    if (SlotConfig.StopBounceUpTime != 0)
                    {
                        stopBounceUpTime = SlotConfig.StopBounceUpTime;
                    }

                    HOTween.To(this, compression, new TweenParms().Prop("ReelPosition", stopBounceDistance * -1, true).Ease(EaseType.EaseOutQuad).OnComplete(new TweenDelegate.TweenCallback(() =>
                    {
                        HOTween.To(this, stopBounceUpTime, new TweenParms().Prop("ReelPosition", stopBounceDistance, true).Ease(EaseType.EaseInQuad).OnComplete(new TweenDelegate.TweenCallback(SpinComplete)));

                    })));
                }
            })));
        // Completed is already true after CancelSpinAnimation, so every view leaves spinning mode
        // while the settle tween runs.
        foreach (SymbolView view in symbolViews)
        {
            view.Spinning = !Completed;
        }
        return landingSearch;    
    }

    /// <summary>
    /// Destroys only the last landing animation this reel instantiated.
    /// </summary>
    public void DestroyRespinAnimations()
    {
        if (RespinLandingAnimationInstance)
        {
            UnityEngine.Object.Destroy(RespinLandingAnimationInstance);
        }
    }

    public void ReelTouched()
    {
        if (OnReelTouched != null)
            OnReelTouched(this, EventArgs.Empty);
    }

    /// <summary>
    /// Reached at the end of each CompleteSpinAt ending, after any settle or bounce.
    /// </summary>
    public void SpinComplete()
    {
        if (OnSpinCompleted != null)
            OnSpinCompleted(this, EventArgs.Empty);
    }

    /// <summary>
    /// Nudges the reel at a fifth of SpinSpeed. Without the curve it moves out for half of time and
    /// back for the other half: SpinSpeed 20, time 0.5 and direction 1 give speed 4 and distance 1,
    /// so ReelPosition drops by 1 and returns. With the curve a single tween covers direction *
    /// speed * time, and ShakeCurve decides where it ends.
    /// </summary>
    public void ShakeReel(float time, int direction = 1)
    {
        float speed = SpinSpeed / 5;
        float timePer;
        float distance;

        if (UseShakeCurve)
        {
            timePer = time;
            distance = (direction * speed * timePer);

            // Note: negative distance goes up which is opposite of what we otherwise do in this file
            HOTween.To(this, speed * -direction, new TweenParms().Prop("ReelPosition", distance * -1, true).SpeedBased().Ease(ShakeCurve));
        }
        else
        {
            timePer = time / 2;
            distance = (direction * speed * timePer);

            HOTween.To(this, speed * -direction, new TweenParms().Prop("ReelPosition", distance * -1, true).SpeedBased().Ease(EaseType.Linear).OnComplete(new TweenDelegate.TweenCallback(() =>
            {
                HOTween.To(this, speed * direction, new TweenParms().Prop("ReelPosition", distance, true).SpeedBased().Ease(EaseType.Linear).OnComplete(new TweenDelegate.TweenCallback(() =>
                {
                })));
            })));
        }
    }

    /// <summary>
    /// Wraps any strip index into [0, symbols.Count): with 20 symbols, -3 gives 17 and 43 gives 3.
    /// </summary>
    public int PosAt(int i)
    {
        if (i < 0)
            return Modulo(i, symbols.Count);
        else
            return i % symbols.Count;
    }

    /// <summary>
    /// Unlike %, the result is never negative for positive m: (-3 % 20 + 20) % 20 = 17.
    /// </summary>
    static int Modulo(int x, int m)
    {
        return (x % m + m) % m;
    }
    
    /// <summary>
    /// Returns the view in visible row i, counted from the rounded top position, preferring a
    /// sticky overlay at that row. With position 18.6, 20 symbols and i 2 the target is strip index
    /// 1; null when neither view exists.
    /// </summary>
    public SymbolView GetSymbolAtRelative(int i)
    {
        int target = (((int)Math.Round(reelPosition) + symbols.Count) + i )% symbols.Count;

        SymbolView potentialMatch = symbolViews.Find(s => s.CurrentReelIndex == target);
        SymbolView stickyMatch = stickySymbolViews.Find(s => s.CurrentStickyPos == i);

        if (stickyMatch != null)
            return stickyMatch;

        return potentialMatch;
    }

    /// <summary>
    /// A null mask dims every visible row. Otherwise rows flagged in the mask show as matches; if a
    /// flagged row shows a symbol whose MatchAnimationType is reel, every row showing that same
    /// symbol is highlighted too. When several flagged rows qualify, the last one wins.
    /// </summary>
    public void FocusSymbolsInMask(List<bool> mask, tk2dSpriteAnimation animationLibrary, FocusLevel focusLevel, int offset = 0)
    {
        if (mask == null)
        {
            for (int i = 0; i < VisibleSymbols; i++)
            {
                SymbolView view = GetSymbolAtRelative(i);
                if (view != null)
                    view.ShowNotMatch(true);
            }
        }
        else
        {
            Symbol noAnimMatch = null;
            for (int i = 0; i < mask.Count; i++)
            {
                SymbolView view = GetSymbolAtRelative(i);
                if (view != null &&
                    view.SwappedSymbol != null &&
                    mask[i] &&
                    view.SwappedSymbol.MatchAnimationType == "reel")
                {
                    noAnimMatch = view.SwappedSymbol;
                }
            }

            for (int i = 0; i < mask.Count; i++)
            {
                SymbolView view = GetSymbolAtRelative(i);
                if (view != null)
                {
                    if (mask[i] || (view.SwappedSymbol != null && noAnimMatch == view.SwappedSymbol))
                    {
                        view.ShowMatch(animationLibrary, focusLevel, offset);
                    }
                    else
                    {
                        view.ShowNotMatch(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Highlights visible rows whose swapped symbol has the given name and dims the rest; views are
    /// used without a null check, so each visible row needs one.
    /// </summary>
    public void FocusSymbolsOfName(string symbolName, FocusLevel focusLevel)
    {
        for (int i = 0; i < VisibleSymbols; i++)
        {
            SymbolView view = GetSymbolAtRelative(i);

            if (view.SwappedSymbol != null && view.SwappedSymbol.Name == symbolName)
            {
                view.ShowMatch(null, focusLevel, 0);
            }
            else
            {
                view.ShowNotMatch(true);
            }
        }
    }

    /// <summary>
    /// Dims each visible row, passing false to ShowNotMatch where the focus methods pass true.
    /// </summary>
    public void DimEverything()
    {
        for (int i = 0; i < VisibleSymbols; i++)
        {
            SymbolView view = GetSymbolAtRelative(i);
            view.ShowNotMatch(false);
        }
    }

    /// <summary>
    /// Plays the match animation on rows showing the symbol or a name containing Super_ plus its
    /// name, and dims the others.
    /// </summary>
    public void BonusAnimateSymbols(Symbol symbol, tk2dSpriteAnimation animationLibrary)
    {
        for (int i = 0; i < VisibleSymbols; i++)
        {
            SymbolView view = GetSymbolAtRelative(i);
            if ((view.SwappedSymbol != null && (view.SwappedSymbol.Name == symbol.Name || view.SwappedSymbol.Name.Contains("Super_" + symbol.Name))))
            {
                view.DisplaySymbolEffect(view.SwappedSymbol.MatchAnimation, 1);
            }
            else
            {
                view.ShowNotMatch(false);
            }
        }
    }

    /// <summary>
    /// Animates the views that hold anticipation results. Each offset is relative to the stop
    /// position, and the swap whose Source is that strip index tells which view shows it. Indices
    /// wrap only upward, and a missing swap or view ends the whole method, so later offsets are not
    /// animated.
    /// </summary>
    public void DisplayAnticipatingSymbols(int stopPos, List<int> antSymbols)
    {
        foreach (int antOffset in antSymbols)
        {
            // Get the symbol that we're going to swap out
            int reelIndex = stopPos + antOffset;
            if (reelIndex >= symbols.Count)
            {
                reelIndex %= symbols.Count;
            }

            SwappedIndex swap = Swaps.Find(s => s.Source == reelIndex);

            if (swap == null)
            {
                return;
            }
            
            // Find the view that's going to hold it
            int target = swap.Target;

            SymbolView view = symbolViews.Find(s => s.CurrentReelIndex == target);
            if (view == null)
            {
                return;
            }

            view.AnticipationAnimate();
        }
    }

    /// <summary>
    /// Covers both strip views and sticky overlays.
    /// </summary>
    public void StopAllSymbolAnimations()
    {
        foreach (SymbolView view in symbolViews)
        {
            view.StopSymbolEffect("something");
        }
        foreach (SymbolView view in stickySymbolViews)
        {
            view.StopSymbolEffect("something");
        }
    }

    /// <summary>
    /// Releases every sticky overlay, drops sticky replacements and assigns ReelPosition to itself,
    /// which runs the setter so views are refreshed and placed again.
    /// </summary>
    public void WipeStickySymbols()
    {
        foreach(SymbolView view in stickySymbolViews)
        {
            SymbolViewPool.Instance.ReleaseSymbolView(view);
        }
        stickySymbolViews.Clear();
        StickySwaps.Clear();
        ReelPosition = ReelPosition;
    }
    
    /// <summary>
    /// Null-safe, so it can be asked before Symbols has been assigned.
    /// </summary>
    public bool HasStickySymbol()
    {
        if (stickySymbolViews != null)
            return stickySymbolViews.Count > 0;
        else
            return false;
    }

    /// <summary>
    /// Reconciles sticky overlays with the buff list by row Y. Rows missing from the list are
    /// released at the end, rows already holding the same symbol are left alone, and changed or new
    /// rows get a fresh overlay that hides the strip view beneath it until its landing animation
    /// ends.
    /// </summary>
    public void StickySymbols(List<StickySymbolBuff> symbols, float delay)
    {
        List<SymbolView> symbolsToRemove = new List<SymbolView>();
        foreach (SymbolView currentSticky in stickySymbolViews)
        {
            // Here symbols is the buff list parameter, which hides the strip field for the whole
            // method.
            if (symbols.Find(s => s.Y == currentSticky.CurrentStickyPos) == null)
                symbolsToRemove.Add(currentSticky);
        }
        
        foreach (StickySymbolBuff buff in symbols)
        {
            SymbolView match = stickySymbolViews.Find(s => s.CurrentStickyPos == buff.Y);
            if (match != null && match.Symbol == buff.StuckSymbol)
                continue;
            if (match != null)
            {
                SymbolViewPool.Instance.ReleaseSymbolView(match);
                stickySymbolViews.Remove(match);
            }

            // The strip view now in that row; its image is hidden while the overlay flies in and
            // is shown again on impact.
            SymbolView overlappingView = GetSymbolAtRelative(buff.Y);

            SymbolView view = SymbolViewPool.Instance.GetSymbolView(SymbolPrefab.GetComponent<SymbolView>());
            view.ArtSet = ArtSet;
            view.CurrentStickyPos = buff.Y;
            view.Symbol = buff.StuckSymbol;
            view.SwappedSymbol = buff.StuckSymbol;
            view.Spinning = !Completed;
            InitSymbol(view);
            stickySymbolViews.Add(view);
            float relativeIndex = buff.Y;
            float viewPos = (Size.y / VisibleSymbols) * relativeIndex * -1;
            view.transform.localPosition = new Vector3(0, viewPos, -0.22f);
            view.CalculateClipping();


            overlappingView.SymbolImage.SetActive(false);

            // After the delay the overlay tilts to a random 10 to 30 degree yaw, then rotates back
            // to identity.
            HOTween.To(view.transform, 0.4f,
                new TweenParms().Prop("localRotation", Quaternion.Euler(0, UnityEngine.Random.RandomRange(10f, 30f), 0), true).Delay(delay).OnComplete(new TweenDelegate.TweenCallback(() =>
                {
                    HOTween.To(view.transform, (0.55f - delay), new TweenParms().Prop("localRotation", Quaternion.identity));
                })));

            // At the same time it moves by -300 on local z, then returns to its row with an
            // exponential ease; on arrival the impact effect spawns at the cell centre, the impact
            // sound plays and the hidden strip image shows again.
            HOTween.To(view.transform, 0.5f,
            new TweenParms().Prop("localPosition", new Vector3(0, 0, -300), true).Delay(delay).Ease(EaseType.EaseOutQuad).OnComplete(new TweenDelegate.TweenCallback(() =>
            {
                HOTween.To(view.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0, viewPos, -0.22f)).Delay(0.25f-delay).Ease(EaseType.EaseInExpo).OnComplete(new TweenDelegate.TweenCallback(() =>
                {
                    GameObject anim = Instantiate(StickyEffect, view.transform.position + new Vector3(view.Size.x / 2, -view.Size.y / 2, 0.2f), Quaternion.identity) as GameObject;
                    SlotsAudioManager.Instance.Play(Resources.Load("Audio/StickyImpact") as AudioClip, 1f);
                    overlappingView.SymbolImage.SetActive(true);
                })));
            })));
        }
           

        foreach (SymbolView toRemove in symbolsToRemove)
        {
            SymbolViewPool.Instance.ReleaseSymbolView(toRemove);
            stickySymbolViews.Remove(toRemove);
        }
    }
    
    
    /// <summary>
    /// Advances melting sticky wilds. Only buffs with more than one total turn take part, and
    /// meltingStates is indexed by TurnsRemaining, so it needs an entry for each remaining-turn
    /// count. A matching overlay turns into an ordinary strip symbol once fully melted at end of
    /// spin, or flashes into its next state when shouldUpdate holds; a buff with no matching
    /// overlay gets a new one only at end of spin.
    /// </summary>
    public void MeltingStickySymbols(List<StickySymbolBuff> symbols, float delay, List<Symbol> meltingStates, bool endOfSpin, bool showAnimation = false, GameObject meltingAnimation = null)
    {
        bool playMeltSound = false;
        bool playWildSpawnSound = false;

        foreach (StickySymbolBuff buffSymbol in symbols)
        {
            // The as-cast assumes every entry is a MeltingStickySymbolBuff.
            MeltingStickySymbolBuff buff = buffSymbol as MeltingStickySymbolBuff;
            
            // We always want to melt when they are turned into their melting state not their final state
            if (buff.TotalTurns - 1 > 0)
            {
                // With TotalTurns 3, only TurnsRemaining 2 updates at end of spin, while mid-spin
                // calls update TurnsRemaining 1 and 0.
                bool shouldUpdate = (endOfSpin && buff.TurnsRemaining == buff.TotalTurns - 1)
                                    || (!endOfSpin && buff.TurnsRemaining != buff.TotalTurns - 1);

                SymbolView match = stickySymbolViews.Find(s => s.CurrentStickyPos == buff.Y);
                if (match != null && match.Symbol == buff.StuckSymbol)
                {
                    // Note that this isn't an else to the shouldUpdate flag, quite the inverse.
                    // We only remove the sticky once it's fully melted.
                    if (endOfSpin && buff.TurnsRemaining == 0)
                    {
                        // View has fully melted, transition it into a standard icon
                        stickySymbolViews.Remove(match);
                        // Destroyed rather than returned to SymbolViewPool, unlike the overlays
                        // released elsewhere.
                        Destroy(match.gameObject);
                        
                        // Add a swap for it, pretending it doesn't overlap
                        SymbolView overlappingView = GetSymbolAtRelative(buff.Y);

                        // The StickySwap keeps the final melting state on that strip index if its
                        // view is rebuilt, until StickySwaps is next cleared.
                        StickySwappedIndex swap = new StickySwappedIndex();
                        swap.Source = overlappingView.CurrentReelIndex;
                        swap.SwappedSymbol = meltingStates[buff.TurnsRemaining];

                        StickySwaps.Add(swap);

                        overlappingView.Symbol = meltingStates[buff.TurnsRemaining];
                        overlappingView.SwappedSymbol = meltingStates[buff.TurnsRemaining];
                        // Shows piece Y + 1 of VisibleSymbols, so row 1 of 3 shows piece 2.
                        overlappingView.SwappedSubPart = buff.Y + 1;
                        overlappingView.SwappedTotalParts = VisibleSymbols;
                        overlappingView.CalculateClipping();
                    }
                    else if (shouldUpdate)
                    {
                        playMeltSound = true;
                        // The state change is handed to FlashAction rather than applied here and
                        // reads buff.TurnsRemaining when that action runs.
                        match.FlashAction(new Action(() =>
                        {
                            // Update is still in melting animation state, transition to the next melting state
                            match.SwappedSymbol = meltingStates[buff.TurnsRemaining];
                            match.SwappedSubPart = buff.Y + 1;
                            match.SwappedTotalParts = VisibleSymbols;
                            match.CalculateClipping();
                        }));
                    }
                }
                else if (endOfSpin)
                {
                    // View is all melted, create new melting view
                    SymbolView overlappingView = GetSymbolAtRelative(buff.Y);

                    SymbolView view = SymbolViewPool.Instance.GetSymbolView(SymbolPrefab.GetComponent<SymbolView>());
                    view.ArtSet = ArtSet;
                    view.CurrentStickyPos = buff.Y;
                    view.Symbol = buff.StuckSymbol;
                    view.SwappedSymbol = buff.StuckSymbol;
                    view.Spinning = !Completed;
                    InitSymbol(view);
                    stickySymbolViews.Add(view);
                    float relativeIndex = buff.Y;
                    float viewPos = (Size.y / VisibleSymbols) * relativeIndex * -1;
                    view.transform.localPosition = new Vector3(0, viewPos, -0.22f);
                    view.CalculateClipping();


                    overlappingView.SymbolImage.SetActive(false);
                    // Both the strip image and its text are hidden beneath the new overlay.
                    overlappingView.ShouldShowText = false;

                    playWildSpawnSound = true;
                    view.FlashAction(new Action(() =>
                    {
                        // Update is still in melting animation state, transition to the next melting state
                        view.SwappedSymbol = meltingStates[buff.TurnsRemaining];
                        view.SwappedSubPart = buff.Y + 1;
                        view.SwappedTotalParts = VisibleSymbols;
                        view.CalculateClipping();
                    }));
                }
            }
        }

        // One sound per call; spawning a new overlay takes precedence over a melt step.
        if (playWildSpawnSound)
        {
            SlotsAudioManager.Instance.Play(AudioReferences.GetOrLoad("MeltingWildSpawn"), 1f);
        }
        else if (playMeltSound)
        {
            SlotsAudioManager.Instance.Play(AudioReferences.GetOrLoad("MeltingWild"), 1f);
        }

        // Add in the melting wild animation on top of everything
        if (showAnimation)
        {
            // symbols here is the buff list parameter, so the animation is created only when that
            // list is empty; when showAnimation is false any earlier instance is destroyed.
            if (meltingAnimation != null &&
                symbols.Count == 0)
            {
                MeltingAnimationInstance = Instantiate(meltingAnimation) as GameObject;
                MeltingAnimationInstance.transform.parent = transform;
                MeltingAnimationInstance.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            if(MeltingAnimationInstance)
            {
                Destroy(MeltingAnimationInstance);
            }
        }
    }

    /// <summary>
    /// Reveals sync-hidden symbols: for each buff row it spawns SyncHiddenPrefab 0.2 lower on z
    /// than the strip view in that row, shows the stuck symbol there and records a StickySwap so a
    /// rebuilt view keeps it until StickySwaps is cleared.
    /// </summary>
    public void ShowSyncHiddenSymbols(List<StickySymbolBuff> buffSymbols, float delay) 
    {
        foreach (StickySymbolBuff buffSymbol in buffSymbols)
        {
            // The as-cast assumes every entry is a SyncHiddenSymbolBuff.
            SyncHiddenSymbolBuff buff = buffSymbol as SyncHiddenSymbolBuff;
            SymbolView overlappingView = GetSymbolAtRelative(buffSymbol.Y);

            Vector3 spawnPosition = overlappingView.transform.localPosition;
            spawnPosition.z -= 0.2f;

            GameObject anim = Instantiate(SyncHiddenPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            anim.transform.parent = transform;
            anim.transform.localPosition = spawnPosition;

            overlappingView.Symbol = buff.StuckSymbol;
            overlappingView.SwappedSymbol = buff.StuckSymbol;
            overlappingView.SetSwappedParts(0, 0, 0);

            StickySwappedIndex swap = new StickySwappedIndex();
            swap.Source = overlappingView.CurrentReelIndex;
            swap.SwappedSymbol = buff.StuckSymbol;

            StickySwaps.Add(swap);
        }

    }

    /// <summary>
    /// Rows in the window. The Symbols setter reads it through EnsureExistanceOfVisibleSymbols, and
    /// all cell-height math divides by it, so it should be set before Symbols.
    /// </summary>
    public int VisibleSymbols { get; set; }

    /// <summary>
    /// Schedules a swap effect for visible row y: after delay a SwapAnimationDoober, if one is
    /// assigned, is sent to the cell centre, and 1.5 s later that row's view takes the target
    /// symbol and flashes. The view is looked up once, at call time.
    /// </summary>
    public void PlaySwapAnimation(int y, Symbol target, string animation, float delay)
    {
        SymbolView symbol = GetSymbolAtRelative(y);

        Sequence seq = new Sequence();

        seq.AppendInterval(delay);
        seq.AppendCallback(new TweenDelegate.TweenCallback(()=>
            {
                if (SwapAnimationDoober != null)
                {
                    SwapAnimationDoober doober = Instantiate(SwapAnimationDoober) as SwapAnimationDoober;
                    doober.SetTarget(symbol.transform.position + new Vector3(symbol.Size.x / 2, -symbol.Size.y / 2, 0));
                }
            }));
        seq.AppendInterval(1.5f);
        seq.AppendCallback(new TweenDelegate.TweenCallback(() =>
        {
            symbol.SwappedSymbol = target;
            symbol.Flash();
        }));
        seq.Play();
    }

    /// <summary>
    /// Unsubscribes the click handler added in Start.
    /// </summary>
    void OnDestroy()
    {
        ArtSet = null;
        
        tk2dUIItem item = GetComponent<tk2dUIItem>();
        if (item != null)
            item.OnClick -= ReelTouched;
    }

    /// <summary>
    /// Steps the reel |i| rows one at a time in the sign of i. Each step waits 0.2 s, may play the
    /// shifting sound, tweens ReelPosition by one row over 0.6 s and waits 0.2 s more, so i = -2
    /// with no start delay takes 2 s and lowers the position by 2.
    /// </summary>
    public void Shift(int i, bool audio, float startDelay = 0, int audioIndex = 0)
    {
        int currentPos = Convert.ToInt32((int)Math.Round(reelPosition));
        int direction = 1;
        if (i < 0)
        {
            direction = -1;
        }
        int mod = Math.Abs(i);
        Sequence seq = new Sequence();
        if(startDelay > 0) seq.AppendInterval(startDelay);
        
        for (int j = 0; j < mod; j++)
        {
            seq.AppendInterval(0.2f);
            if (audio)
            {
                // An audioIndex above zero picks a numbered variant such as ShiftingWilds2 and
                // plays it with extra arguments; the name is declared inside the loop, so each
                // callback appends the index only once.
                string soundName = "ShiftingWilds";
                seq.AppendCallback(new TweenDelegate.TweenCallback(() =>
                {
                    if(audioIndex > 0)
                    {
                        soundName += audioIndex;
                        SlotsAudioManager.Instance.Play(AudioReferences.Get(soundName), 1f, 0f, 1f);
                    }
                    else
                        SlotsAudioManager.Instance.Play(AudioReferences.Get(soundName), 1f);
                }));
            }
            
            seq.Append(HOTween.To(this, 0.6f, new TweenParms().Prop("ReelPosition", direction, true)));
            seq.AppendInterval(0.2f);

        }
        seq.Play();
    }

    /// <summary>
    /// True from StartSpin until CancelSpinAnimation, which CompleteSpinAt calls first.
    /// </summary>
    public bool IsSpinning()
    {
        return !Completed;
    }
}
