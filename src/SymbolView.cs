/*
 * Draws one reel symbol through a tk2d sprite and keeps it cut to the reel window as it moves.
 * Setting Symbol, SwappedSymbol or Spinning calls Refresh, which picks the art (a swapped symbol
 * over the real one, blurred art while spinning) and then recomputes clipping. ArtSet, Size and
 * ReelSize should therefore be set before the symbol, or the first draw uses no art set and skips
 * clipping. CalculateClipping also ends a swap marked for clearing once the view is fully out of
 * the window. Win display dims non-matching symbols, plays named clips, and fades the art out and
 * in around a change.
 */
using System;
using Engine;
using Holoville.HOTween;
using UnityEngine;

// One symbol on a ReelView: shows its symbol (or the one swapped over it) by sprite name, clipped to its part and to the reel window.
public class SymbolView : MonoBehaviour
{
	// While on, spinning symbols show their motion-blurred art ("<art>_blur").
	public static bool AllowSpinningArt = true;

	public GameObject SymbolImage;
	public tk2dBaseSprite Background;
	public tk2dBaseSprite ResourceIcon;
	public tk2dTextMesh ResourceText;
	public tk2dSpriteAnimation Animations;
	public GameObject FlairPrefab;
	/// <summary>
	/// Seconds the flair object lives before it is destroyed.
	/// </summary>
	public float FlairTime = 1.5f;

	/// <summary>
	/// Tint for symbols outside a win: 40% brightness, fully opaque.
	/// </summary>
	private static readonly Color DimColor = new Color(0.4f, 0.4f, 0.4f, 1f);

	private Symbol symbol;
	private Symbol swappedSymbol;
	private bool spinning;
	private bool clearSwapPending;
	private bool shouldShowText = true;
	private Resource resourceGrantIcon;
	private string symbolBGName;
	/// <summary>
	/// Which part of a multi-part symbol this view shows; PartRect turns these three values into
	/// the art rectangle.
	/// </summary>
	private int subPart;
	private int totalParts;
	private int dimensionParts;
	private int swappedDimensionParts;
	private Tweener colorTween;

	public tk2dSpriteCollectionData ArtSet { get; set; }
	public int CurrentReelIndex { get; set; }
	public int CurrentStickyPos { get; set; }
	public Vector2 ReelSize { get; set; }
	public Vector3 Size { get; set; }
	public bool DisableClipping { get; set; }
	public int SwappedSubPart { get; set; }
	public int SwappedTotalParts { get; set; }

	public Symbol Symbol
	{
		get { return symbol; }
		set
		{
			symbol = value;
			Refresh();
		}
	}

	public Symbol SwappedSymbol
	{
		get { return swappedSymbol; }
		set
		{
			swappedSymbol = value;
			// A new swap cancels any pending clear, so it is not dropped when the view next leaves
			// the window.
			clearSwapPending = false;
			Refresh();
		}
	}

	public bool Spinning
	{
		get { return spinning; }
		set
		{
			spinning = value;
			Refresh();
		}
	}

	public string SymbolBGName
	{
		get { return symbolBGName; }
		set
		{
			symbolBGName = value;
			if (Background != null)
			{
				// A null or empty name hides the background instead of loading a sprite.
				Background.gameObject.SetActive(!string.IsNullOrEmpty(value));
				if (!string.IsNullOrEmpty(value))
				{
					Background.SetSprite(ArtSet, value);
				}
			}
		}
	}

	public Resource ResourceGrantIcon
	{
		get { return resourceGrantIcon; }
		set
		{
			resourceGrantIcon = value;
			if (ResourceIcon != null)
			{
				// A null resource hides the icon; the count text is updated either way.
				ResourceIcon.gameObject.SetActive(value != null);
				if (value != null)
				{
					ResourceIcon.SetSprite(ArtSet, value.Name);
				}
			}
			UpdateResourceText();
		}
	}

	public bool ShouldShowText
	{
		get { return shouldShowText; }
		set
		{
			shouldShowText = value;
			UpdateResourceText();
		}
	}

	private Symbol Shown
	{
		get { return swappedSymbol ?? symbol; }
	}

	private tk2dBaseSprite Sprite
	{
		// Looked up on each access; null when SymbolImage is unset, which turns Refresh, SetColor
		// and clipping into no-ops.
		get { return SymbolImage != null ? SymbolImage.GetComponent<tk2dBaseSprite>() : null; }
	}

	public void SetParts(int subPart, int totalParts, int dimensionParts)
	{
		this.subPart = subPart;
		this.totalParts = totalParts;
		this.dimensionParts = dimensionParts;
		CalculateClipping();
	}

	public void SetSwappedParts(int subPart, int totalParts, int dimensionParts)
	{
		SwappedSubPart = subPart;
		SwappedTotalParts = totalParts;
		swappedDimensionParts = dimensionParts;
		CalculateClipping();
	}

	// The swapped symbol goes once the view has left the reel window.
	public void MarkSwappedSymbolForClear()
	{
		clearSwapPending = swappedSymbol != null;
	}

	public void CalculateClipping()
	{
		tk2dClippedSprite clipped = Sprite as tk2dClippedSprite;
		if (clipped == null)
		{
			return;
		}
		// While a swap shows, its own part values pick the rectangle, not the real symbol's.
		Rect rect = swappedSymbol != null ? PartRect(SwappedSubPart, SwappedTotalParts, swappedDimensionParts) : PartRect(subPart, totalParts, dimensionParts);
		// Zero sizes skip the window cut, leaving only the part rectangle.
		if (!DisableClipping && Size.y > 0f && ReelSize.y > 0f)
		{
			float top = transform.localPosition.y;
			float cutTop = Mathf.Clamp01(top / Size.y);
			// Example: Size.y 100, ReelSize.y 300, top -250: the bottom edge is at -350, so
			// cutBottom = (-300 + 350) / 100 = 0.5, cutTop clamps to 0, and half the art stays
			// visible.
			float cutBottom = Mathf.Clamp01((-ReelSize.y - (top - Size.y)) / Size.y);
			float visible = Mathf.Max(0f, 1f - cutTop - cutBottom);
			// Fully out of the window with a clear pending: the swap and its parts are reset and
			// Refresh redraws the real symbol; returning keeps the stale rectangle from being
			// applied.
			if (visible == 0f && clearSwapPending)
			{
				clearSwapPending = false;
				swappedSymbol = null;
				SwappedSubPart = SwappedTotalParts = swappedDimensionParts = 0;
				Refresh();
				return;
			}
			// With the example's cut of 0.5, a full rect (0, 0, 1, 1) becomes (0, 0.5, 1, 0.5):
			// the lower half is trimmed.
			rect = new Rect(rect.x, rect.y + rect.height * cutBottom, rect.width, rect.height * visible);
		}
		clipped.ClipRect = rect;
	}

	public void ShowMatch(tk2dSpriteAnimation animationLibrary, FocusLevel focusLevel, int offset)
	{
		// Resets the tint at once, killing any dimming fade still running.
		SetColor(Color.white, false);
		if (focusLevel == FocusLevel.FlashAnimation)
		{
			Flash();
		}
		else if (focusLevel == FocusLevel.Animation && Shown != null)
		{
			if (animationLibrary != null)
			{
				Animations = animationLibrary;
			}
			DisplaySymbolEffect(Shown.ArtAsset, offset);
		}
	}

	public void ShowNotMatch(bool fade)
	{
		SetColor(DimColor, fade);
	}

	// Plays the clip of that name from the animation library, starting at the given frame.
	public void DisplaySymbolEffect(string effect, int startFrame)
	{
		tk2dSpriteAnimationClip clip = Animations != null && SymbolImage != null ? Animations.GetClipByName(effect) : null;
		if (clip == null)
		{
			return;
		}
		tk2dSpriteAnimator animator = SymbolImage.GetComponent<tk2dSpriteAnimator>();
		if (animator == null)
		{
			animator = SymbolImage.AddComponent<tk2dSpriteAnimator>();
		}
		animator.Library = Animations;
		animator.enabled = true;
		// The start time is startFrame / fps seconds: offset 6 at 12 fps starts 0.5 s in; a clip
		// with no fps starts at 0.
		animator.Play(clip, clip.fps > 0f ? startFrame / clip.fps : 0f, clip.fps);
	}

	public void StopSymbolEffect(string effect)
	{
		tk2dSpriteAnimator animator = SymbolImage != null ? SymbolImage.GetComponent<tk2dSpriteAnimator>() : null;
		if (animator != null)
		{
			// Disabling the animator and calling Refresh puts the symbol's own sprite back over
			// the clip's last frame.
			animator.enabled = false;
		}
		SetColor(Color.white, false);
		Refresh();
	}

	public void AnticipationAnimate()
	{
		if (SymbolImage != null)
		{
			// Four 0.25 s yoyo loops make a one-second pulse that ends back at the starting scale.
			HOTween.To(SymbolImage.transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(1.15f, 1.15f, 1f)).Loops(4, LoopType.Yoyo).Ease(EaseType.EaseOutQuad));
		}
	}

	// A burst over the symbol, as an item it held flies out.
	public void ShowFlair()
	{
		if (FlairPrefab == null)
		{
			// Without a flair prefab the pulse stands in.
			AnticipationAnimate();
			return;
		}
		GameObject flair = Instantiate(FlairPrefab, transform);
		// Half the size right and down centres the burst, slightly in front of the symbol.
		flair.transform.localPosition = new Vector3(Size.x / 2f, -Size.y / 2f, -0.1f);
		Destroy(flair, FlairTime);
	}

	public void Flash()
	{
		FlashAction(null);
	}

	// Fades the art out, runs the action (which changes the art) and fades the new art in.
	public void FlashAction(Action action)
	{
		tk2dBaseSprite sprite = Sprite;
		if (sprite == null)
		{
			// No sprite to fade: the action still runs, at once.
			if (action != null)
			{
				action();
			}
			return;
		}
		// Only alpha changes, so 0.15 s out and 0.15 s in; the action runs while the art is
		// invisible.
		Color shown = sprite.color;
		Sequence seq = new Sequence();
		seq.Append(HOTween.To(sprite, 0.15f, new TweenParms().Prop("color", new Color(shown.r, shown.g, shown.b, 0f))));
		seq.AppendCallback(() =>
		{
			if (action != null)
			{
				action();
			}
			Refresh();
		});
		seq.Append(HOTween.To(sprite, 0.15f, new TweenParms().Prop("color", new Color(shown.r, shown.g, shown.b, 1f))));
		seq.Play();
	}

	private void Refresh()
	{
		tk2dBaseSprite sprite = Sprite;
		Symbol shown = Shown;
		if (sprite != null && shown != null)
		{
			// A symbol without ArtAsset is drawn by its Name.
			string art = string.IsNullOrEmpty(shown.ArtAsset) ? shown.Name : shown.ArtAsset;
			sprite.SetSprite(ArtSet, spinning && AllowSpinningArt ? art + "_blur" : art);
		}
		CalculateClipping();
	}

	private void UpdateResourceText()
	{
		if (ResourceText != null)
		{
			ResourceText.gameObject.SetActive(resourceGrantIcon != null && shouldShowText);
			// Grouped whole number, e.g. 12500 shown as "12,500" in an English culture.
			ResourceText.text = resourceGrantIcon != null ? string.Format("{0:N0}", resourceGrantIcon.Count) : string.Empty;
		}
	}

	private void SetColor(Color color, bool fade)
	{
		tk2dBaseSprite sprite = Sprite;
		if (sprite == null)
		{
			return;
		}
		if (colorTween != null)
		{
			// An old fade would otherwise keep overwriting a color set later.
			colorTween.Kill();
			colorTween = null;
		}
		if (fade)
		{
			colorTween = HOTween.To(sprite, 0.3f, new TweenParms().Prop("color", color));
		}
		else
		{
			sprite.color = color;
		}
	}

	// A symbol of several parts shows only its own part: stacked (1 = top) or, with a dimension, a square grid column by column.
	private static Rect PartRect(int part, int total, int dimension)
	{
		// A single-part symbol, or part 0, shows the whole art.
		if (total <= 1 || part <= 0)
		{
			return new Rect(0f, 0f, 1f, 1f);
		}
		if (dimension > 1)
		{
			float cell = 1f / dimension;
			// Integer division picks the column: dimension 2, part 3 gives x 0.5, y 0.5, the right
			// column's top cell.
			return new Rect((part - 1) / dimension * cell, 1f - ((part - 1) % dimension + 1) * cell, cell, cell);
		}
		float height = 1f / total;
		// Stacked example: total 3, part 1 gives y 2/3, height 1/3, the top third.
		return new Rect(0f, (total - part) * height, 1f, height);
	}
}
