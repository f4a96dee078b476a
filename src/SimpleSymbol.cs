using Engine;
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Predicate = System.Predicate<SimpleSymbolComponent>;

/// <summary>
/// One reel cell. Art is taken from ArtSet by the symbol's ArtAsset plus SpriteSuffix. Super
/// symbols and multipart symbols are also positioned and clipped.
/// </summary>
public class SimpleSymbol : MonoBehaviour
{
    #region Serialized Fields

    public tk2dBaseSprite Sprite;

    #endregion

    #region Fields

    /// <summary>
    /// Appended to ArtAsset when choosing the sprite. Empty selects the base art.
    /// </summary>
    private string SpriteSuffix = string.Empty;

    protected List<SimpleSymbolComponent> SymbolComponents = new List<SimpleSymbolComponent>();

	[ReadOnlyInEditor]
	public int VisibleIndex;
    [ReadOnlyInEditor]
    public string SymbolName;
    [ReadOnlyInEditor]
    public float ShiftingY;
    public int ReelIndex;

    #endregion

    #region Properties

	public float SymbolWidth { get; set; }
	public float SymbolHeight { get; set; }
    public tk2dSpriteCollectionData ArtSet { get; set; }

    Engine.WeightedSymbol CurrentSymbol
    {
        get;
        set;
    }

    public SimpleSymbol Previous { get; set; }
    public SimpleSymbol Next { get; set; }

    /// <summary>
    /// Watermark for HIP
    /// </summary>
    public GameObject Watermark
    {
        get;
        set;
    }

    #endregion

    #region Unity lifecycle
    
    private void Start ()
    {
        // Make sure we have a working tk2dSprite
        if (Sprite == null)
        {
            Debug.LogError("Sprite not set in SimpleSymbol Prefab");
            return;
        }        		
	}

    /// <summary>
    /// Gets the Symbol that is represented by the current Sprite and texture
    /// </summary>
    public Symbol Symbol
    {
        // Requires a WeightedSymbol to have been assigned.
        get { return CurrentSymbol.Symbol; }
    }

    public WeightedSymbol WeightedSymbol
    {
        get { return CurrentSymbol; }
        set
        {
            CurrentSymbol = value;
            // A null value, or one without a Symbol, is stored, but the art and SymbolName are
            // left as they were.
            if (CurrentSymbol != null && CurrentSymbol.Symbol != null)
            {
                SymbolName = CurrentSymbol.Symbol.Name;
                UpdateSpriteImage();
            }
        }
    }

    #endregion

    /// <summary>
    /// Sets or changes the suffix to the current symbol name, so that we can change the image without changing the sequence for example. Used by progressives/jackpots/fortunewild
    /// </summary>
    /// <param name="suffix">_LV1,_LV2,etc...</param>
    public void SetSpriteSuffix(string suffix)
    {
        if (CurrentSymbol == null)
        {
            return;
        }
        if (Sprite == null)
        {
            return;
        }
        // An unchanged suffix skips the redraw.
        if (suffix == SpriteSuffix)
        {
            return;
        }
        
        SpriteSuffix = suffix;
        UpdateSpriteImage();
    }

    /// <summary>
    /// Sets a tint on the symbol sprite
    /// </summary>
    /// <param name="color">Color to set</param>
    public void SetTint(Color color)
    {
        if (Sprite == null)
        {
            return;
        }
		Sprite.color = color;
    }

    public Tweener SetTintOverTime(Color color, float seconds)
    {
        // HOTween finds the property by its name, so this string must match TintOverTimeColor.
        return HOTween.To(this, seconds, new TweenParms().Prop("TintOverTimeColor", color));
    }

    Color m_tintOverTimeColor;
    public Color TintOverTimeColor
    {
        get 
		{ 
			return m_tintOverTimeColor;
		}
        set 
		{ 
			m_tintOverTimeColor = value;
			SetTint(m_tintOverTimeColor);
		}
    }

    public void AddSymbolComponent(SimpleSymbolComponent component)
    {
        SymbolComponents.Add(component);
    }

    public void RemoveSymbolComponentsOfType<T>()
    {
        // Matches the exact type only, so subclasses of T are kept.
        SymbolComponents.RemoveAll(component => component.GetType() == typeof(T));
    }

    #region Private Methods
    private void UpdateSpriteImage()
    {
        if (ArtSet == null && Sprite != null)
            ArtSet = Sprite.Collection;

		if(Sprite == null)
		{
			Debug.LogError("Null sprite in SimpleSymbol!");
			return;
		}
        tk2dClippedSprite clippedSprite = Sprite as tk2dClippedSprite;
        if (clippedSprite != null)
        {
            // Set the symbol position to the base position no matter what and update it based on the rules below
            Vector3 pos = clippedSprite.transform.localPosition;

            // A super symbol takes priority over multipart layout. Only the first
            // SuperSymbolComponent is used.
            SuperSymbolComponent superSymbol = SymbolComponents.Find(comp => comp is SuperSymbolComponent) as SuperSymbolComponent;
            if (superSymbol != null)
            {
                int size = superSymbol.Size;
                int xOffset = superSymbol.XOffset;
                int yOffset = superSymbol.YOffset;
                float x = 0f;
                float y = 0f;

                // Even size: for size 2, cell (0,0) sits at (+W/2, -H/2) and cell (1,1) at (-W/2,
                // +H/2). Odd size: for size 3, cell (0,0) sits at (W, -H) and the centre cell
                // (1,1) at (0, 0).
                if (size % 2 == 0)
                {
                    int xSign = xOffset < size / 2 ? 1 : -1;
                    int ySign = yOffset < size / 2 ? -1 : 1;
                    x = xSign * SymbolWidth / 2f;
                    y = ySign * SymbolHeight / 2f;
                }
                else
                {
                    x = (xOffset - size / 2) * -SymbolWidth;
                    y = (yOffset - size / 2) * SymbolHeight;
                }

                pos = new Vector3(x, y, 0f);

                // Show only the part of the art that belongs to this cell of the super symbol
                float clipWidth = 1f / size;
                float clipHeight = clipWidth;
                float clipX = clipWidth * xOffset;
                float clipY = 1f - clipHeight * (yOffset + 1);
                clippedSprite.ClipRect = new Rect(clipX, clipY, clipWidth, 1f * clipHeight);
            }
            // If this is a multipart symbol determine where the divisions are based on the art
            else if(CurrentSymbol.TotalPieces > 1)
            {
                // Pieces stack downward. With 3 pieces, piece 1 sits at (3-1-1)*-H = -H. With 4
                // pieces, piece 1 sits at (4-1-2)*-H - H/2 = -1.5H.
                int center = CurrentSymbol.TotalPieces / 2;
                pos.x = 0.0f;

                // For an even total amount, do the regular thing
                if (CurrentSymbol.TotalPieces % 2 == 0)
                {
                    pos.y = (CurrentSymbol.TotalPieces - CurrentSymbol.SubPiecePosition - center) * (SymbolHeight * -1.0f) - SymbolHeight / 2.0f;
                }
                // For odd, we need to offset it the different way, because its pivoted at 0,0 and not an extra half symbol below 0,0
                else
                {
                    pos.y = (CurrentSymbol.TotalPieces - CurrentSymbol.SubPiecePosition - center) * (SymbolHeight * -1.0f);
                }
            }
			else
			{
				//single symbol.  Clear the clip rect and set pos to default in case this symbol was changed from a multipart symbol
				clippedSprite.ClipRect = new Rect(0, 0, 1, 1);
				pos.x = 0.0f;
				pos.y = 0.0f;
			}
			
			// With a sprite that is not clipped, only the sprite name changes; its position is not
			// touched.
			clippedSprite.transform.localPosition = pos;
		}		
		
        // For example, ArtAsset plus "_LV2". Requires CurrentSymbol to be set.
        SetSprite(ArtSet, CurrentSymbol.Symbol.ArtAsset + SpriteSuffix);
        
    }

    protected virtual void SetSprite(tk2dSpriteCollectionData collection, string spriteName)
    {
        Sprite.SetSprite(collection, spriteName);
    }

	private Rect CalculateClippingRegion(int subPart, int totalParts, float symbolHeight)
	{
		// Calculate the texture mappings based on the total number of symbol pieces and
		// the subpart this symbol is representing
        float sectionHeight = symbolHeight / totalParts;

		float systemPosition = ((totalParts - subPart) * sectionHeight) / symbolHeight;
		float clipHeight = 1.0f / totalParts;
		
		return new Rect(0, systemPosition, 1.0f, clipHeight);
	}

    /// <summary>
    /// Art comes from UserManager for the user's upgrade level. SpriteSuffix, position and clip
    /// rect are not applied here.
    /// </summary>
    public void SetUpgradedSymbol(Engine.WeightedSymbol symbol, SlotConfig config)
    {
        if (ArtSet == null && Sprite != null)
        {
            ArtSet = Sprite.Collection;
        }

        if (Sprite == null)
        {
            Debug.LogError("Null sprite in SimpleSymbol!");
            return;
        }
        
        CurrentSymbol = symbol;

        if (CurrentSymbol != null && CurrentSymbol.Symbol != null)
        {
            SymbolName = CurrentSymbol.Symbol.Name;

            // need art resources specific to user upgrade level, path is defined in machine config as artSet
            UserManager.Instance.SetUpgradedSymbolAsset(Symbol, Sprite, ArtSet, config.Name);
        }
    }

    /// <summary>
    /// Mathf.RoundToInt rounds halves to even. Three parts give 2, so subPart 0 sits at -2H; five
    /// parts also give 2.
    /// </summary>
    public float CalculateSymbolOffset(int totalParts, int subPart)
    {
        if (totalParts > 1)
        {
            // Get center of the symbol array
            return -SymbolHeight*(Mathf.RoundToInt(totalParts/2f) - subPart);
        }
        return 0;
    }

    public void SetSymbolActive(bool active)
    {
        gameObject.SetActive(active);
        // Walks neighbours while they share SymbolName. Next and Previous must reach a differently
        // named symbol before running out.
        if (WeightedSymbol.TotalPieces > 1)
        {
            var symbol = Next;
            while (symbol.SymbolName == SymbolName)
            {
                symbol.gameObject.SetActive(active);
                symbol = symbol.Next;
            }
            symbol = Previous;
            while (symbol.SymbolName == SymbolName)
            {            
                symbol.gameObject.SetActive(active);
                symbol = symbol.Previous;
            }
        }
    }

    public void UpdateSortLayer(int symbolSortOrderOverride)
    {
        // Without the true flag, renderers on inactive children are skipped.
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers)
        {
            rend.sortingOrder = symbolSortOrderOverride;
        }
    }
    #endregion
}
