/*
 * Builds a three-tab info dialog for a slot machine: overview, payouts and paylines. Init chooses
 * the starting tab, and each tab's content is built the first time it is selected and only shown
 * or hidden after that. Payouts are grouped by symbol key, scaled to the minimum bet, split into
 * low pays and high/mid pays by symbol name, and laid out in rows no wider than ContentAreaSize.x.
 * Low pays may fill the space beside the last high/mid pay row. The built heights set the scroll
 * area's content length, and closing logs an event and then raises OnPlayClicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Engine;
using Engine.Config;
using System;
using DigitalRuby.FastLineRenderer;

public class AutoInfoPaylinesDialog : DialogView {
    public tk2dTextMesh HeaderSubtitle;
    public tk2dUIItem OverviewButton;
    public tk2dSlicedSprite OverviewButtonBacking;
    public tk2dUIItem PayoutsButton;
    public tk2dSlicedSprite PayoutsButtonBacking;
    public tk2dUIItem PaylinesButton;
    public tk2dSlicedSprite PaylinesButtonBacking;
    public Color TabDefaultColor;
    public Color TabSelectedColor;

    public GameObject OverviewPane;
    public GameObject PayoutsPane;
    public GameObject PaylinesPane;
    public AutoPayoutElement AutoPayoutPrefab;
    public AutoPaylineElement AutoPaylinePrefab;
    /// <summary>
    /// Gaps between elements, in the same local units as the element bounds.
    /// </summary>
    public float PaylinePadding;
    public float PayoutPadding;

    protected static Regex HighpayRegex = new Regex("highpay([0-9]*)|h([0-9]+)");
    protected static Regex MidpayRegex = new Regex("midpay([0-9]*)|m([0-9]+)");
    /// <summary>
    /// Matches "10", "lowpay" with optional digits, or "l" followed by digits, anywhere in a
    /// lower-cased symbol name.
    /// </summary>
    protected static Regex LowpayRegex = new Regex("10|lowpay([0-9]*)|l([0-9]+)");
    /// <summary>
    /// Applied only to one-character symbol names; any of a, k, q, j or 9 marks a low pay.
    /// </summary>
    protected static Regex SingleCharLowpayRegex = new Regex("[akqj9]");
    /// <summary>
    /// The pane now showing; the tab handlers hide it before showing their own.
    /// </summary>
    protected GameObject m_scrollingPanel;

    /// <summary>
    /// Row layout reads only x, as the width limit for each row.
    /// </summary>
    public Vector2 ContentAreaSize;

    public FastLineRenderer GridRenderer;
    public tk2dUIScrollableArea ScrollableArea;



    /// <summary>
    /// Set after a tab's content is built, so selecting a tab again does not instantiate it twice.
    /// </summary>
    protected bool m_overviewTabRendered;
    protected bool m_payoutTabRendered;
    protected bool m_paylineTabRendered;
    protected Bet m_minBet;
    protected string m_source;

    /// <summary>
    /// Heights of the laid-out content, positive, set by the render methods and used for the scroll
    /// length.
    /// </summary>
    protected float m_payoutHeight;
    protected float m_paylineHeight;

    public event Action OnPlayClicked;

    void Start()
    {
        GridRenderer.Material = GridRenderer.GetComponent<Renderer>().material;
        // The grid lines for every payline are drawn in world coordinates.
        GridRenderer.UseWorldSpace = true;
    }

    public SlotConfig SlotConfig
    {
        get;
        set;
    }

    /// <summary>
    /// Has to be set before the payouts tab renders, since it is handed to every payout element.
    /// </summary>
    public tk2dSpriteCollectionData ArtSet
    {
        get;
        set;
    }

	public GameObject OverviewTabPrefab
	{
		get;
		set;
	}

    public void Init(string source, SlotConfig slotConfig, GameObject overviewTabPrefab)
    {
		SlotConfig = slotConfig;

        // With the All layout or a single payline the paylines tab is hidden.
        if (SlotConfig.PaylineLayout == "All" || SlotConfig.Paylines.Count == 1)
        {
            PaylinesButton.gameObject.SetActive(false);
        }

        m_source = source;
        List<Bet> bets = Util.GetBets(UserManager.Instance.User.Level.LevelNum, SlotConfig);
        // Payouts are scaled to this first bet; an empty bet list throws here.
        m_minBet = bets[0];
        HeaderSubtitle.text = "REWARDS BASED ON THE MINIMUM BET OF " + ((int)m_minBet.BetAmount) + " CREDITS";

        OverviewPane.SetActive(false);
        PaylinesPane.SetActive(false);
        PayoutsPane.SetActive(false);

        OverviewTabPrefab = overviewTabPrefab;

        // Without an overview prefab the overview button is removed, payouts and paylines each
        // move one slot left, and payouts opens first.
        if (OverviewTabPrefab == null)
        {
            PaylinesButton.transform.localPosition = PayoutsButton.transform.localPosition;
            PayoutsButton.transform.localPosition = OverviewButton.transform.localPosition;
            OverviewButton.gameObject.SetActive(false);
            OnClickPayout();
        }
        else
        {
            OnClickOverview();
        }

        StatsManager.Instance.LogEvent("individualMachineInfoDialogView", new Dictionary<string, System.Object>() {
               {"source", m_source},
               {"machine", SlotConfig.Name}});
    }

    public void OnClickOverview()
    {
        if (!m_overviewTabRendered)
        {
            RenderOveriew();
        }

        // Null only before the first tab is chosen.
        if (m_scrollingPanel != null)
        {
            m_scrollingPanel.SetActive(false);
        }

        m_scrollingPanel = OverviewPane;
        OverviewPane.SetActive(true);

        OverviewButtonBacking.color = TabSelectedColor;
        PaylinesButtonBacking.color = TabDefaultColor;
        PayoutsButtonBacking.color = TabDefaultColor;
    }

    public void OnClickPayout()
    {
        if (!m_payoutTabRendered)
        {
            RenderPayouts();
        }

        if (m_scrollingPanel != null)
        {
            m_scrollingPanel.SetActive(false);
        }

        m_scrollingPanel = PayoutsPane;
        PayoutsPane.SetActive(true);

        // Jumps back to the top without raising scroll events; content length is ten times the
        // built payout height.
        ScrollableArea.SetScrollPercentWithoutEvent(0f);
        ScrollableArea.ContentLength = m_payoutHeight * 10.0f;

        OverviewButtonBacking.color = TabDefaultColor;
        PayoutsButtonBacking.color = TabSelectedColor;
        PaylinesButtonBacking.color = TabDefaultColor;
    }

    public void OnClickPayline()
    {
        if (!m_paylineTabRendered)
        {
            RenderPaylines();
        }

        if (m_scrollingPanel != null)
        {
            m_scrollingPanel.SetActive(false);
        }

        m_scrollingPanel = PaylinesPane;
        PaylinesPane.SetActive(true);

        ScrollableArea.SetScrollPercentWithoutEvent(0f);
        ScrollableArea.ContentLength = m_paylineHeight * 10.0f;

        OverviewButtonBacking.color = TabDefaultColor;
        PayoutsButtonBacking.color = TabDefaultColor;
        PaylinesButtonBacking.color = TabSelectedColor;
    }

    protected void RenderOveriew()
    {
        if (OverviewTabPrefab != null)
        {
            GameObject newTab = Util.InstantiateOnParent(OverviewTabPrefab, OverviewPane.transform);
            newTab.transform.localPosition = Vector3.zero;
        }
        m_overviewTabRendered = true;
    }

    protected void RenderPaylines()
    {
        FastLineRendererProperties properties = new FastLineRendererProperties()
        {
            Radius = 0.08f,
            Color = Color.black
        };

        // A near-infinite lifetime keeps the grid lines drawn while the dialog exists.
        properties.SetLifeTime(float.MaxValue);

        List<Payline> paylines = SlotConfig.Paylines;
        List<List<float>> colorValues = SlotConfig.PaylineColorValues;

        //Track the offsets to determine the size of the content area and element placement
        float lineOffset = 0.0f;
        // Both grow from zero: columns to the right, lines downward into negative values.
        float columnOffset = 0.0f;


        Bounds itemBounds = new Bounds();

        //Iterate over each payline to render
        for (int i = 0; i < paylines.Count; ++i)
        {
            Payline payline = paylines[i];
            GameObject paylineAuto = Util.InstantiateOnParent(AutoPaylinePrefab.gameObject, PaylinesPane.transform);

            AutoPaylineElement element = paylineAuto.GetComponent<AutoPaylineElement>();
            
            // The colour comes from payline index modulo the colour count, so colours repeat, e.g.
            // index 7 with 5 colours uses entry 2; only the first three values are read, as RGB.
            List<float> lineColor = colorValues[payline.Index % colorValues.Count];
            element.Init(payline, new Color(lineColor[0], lineColor[1], lineColor[2]));

            //Set the position for the new element
            paylineAuto.transform.localPosition = new Vector3(columnOffset, lineOffset);


            itemBounds = element.Bounds;

            //Fold to a new line if we've rendered 3 elements already
            if (i % 3 == 2)
            {
                // Every third element (i = 2, 5, 8…) closes a row: the column resets and the line
                // drops by this element's height plus padding.
                columnOffset = 0.0f;
                lineOffset -= itemBounds.size.y + PaylinePadding;
            }
            else
            {
                columnOffset += itemBounds.size.x + PaylinePadding;
            }

            element.AddGrid(properties, GridRenderer);
        }

        // A last row that isn't full hasn't been subtracted yet, e.g. 4 paylines leave one element
        // on the second row, so its height is added here.
        if (!Mathf.Approximately(columnOffset, 0.0f))
        {
            lineOffset -= itemBounds.size.y;
        }
        
        // Rows grow downward, so the height is the absolute offset.
        m_paylineHeight = Mathf.Abs(lineOffset);

        GridRenderer.Apply(false);

        m_paylineTabRendered = true;
    }

    protected void RenderPayouts()
    {
        List<Payout> payouts = SlotConfig.Payouts;

        //Find all the symbols paying for this machine 
        //Opt in to adding them because removing cheat symbols gets rather ugly
        Dictionary<string, WeightedSymbol> symbolLookup = new Dictionary<string,WeightedSymbol>();
        // The first WeightedSymbol seen for each name across all reel layouts is kept for that
        // symbol's art.
        foreach (WeightedReelLayout layout in SlotConfig.Layout)
        {
            foreach (WeightedSymbol symbol in layout)
            {
                if (!symbolLookup.ContainsKey(symbol.Symbol.Name))
                {
                    symbolLookup.Add(symbol.Symbol.Name, symbol);
                }
            }
        }

        //Split payouts into lowpays and highpays/midpays
        HashSet<string> orderedSymbols = new HashSet<string>();
        Dictionary<string, Dictionary<int, int>> mappedPayouts = new Dictionary<string,Dictionary<int,int>>();
        Dictionary<string, string> offLinePayouts = new Dictionary<string, string>();
        foreach (Payout payout in payouts)
        {
            //Cleave off the match number
            string[] split = payout.Key.Split(':');
            // Drops the last colon field, the match count, e.g. "A:B:x:5" gives "A:B:x".
            string innerKey = string.Join(":", split.Take(split.Length - 1).ToArray());

            // Non-credit rewards get no table column; their reward types are gathered per inner
            // key, joined by newlines, and passed to that row's element as extra text.
            if (!payout.IsCredits)
            {
                if (offLinePayouts.ContainsKey(innerKey))
                {
                    //Check to see if the same type is already in there. If not, add the new type
                    if (!offLinePayouts[innerKey].Contains(payout.RewardType))
                    {
                        offLinePayouts[innerKey] += "\n" + payout.RewardType;
                    }
                }
                else
                {
                    offLinePayouts.Add(innerKey, payout.RewardType);
                }
                continue;
            }

            // Ordered-line payouts are noted by inner key so their element can be flagged.
            if (payout.Type == "OrderedLine" && !orderedSymbols.Contains(innerKey))
            {
                orderedSymbols.Add(innerKey);
            }

            //Set up new payouts for mapping symbols and numbers - ignore ordered lines since they are in wilds
            if (!mappedPayouts.ContainsKey(innerKey))
            {
                mappedPayouts.Add(innerKey, new Dictionary<int, int>());
            }

            //Add this payout to the mapping
            Dictionary<int, int> numberPayouts = mappedPayouts[innerKey];
            // Scaled to the minimum bet for this user, then cut to an int.
            double scaledCount = payout.GetScaledPayout(m_minBet.BetAmount, UserManager.Instance.User).Count;
            // Dictionary.Add throws if two credit payouts share both inner key and count.
            numberPayouts.Add(payout.Count, (int)scaledCount);
        }

        List<AutoPayoutElement> highMidPays = new List<AutoPayoutElement>();
        List<AutoPayoutElement> lowPays = new List<AutoPayoutElement>();
        foreach (KeyValuePair<string, Dictionary<int, int>> pair in mappedPayouts)
        {
            // Splits the inner key again: fields before the last are symbol names, and the last
            // field is passed to the element as a separate value, e.g. "A:B:x" gives symbols A, B
            // and "x".
            string[] keySplit = pair.Key.Split(':');
            string[] symbolKeys = keySplit.Take(keySplit.Length - 1).ToArray();

            List<WeightedSymbol> weightedSymbols = new List<WeightedSymbol>();
            // Names with no reel entry are left out, so a row may show fewer symbols than its key
            // names.
            for (int currKeys = 0; currKeys < symbolKeys.Length; ++currKeys)
            {
                if (symbolLookup.ContainsKey(symbolKeys[currKeys]))
                {
                    weightedSymbols.Add(symbolLookup[symbolKeys[currKeys]]);
                }
            }

            // One low-pay symbol is enough to put the whole row in the low-pay group.
            bool isLowpay = symbolKeys.Any(n => 
            {
                if (n.Length == 1)
                {
                    return SingleCharLowpayRegex.IsMatch(n.ToLower());
                }
                
                return LowpayRegex.IsMatch(n.ToLower());
            });
            bool isOrderedLine = orderedSymbols.Contains(pair.Key);

            //Instantiate an auto payout with these parameters
            GameObject autoPayout = Util.InstantiateOnParent(AutoPayoutPrefab.gameObject, PayoutsPane.transform);
            AutoPayoutElement element = autoPayout.GetComponent<AutoPayoutElement>();
            // Passes the symbols, art set, count-to-credits pairs, the last key field, the layout
            // kind, the ordered-line flag and any gathered reward types.
            element.Init(weightedSymbols, ArtSet, pair.Value.ToList(), keySplit[keySplit.Length - 1],
                isLowpay ? AutoPayoutElement.Layout.LOW : AutoPayoutElement.Layout.NORMAL, isOrderedLine,
                offLinePayouts.ContainsKey(pair.Key) ? offLinePayouts[pair.Key] : null);

            //Add to the list of payouts that we're appending to
            if (isLowpay)
            {
                lowPays.Add(element);
            }
            else
            {
                highMidPays.Add(element);
            }
        }

        float lineOffset = 0.0f;
        // High and mid pays are laid out first from the top; lineOffset ends below their last row.
        AlignPayouts(highMidPays, ref lineOffset);

        Vector2 maxLowPayNonSymbolExtents = new Vector2();  //Track the max size of low pays, not including the element
        Vector3 maxLowPaySymbolOffset = new Vector3(0.0f, 0.0f, -0.01f);    //Track the max offset of a symbol
        Vector3 maxLowPayTextOffset = new Vector3(0.0f, 0.0f, -0.01f);    //Track the max offset of text
        // Finds the largest width and height and the rightmost, lowest symbol and text positions
        // across all low pays, so every low pay can share one layout.
        foreach (AutoPayoutElement element in lowPays)
        {
            Bounds sizeBounds = Util.CalculateBounds(element);

            if (sizeBounds.size.x > maxLowPayNonSymbolExtents.x)
            {
                maxLowPayNonSymbolExtents.x = sizeBounds.size.x;
            }

            if (sizeBounds.size.y > maxLowPayNonSymbolExtents.y)
            {
                maxLowPayNonSymbolExtents.y = sizeBounds.size.y;
            }

            if (element.SymbolPos.x > maxLowPaySymbolOffset.x)
            {
                maxLowPaySymbolOffset.x = element.SymbolPos.x;
            }

            if (element.SymbolPos.y < maxLowPaySymbolOffset.y)
            {
                maxLowPaySymbolOffset.y = element.SymbolPos.y;
            }

            if (element.TextPos.x > maxLowPayTextOffset.x)
            {
                maxLowPayTextOffset.x = element.TextPos.x;
            }

            if (element.TextPos.y < maxLowPayTextOffset.y)
            {
                maxLowPayTextOffset.y = element.TextPos.y;
            }
        }

        foreach (AutoPayoutElement element in lowPays)
        {
            element.TweakLayout(maxLowPayNonSymbolExtents, maxLowPaySymbolOffset, maxLowPayTextOffset);
        }

        // highMidPays has to hold at least one element; its last one marks where low pays may
        // start.
        Transform lastHighMidPayTransform = highMidPays[highMidPays.Count - 1].transform;
        Vector3 lastPayPosition = lastHighMidPayTransform.localPosition;
        Bounds lastPayBounds = Util.CalculateBounds(highMidPays[highMidPays.Count - 1]);

        if (lowPays.Count > 0)
        {
            Bounds lowPayBounds = Util.CalculateBounds(lowPays[0]);
            // Low pays go beside the last high/mid pay only if, after one low pay and padding, at
            // least half a low pay's width is still free, e.g. width 10, right edge 6, padding
            // 0.5, low pay 2 leaves 1.5 ≥ 1.
            if (ContentAreaSize.x - (lastPayBounds.max.x + PayoutPadding + lowPayBounds.size.x) >= lowPayBounds.extents.x)
            {
                float startingLineOffset = lastPayPosition.y;
                // Starts at the last row's top, right of the last high/mid pay, and may not go
                // below lineOffset; what doesn't fit comes back and replaces lowPays.
                lowPays = AlignLowPays(ref startingLineOffset, lineOffset, lastPayPosition.x + lastPayBounds.size.x + PayoutPadding, lowPays, ref lowPayBounds);
            }

            // The rest go below all rows with no floor, moving lineOffset down.
            AlignLowPays(ref lineOffset, float.MinValue, 0, lowPays, ref lowPayBounds);
        }

        // The final lineOffset is negative, so its absolute value is the height.
        m_payoutHeight = Mathf.Abs(lineOffset);

        m_payoutTabRendered = true;
    }

    /// <summary>
    /// Positions low pays below the last line, and if it'll fit, the remaining space below the last high or midpay
    /// </summary>
    /// <returns>The list that didn't fit</returns>
    /// <param name="fillLineOffset">Vertical position of the first low pay</param>
    /// <param name="fillMaxLineOffset">Max offset of the last row of low pays</param>
    /// <param name="fillMinColumnOffset">Left pos of the first low pay</param>
    /// <param name="lowPays">List of low pays to position</param>
    /// <param name="lowPayBounds">Bounds of a low pay</param>
    List<AutoPayoutElement> AlignLowPays(ref float fillLineOffset, float fillMaxLineOffset, float fillMinColumnOffset, List<AutoPayoutElement> lowPays, ref Bounds lowPayBounds)
    {
        // Elements are placed in list order, so on a stop the unplaced ones are exactly those from
        // this index on.
        int itemsAdded = 0;
        float columnOffset = fillMinColumnOffset;

        List<AutoPayoutElement> addedItems = new List<AutoPayoutElement>();

        // Size of the row last closed; while more items remain than that, a placement first checks
        // there is room above the floor.
        int toAddLine = 0;

        for (int i = 0; i < lowPays.Count; i++)
        {
            AutoPayoutElement element = lowPays[i];
            // Right edge this element would reach at the current column.
            float boundsWidth = lowPayBounds.size.x + columnOffset;


            if (boundsWidth > ContentAreaSize.x)
            {
                // We've hit the end of line, so we need to fold and put us at the start of a new row
                float extraWidth = (boundsWidth - ContentAreaSize.x) / (addedItems.Count + 1);

                // Shrinking is tried only while elements are still at unit scale, so at most once
                // per low-pay set.
                if (Mathf.Approximately(element.transform.localScale.x, 1.0f))
                {
                    //There's enough extra space to warrant scaling the items
                    //Don't scale enough to shrink more than 50% of the content each
                    if (extraWidth <= lowPayBounds.size.x * 0.5f)
                    {
                        // E.g. width 2 and share 0.4 give scale 0.8; the check above keeps the
                        // scale at 0.5 or more.
                        float scale = 1.0f - (extraWidth / lowPayBounds.size.x);
                        Vector3 newScale = new Vector3(scale, scale, scale);

                        //Scale the element
                        foreach (AutoPayoutElement scaleElement in lowPays)
                        {
                            scaleElement.transform.localScale = newScale;
                        }
                        lowPayBounds = Util.CalculateBounds(lowPays[0]);

                        columnOffset = fillMinColumnOffset;

                        //Reposition the existing items
                        for (int currLowPay = 0; currLowPay < addedItems.Count; ++currLowPay)
                        {
                            AutoPayoutElement currElement = addedItems[currLowPay];

                            currElement.transform.localPosition = new Vector3(columnOffset, currElement.transform.localPosition.y, currElement.transform.localPosition.z);
                            columnOffset = fillMinColumnOffset + (lowPayBounds.size.x + PayoutPadding) * (currLowPay + 1);
                        }

                        // Row size counting this element, which is added to the same row below.
                        toAddLine = addedItems.Count + 1;
                        addedItems.Clear();

                        //Make sure the element appends to the start of the new line
                        element.gameObject.transform.localPosition = new Vector3(columnOffset, fillLineOffset);
                        itemsAdded++;

                        columnOffset = fillMinColumnOffset;
                        fillLineOffset -= lowPayBounds.size.y + PayoutPadding;
                        continue;
                    }
                }

                //Place on next line if there are still more than toAddLine remaining and this line has space
                if (lowPays.Count - itemsAdded > (toAddLine))
                {
                    // Folding needs room for two rows plus padding above the floor; otherwise
                    // placement stops and the rest become leftovers.
                    if (fillLineOffset - (lowPayBounds.size.y * 2.0f + PayoutPadding) <= fillMaxLineOffset)
                    {
                        //Not enough space for another line at all
                        break;
                    }
                }

                // A normal fold: the element starts a new row at the left edge.
                toAddLine = addedItems.Count;
                addedItems.Clear();

                fillLineOffset -= lowPayBounds.size.y + PayoutPadding;
                element.gameObject.transform.localPosition = new Vector3(fillMinColumnOffset, fillLineOffset);
                itemsAdded++;

                columnOffset = fillMinColumnOffset + lowPayBounds.size.x + PayoutPadding;
                addedItems.Add(element);
            }
            else
            {
                //Place on next line if there are still more than toAddLine remaining and this line has space
                if (lowPays.Count - itemsAdded > (toAddLine))
                {
                    // Placing in the current row only needs this row's height to stay above the
                    // floor.
                    if (fillLineOffset - lowPayBounds.size.y <= fillMaxLineOffset)
                    {
                        //Not enough space for another line at all
                        break;
                    }
                }

                element.gameObject.transform.localPosition = new Vector3(columnOffset, fillLineOffset);
                itemsAdded++;

                columnOffset += lowPayBounds.size.x + PayoutPadding;
                addedItems.Add(element);
            }
        }

        //Set the payouts we didn't get to add
        List<AutoPayoutElement> leftOvers = new List<AutoPayoutElement>();
        for (int currLowPay = itemsAdded; currLowPay < lowPays.Count; ++currLowPay)
        {
            leftOvers.Add(lowPays[currLowPay]);
        }
        // Only the parameter is reassigned; the caller gets the leftovers from the return value.
        lowPays = leftOvers;

        return lowPays;
    }

    void AlignPayouts(IList<AutoPayoutElement> payouts, ref float lineOffset)
    {
        //Track the size of the line
        float columnOffset = 0.0f;
        float maxBoundsY = 0.0f; //Track the vertical extents of the largest payout in a row
        // Start at MaxValue so the lowest symbol and text y in the row win.
        float maxSymbolY = float.MaxValue;         //Track the lowest vertical extent in a the row
        float maxTextY = float.MaxValue;
        
        //Track added items for repositioning in the case of folding
        List<AutoPayoutElement> rowAdded = new List<AutoPayoutElement>();

        //Iterate over the payouts
        foreach (AutoPayoutElement element in payouts)
        {
            Bounds itemBounds = Util.CalculateBounds(element);

            // A row wraps only when the overflow beyond the width is more than 10% of this item's
            // width, e.g. width 10, column 7, item 3, padding 0.5 gives 0.5 > 0.3, so it wraps.
            if (itemBounds.size.x + PayoutPadding + columnOffset - ContentAreaSize.x > itemBounds.size.x * 0.1f)
            {
                //Reposition the payout positions to make them evenly spaced
                int count = rowAdded.Count;
                float emptySpace = ContentAreaSize.x - columnOffset;
                // The free width is spread over the gaps, e.g. items 3 and 4 with padding 0.5
                // leave column 8 and free width 2, so the gap is 2.5 and the second item moves to
                // x = 5.5.
                float spacing = emptySpace / (count - 1) + PayoutPadding;
                float columnOff = 0.0f;
                foreach (AutoPayoutElement added in rowAdded)
                {
                    Vector3 pos = added.transform.localPosition;
                    pos.x = columnOff;
                    columnOff += spacing + Util.CalculateBounds(added).size.x;
                    added.transform.localPosition = pos;
                }

                //Update the line offset if we're going to wrap
                FinishLine(ref lineOffset, out columnOffset, rowAdded, maxBoundsY, maxSymbolY, maxTextY);

                //Set the positioning for this item
                element.gameObject.transform.localPosition = new Vector3(columnOffset, lineOffset);

                // The new row's maxima start from this element.
                maxBoundsY = itemBounds.size.y;
                maxSymbolY = element.SymbolPos.y;
                maxTextY = element.TextPos.y;
                rowAdded.Add(element);
                columnOffset += itemBounds.size.x + PayoutPadding;
            }
            else
            {
                element.gameObject.transform.localPosition = new Vector3(columnOffset, lineOffset);
                rowAdded.Add(element);

                //Update the max bounds if necessary
                if (itemBounds.size.y > maxBoundsY)
                {
                    maxBoundsY = itemBounds.size.y;
                }

                // Single-pay elements don't affect the row's shared symbol and text heights.
                if (!element.IsSinglePay)
                {
                    if (element.SymbolPos.y < maxSymbolY)
                    {
                        maxSymbolY = element.SymbolPos.y;
                    }

                    if (element.TextPos.y < maxTextY)
                    {
                        maxTextY = element.TextPos.y;
                    }
                }

                columnOffset += itemBounds.size.x + PayoutPadding;
            }
        }

        // Closes a last row that is not full.
        if (!Mathf.Approximately(columnOffset, 0.0f))
        {
            FinishLine(ref lineOffset, out columnOffset, rowAdded, maxBoundsY, maxSymbolY, maxTextY);
        }
    }

    /// <summary>
    /// Gives every element in the row the row's tallest height, and non-single-pay elements the
    /// row's lowest symbol and text y, so those line up across the row; then moves lineOffset down
    /// by that height plus padding and starts a new empty row.
    /// </summary>
    void FinishLine(ref float lineOffset, out float columnOffset, List<AutoPayoutElement> rowAdded, 
        float maxBoundsY, float symbolHeight, float textHeight)
    {
        foreach (AutoPayoutElement element in rowAdded)
        {
            Bounds itemBounds = Util.CalculateBounds(element);
            Vector2 newSizeOff = new Vector2(itemBounds.size.x, maxBoundsY);
            Vector3 symbolPos = element.SymbolPos;
            Vector3 textPos = element.TextPos;
            if (!element.IsSinglePay)
            {
                symbolPos.y = symbolHeight;
                textPos.y = textHeight;
            }

            element.TweakLayout(newSizeOff, symbolPos, textPos);
        }

        lineOffset -= maxBoundsY + PayoutPadding;
        rowAdded.Clear();
        columnOffset = 0;
    }

    public override void Close()
    {
        StatsManager.Instance.LogEvent("individualMachineInfoDialogClose", new Dictionary<string, System.Object>() {
               {"source", m_source},
               {"machine", SlotConfig.Name}});

        base.Close();

        // Raised on every Close, after the base close has run.
        if (OnPlayClicked != null)
        {
            OnPlayClicked();
        }
    }
}
