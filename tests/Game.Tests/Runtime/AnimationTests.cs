/*
 * Runtime visual components are driven through EngineLoop time: a swap doober's flight, a payline
 * trail's lifetime, a reel shift's duration and a multi-state button. The checks of
 * Assert.True(obj) and Assert.False(obj) use Unity's object truth test, which turns false once the
 * object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Runtime
{
	[Collection("Engine")]
	public class AnimationTests
	{
		[Fact]
		public void ASwapDooberFliesToItsSymbolAndIsGoneWhenTheSwapFlashes()
		{
			EngineLoop.Reset();
			SwapAnimationDoober doober = new GameObject("Doober").AddComponent<SwapAnimationDoober>();
			Vector3 target = new Vector3(100f, -50f, 0f);
			doober.SetTarget(target);
			EngineLoop.RunFor(0.75f);
			Assert.True(doober);
			// The doober starts at the origin, so at 0.75 s its x lies strictly between there and
			// the target's 100.
			Assert.InRange(doober.transform.position.x, 1f, 99f);
			EngineLoop.RunFor(0.9f);
			// By 1.65 s in total, the doober has destroyed itself.
			Assert.False(doober);
		}

		[Fact]
		public void APaylineTrailStaysWhileItEmitsAndFadesAwayAfterItsLifeOnceItStops()
		{
			EngineLoop.Reset();
			Trail trail = new GameObject("Payline").AddComponent<Trail>();
			trail.lifeTime = 0.5f;
			trail.requiredPoints = new[] { new Trail.Point(Vector3.zero, Quaternion.identity), new Trail.Point(Vector3.one, Quaternion.identity) };
			EngineLoop.RunFor(1f);
			Assert.True(trail);
			// The trail stays alive while emitting past its 0.5 s life. Setting endEmit starts the
			// countdown.
			trail.endEmit = true;
			EngineLoop.RunFor(0.3f);
			// At 0.3 s after emission stops, the trail is still within its 0.5 s life.
			Assert.True(trail);
			EngineLoop.RunFor(0.4f);
			// At 0.7 s after emission stops, it is gone.
			Assert.False(trail);
		}

		[Fact]
		public void DelayedReelShiftsLastUntilTheLastMovingReelHasShifted()
		{
			ShiftReelsAnimation shift = new ShiftReelsAnimation { Shifts = new List<int> { 2, 0, -1, 3 } };
			Assert.Equal(0.6f, shift.Duration, 3);
			shift.DelayedShifts = true;
			// Delaying the shifts is expected to add 0.8 s to the 0.6 s base for these four
			// shifts.
			Assert.Equal(0.8f + 0.6f, shift.Duration, 3);
		}

		[Fact]
		public void AMultiStateButtonShowsOnlyTheImageOfItsState()
		{
			EngineLoop.Reset();
			MultiStateImageButton button = new GameObject("Spin").AddComponent<MultiStateImageButton>();
			button.StateImages = new[] { new GameObject("Spin"), new GameObject("Autospin"), new GameObject("FreeSpin") };
			button.SetState(2);
			Assert.Equal(2, button.State);
			// Only index 2, the FreeSpin image, stays active.
			Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(button.StateImages, i => i.activeSelf));
		}
	}
}
