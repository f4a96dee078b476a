using Engine;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reel that assigns every symbol through SetUpgradedSymbol, so art follows the user's upgrade
/// level.
/// </summary>
public class UpgradeableReelView : SimpleReelView
{
	private void Start()
	{
		base.Start();
	}

	protected override void Update()
    {
        // A stopped reel stays stopped here, because the NextVelocity copy at the end is never
        // reached while VelocityY is 0.
        if (VelocityY == 0f)
        {
            // if we're following a curve, do it.
            if (FollowingCurve != null)
            {
                UpdateCurve();
            }

            return;
        }

        // Check for > half symbol sized update steps - this allows catching different indexes in the same update step.
        // This removes the need for a delay to slow down the reel stop so we can grab the correct symbol. The delay will be
        // removed from the spin sequence which will save time for the players!
	    int subCalcSteps = 1;
        float yOffset = VelocityY * Time.deltaTime * 50;

        if (StopIndex != -1 && yOffset > HalfSymbolHeight)
        {
            // If this steps halt will be effected we need to break it up.
			subCalcSteps = Math.Max(1, Mathf.CeilToInt(yOffset / HalfSymbolHeight));
			// For example, yOffset 5 with HalfSymbolHeight 2 gives 3 sub-steps of 5/3, so no
			// sub-step moves more than half a symbol.
			yOffset = yOffset / subCalcSteps;
	    }
	    
	    for (var i = 0; i < subCalcSteps; i++)
        {
            foreach (var symbol in SymbolViews)
            {
                Vector3 pos = symbol.transform.localPosition;
                // Update it
                pos.y -= yOffset;
                // Write the visible index so we can know how far down it is
                int index = GetVisibleIndexFromPosition(pos.y);
                
                // Views past the lower buffer wrap up by the full strip height, and views above
                // the upper buffer wrap down. Both take the next symbol.
                if (index >= VisibleSymbolHeight + BUFFER_SYMBOL_COUNT)
                {
                    // This should be zero'd in the next iteration
                    pos.y += SymbolViews.Count * SymbolHeight;
                    // New, pull next index
                    index = GetVisibleIndexFromPosition(pos.y);
                    WeightedSymbol newSymbol = GetNextSymbol();
                    symbol.SetUpgradedSymbol(newSymbol, SlotConfig);
                
                }
                else if (index < -BUFFER_SYMBOL_COUNT)
                {
                    // This should be zero'd in the next iteration
                    pos.y -= SymbolViews.Count * SymbolHeight;
                    // New, pull next index
                    index = GetVisibleIndexFromPosition(pos.y);

                    WeightedSymbol newSymbol = GetNextSymbol();
                    // Assign the next symbol, which happens to be the one that is stopping
                    symbol.SetUpgradedSymbol(newSymbol, SlotConfig);

                }

                symbol.transform.localPosition = pos;

                // Assign the symbol a new visible index
                symbol.VisibleIndex = index;

            }

            // Checked per sub-step so the reel can halt mid-frame. The return skips the remaining
            // sub-steps and keeps velocity at 0.
            if (StopIndex != -1 && CurrentIndex == StopIndex && StopQueue.Count == 0)
            {                
                // Find the spot where the symbol with a visible index of 0 will end up
                float topSymbolStopPosition = GetVisibleStopPosition(0);

                // Top most of the symbols
                SimpleSymbol topSymbol = SymbolViews.FirstOrDefault(s => s.VisibleIndex == 0 && s.transform.localPosition.y <= topSymbolStopPosition);

                if (topSymbol != null)
                {
                    VelocityY = 0;
                    NextVelocity = 0;

                    StopIndex = -1;

                    ResetSymbolPositions();

                    if (OnReelStopped != null)
                    {
                        OnReelStopped(this);
                    }


                    return;
                }
            }
        }

        if (VelocityY != NextVelocity)
        {
            VelocityY = NextVelocity;
        }

	}

	public void UpdateSymbols()
	{
		foreach(var symbol in SymbolViews)
		{
            symbol.SetUpgradedSymbol(symbol.WeightedSymbol, SlotConfig);
		}
	}

	public override void SetPosition(int topReelIndex)
    {
		CurrentIndex = topReelIndex;

        // Views start BUFFER_SYMBOL_COUNT above the top. With a buffer of 1 and top index 10, view
        // 0 shows strip 9 at VisibleIndex -1, and view 1 shows strip 10 at VisibleIndex 0.
        int virtualIndex = topReelIndex - BUFFER_SYMBOL_COUNT;
        for (int i = 0; i < SymbolViews.Count; i++)
        {
            var correctedIndex = i - BUFFER_SYMBOL_COUNT;
            var symbol = SymbolViews[i];

            WeightedSymbol s = GetSymbolSafely(virtualIndex + i);

            symbol.SetUpgradedSymbol(s, SlotConfig);
            symbol.VisibleIndex = correctedIndex;
            
            Vector3 pos = symbol.transform.localPosition;
            pos.x = 0.0f;
            pos.y = GetVisibleStopPosition(correctedIndex);
            pos.z = 0.0f;
            symbol.transform.localPosition = pos;    
        }
    }

    /// <summary>
    /// Only the first view with that VisibleIndex changes; if none matches, nothing changes. The
    /// new WeightedSymbol sets only Symbol.
    /// </summary>
    public override void SetSymbolAtIndex(int visibleIndex, Engine.Symbol symbol)
    {
        for(var i = 0;i < SymbolViews.Count; i++) 
        {
            if(SymbolViews[i].VisibleIndex == visibleIndex) 
            {
                WeightedSymbol ws = new WeightedSymbol {Symbol = symbol};
                SymbolViews[i].SetUpgradedSymbol(ws, SlotConfig);
                break;
            }
        }
    }
}
