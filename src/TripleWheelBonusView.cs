/*
 * Runs the triple-wheel bonus round on screen: a picking phase in which each click reveals the
 * next ticker from a precomputed result, a spin of only the wheels those tickers name, and a win
 * dialog that counts up the reward. Init takes the result, reward and bet, resets state through
 * ResetWheel, slides the view in and wires the picker buttons. Picked and
 * AllTickersPickedAnimation run the picking timeline, which ends by wiring SpinButton_OnClick.
 * FixedUpdate polls the wheels until all stop, then lights the winning slices and calls GameOver,
 * whose close button leads to OnOkClick and OnComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Collapsing;
using Engine;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.IO;

public class TripleWheelBonusView : BonusView, IBonusView
{
	public GameObject PickerDialog;

	public tk2dUIItem[] PickerObjects;
	public tk2dSprite[] PickerObjectsOn;
	public tk2dSprite[] PickerObjectsOff;

	public tk2dSprite[] PickerTickersOn;
	public tk2dSprite[] PickerTickersOff;
	public tk2dSprite[] PickerTickersAnimation;
	/// <summary>
	/// Local positions of the flying picker sprites, captured once in Start so ResetWheel can
	/// return each sprite to its place before a new round.
	/// </summary>
	private Vector3[] PickerTickersAnimationStartingPositions;

	public AudioSource PickSound;

	// Wheels
	public SpinningWheel WheelObjRed;
	public SpinningWheel WheelObjYellow;
	public SpinningWheel WheelObjGreen;

	// Covers
	public tk2dSprite WheelObjRedCover;
	public tk2dSprite WheelObjYellowCover;
	public tk2dSprite WheelObjGreenCover;

	// Lights
	public tk2dSprite[] TickersOn;
	public tk2dSprite[] TickersOff;

	public tk2dSprite[] WinGlowSprites;

	/// <summary>
	/// Animated sprites and fill sprites not yet used by a pick. Both lists start with the same
	/// count and each pick removes one from each, so they stay the same length until the leftovers
	/// are revealed.
	/// </summary>
	private List<tk2dSprite> PickerAnimationsLeft = new List<tk2dSprite>();
	private List<tk2dSprite> PickerFillsLeft = new List<tk2dSprite>();

	// Colors
	private Color green = new Color(30,255,0,255);
	private Color yellow = new Color(255,216,0,255);
	private Color red = new Color(236,73,0,255);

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
	public tk2dSprite GrandJackpotSlice;
	public tk2dSprite GrandJackpotSliceFlash;

	public GameObject CoinRain;
	public GameObject WinDialog;

	// Regular Win Layer
	public GameObject RegularWinLayer;
	public GameObject Line1;
	public GameObject Line2;
	public GameObject Line3;
	public GameObject Line4;
	public tk2dTextMesh GreenRewardText;
	public tk2dTextMesh YellowRewardText;
	public tk2dTextMesh RedRewardText;
	public tk2dTextMesh BetMultiplierText;

	// Jackpot Win Layer
	public GameObject JackpotWinLayer;
	public GameObject JackpotLine1;
	public GameObject JackpotLine2;
	public GameObject JackpotLine3;
	public GameObject JackpotLine4;
	public tk2dTextMesh JackpotGreenRewardText;
	public tk2dTextMesh JackpotYellowRewardText;
	public tk2dTextMesh JackpotRedRewardText;
	public tk2dTextMesh JackpotBetMultiplierText;

	public tk2dTextMesh WinText;

	public tk2dUIItem CloseButton;

	public event Action OnComplete;

	private Engine.TripleWheelConfig Config;
	private TripleWheelBonusMachine Machine;
	private Engine.TripleWheelResult Results;
	/// <summary>
	/// Picks accepted so far. This also serves as the index into Results.Tickers, so the order of
	/// picks decides which ticker is revealed, not which picker was clicked.
	/// </summary>
	private int TickersPicked;
	/// <summary>
	/// Counts picks whose fly-in animation has finished. Any gap between this and TickersPicked is
	/// animations still in flight.
	/// </summary>
	private int TickersPickedAnimationCompleted;
	private double Bet;
	private double[] Payouts;
	private float WheelSliceRads;
	private bool IsSpinning;
	private bool IsSlowing;
	float RotationInRadians;
	float Speed;
	float ElapsedTime;
	int StopIndex;
	Resource Reward;
	Vector3 WheelLocation;
	/// <summary>
	/// Guards FixedUpdate so the end-of-spin work runs once per spin even though every wheel keeps
	/// reporting that it has stopped.
	/// </summary>
	bool HasFinished;

	/// <summary>
	/// Set in Init from the ticker names in the result. They choose which wheels spin and which get
	/// a dark cover.
	/// </summary>
	bool SpinGreen;
	bool SpinYellow;
	bool SpinRed;

	float WhenToStopSpinning;

	float winGlowAlpha;
	double winAmount;

	void Start()
	{
		// Config must be built here before Init runs, because Init reads Config.Payouts and Picked
		// reads Config.TickersCount.
		TextAsset configAsset = ConfigAsset;

		Stream stream = new MemoryStream(configAsset.bytes);
		Config = Engine.TripleWheelConfig.FromFile(stream);

		Machine = new Engine.TripleWheelBonusMachine(Config);

		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

		var loc = gameObject.transform.localPosition;
		// Resting position 500 units below the placed position. ResetWheel moves the view here and
		// Init tweens it up by 500, so a view placed at y = 0 starts at -500 and slides back to 0.
		WheelLocation = new Vector3(loc.x, loc.y - 500f, loc.z);

		int i = 0;
		PickerTickersAnimationStartingPositions = new Vector3[PickerTickersAnimation.Length];
		foreach(var PickerAnim in PickerTickersAnimation)
		{
			PickerTickersAnimationStartingPositions[i] = PickerAnim.transform.localPosition;
			i++;
		}
	}

	void OnEnable()
	{
		// The view stays hidden until Init fills it and turns it back on.
		View.SetActive(false);

		StartSpinVFX.SetActive(true);
		CoinRain.SetActive(false);

		ChangeSnapshot();
	}

	void SpinButton_OnClick()
	{
		// Unsubscribes first so a second click cannot start another spin.
		// AllTickersPickedAnimation subscribes it again on the next round.
		SpinButton.OnClick -= SpinButton_OnClick;

		// Only wheels named by a ticker spin, each to the stop index the result gives for that
		// layout key.
		if(SpinGreen)
		{
			WheelObjGreen.SpinWheel(Results.Indexes["WheelLayoutGreen"]);
		}

		if(SpinYellow)
		{
			WheelObjYellow.SpinWheel(Results.Indexes["WheelLayoutYellow"]);
		}

		if(SpinRed)
		{
			WheelObjRed.SpinWheel(Results.Indexes["WheelLayoutRed"]);
		}

		IsSpinning = true;
		SpinVFX.SetActive(true);
		StartSpinVFX.SetActive(false);
		// Greys the button text to show that it no longer responds.
		ButtonText.color = new Color(0.5f, 0.5f, 0.5f, 1f);

		SpinSound.gameObject.SetActive(true);
		SlotsAudioManager.Instance.Play(SpinSound);

		HasFinished = false;
	}

	private void FixedUpdate()
	{
		if(!IsSpinning)
		{
			return;
		}

		float deltaTime = Time.deltaTime;
		ElapsedTime += deltaTime;

		bool wheelRedIsSpinning = WheelObjRed.IsWheelSpinning();
		bool wheelYellowIsSpinning = WheelObjYellow.IsWheelSpinning();
		bool wheelGreenIsSpinning = WheelObjGreen.IsWheelSpinning();
		// The end of the spin is found by polling: the first frame in which none of the three
		// wheels reports spinning runs this block once.
		if(!wheelRedIsSpinning && !wheelYellowIsSpinning && !wheelGreenIsSpinning && !HasFinished)
		{
			HasFinished = true;
			Debug.Log ("MT - Stopped at speed: " + Speed + " with fixed update time of " + Time.deltaTime);
			IsSpinning = false;

			tk2dSprite glowSprite = null;
			foreach (var ticker in Results.Tickers)
			{
				SpinningWheel wheelObject = null;
				switch(ticker.Name)
				{
					case "WheelLayoutGreen":
						wheelObject = WheelObjGreen;
						break;
					case "WheelLayoutYellow":
						wheelObject = WheelObjYellow;
						break;
					case "WheelLayoutRed":
						wheelObject = WheelObjRed;
						break;
				}

				// Each ticker owns the glow sprite at its ArrayIndex. Unflagged wheels are never
				// spinning, so only tickers' wheels matter here.
				glowSprite = WinGlowSprites[ticker.ArrayIndex];
				glowSprite.gameObject.SetActive(true);
				var winningReward = Machine.GetRewardIndex(Results, ticker);

				// The glow is parented to the text mesh of the winning slice. It is offset by
				// SymbolDistance toward the wheel centre and lifted slightly in z so it draws over
				// the slice.
				var tickerText = wheelObject.GetWheelTextMesh(winningReward);

				glowSprite.transform.parent = tickerText.transform;
				glowSprite.transform.localPosition = new Vector3(0f, wheelObject.SymbolDistance * -1f, 0.0001f);
				glowSprite.transform.localScale = new Vector3(1f, 1f, 1f);

				var wheelSliceCount = wheelObject.GetWheelTextCount();
				// Rotates the glow back by half a slice. With 12 slices, 180/12 = 15, so the
				// rotation is -15 degrees.
				var wheelSliceDeg = 180f/wheelSliceCount;
				var iOffsetAngle = wheelSliceDeg * -1f;

				glowSprite.transform.localRotation = Quaternion.Euler(new Vector3(0,0, iOffsetAngle));
			}

			WinGlowAlpha = 0f;

			// The glow fades in and out twice, in four 0.7 s steps (2.8 s total). The tween
			// reaches WinGlowAlpha by its name string, so renaming the property breaks the fade.
			HOTween.To(this, 0.7f, new TweenParms()
			           .Prop("WinGlowAlpha", 1f)
			           .OnComplete(() => {
				HOTween.To(this, 0.7f, new TweenParms()
				           .Prop("WinGlowAlpha", 0f)
				           .OnComplete(() => {
					HOTween.To(this, 0.7f, new TweenParms()
					           .Prop("WinGlowAlpha", 1f)
					           .OnComplete(() => {
						HOTween.To(this, 0.7f, new TweenParms()
						           .Prop("WinGlowAlpha", 0f)
						           );
					}));
				}));
			}));

			// Reward.Count is the amount the dialog later counts up to.
			GameOver(Reward.Count);
		}
	}

	/// <summary>
	/// Setting this writes one alpha to every glow sprite, including hidden ones, with the colour
	/// fixed at white.
	/// </summary>
	public float WinGlowAlpha
	{
		get{ return winGlowAlpha; }
		set {
			winGlowAlpha = value;
			foreach(var glowSprite in WinGlowSprites)
			{
				glowSprite.color = new Color(1f,1f,1f,value);
			}
		}
	}

	/// <summary>
	/// Puts every piece of per-round state back to its starting value. Init calls it before
	/// building the new round.
	/// </summary>
	void ResetWheel()
	{
		SpinGreen = false;
		SpinYellow = false;
		SpinRed = false;

		TickersPicked = 0;
		TickersPickedAnimationCompleted = 0;
		// The lists are rebuilt only if Start has captured the positions. Otherwise they stay
		// empty and the leftover reveal has nothing to show.
		PickerAnimationsLeft = new List<tk2dSprite>();
		PickerFillsLeft = new List<tk2dSprite>();
		if(PickerTickersAnimationStartingPositions!=null)
		{
			int i = 0;
			foreach(var PickerAnim in PickerTickersAnimation)
			{
				PickerAnim.transform.localPosition = PickerTickersAnimationStartingPositions[i];
				PickerAnimationsLeft.Add(PickerAnim);
				PickerFillsLeft.Add(PickerTickersOn[i]);
				i++;
			}
		}

		foreach(var glowSprite in WinGlowSprites)
		{
			glowSprite.gameObject.SetActive(false);
		}

		IsSpinning = IsSlowing = false;
		ElapsedTime = 0;
		WheelObjRed.ResetWheel ();
		WheelObjYellow.ResetWheel ();
		WheelObjGreen.ResetWheel ();

		WheelObjRedCover.color = new Color(0f, 0f, 0f, 0f);
		WheelObjYellowCover.color = new Color(0f, 0f, 0f, 0f);
		WheelObjGreenCover.color = new Color(0f, 0f, 0f, 0f);

		// Sets the view to the lowered position that Init tweens up from.
		gameObject.transform.localPosition = WheelLocation;

		Dimmer.color = new Color(0f, 0f, 0f, 0f);

		ButtonText.color = new Color(1f, 1f, 1f, 0f);
		ButtonColor.color = new Color(1f, 1f, 1f, 0f);

		SpinVFX.SetActive(false);

		WinDialog.SetActive(false);
		// Pushes the win dialog 7 units back in z. GameOver tweens it forward by the same 7, so
		// each reset has to be matched by one GameOver to keep the dialog in place.
		WinDialog.transform.localPosition = WinDialog.transform.localPosition + new Vector3(0f, 0f, -7f);
	}

	public void Init(Engine.TripleWheelResult result, Engine.Resource reward, double bet)
	{
		Results = result;
		Reward = reward;
		Bet = bet;
		WinAmount = 0d;

		ResetWheel ();

		// The 'as' cast turns any payout entry that is not a SpinningWheelSlice into null before
		// the wheel is populated.
		List<SpinningWheelSlice> slices = Config.Payouts["WheelLayoutGreen"].Select(x => x as SpinningWheelSlice).ToList();
		WheelObjGreen.PopulateWheel(slices);

		List<SpinningWheelSlice> slicesYellow = Config.Payouts["WheelLayoutYellow"].Select(x => x as SpinningWheelSlice).ToList();
		WheelObjYellow.PopulateWheel(slicesYellow);

		List<SpinningWheelSlice> slicesRed = Config.Payouts["WheelLayoutRed"].Select(x => x as SpinningWheelSlice).ToList();
		WheelObjRed.PopulateWheel(slicesRed);

		if(GrandJackpotSlice != null)
		{
			GrandJackpotSlice.gameObject.SetActive(false);
		}

		if(GrandJackpotSliceFlash != null)
		{
			GrandJackpotSliceFlash.gameObject.SetActive(false);
		}

		View.SetActive(true);

		// Parks the picker dialog 1000 units below so it can slide up once the wheel is in place.
		PickerDialog.transform.localPosition = new Vector3(0f, -1000f, 210f);

		HOTween.To(Dimmer, 1f, new TweenParms()
		           .Prop("color", new Color(0f, 0f, 0f, 0.8f)));

		HOTween.To(ButtonText, 1, new TweenParms()
		           .Prop("color", new Color(1f, 1f, 1f, 1f))
		           .Delay(1f));

		HOTween.To(ButtonColor, 1, new TweenParms()
				   .Prop("color", new Color(1f, 1f, 1f, 1f))
		           .Delay (1f));

		// The wheel rises over 1 s. Only after it arrives is the picker dialog shown and its
		// buttons wired, so picks cannot start during the slide.
		HOTween.To(gameObject.transform, 1f, new TweenParms()
		           .Prop("localPosition", gameObject.transform.localPosition + new Vector3(0f, 500f, 0f))
		           .OnComplete(() => {
			PickerDialog.SetActive(true);
			HOTween.To(PickerDialog.transform, 1f, new TweenParms()
			           .Prop("localPosition", new Vector3(0f, 0f, 210f)));

			// PickerObjectsOn/Off, PickerTickersOn/Off, PickerTickersAnimation, TickersOn and
			// TickersOff are all indexed by the same i, so each must be at least as long as
			// PickerObjects.
			for(int i = 0; i < PickerObjects.Length; i++)
			{
				var pickerObjectOn = PickerObjectsOn[i];
				var pickerObjectOff = PickerObjectsOff[i];
				var tickerObjectOn = PickerTickersOn[i];
				var tickerObjectOff = PickerTickersOff[i];
				var tickerObjectAnim = PickerTickersAnimation[i];
				var tickerOn = TickersOn[i];
				var tickerOff = TickersOff[i];

				pickerObjectOn.gameObject.SetActive(false);
				tickerObjectOn.gameObject.SetActive(false);
				tickerOn.gameObject.SetActive(false);

				pickerObjectOff.gameObject.SetActive(true);
				tickerObjectOff.gameObject.SetActive(true);
				tickerOff.gameObject.SetActive(true);
				tickerObjectAnim.gameObject.SetActive(true);

				// Copies the element into a loop-local variable so each lambda captures its own
				// picker.
				var pickerObject = PickerObjects[i];
				PickerObjects[i].OnClick += () => Picked(pickerObject, pickerObjectOn, pickerObjectOff, tickerObjectAnim);
			}
		}));

		// Runs right away, not after the slide, so the spin flags are set before any pick can
		// happen.
		foreach(var ticker in Results.Tickers)
		{
			switch(ticker.Name)
			{
				case "WheelLayoutGreen":
				SpinGreen = true;
				break;
				case "WheelLayoutYellow":
				SpinYellow = true;
				break;
				case "WheelLayoutRed":
				SpinRed = true;
				break;
			}
		}
	}

	public void Picked(tk2dUIItem pickerObject, tk2dSprite pickerObjectOn, tk2dSprite pickerObjectOff, tk2dSprite tickerObjectAnim)
	{
		// Clears this picker's handlers so it cannot be picked twice. Clicks after TickersCount
		// picks only do this.
		pickerObject.ClearEvents();

		if(TickersPicked < Config.TickersCount)
		{
			// The revealed ticker comes from the result in pick order. Its ArrayIndex picks the
			// fill and light sprites, while the flying sprite belongs to the clicked picker.
			var ticker = Results.Tickers[TickersPicked];

			int tickerIndex = ticker.ArrayIndex;

			tk2dSprite tickerObjectOn = PickerTickersOn[tickerIndex];
			tk2dSprite tickerOn = TickersOn[tickerIndex];
			tk2dSprite tickerObjectOff = PickerTickersOff[tickerIndex];
			tk2dSprite tickerOff = TickersOff[tickerIndex];

			if(PickSound != null)
			{
				PickSound.gameObject.SetActive(true);
				SlotsAudioManager.Instance.Play(PickSound);
			}

			var ps = pickerObject.gameObject.GetComponentInChildren<ParticleSystem>();
			if(ps != null) {
				ps.Play();
			}

			TickersPicked++;

			var tickerAnimation = new Sequence();
			tickerAnimation.AppendCallback(() =>
			{
				pickerObjectOn.gameObject.SetActive(true);
				pickerObjectOff.gameObject.SetActive(false);

				tickerObjectAnim.color = tickerObjectOn.color;
				tickerObjectAnim.gameObject.SetActive(true);

				// Moves the flying sprite to the target's z so the whole path stays in one plane.
				Vector3 animPos = new Vector3(tickerObjectAnim.transform.position.x, tickerObjectAnim.transform.position.y, tickerObjectOn.transform.position.z);
				tickerObjectAnim.transform.position = animPos;

				// The arc first hops 10 units toward the target and 20 up. A sprite to the right
				// of the target hops left (-1).
				int animJumpDir = 1;
				if(tickerObjectAnim.transform.position.x > tickerObjectOn.transform.position.x) {
					animJumpDir = -1;
				}

				Vector3[] wayPoints = new Vector3[3];
				wayPoints[0] = animPos;
				wayPoints[1] = new Vector3(animPos.x + (10 * animJumpDir), animPos.y + 20f, animPos.z);
				wayPoints[2] = tickerObjectOn.transform.position;

				HOTween.To(tickerObjectAnim.transform, 1.2f, new TweenParms()
				           .Prop("position", new PlugVector3Path(wayPoints, PathType.Curved))
				           .Ease(EaseType.EaseInQuint));
			});
			// Matches the 1.2 s flight, so the next callback runs as the sprite lands.
			tickerAnimation.AppendInterval(1.2f);
			tickerAnimation.AppendCallback(() =>
			{
				tickerObjectOn.gameObject.SetActive(true);
				tickerOn.gameObject.SetActive(true);
				tickerObjectOff.gameObject.SetActive(false);
				tickerOff.gameObject.SetActive(false);
				tickerObjectAnim.gameObject.SetActive(false);

				PickerAnimationsLeft.Remove(tickerObjectAnim);
				PickerFillsLeft.Remove(tickerObjectOn);
				// The leftover reveal starts only when the last flight lands, not at the last
				// click.
				TickersPickedAnimationCompleted++;
				if (TickersPickedAnimationCompleted == Config.TickersCount) {
					AllTickersPickedAnimation();

				}
			});

			tickerAnimation.Play();
		}
	}

	/// <summary>
	/// Timeline: wait 1 s, reveal and pulse the leftovers and hide unpicked pickers, wait 3 s,
	/// slide the dialog down over 1 s, wait 1 s, then hide it, arm the spin button, cover idle
	/// wheels and show the jackpot slice.
	/// </summary>
	void AllTickersPickedAnimation()
	{
		// Stops any remaining picker from starting another pick during the reveal.
		for(int i = 0; i < PickerObjects.Length; i++)
		{
			PickerObjects[i].ClearEvents ();
		}

		var allTickersAnimation = new Sequence();
		allTickersAnimation.AppendInterval(1.0f);
		allTickersAnimation.AppendCallback(() =>
		{
			 // Each unused animated sprite takes the colour of a randomly chosen unused fill, and
			 // that fill is then removed. Because the two lists have equal counts, a fill is
			 // always left to choose.
			 foreach (var PickerAnim in PickerAnimationsLeft)
			 {
				System.Random rnd = new System.Random();
				int r = rnd.Next(PickerFillsLeft.Count);
				PickerAnim.color = PickerFillsLeft[r].color;
				PickerAnim.gameObject.SetActive(true);
				PickerFillsLeft.Remove(PickerFillsLeft[r]);

				float pulseMaxSize = 0.2f;
				float animTime = 0.5f;
				// Three pulses of 0.5 s up and 0.5 s down take 3 s, which is the interval that
				// follows.
				LeftoverTickerPulseAnimation(PickerAnim, pulseMaxSize, animTime);
			 }

			 //Disable buttons
			 int ind = 0;
			 // Pickers still showing their off sprite were never picked, so both of their sprites
			 // are hidden.
			 foreach (var PickerObjOffSprite in PickerObjectsOff)
			 {
				if(PickerObjOffSprite.gameObject.activeSelf)
				{
					PickerObjectsOn[ind].gameObject.SetActive(false);
					PickerObjectsOff[ind].gameObject.SetActive(false);
				}

				ind++;
			 }
		});
		allTickersAnimation.AppendInterval(3);
		allTickersAnimation.AppendCallback(() =>
		{
			HOTween.To(PickerDialog.transform, 1f, new TweenParms()
			           .Prop("localPosition", new Vector3 (0f, -1000f, 210f)));
		});
		allTickersAnimation.AppendInterval(1);
		allTickersAnimation.AppendCallback(() =>
		{
			PickerDialog.SetActive (false);

			if(SpinButton != null)
			{
				SpinButton.OnClick += SpinButton_OnClick;
			}

			// Dark cover at alpha 220/255, about 0.86. It is applied only to wheels no ticker
			// names.
			var cover = new Color(0f, 0f, 0f, (220f/255f));

			if(!SpinRed)
			{
				HOTween.To(WheelObjRedCover, 1, new TweenParms()
				           .Prop("color", cover));
			}

			if(!SpinYellow)
			{
				HOTween.To(WheelObjYellowCover, 1, new TweenParms()
				           .Prop("color", cover));
			}

			if(!SpinGreen)
			{
				HOTween.To(WheelObjGreenCover, 1, new TweenParms()
				           .Prop("color", cover));
			}

			var progressiveConfig = GameConfig.Instance.GetProgressiveConfigForMachine(((BonusBaseConfig)Config).Name);
			// The jackpot slice appears only if the config has one and the bet meets the
			// progressive minimum. When a flash sprite exists, the slice is shown at the peak of
			// the flash.
			if(Config.HasJackpot() && Bet>=progressiveConfig.MinBet)
			{
				if(GrandJackpotSliceFlash!=null) {
					GrandJackpotSliceFlash.gameObject.SetActive(true);

					Color currColor = GrandJackpotSliceFlash.color;
					Color midColor = new Color(currColor.r, currColor.g, currColor.b, 1f);
					Color endColor = new Color(currColor.r, currColor.g, currColor.b, 0f);

					// Starts the flash fully transparent so it rises to opaque over 0.5 s and then
					// fades for 2 s.
					GrandJackpotSliceFlash.color = endColor;

					HOTween.To(GrandJackpotSliceFlash, 0.5f, new TweenParms()
					           .Prop("color", midColor)
					           .OnComplete(() => {
						GrandJackpotSlice.gameObject.SetActive(true);
						HOTween.To(GrandJackpotSliceFlash, 2f, new TweenParms()
						           .Prop("color", endColor)
						           .OnComplete(() => {
							
						}));
					}));
				}
				else if(GrandJackpotSlice!=null){
					GrandJackpotSlice.gameObject.SetActive(true);
				}
			}
		});
		
		allTickersAnimation.Play();
	}

	/// <summary>
	/// Grows the sprite by pulseMaxSize on each axis and shrinks it back, three times, with each
	/// step taking animTime. It ends at the scale it had when called.
	/// </summary>
	public void LeftoverTickerPulseAnimation(tk2dSprite tickerSprite, float pulseMaxSize, float animTime)
	{
		Vector3 currScale = tickerSprite.transform.localScale;
		
		HOTween.To(tickerSprite.transform, animTime, new TweenParms()
		           .Prop("localScale", new Vector3(currScale.x+pulseMaxSize, currScale.y+pulseMaxSize, currScale.z+pulseMaxSize))
		           .OnComplete(() => HOTween.To(tickerSprite.transform, animTime, new TweenParms()
		                                        .Prop("localScale", new Vector3(currScale.x, currScale.y, currScale.z))
		                                        .OnComplete(() => HOTween.To(tickerSprite.transform, animTime, new TweenParms()
		                                                                     .Prop("localScale", new Vector3(currScale.x+pulseMaxSize, currScale.y+pulseMaxSize, currScale.z+pulseMaxSize))
		                                                                     .OnComplete(() => HOTween.To(tickerSprite.transform, animTime, new TweenParms()
		                                                                                                  .Prop("localScale", new Vector3(currScale.x, currScale.y, currScale.z))
		                                                                                                  .OnComplete(() => HOTween.To(tickerSprite.transform, animTime, new TweenParms()
		                                                                                                                               .Prop("localScale", new Vector3(currScale.x+pulseMaxSize, currScale.y+pulseMaxSize, currScale.z+pulseMaxSize))
		                                                                                                                               .OnComplete(() => HOTween.To(tickerSprite.transform, animTime, new TweenParms()
		                                                                                                                                                            .Prop("localScale", new Vector3(currScale.x, currScale.y, currScale.z))
		                                                                                                                                                            )))))))))));
	}
	
	public void Reset()
	{

	}

	public void GameOver(double amount)
	{
		SpinSound.Stop();

		// Looks up the scene's GameLogic at call time, and fades background audio over 2 s.
		GameLogic gl = (GameLogic)FindObjectOfType(typeof(GameLogic));

		gl.FadeBGAudioToZero(2f);

		if (WinAnimation != null)
		{
			Instantiate(WinAnimation);
		}

		var sequence = new Sequence();
		sequence.AppendInterval(2.5f);
		// After 2.5 s, every line of both layers is hidden first, so only the chosen layer's lines
		// appear again one by one.
		sequence.AppendCallback(() =>
		{
			Line1.SetActive(false);
			Line2.SetActive(false);
			Line3.SetActive(false);
			Line4.SetActive(false);
			JackpotLine1.SetActive(false);
			JackpotLine2.SetActive(false);
			JackpotLine3.SetActive(false);
			JackpotLine4.SetActive(false);

			WinDialog.SetActive(true);
			// Undoes the -7 z offset from ResetWheel.
			HOTween.To(WinDialog.transform, 1f, new TweenParms()
			           .Prop("localPosition", WinDialog.transform.localPosition + new Vector3(0f, 0f, 7f)));

			WinText.text = string.Empty;


			// When the result has no prize for a wheel, red and green show 0 and yellow shows 1.
			double RedReward = 0;
			double GreenReward = 0;
			double YellowReward = 1;

			if (Results.WheelPrizes.ContainsKey("WheelLayoutRed"))
				RedReward = Results.WheelPrizes["WheelLayoutRed"];
			
			if (Results.WheelPrizes.ContainsKey("WheelLayoutYellow"))
				YellowReward = Results.WheelPrizes["WheelLayoutYellow"];

			if (Results.WheelPrizes.ContainsKey("WheelLayoutGreen"))
				GreenReward = Results.WheelPrizes["WheelLayoutGreen"];

			GameObject dialogLine1 = null;
			GameObject dialogLine2 = null;
			GameObject dialogLine3 = null;
			GameObject dialogLine4 = null;

			var progressiveConfig = GameConfig.Instance.GetProgressiveConfigForMachine(((BonusBaseConfig)Config).Name);
			// The jackpot layer is chosen only for a GrandJackpot result at or above the
			// progressive minimum bet. All other results use the regular layer, and both show the
			// bet in the last text.
			if (Results.JackpotType == "GrandJackpot" && Bet >= progressiveConfig.MinBet)
			{
				RegularWinLayer.SetActive(false);
				JackpotWinLayer.SetActive(true);
			
				JackpotGreenRewardText.text = Util.CreditFormat(GreenReward, false, false, Util.DecimalFormat.NoDecimals);
				JackpotYellowRewardText.text = Util.CreditFormat(YellowReward, false, false, Util.DecimalFormat.NoDecimals);
				JackpotRedRewardText.text = Util.CreditFormat(RedReward, false, false, Util.DecimalFormat.NoDecimals);
				JackpotBetMultiplierText.text = Util.CreditFormat(Bet, false, false, Util.DecimalFormat.NoDecimals);
				
				dialogLine1 = JackpotLine1;
				dialogLine2 = JackpotLine2;
				dialogLine3 = JackpotLine3;
				dialogLine4 = JackpotLine4;
			}
			else
			{
				RegularWinLayer.SetActive(true);
				JackpotWinLayer.SetActive(false);
				GreenRewardText.text = Util.CreditFormat(GreenReward, false, false, Util.DecimalFormat.NoDecimals);
				YellowRewardText.text = Util.CreditFormat(YellowReward, false, false, Util.DecimalFormat.NoDecimals);
				RedRewardText.text = Util.CreditFormat(RedReward, false, false, Util.DecimalFormat.NoDecimals);
				BetMultiplierText.text = Util.CreditFormat(Bet, false, false, Util.DecimalFormat.NoDecimals);
				
				dialogLine1 = Line1;
				dialogLine2 = Line2;
				dialogLine3 = Line3;
				dialogLine4 = Line4;
			}

			if(DialogSound != null)
			{
				DialogSound.gameObject.SetActive(true);
				SlotsAudioManager.Instance.Play(DialogSound);
			}

			float animTime = 0.5f;
			float startPosOffset = -2f;
			dialogLine1.SetActive(true);
			HOTween.From(dialogLine1.transform, animTime, new TweenParms()
			             .Prop ("localPosition", new Vector3(dialogLine1.transform.localPosition.x, dialogLine1.transform.localPosition.y, (dialogLine1.transform.localPosition.z) + startPosOffset))
			             .OnComplete(() =>
			{
				dialogLine2.SetActive(true);
				HOTween.From(dialogLine2.transform, animTime, new TweenParms()
				             .Prop ("localPosition", new Vector3(dialogLine2.transform.localPosition.x, dialogLine2.transform.localPosition.y, (dialogLine2.transform.localPosition.z) + startPosOffset))
				             .OnComplete(() =>
				{
					dialogLine3.SetActive(true);
					HOTween.From(dialogLine3.transform, animTime, new TweenParms()
					             .Prop ("localPosition", new Vector3(dialogLine3.transform.localPosition.x, dialogLine3.transform.localPosition.y, (dialogLine3.transform.localPosition.z) + startPosOffset))
					             .OnComplete(() =>
					{
						dialogLine4.SetActive(true);
						HOTween.From(dialogLine4.transform, animTime, new TweenParms()
						             .Prop ("localPosition", new Vector3(dialogLine4.transform.localPosition.x, dialogLine4.transform.localPosition.y, (dialogLine4.transform.localPosition.z) + startPosOffset))
						             .OnComplete(() =>
						{
							// WinAmount starts at 0 from Init and counts linearly to the amount
							// over 2 s, through its property name string.
							HOTween.To(this, 2f, new TweenParms()
							           .Prop("WinAmount", new PlugDouble(amount))
							           .Ease(EaseType.Linear));

							SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/CreditsRollUp") as AudioClip);
						}));
					}));
				}));
			}));

			// Wired at once, so the dialog can be closed before the lines or the count-up finish.
			CloseButton.OnClick += OnOkClick;
		});

		sequence.Play();
	}

	/// <summary>
	/// Each set rewrites WinText, which is how the count-up tween shows the running total.
	/// </summary>
	public double WinAmount
	{
		get {
			return winAmount;
		}

		set {
			winAmount = value;
			WinText.text = Util.CreditFormat (value, false, false, Util.DecimalFormat.NoDecimals);
		}
	}

	void OnOkClick()
	{
		// Unsubscribes so repeated clicks cannot start more payouts.
		CloseButton.OnClick -= OnOkClick;

		CoinRain.SetActive(true);

		SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/PayoutSound") as AudioClip);

		var sequence = new Sequence();
		sequence.AppendInterval(2.0f);
		// OnComplete is raised 2 s after the click, while the coin rain plays.
		sequence.AppendCallback(() =>
		{
			if(OnComplete != null)
			{
				OnComplete();
			}
		});

		sequence.Play();
	}

	/// <summary>
	/// Raises OnComplete at once, with none of the payout effects or delay of OnOkClick.
	/// </summary>
	protected void RaiseComplete() {
		if (OnComplete != null) {
			OnComplete();
		}
	}
}
