/*
 * Shows the last spin's wins as a background, skippable machine-view operation. It dims the board
 * and may play a symbol callout. It then either shows every win at once for a fixed wait, or loops
 * through an "all wins" step followed by one step per win until the operation is done. Each shown
 * win returns an AnimatedEffect that records the symbols it hid and the objects it spawned, so
 * ClearAnimatingLines and OnSkippedOrCompleted can undo it. CreateWinMaskAndFadeNonWinningSymbols
 * builds the per-reel cell masks that ShowWin, BuildGlobalAnimations, ShowAutomatedWinLine and the
 * wild-burst highlight pass to View.MaskSymbols. CreateAnimatedSymbol sets
 * CurrentTallAnimatedSymbolVFX, and its caller reads and clears that field straight away, so the
 * two calls must stay paired.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using DigitalRuby.FastLineRenderer;

public class ShowPaylinesOperation : MachineViewOperation {

	/// <summary>
	/// Undo record for one shown win. SymbolsModified holds symbols whose art was hidden and
	/// SpawnedObjects holds animation and overlay instances. LineIndex is the payline's position in
	/// AllPaylines and stays 0 for scatters or for paylines not found in that list.
	/// </summary>
	private class AnimatedEffect {
		public List<SimpleSymbol> SymbolsModified = new List<SimpleSymbol>();
		public List<GameObject> SpawnedObjects = new List<GameObject>();
		public int LineIndex { get; set; }
		/// <summary>
		/// Reactivates every recorded symbol that still exists, destroys spawned objects that are
		/// still alive, then empties both lists, so a second call does nothing.
		/// </summary>
		public void Reset() {
			foreach (SimpleSymbol symbol in SymbolsModified) {
				// Unity's overloaded null check also skips symbols whose objects were already
				// destroyed.
				if (symbol != null && symbol.gameObject != null) {
					symbol.SetSymbolActive(true);
				}
			}
			foreach (GameObject asset in SpawnedObjects) {
				if (asset != null) {
					MonoBehaviour.Destroy(asset);
				}
			}
			SymbolsModified.Clear();
			SpawnedObjects.Clear();
		}
	}

	/// <summary>
	/// -1 selects the step that shows all wins together, and 0..Count-1 selects a single win.
	/// Process advances it and wraps it back to -1 after the last win.
	/// </summary>
	private int m_cycleIndex;
	/// <summary>
	/// Effects for the wins shown in the current step; ClearAnimatingLines resets and empties them
	/// between steps.
	/// </summary>
	private readonly List<AnimatedEffect> m_animatingLines;
	/// <summary>
	/// Scatter and wild animations built once when wild and scatter wins are not cycled. They
	/// persist across cycle steps and are reset only in OnSkippedOrCompleted.
	/// </summary>
	private readonly List<AnimatedEffect> m_globalAnimations;
	/// <summary>
	/// Win divided by bet for the last spin, e.g. 250 credits on a bet of 50 gives 5.0. It stays 0
	/// when there is no spin or the bet is 0, which turns off the win messages in Process.
	/// </summary>
	private readonly double m_winRatio;
	/// <summary>
	/// Number of completed passes through the cycle; after the first pass, fewer than three wins
	/// skip the all-wins step.
	/// </summary>
	private int m_cycleLoop;
	/// <summary>
	/// When false, payline display and automated line drawing are suppressed, but the symbol win
	/// animations still play.
	/// </summary>
	public bool ShowPaylineAnimations = true;

	public ShowPaylinesOperation(SimpleMachineView view, List<Payline> paylines)
		: base(view) {
		RunInBackground = true;
		Skippable = true;
		SkipBlock = true;
		AllPaylines = paylines;
		m_animatingLines = new List<AnimatedEffect>();
		m_globalAnimations = new List<AnimatedEffect>();
		CycleWildsAndScatterWins = view.CycleWildsAndScatterWins;
		// Starting at -1 makes the first cycle step show every win together.
		m_cycleIndex = -1;
		if (View.LastSpinResult.Spin != null) {
			double win = View.LastSpinResult.Spin.GetCreditsAwarded();
			double bet = View.LastSpinResult.Spin.BetAmount;
			// Without this guard a zero bet would divide by zero; the ratio then stays at its
			// default of 0.
			if (bet > 0) {
				m_winRatio = win / bet;
			}
		}
	}

	public List<Payline> AllPaylines { get; set; }

	public bool CycleLines { get; set; }

	public float CycleTimeSeconds { get; set; }

	/// <summary>
	/// Copied from the view in the constructor. When false, wilds and scatters animate for the
	/// whole cycle through m_globalAnimations.
	/// </summary>
	private bool CycleWildsAndScatterWins { get; set; }

	/// <summary>
	/// Hold time when lines are not cycled; turbo mode replaces it with a fixed 3 seconds.
	/// </summary>
	public float WaitSeconds { get; set; }

	/// <summary>
	/// Set by CreateAnimatedSymbol for a partly visible tall symbol; the caller uses its YOffset
	/// for positioning and then sets it back to null.
	/// </summary>
	TallSymbolVFX CurrentTallAnimatedSymbolVFX { get; set; }

	/// <summary>
	/// Describes a tall symbol cut off by the reel window: the first visible row, the number of
	/// pieces shown, the prefab for that count, and that row's local y.
	/// </summary>
	public class TallSymbolVFX{
		public int StartIndex { get; set; }

		public int PiecesVisible { get; set; }

		public GameObject Prefab { get; set; }

		public float YOffset { get; set; }
	}

	/// <summary>
	/// The winnings are copied into a new list so that sorting does not reorder the spin result's
	/// own list.
	/// </summary>
	protected override IEnumerator Process() {

		// build a list of winning lines, sorted form lowest to higest payline index
		List<Winning> winnings = new List<Winning>(View.LastSpinResult.Spin.Result.Winnings);
		// A comparison returns -1 whenever the first item is not a line win, and 1 when only the
		// second is not. This places scatters and other non-line wins ahead of line wins, with
		// line wins ordered by payline index.
		winnings.Sort(delegate(Winning lineA, Winning lineB) {
			WinningLine pla = lineA as WinningLine;
			if (pla != null) {
				WinningLine plb = lineB as WinningLine;
				if (plb != null) {
					return pla.Payline.Index - plb.Payline.Index;
				}
				return 1;
			}
			return -1;
		});
		// With no wins the operation ends before the board dimmer is switched on.
		if (winnings.Count == 0) {
			yield break;
		}
		// Without automatic generation, lines can only be drawn through View.Paylines, so the
		// operation stops if that is missing.
		if (!View.AutomaticPaylineGeneration && View.Paylines == null) {
			Debug.LogError("No Paylines defined in machine view");
			yield break;
		}
		if (Config == null) {
			// there is a bug somewhere that causes this to sometimes be null
			yield break;
		}
		// Turned off again in OnSkippedOrCompleted.
		ShowPaylineBoardDimmer(true);

		// A callout shows only the callout symbol's animations. After the configured delay its VFX
		// and those effects are removed before the regular display starts.
		SymbolCallOutComponent symbolCalloutComponent = TryShowSymbolCallout(winnings);
		if (symbolCalloutComponent != null) {
			if (View.Machine.Config.SymbolCalloutDelay > 0) {
				yield return new WaitForSeconds(View.Machine.Config.SymbolCalloutDelay);
			}
			symbolCalloutComponent.DestroyVFXs();
			ClearAnimatingLines();
		}


		// Non-cycling mode shows every win once, waits, and then lets the coroutine end.
		if (!CycleLines) {
			if (View.Paylines != null) {
				View.Paylines.HideAllLines();
			}
			// show all lines at the same time
			foreach (Winning line in winnings) {
				if (View.AutomaticPaylineGeneration) {
					ShowAutomatedWinLine(line, true, View.AutomaticPaylineShowBoxes);
				}
				// With m_cycleIndex still -1, ShowWin spawns VFX for every piece of a tall symbol.
				m_animatingLines.Add(ShowWin(line, m_cycleIndex));
			}

			float wait = WaitSeconds;
			User user = UserManager.Instance.User;
			if (View.Root.IsTurboModeEnabled()) {
				// Turbo ignores WaitSeconds entirely.
				wait = 3.0f;
			}
			yield return new WaitForSeconds(wait);
		} else {
			// cycle lines one at a time
			if (CycleWildsAndScatterWins == false) {
				// Built once here, so wild and scatter animations keep playing while individual
				// lines cycle.
				BuildGlobalAnimations(winnings);
			}

			User user = UserManager.Instance.User;

			// Each pass is one cycle step; the loop runs until the base operation reports IsDone.
			while (!IsDone) {
				if (View.Paylines != null)
				{
					View.Paylines.HideAllLines();
				}
				// With a single win, the previous step's effects are not cleared before the next
				// step adds its own.
				if (winnings.Count > 1) {
					ClearAnimatingLines();
				}
				if (Config == null) {
					// there is a bug somewhere that causes this to sometimes be null
					yield break;
				}
				if (View.LineCycleAudio != null) {
					SlotsAudioManager.Instance.Play(View.LineCycleAudio, 1,0,-1);
					
				}

				// After the first pass, one or two wins skip the all-wins step. For example, with
				// two wins the first pass shows steps -1, 0, 1 and later passes show 0, 1.
				if (winnings.Count < 3 && m_cycleIndex == -1 && m_cycleLoop != 0) {
					m_cycleIndex++;
				}
				if (m_cycleIndex == -1) {
					// on the first cycle, all paylines are shown
					FadeAllWildBurstSymbols();
					foreach (Winning line in winnings) {
						if (View.AutomaticPaylineGeneration) {
							ShowAutomatedWinLine(line, true, View.AutomaticPaylineShowBoxes);
							m_animatingLines.Add(ShowWin(line, m_cycleIndex));
						} else {
							m_animatingLines.Add(ShowWin(line, m_cycleIndex));
						}
						HandleWildBurstSymbols(line);
					}

					// The classic UI with a bottom override shows a count such as "3 Lines Won!".
					// Other UIs show a random message from the first WinMessages range where
					// Minimum <= ratio < Maximum.
					if (View.Root.UI.CurrentSlotMachineUI is ClassicMachineSpecificUI) {
						ClassicMachineSpecificUI mui = (ClassicMachineSpecificUI) View.Root.UI.CurrentSlotMachineUI;
						if (mui.BottomUIOverride != null) {
							View.UpdatePaylineText(winnings.Count + " Lines Won!");
						}
					} else {
						if (View.Machine.Config != null && View.Machine.Config.WinMessages != null && m_winRatio > 0) {
							foreach (WinMessageConfig config in View.Machine.Config.WinMessages) {
								if (m_winRatio >= config.Minimum && m_winRatio < config.Maximum) {
									if (config.Messages != null && config.Messages.Count > 0) {
										// The integer overload of Random.Range excludes its
										// maximum, so the index stays within 0..Count-1.
										string msg = config.Messages[UnityEngine.Random.Range(0, config.Messages.Count)];
										View.UpdatePaylineText(msg);
									}
									break;
								}
							}
						}
					}
				} else {
					// display the next line win
					Winning line = winnings[m_cycleIndex % winnings.Count];
					if (line != null) {
						// Wild-burst VFX are faded and re-highlighted per line only when several
						// wins take turns.
						if (winnings.Count > 1) {
							FadeAllWildBurstSymbols();
							HandleWildBurstSymbols(line);
						}
						AnimatedEffect effect = ShowWin(line, m_cycleIndex);
						// The payout is scaled by the user's current bet, the line multiplier and
						// the spin's options before display.
						Resource payoutResource = line.Payout.GetScaledPayout(user.BetAmount, user, line.Multiplier, View.LastSpinResult.Spin.SpinOptions);
						if (View.AutomaticPaylineGeneration) {
							ShowAutomatedWinLine(line, false, View.AutomaticPaylineShowBoxes);
							m_animatingLines.Add(effect);
						} else {
							m_animatingLines.Add(effect);
						}

						string payString = string.Empty;
						if (line.Payout.IsCredits) {
							payString = string.Format("Line {0} Pays {1}", effect.LineIndex + 1, Util.CreditFormat(payoutResource.Count, true, true, Util.DecimalFormat.NoDecimals));
						} else {
							payString = string.Format("Line {0} Pays {1} {2}", effect.LineIndex + 1, Util.CreditFormat(payoutResource.Count, false, false, Util.DecimalFormat.NoDecimals), payoutResource.Name);
						}
						View.UpdatePaylineText(payString);
					}
				}
				// Turbo mode adds 0.5 seconds on top of CycleTimeSeconds rather than shortening
				// the step.
				if (View.Root.IsTurboModeEnabled()) {
					yield return new WaitForSeconds(0.5f);
				}
				yield return new WaitForSeconds(CycleTimeSeconds);
				// After the last single win the index wraps to -1 and one more completed pass is
				// counted.
				m_cycleIndex++;
				if (m_cycleIndex >= winnings.Count) {
					m_cycleIndex = -1;
					m_cycleLoop++;
				}
			}
		}
	}

	/// <summary>
	/// Returns null when the config names no callout symbol, the name matches no configured symbol
	/// (compared case-insensitively), the symbol is not on the result grid, or the view lacks the
	/// component. In the last case the effects added below remain in m_animatingLines.
	/// </summary>
	private SymbolCallOutComponent TryShowSymbolCallout(List<Winning> winnings){
		string symbolName = View.Machine.Config.SymbolCallout;
		if (string.IsNullOrEmpty(symbolName)){
			return null;
		}

		Symbol symbolToCallout = View.Machine.Config.Symbols.FirstOrDefault(s => s.Name.ToLower() == symbolName.ToLower());
		if (symbolToCallout == null){
			Debug.LogError("Config defines SymbolCallout of " + symbolName + " but symbol doesnt exist on symbols tab");
			return null;
		}

		// Checks every reel column of the result grid for the same Symbol instance, not just a
		// symbol with the same name.
		bool calloutExists = View.LastSpinResult.Spin.Result.MachineSymbols.FirstOrDefault(r => r.FirstOrDefault(s => s == symbolToCallout) != null) != null;
		if (!calloutExists){
			 return null;
		}

		// Passing onlySymbol limits each win's animation to the callout symbol's cells.
		foreach (Winning line in winnings) {
			m_animatingLines.Add(ShowWin(line, m_cycleIndex, symbolToCallout));
		}

		SymbolCallOutComponent symbolCalloutComponent = View.gameObject.GetComponent<SymbolCallOutComponent>();
		if (symbolCalloutComponent == null){
			Debug.LogError("SymbolCallOut is used in the machine config but SymbolCallOutComponent is missing in the machine prefab");
			return null;
		}
		
		symbolCalloutComponent.PlaySymbolCallOutAudio();
		List<SimpleSymbol> callOutSymbols= new List<SimpleSymbol>();
		// Collects distinct symbols from every effect currently in the list, including any that
		// were present before this call.
		foreach (AnimatedEffect line in m_animatingLines){
			foreach(SimpleSymbol symbol in line.SymbolsModified){
				if (!callOutSymbols.Contains(symbol)){
					callOutSymbols.Add(symbol);
				}
			}
		}

		symbolCalloutComponent.TrySpawnVFX(View, callOutSymbols);
		return symbolCalloutComponent;
	}

	/// <summary>
	/// Only line wins are drawn. Symbols are collected through a mask built without the white
	/// re-tint, although that call still fades all symbols.
	/// </summary>
	private void ShowAutomatedWinLine(Winning line, bool offsetLines, bool showBoxes) {

		if (ShowPaylineAnimations) {
			// show the automated lines
			SlotConfig config = View.Root.GetSlotConfig();
			List<List<float>> colorValues = config.PaylineColorValues;
			WinningLine wline = line as WinningLine;
			if (wline != null) {
				Payline pline = wline.Payline;
				// all lines don't overlap (they are a little offset), so position them in a way that doesn't overlap
				float offset = (offsetLines ? (float)pline.BucketIndex / (float)pline.MaxBucketIndex : 0.0f);
				FastLineRenderer renderer = View.PaylineRendererInstance;
				// The colour is picked by payline index modulo the palette size, e.g. index 7 with
				// 5 colours uses entry 2. Each entry needs at least three values for red, green
				// and blue.
				List<float> values = colorValues[pline.Index % colorValues.Count];
				Color color = new Color(values[0], values[1], values[2]);
                List<SimpleSymbol> winningSymbols = new List<SimpleSymbol>();
				View.MaskSymbols(CreateWinMaskAndFadeNonWinningSymbols(line, false), delegate (SimpleSymbol s) {
					winningSymbols.Add(s);
				});
                List<Vector3> points = GetWinningLinePoints(wline, winningSymbols, showBoxes);
				FastLineRendererProperties props = new FastLineRendererProperties
				{
					LineJoin = FastLineRendererLineJoin.Round,
					Radius = View.PaylineWidth,
					Color = color,
					LineType = FastLineRendererLineSegmentType.None
				};
				props.SetLifeTime(1.0f, 0.75f);
				renderer.AddLines(props, points, delegate(FastLineRendererProperties callbackProps) {
					// no-op
				}, true);
				// One rectangle is drawn per winning symbol, placed on the payline's cell of reels
				// 0..count-1.
				if (showBoxes){
					for (int i = 0; i < winningSymbols.Count; i++){
						points = GetBoxPoints(wline, i);
						renderer.AddLines(props, points, delegate(FastLineRendererProperties callbackProps) {
						// no-op
						}, true);
					}
				}
				// Commits the lines added above to the renderer.
				renderer.Apply();
			}
		}
	}

	/// <summary>
	/// Builds a rectangle inset by the line width in the symbol's local space and converted to
	/// world space. It is listed as four start/end pairs (top, right, bottom, left), so each corner
	/// is repeated to begin the next edge.
	/// </summary>
	private List<Vector3> GetBoxPoints(WinningLine line, int reelIndex){

		List<Vector3> points = new List<Vector3>();
		if (line == null) {
			return points;
		}
		SimpleSymbol symbol = GetSymbolView(reelIndex, line);
		float halfWidth = GetSymbolHalfWidth() - View.PaylineWidth;
		float halfHeight = (GetSymbolHeight() * 0.5f) - View.PaylineWidth;
		points.Add(symbol.transform.TransformPoint(new Vector3(-halfWidth, halfHeight)));
		points.Add(symbol.transform.TransformPoint(new Vector3(halfWidth, halfHeight)));
		points.Add(points[points.Count - 1]);
		points.Add(symbol.transform.TransformPoint(new Vector3(halfWidth, -halfHeight)));
		points.Add(points[points.Count - 1]);
		points.Add(symbol.transform.TransformPoint(new Vector3(-halfWidth, -halfHeight)));
		points.Add(points[points.Count - 1]);
		points.Add(points[0]); //connect with first point
		return points;
	}

	/// <summary>
	/// Returns start/end point pairs for the line. Without boxes it adds a lead-in stub 0.75
	/// half-widths left of the first symbol and a matching stub after the last point. With boxes,
	/// segments leaving winning symbols are clipped to the box edges.
	/// </summary>
	private List<Vector3> GetWinningLinePoints(WinningLine line, List<SimpleSymbol> winningSymbols, bool showBoxes)
	{
		List<Vector3> points = new List<Vector3>();
		if (line == null)
		{
			return points;
		}
		float halfWidth = GetSymbolHalfWidth() - View.PaylineWidth;
		float halfHeight = (GetSymbolHeight() * 0.5f) - View.PaylineWidth;
		// When every reel's symbol won and boxes are shown, the line ends inside the last box, so
		// the trailing stub is left off.
		bool allReelSymbolsWon = winningSymbols.Count == line.Payline.Mask.Count;
		if (!showBoxes)
		{
			Vector3 firstPoint = GetSymbolView(0, line).transform.position;
			points.Add(firstPoint - new Vector3((0.75f * (halfWidth)), 0.0f));
			points.Add(firstPoint);
		}
		// connect all the symbols
		for (int i = 1; i < line.Payline.Mask.Count; i++){
			Vector3 lastPoint = GetSymbolView(i - 1, line).transform.position;
			Vector3 point = GetSymbolView(i, line).transform.position;

			float dy = point.y - lastPoint.y;
			float dx = point.x - lastPoint.x;
			// Vertically stacked neighbours (dx 0) are treated as flat.
			float slope = (dx != 0) ? (dy / dx) : 0;

			// Only the segments leaving one of the first winningSymbols.Count reels are clipped;
			// later segments join symbol centres.
			if (i <= winningSymbols.Count && showBoxes){
				int roundedSlope = 0;
				if (slope > 0){
					roundedSlope = 1;
				} else if (slope < 0){
					roundedSlope = -1;
				} 
				float xoffset = halfWidth;
				float yoffset = halfHeight;
				// For slopes not near ±1, the exit point is where the centre-to-centre direction
				// meets the box. It first tries the top or bottom edge (x = halfHeight / |slope|)
				// and falls back to the side edge (y = |slope| * halfWidth). For example,
				// halfHeight 40, halfWidth 50 and slope 0.5 give 80 > 50, so the offsets are x 50,
				// y 25. Flat or diagonal slopes keep the corner offsets, and roundedSlope removes
				// the y part when the line is flat.
				if (slope != 0 && Math.Abs(1 - Math.Abs(slope)) > 0.01 &&  slope != 1 && slope != -1){
					float dpx = Math.Abs(dx);
					float dpy = Math.Abs(dy);
					float tempY = halfHeight / (dpy/dpx);
					
					xoffset = tempY;
					yoffset = halfHeight;
					//check if halfwidth is greater
					if (tempY > halfWidth) {
						tempY = ((dpy/dpx) * halfWidth);
						xoffset = halfWidth;
						yoffset = tempY;
					}
				}
				// Both ends are scaled by the previous symbol's world scale, and the end point is
				// pulled back from the next centre by the same offsets.
				Vector3 offsetPoint = new Vector3(lastPoint.x + (xoffset * GetSymbolView(i - 1, line).transform.lossyScale.x), lastPoint.y + (roundedSlope * (yoffset * GetSymbolView(i - 1, line).transform.lossyScale.y)));
				Vector3 endOffsetPoint = new Vector3(point.x - (xoffset * GetSymbolView(i - 1, line).transform.lossyScale.x), point.y - (roundedSlope * (yoffset * GetSymbolView(i - 1, line).transform.lossyScale.y))); // go back
				if (i == winningSymbols.Count) { // all symbols won except the last symbol, so move line to center
					endOffsetPoint = point;
				}
				points.Add(offsetPoint);
				points.Add(endOffsetPoint);
			}
			else
			{
				points.Add(lastPoint);
				points.Add(point);
			}
		}
		// Repeats the last point and extends it 0.75 half-widths to the right, forming the final
		// pair.
		if (!allReelSymbolsWon || !showBoxes){
			points.Add(points[points.Count - 1]);
			points.Add(points[points.Count - 1] + new Vector3((0.75f * (halfWidth)), 0.0f));
		}
		return points;
	}

	/// <summary>
	/// Symbol sizes are taken from the first reel and applied to every reel.
	/// </summary>
	private float GetSymbolWidth()
	{
		return View.Reels[0].GetSymbolWidth();
	}

	private float GetSymbolHeight()
	{
		return View.Reels[0].GetSymbolHeight();
	}

	private float GetSymbolHalfWidth()
	{
		return GetSymbolWidth() * 0.5f;
	}

	private void ClearAutomatedLines()
	{
		if (View.PaylineRendererInstance != null) {
			View.PaylineRendererInstance.Reset();
		}
	}

	/// <summary>
	/// Uses the row of the first true cell in the payline mask for that reel; a reel with no true
	/// cell passes -1 to the reel view.
	/// </summary>
	private SimpleSymbol GetSymbolView(int reelIndex, WinningLine line)
	{
		int maskIndex = line.Payline.Mask[reelIndex].IndexOf(true);
		return View.Reels[reelIndex].GetSymbolAtIndex(maskIndex);
	}

	/// <summary>
	/// Runs on skip or on completion: turns the dimmer off, clears per-step effects and drawn
	/// lines, empties the payline text and resets the global wild and scatter animations.
	/// </summary>
	protected override void OnSkippedOrCompleted() {
		ShowPaylineBoardDimmer(false);
		ClearAnimatingLines();
		View.UpdatePaylineText(string.Empty);
		foreach (AnimatedEffect effect in m_globalAnimations) {
			effect.Reset();
		}
	}

	/// <summary>
	/// Tints and masks the win, shows its payline, then hides each masked symbol's art and spawns
	/// its win animation, recording both in the returned effect. A cycleIndex of -1 spawns a VFX
	/// for every tall-symbol piece, while other values only move the first one.
	/// </summary>
	AnimatedEffect ShowWin(Winning win, int cycleIndex, Symbol onlySymbol = null) {
		MachineMask mask = CreateWinMaskAndFadeNonWinningSymbols(win);
		AnimatedEffect animation = new AnimatedEffect();
		if (win is WinningLine) {
			WinningLine line = win as WinningLine;
			Payline payline = line.Payline;
			int payIndex = AllPaylines.IndexOf(payline);
			if (payIndex >= 0) {
				animation.LineIndex = payIndex;
				if (View.Paylines != null && ShowPaylineAnimations) {
					View.Paylines.ShowLine(payIndex);
				}
			}
		}

		// A symbol is skipped and not recorded if a melting sticky buff sits on its cell, if it is
		// inactive, or if it is not onlySymbol when one is given.
		View.MaskSymbols(mask, delegate(SimpleSymbol s) {
			foreach (Engine.Buff b in UserManager.Instance.User.BuffManager.ActiveBuffs)
			{
				if (b.GetType() == typeof(Engine.MeltingStickySymbolBuff))
				{
					Engine.MeltingStickySymbolBuff ssb = (Engine.MeltingStickySymbolBuff)b;
					if (s.ReelIndex == ssb.X && s.VisibleIndex == ssb.Y)
					{
						return;
					}
				}
			}
			if (!s.gameObject.activeSelf) {
				return;
			}
			if (onlySymbol != null && s.Symbol != onlySymbol) {
				return;
			}
			animation.SymbolsModified.Add(s);
			// The art is hidden unless super symbols are configured and the name contains "Super".
			// Wilds stay visible when the view has an ExpandingWildFeatureView child.
			if (Config.SuperSymbols == null || !s.Symbol.Name.Contains("Super")) {
				//don't show the actual symbol for super symbols since we show the animation
				bool symbolActive = false;
				if (s.Symbol.IsWild() && View.GetComponentInChildren<ExpandingWildFeatureView>()  != null) {
					symbolActive = true;
				}
				s.SetSymbolActive(symbolActive);
			}
			// Spawning under the symbol's parent lets the animation share the reel's local space,
			// so the symbol's local position plus the piece offset places it.
			GameObject animationGO = CreateAnimatedSymbol(s, s.transform.parent);
			if (animationGO != null) {
				SymbolAnimation symbolAnimation = animationGO.GetComponent<SymbolAnimation>();
				if (symbolAnimation != null) {
					symbolAnimation.SetMaskIdToReel(s.ReelIndex);
				}
				float offset = s.CalculateSymbolOffset(s.WeightedSymbol.TotalPieces, s.WeightedSymbol.SubPiecePosition);
				Vector3 localPosition = s.transform.localPosition;
				localPosition.y += offset;
				// For a cut-off tall symbol the y is replaced outright by the first visible
				// piece's row, and the field is cleared so the next symbol does not reuse it.
				if (CurrentTallAnimatedSymbolVFX != null){
					localPosition.y = CurrentTallAnimatedSymbolVFX.YOffset;
					CurrentTallAnimatedSymbolVFX = null;
				}
				animationGO.transform.localPosition = localPosition;
				animation.SpawnedObjects.Add(animationGO);

				TrySpawnWildSymbolOverlay(s, animationGO, animation);

				if (View.CycleTallSymbolMultiWinEffect) {
					SpawnVFXScript spawnVFX = animationGO.GetComponentInChildren<SpawnVFXScript>();
					//  tall symbols   vfx y axis placement
					if (spawnVFX != null && spawnVFX.Effects.Count > 0) {
						// The first effect's y is read before any of the moves below change it.
						float baseYAxis = spawnVFX.Effects[0].transform.localPosition.y;

						if (s.WeightedSymbol.TotalPieces > 1){
							//spawn for each loop just the same vfx for each visible symbol
							if (cycleIndex == -1){
								// Pieces are numbered 1..TotalPieces; the first effect is moved
								// and the others are spawned at the base y minus each piece's
								// offset.
								for (int i = 0; i < s.WeightedSymbol.TotalPieces;i++) {
									// get for each symbol their proper offset, we invert it, so we go from bottom to the first symbol top
									offset = s.CalculateSymbolOffset(s.WeightedSymbol.TotalPieces, i + 1);
									if (i == 0) {
										//reload the first vfx as it is static and playing with all animations
										//its active immediatly is known only at 1st loop
										spawnVFX.Effects[0].transform.localPosition =
											new Vector3(spawnVFX.Effects[0].transform.localPosition.x,
												(baseYAxis - offset),
												spawnVFX.Effects[0].transform.localPosition.z);

									} else {
										//each other instahtiate ones
										spawnVFX.SpawnEffectAt(new Vector3(spawnVFX.Effects[0].transform.localPosition.x,
											(baseYAxis - offset), spawnVFX.Effects[0].transform.localPosition.z));
									}
								}
							} else {
								//other cycles move the same vfx to a corret symbol position
								offset = s.CalculateSymbolOffset(s.WeightedSymbol.TotalPieces, s.WeightedSymbol.SubPiecePosition);
								// Because localPosition.y already includes offset, the final y
								// works out to baseYAxis plus the symbol's own local y.
								localPosition = s.transform.localPosition;
								localPosition.y += offset;
								spawnVFX.Effects[0].transform.localPosition =
									new Vector3(spawnVFX.Effects[0].transform.localPosition.x,
										baseYAxis + localPosition.y - offset,
										spawnVFX.Effects[0].transform.localPosition.z);
							}

						}
					}
				}

			}
		});
		return animation;
	}

	/// <summary>
	/// Scatter wins get a full ShowWin. Line wins animate only their symbols whose Type is "Wild",
	/// each recorded in its own effect.
	/// </summary>
	void BuildGlobalAnimations(List<Winning> winnings) {
		foreach (Winning win in winnings) {
			if (win is WinningScatter) {
				m_globalAnimations.Add(ShowWin(win, m_cycleIndex));
			} else if (win is WinningLine) {
				MachineMask mask = CreateWinMaskAndFadeNonWinningSymbols(win);
				AnimatedEffect wildAnimation = new AnimatedEffect();
				View.MaskSymbols(mask, delegate(SimpleSymbol s) {
					if (!s.gameObject.activeSelf) {
						return;
					}
					if (s.Symbol.Type != "Wild") {
						return;
					}
					wildAnimation.SymbolsModified.Add(s);
					s.SetSymbolActive(false);
					GameObject animationGO = CreateAnimatedSymbol(s, s.transform.parent);
					if (animationGO != null) {
						SymbolAnimation symbolAnimation = animationGO.GetComponent<SymbolAnimation>();
						if (symbolAnimation != null) {
							symbolAnimation.SetMaskIdToReel(s.ReelIndex);
						}
						float offset = s.CalculateSymbolOffset(s.WeightedSymbol.TotalPieces, s.WeightedSymbol.SubPiecePosition);
						Vector3 localPosition = s.transform.localPosition;
						// Here the tall-symbol y replaces the position before the piece offset is
						// added, so that offset still applies on top of it.
						if (CurrentTallAnimatedSymbolVFX != null){
							localPosition.y = CurrentTallAnimatedSymbolVFX.YOffset;
							CurrentTallAnimatedSymbolVFX = null;
						}
						localPosition.y += offset;
						animationGO.transform.localPosition = localPosition;
						wildAnimation.SpawnedObjects.Add(animationGO);

						TrySpawnWildSymbolOverlay(s, animationGO, wildAnimation);
					}
				});
				m_globalAnimations.Add(wildAnimation);
			}
		}
	}

	/// <summary>
	/// Always fades every symbol first. It then builds an all-false mask of ReelCount by
	/// VisibleSymbolsPerReel, marks the winning cells, and re-tints those symbols white only when
	/// fadeNonWinningSymbols is true.
	/// </summary>
	private MachineMask CreateWinMaskAndFadeNonWinningSymbols(Engine.Winning win, bool fadeNonWinningSymbols = true) {
		View.FadeAllSymbols();

		// create mask for symbol lines
		MachineMask mask = new MachineMask();
		for (int i = 0; i < Config.ReelCount; i++) {
			ReelMask reelMask = new ReelMask();
			mask.Add(reelMask);
			for (int j = 0; j < Config.VisibleSymbolsPerReel; j++) {
				reelMask.Add(false);
			}
		}
		List<SimpleSymbol> winningSymbols = new List<SimpleSymbol>();

		if (win is WinningLine) {
			WinningLine line = win as WinningLine;
			Payout payout = line.Payout;
			Payline payline = line.Payline;
			List<SymbolWithPosition> syms = line.Symbols;
			// unordered payouts only guarantee that the positions are correct, not the order of the symbols
			if (payout is UnorderedLinePayout) {
				// Each payline cell on each reel is marked when some winning symbol on the same
				// reel has the same name; the first match ends the search for that cell.
				for (int j = 0; j < Config.ReelCount; j++) {
					for (int k = 0; k < payline.Mask[j].Count; k++) {
						// check the payline mask for bounce and wild, so animate all bounce wilds
						if (payline.Mask[j][k]) {
							SimpleSymbol simpleSymbol = View.Reels[j].GetSymbolAtIndex(k);
							foreach (SymbolWithPosition symWithPosition in syms) {
								// During a mystery reveal, a winning symbol named after the first
								// mystery config's symbol also matches any cell whose symbol is
								// listed in that config's Substitutes.
								if (View.LastSpinResult.Spin.Result.MysteryReveal != null)
								{
									SlotConfig config = View.Root.GetSlotConfig();
									MysterySymbolConfig msConfig = config.MysterySymbolConfigs[0];
									bool wildStandIn = symWithPosition.Symbol.Name == msConfig.SymbolName && msConfig.Substitutes.Contains(simpleSymbol.Symbol.Name);
									if (symWithPosition.Symbol.Name == simpleSymbol.Symbol.Name || wildStandIn)
									{
										if (symWithPosition.x == j)
										{
											mask[j][k] = true;
											winningSymbols.Add(simpleSymbol);
											break;
										}
									}
								} else if (symWithPosition.Symbol.Name == simpleSymbol.Symbol.Name && symWithPosition.x == j) {
									mask[j][k] = true;
									winningSymbols.Add(simpleSymbol);
									break;
								}
							}
						}
					}
				}
			} else {
				// remaining line symbols must exactly match
				for (int j = 0; j < payout.Count; j++) {
					// Only reels below payout.Count are copied from the payline mask, e.g. three
					// of a kind on five reels marks reels 0–2.
					for (int k = 0; k < payline.Mask[j].Count; k++) {
						if (payline.Mask[j][k]) {
							SimpleSymbol simpleSymbol = View.Reels[j].GetSymbolAtIndex(k);
							winningSymbols.Add(simpleSymbol);
						}
						mask[j][k] = payline.Mask[j][k];
					}
				}
			}
		} else if (win is WinningScatter) {
			WinningScatter scatter = win as WinningScatter;
			List<SymbolWithPosition> syms = scatter.Symbols;
			// Scatter positions are given as reel x and visible row y and are marked directly.
			foreach (SymbolWithPosition position in syms) {
				mask[position.x][position.y] = true;
				SimpleSymbol simpleSymbol = View.Reels[position.x].GetSymbolAtIndex(position.y);
				winningSymbols.Add(simpleSymbol);
			}
		}

		// Winning symbols are tweened back to full white over TintTweenTime after the fade above.
		if (fadeNonWinningSymbols) {
			foreach (SimpleSymbol symbol in winningSymbols) {
				View.TintOverTime(symbol, new Color(1.0f, 1.0f, 1.0f), View.TintTweenTime);
			}
		}
		return mask;
	}

	private void FadeAllWildBurstSymbols()
	{
		WildBurstFeatureView wbFeature = View.GetComponent<WildBurstFeatureView>();
		if (wbFeature != null)
		{
			wbFeature.FadeAllVFX();
		}
	}

	/// <summary>
	/// Rebuilds the win mask, which fades and re-tints again, and asks the wild-burst feature to
	/// highlight each masked symbol.
	/// </summary>
	private void HandleWildBurstSymbols(Winning win) {
		MachineMask mask = CreateWinMaskAndFadeNonWinningSymbols(win);
		View.MaskSymbols(mask, delegate (SimpleSymbol s) {
			ShowWildBurstSymbolHighlight(s, s.transform);
		});
	}

	private void ShowWildBurstSymbolHighlight(SimpleSymbol simpleSymbol, Transform transform)
	{
		//if the wild burst symbol won show the vfx
		WildBurstFeatureView feature = View.GetComponent<WildBurstFeatureView>();
		if (feature != null) {
			// Only the first wild-burst display mechanic in the result is used; without one,
			// nothing is highlighted.
			WildBurstDisplayMechanic wildBurstDisplayMechanic = View.LastSpinResult.Spin.Result.DisplayMechanics.FirstOrDefault(d => d is WildBurstDisplayMechanic) as WildBurstDisplayMechanic;
			if (wildBurstDisplayMechanic != null) {
				feature.HighlightVFX(simpleSymbol, transform, wildBurstDisplayMechanic);
			}
		}
	}

	/// <summary>
	/// Returns null, so no animation is spawned, for symbols whose name matches a sticky buff that
	/// is neither super-stack nor super-replace, or when no animation asset is found. The asset
	/// name strips "symbol_", so art "symbol_A" in machine M loads "M/Animations/VFX_Win_A".
	/// </summary>
	GameObject CreateAnimatedSymbol(SimpleSymbol simpleSymbol, Transform transform) {

		// only spawn it once for a sticky winning symbol
		foreach (Engine.Buff b in UserManager.Instance.User.BuffManager.ActiveBuffs)
		{
			if (b is Engine.StickySymbolBuff && !(b is Engine.SuperStackSymbolBuff) && !(b is Engine.SuperSymbolReplaceBuff))
			{
				Engine.StickySymbolBuff ssb = (Engine.StickySymbolBuff)b;
				if (ssb.StuckSymbol.Name == simpleSymbol.Symbol.Name)
				{
					return null;
				}
			}
		}
		
		string assetName = View.Root.MachineName + "/Animations/VFX_Win_" + simpleSymbol.Symbol.ArtAsset.Replace("symbol_", string.Empty);
		// Must be set before choosing the asset; ShowWin and BuildGlobalAnimations read it right
		// after this call returns.
		CurrentTallAnimatedSymbolVFX = TallSymbolValidVFX(simpleSymbol, transform);
		GameObject symbolAnimation;
		GameObject asset;
		// A cut-off tall symbol uses its partial prefab, with the prefab's static child
		// deactivated before instantiation so the copy starts hidden.
		if (CurrentTallAnimatedSymbolVFX != null){
			asset = CurrentTallAnimatedSymbolVFX.Prefab;
			if (asset != null){
				SymbolAnimation currentAnimation = asset.GetComponent<SymbolAnimation>();
				//hide the default animation so it doesnt show when we hide original
				if (currentAnimation._staticGameObject  != null) {
					currentAnimation._staticGameObject.SetActive(false);
				}
			}
			
		} else {
			asset = View.LoadAsset<GameObject>(assetName);
		}

		
		if (asset == null) {
			//check for generic symbol animation
			if (View is GenericMachine && (View as GenericMachine).SymbolWinAnimation != null && simpleSymbol is GenericSymbol) {
				asset = (View as GenericMachine).SymbolWinAnimation;
				symbolAnimation = Util.InstantiateOnParent(asset, transform);
				GenericSymbolVFX symVFX = symbolAnimation.GetComponent<GenericSymbolVFX>();
				tk2dSpriteCollectionData collectionData = (simpleSymbol as GenericSymbol).GetCollectionWithSprite(simpleSymbol.Symbol.ArtAsset);
				symVFX.SetSymbolSprite(collectionData, simpleSymbol.Symbol.ArtAsset);

			} else {
				Debug.LogError("Failed to find animated symbol: " + assetName);
				return null;
			}
		} else {
			symbolAnimation = Util.InstantiateOnParent(asset, transform);
		}

		// A positive "ForceStaticSymbols" experiment value switches the animation to its static
		// form.
		if (symbolAnimation != null && UserManager.Instance.GetExperiment("ForceStaticSymbols") > 0) {
			SymbolAnimation anim = symbolAnimation.GetComponent<SymbolAnimation>();
			if (anim != null) {
				anim.MakeStatic();
			}
		}
		// Every renderer under the animation gets the view's winning-symbol sort order.
		int sortOrder = View.WinningSymbolSortOrderOverride;
		foreach (Renderer renderer in symbolAnimation.GetComponentsInChildren<Renderer>()) {
			renderer.sortingOrder = sortOrder;
		}
		return symbolAnimation;
	}

	/// <summary>
	/// Resets drawn lines, then the effects, which reactivate symbols and destroy spawned objects.
	/// It then applies the cut-off tall symbol handling and finally empties the list.
	/// </summary>
	private void ClearAnimatingLines() {
		ClearAutomatedLines();
		foreach (AnimatedEffect line in m_animatingLines) {
			line.Reset();
		}

		HideCutoffTallSymbols();

		m_animatingLines.Clear();
	}

	private void ShowPaylineBoardDimmer(bool visible) {
		if (View.PaylineBoardDimmer != null) {
			View.PaylineBoardDimmer.SetActive(visible);
		}
	}

	/// <summary>
	/// Adds an overlay to wild symbols unless the wild-burst feature already has a VFX on that
	/// cell. The overlay is stored in the effect so Reset destroys it.
	/// </summary>
	private void TrySpawnWildSymbolOverlay(SimpleSymbol s, GameObject go, AnimatedEffect animation) {
		WildBurstFeatureView wbFeature = View.GetComponent<WildBurstFeatureView>();
		if (s.Symbol.IsWild() && View.WildSymbolOverlayPrefab != null) {
			if (wbFeature != null && wbFeature.WildBurstVFXPoints != null) {
				// if its already burst on points, then show it
				foreach (Point p in wbFeature.WildBurstVFXPoints) {
					if (p.X == s.ReelIndex && p.Y == s.VisibleIndex) {
						return;
					}
				}
			}

			GameObject overlay = Util.InstantiateOnParent(View.WildSymbolOverlayPrefab, go.transform.parent);
			overlay.transform.position = s.transform.position;
			animation.SpawnedObjects.Add(overlay);
		}
	}

	/// <summary>
	/// Counts the rows of this reel that show the same name as the given symbol, starting from the
	/// first match. If fewer rows than TotalPieces are visible, it loads
	/// "VFX_Tall_&lt;art&gt;_&lt;count&gt;"; for example, a 3-piece symbol with 2 visible rows
	/// loads the "_2" prefab. It returns null for a fully visible symbol or a missing asset.
	/// </summary>
	TallSymbolVFX TallSymbolValidVFX(SimpleSymbol simpleSymbol, Transform transform) {
		// Check if we are using valid animated symbol. For tall symbols - since x com_size_categories   > 1 we need to have them all in 1 row.
		// Example for tallx3 symbol: [L]      [Tall ][L]    - this might trigger error, so we check if ok, and if not tries full tall and swap to static.
		//                            [Tall ]  [Tall ][Tall] - this happens most of cases - all tall symbols are ok.
		int cutoffCount = 0;
		int cutoffStart = -1;
		SimpleSymbol firstTempSymbolCheck = null;
		for (int i = 0; i < View.Machine.Config.VisibleSymbolsPerReel; i++) {
			SimpleSymbol analyze = View.Reels[simpleSymbol.ReelIndex].GetSymbolAtIndex(i);
			if (simpleSymbol.WeightedSymbol.TotalPieces > 0 && analyze.Symbol.Name == simpleSymbol.Symbol.Name) {
				if (cutoffStart == -1) {
					cutoffStart = i;
					firstTempSymbolCheck = analyze;
				}
				if (firstTempSymbolCheck != null && firstTempSymbolCheck.SymbolName == analyze.SymbolName) {
					cutoffCount++;
				}
			}
		}
		if (cutoffCount > 0 && cutoffCount < simpleSymbol.WeightedSymbol.TotalPieces) {
			string assetName = View.Root.MachineName + "/Animations/VFX_Tall_" + simpleSymbol.Symbol.ArtAsset.Replace("symbol_", string.Empty) + "_" + cutoffCount;
			GameObject asset = View.LoadAsset<GameObject>(assetName);

			if (asset == null) {
				return null;
			}
			//when starting move the symbol a bit up so it doesnt 'flash'
			Transform cutoffSymbol = View.Reels[simpleSymbol.ReelIndex].GetSymbolAtIndex(cutoffStart).gameObject.transform;
			return new TallSymbolVFX(){StartIndex =  cutoffStart, PiecesVisible = cutoffCount, Prefab =  asset, YOffset = cutoffSymbol.localPosition.y };
		}
		return null;
	}

	/// <summary>
	/// For each reel, finds the first multi-piece symbol in view and counts rows with its name.
	/// When it is cut off and its "VFX_Tall_" prefab exists, the first piece's original sprite is
	/// set invisible for generic symbols.
	/// </summary>
	void HideCutoffTallSymbols() {
		//when all done show back symbols
		foreach (SimpleReelView n in View.Reels) {
			int reelNumber = View.Reels.IndexOf(n);
			//check every symbol if we need to hide tall piece vfx (cutoff ones)
			int cutoffCount = 0;
			int cutoffStart = -1;
			List<int> positions = new List<int>();
			SimpleSymbol firstTempSymbolCheck = null;
			for (int i = 0; i < View.Machine.Config.VisibleSymbolsPerReel; i++) {
				SimpleSymbol analyze = n.GetSymbolAtIndex(i);
				if (analyze.WeightedSymbol.TotalPieces > 0) {
					if (cutoffStart == -1) {
						cutoffStart = i;
						firstTempSymbolCheck = analyze;
					} 
					if (firstTempSymbolCheck != null && firstTempSymbolCheck.SymbolName == analyze.SymbolName) {
						cutoffCount++;
						positions.Add(i);
					}
				}
			}


			SimpleSymbol cutoffSymbol = n.GetSymbolAtIndex(cutoffStart);
			//cutoff count is from more to less, so if > 0 but < max piece count - we need to show/hide cutoff vfx
			if (cutoffSymbol != null && cutoffCount > 0 && cutoffCount < cutoffSymbol.WeightedSymbol.TotalPieces) {
				foreach (int p in positions) {
					string assetName = View.Root.MachineName + "/Animations/VFX_Tall_" + cutoffSymbol.Symbol.ArtAsset.Replace("symbol_", string.Empty) + "_" + cutoffCount;
					GameObject catAsset = View.LoadAsset<GameObject>(assetName);
					if (catAsset == null) {
						continue;
					}
					if (n.GetSymbolAtIndex(p).SymbolName == cutoffSymbol.SymbolName) {
						//toggle only corret ones
						if (cutoffSymbol is GenericSymbol) {
							(cutoffSymbol as GenericSymbol).SetOriginalSpriteSymbolVisibility(false);
						}
					}
				}
			}
		}
	}
}
