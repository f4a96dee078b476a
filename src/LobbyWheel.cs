/*
 * A prize wheel run as a small state machine. StartSpin ramps the speed up to DegreesPerSecond
 * over SpinUpSeconds, and Spinning then holds that speed. StopAtReward plans a constant
 * deceleration that ends with the wheel on the reward's slice. Update moves the angle forward each
 * frame and writes it to the Wheel's z rotation. The spin button only raises OnSpinClick, so the
 * listener has to call StartSpin and StopAtReward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LobbyWheel : MonoBehaviour
{
	private enum WheelState
	{
		Idle,
		Starting,
		Spinning,
		Stopping
	}

	public tk2dUIItem SpinButton;
	public tk2dUIItem BackToLobbyButton;
	public CreditView CreditView;
	public Transform Wheel;
	public List<string> SliceRewardTypes = new List<string>();
	public List<tk2dTextMesh> SliceTexts = new List<tk2dTextMesh>();
	public float SpinUpSeconds = 0.5f;
	public float DegreesPerSecond = 720f;
	public float StopSeconds = 3f;

	public event Action<LobbyWheel> OnSpinClick;

	private WheelState state = WheelState.Idle;
	private float angle;
	private float stateTime;
	private float stopFrom;
	private float stopDistance;
	private float stopDuration;

	public bool IsIdle
	{
		get { return state == WheelState.Idle; }
	}

	public bool IsStarting
	{
		get { return state == WheelState.Starting; }
	}

	void Awake()
	{
		if (SpinButton != null)
		{
			SpinButton.OnClick += () =>
			{
				if (OnSpinClick != null)
				{
					OnSpinClick(this);
				}
			};
		}
	}

	public void UpdatePayouts(Dictionary<string, double> payouts)
	{
		for (int i = 0; i < SliceTexts.Count && i < SliceRewardTypes.Count; i++)
		{
			double amount;
			if (SliceTexts[i] != null && payouts.TryGetValue(SliceRewardTypes[i], out amount))
			{
				SliceTexts[i].text = string.Format("{0:#,###0}", amount);
				SliceTexts[i].Commit();
			}
		}
	}

	public void StartSpin()
	{
		state = WheelState.Starting;
		stateTime = 0f;
	}

	public void StopAtReward(string rewardType)
	{
		// An unknown reward falls back to slice 0. Slice i sits at -360·i/count degrees, so slice
		// 2 of 8 sits at -90, which wraps to 270.
		int slice = Mathf.Max(0, SliceRewardTypes.IndexOf(rewardType));
		float target = SliceRewardTypes.Count == 0 ? 0f : -360f * slice / SliceRewardTypes.Count;
		// The stop must cover at least half the distance full speed would travel in StopSeconds,
		// which is 720·3/2 = 1080 degrees with the defaults. Whole turns are added until it does.
		float minDistance = DegreesPerSecond * StopSeconds / 2f;
		stopFrom = angle;
		stopDistance = Wrap(target - angle);
		while (stopDistance < minDistance)
		{
			stopDistance += 360f;
		}
		// Slowing evenly from speed v to zero over distance d takes 2d/v seconds, so 1080 degrees
		// at 720 takes 3 s.
		stopDuration = 2f * stopDistance / DegreesPerSecond;
		state = WheelState.Stopping;
		stateTime = 0f;
	}

	void Update()
	{
		if (state == WheelState.Idle)
		{
			return;
		}
		stateTime += Time.deltaTime;
		if (state == WheelState.Stopping)
		{
			float t = Mathf.Min(stateTime, stopDuration);
			// Position under constant deceleration v/T is v·t − v·t²/(2T). At t = T this reaches
			// stopFrom + v·T/2, which equals stopFrom + stopDistance.
			angle = stopFrom + DegreesPerSecond * t - DegreesPerSecond * t * t / (2f * stopDuration);
			if (stateTime >= stopDuration)
			{
				// The angle snaps to the exact wrapped target, so frame-time rounding cannot leave
				// it slightly off the slice.
				angle = Wrap(stopFrom + stopDistance);
				state = WheelState.Idle;
			}
		}
		else
		{
			// While starting, the speed grows linearly: a quarter of the way through SpinUpSeconds
			// it is a quarter of DegreesPerSecond.
			float speed = state == WheelState.Starting ? DegreesPerSecond * Mathf.Clamp01(stateTime / SpinUpSeconds) : DegreesPerSecond;
			angle = Wrap(angle + speed * Time.deltaTime);
			if (state == WheelState.Starting && stateTime >= SpinUpSeconds)
			{
				state = WheelState.Spinning;
			}
		}
		if (Wheel != null)
		{
			Wheel.localEulerAngles = new Vector3(0f, 0f, angle);
		}
	}

	private static float Wrap(float degrees)
	{
		// C# % keeps the sign of the dividend, so adding 360 and taking % again maps -90 to 270
		// and 450 to 90.
		return (degrees % 360f + 360f) % 360f;
	}
}
