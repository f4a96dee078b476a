/*
 * SymbolView chooses which art to show, preferring a swapped symbol over the base one. It also
 * clips the sprite to the part of a tall symbol it holds and to what lies inside the reel.
 * BGManager lowers its audio for a timed duck, and ScrollingBackgroundView keeps two copies
 * adjacent while scrolling.
 */
using Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests.Runtime
{
	[Collection("Engine")]
	public class ViewTests
	{
		/// <summary>
		/// Builds a 10 × 10 view on a 10 × 30 reel, with a clipped sprite child and an empty art
		/// set. The sprite is returned so tests can read its current art and clip rect.
		/// </summary>
		static SymbolView NewSymbolView(out tk2dClippedSprite sprite)
		{
			EngineLoop.Reset();
			SymbolView view = new GameObject("Symbol").AddComponent<SymbolView>();
			view.SymbolImage = new GameObject("Image");
			view.SymbolImage.transform.parent = view.transform;
			sprite = view.SymbolImage.AddComponent<tk2dClippedSprite>();
			view.ArtSet = new GameObject("Art").AddComponent<tk2dSpriteCollectionData>();
			view.ReelSize = new Vector2(10f, 30f);
			view.Size = new Vector3(10f, 10f, 0f);
			return view;
		}

		[Fact]
		public void ASymbolViewShowsTheArtOfTheSymbolSwappedOverItsOwnUntilTheSwapIsTakenAway()
		{
			SymbolView view = NewSymbolView(out tk2dClippedSprite sprite);
			// Setting Symbol updates the sprite immediately, using the ArtAsset name.
			view.Symbol = new Symbol { Name = "Cherry", ArtAsset = "symbol_cherry" };
			Assert.Equal("symbol_cherry", sprite.CurrentSprite.name);
			view.SwappedSymbol = new Symbol { Name = "Wild", ArtAsset = "symbol_wild" };
			Assert.Equal("symbol_wild", sprite.CurrentSprite.name);
			view.SwappedSymbol = null;
			// Removing the swap falls back to the base symbol's art.
			Assert.Equal("symbol_cherry", sprite.CurrentSprite.name);
		}

		[Fact]
		public void ASymbolViewShowsOnlyItsPartOfATallSymbolAndOnlyWhatIsInsideTheReel()
		{
			SymbolView view = NewSymbolView(out tk2dClippedSprite sprite);
			view.Symbol = new Symbol { Name = "Tall", ArtAsset = "symbol_tall" };
			view.SetParts(1, 2, 0);
			// With these arguments the clip rect covers the upper half of the art: y 0.5, height
			// 0.5.
			Assert.Equal(new Rect(0f, 0.5f, 1f, 0.5f), sprite.ClipRect);
			view.transform.localPosition = new Vector3(0f, 5f, 0f);
			view.CalculateClipping();
			Assert.Equal(0.5f, sprite.ClipRect.y, 3);
			// After the view moves up 5 units, y stays 0.5 but the height halves to 0.25, so the
			// part beyond the reel is cut away.
			Assert.Equal(0.25f, sprite.ClipRect.height, 3);
		}

		[Fact]
		public void ASwapMarkedForClearingStaysInViewAndGoesOnceTheSymbolHasScrolledOut()
		{
			SymbolView view = NewSymbolView(out tk2dClippedSprite sprite);
			view.Symbol = new Symbol { Name = "Bar", ArtAsset = "symbol_bar" };
			view.SwappedSymbol = new Symbol { Name = "Seven", ArtAsset = "symbol_seven" };
			view.MarkSwappedSymbolForClear();
			view.transform.localPosition = new Vector3(0f, -20f, 0f);
			view.CalculateClipping();
			// At −20 the marked swap still shows, because the symbol has not fully left the reel.
			Assert.Equal("symbol_seven", sprite.CurrentSprite.name);
			view.transform.localPosition = new Vector3(0f, -30f, 0f);
			view.CalculateClipping();
			// At −30 the clipping pass drops the marked swap, and the base art returns.
			Assert.Null(view.SwappedSymbol);
			Assert.Equal("symbol_bar", sprite.CurrentSprite.name);
		}

		[Fact]
		public void TheBackgroundDucksItsAudioWhileAnotherSoundPlaysAndThenComesBack()
		{
			EngineLoop.Reset();
			BGManager bg = new GameObject("Background").AddComponent<BGManager>();
			bg.BGAudio = bg.gameObject.AddComponent<AudioSource>();
			// The duck lasts 2 s. DontRequireReceiver keeps the message from raising an error if
			// nothing handles it.
			bg.gameObject.SendMessage("DuckBGAudio", 2f, SendMessageOptions.DontRequireReceiver);
			EngineLoop.RunFor(1.5f);
			// Mid-duck at 1.5 s, the volume sits at DuckedVolume.
			Assert.Equal(bg.DuckedVolume, bg.BGAudio.volume, 3);
			EngineLoop.RunFor(1.5f);
			// At 3 s the 2 s duck has ended and full volume is back.
			Assert.Equal(1f, bg.BGAudio.volume, 3);
		}

		[Fact]
		public void AScrollingBackgroundKeepsItsTwoCopiesSideBySideAsTheyWrapAround()
		{
			EngineLoop.Reset();
			GameObject parent = new GameObject("Race");
			ScrollingBackgroundView scroll = parent.AddComponent<ScrollingBackgroundView>();
			scroll.BackgroundPrefab = new GameObject("Track");
			scroll.BackgroundWidth = 20f;
			scroll.ScrollSpeed = 30f;
			// Creates the two copies as children 0 and 1. At 30 units/s against a width of 20, one
			// second of scrolling forces a wrap.
			scroll.InitSeamlessBackground(parent.transform);
			scroll.IsEnabledScrolling = true;
			EngineLoop.RunFor(1f);
			Transform a = parent.transform.GetChild(0), b = parent.transform.GetChild(1);
			Assert.InRange(Mathf.Min(a.localPosition.x, b.localPosition.x), -20f, 0f);
			// The copies stay exactly one width apart after the wrap.
			Assert.Equal(20f, Mathf.Abs(a.localPosition.x - b.localPosition.x), 2);
			scroll.IsScrollingBackwards = true;
			// Reversed scrolling must keep the same layout: the leftmost copy within −20 to 0 and
			// the copies one width apart.
			EngineLoop.RunFor(2f);
			Assert.InRange(Mathf.Min(a.localPosition.x, b.localPosition.x), -20f, 0f);
			Assert.Equal(20f, Mathf.Abs(a.localPosition.x - b.localPosition.x), 2);
		}
	}
}
