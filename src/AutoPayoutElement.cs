/*
 * Builds one paytable entry: symbol sprites, an optional caption, and one or more payout text
 * rows, then sizes a backing sprite to enclose them. Symbols are centered on their container's
 * origin, and payout rows stack downward from theirs. The chosen layout then places both
 * containers at positive x and negative y from the backing's origin. Init creates both containers,
 * so it must run before SymbolPos, TextPos or TweakLayout are used.
 */
using System;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class AutoPayoutElement : MonoBehaviour
{
    public tk2dSlicedSprite Backing;
    public SimpleSymbol SymbolView;
    public PayoutText[] PayoutStyles;
    public PayoutText SinglePay;
    public tk2dTextMesh AdditionalInfoText;
    public float TextPadding;
    public float SymbolPadding;

    protected GameObject m_symbolContainer;
    protected GameObject m_textContainer;

    /// <summary>
    /// NORMAL and LOW share the values of Vertical and Horizontal.
    /// </summary>
    public enum Layout
    {
        Vertical,
        Horizontal,
        NORMAL = Vertical,
        LOW = Horizontal
    }

    public Vector3 SymbolPos
    {
        get { return m_symbolContainer.transform.localPosition; }
    }

    public Vector3 TextPos
    {
        get { return m_textContainer.transform.localPosition; }
    }

    /// <summary>
    /// True when exactly one payout is given; that case shows only the value, using the SinglePay
    /// prefab.
    /// </summary>
    public bool IsSinglePay { get; protected set; }

    public void Init(IList<WeightedSymbol> symbols, tk2dSpriteCollectionData artSet,
        List<KeyValuePair<int, int>> payouts, string type, Layout layout = Layout.Vertical, bool orderedLine = false,
        string labels = null)
    {
        // Create a container for all the symbols
        m_symbolContainer = new GameObject("PayoutSymbolRoot");
        m_symbolContainer.transform.parent = transform;

        IsSinglePay = payouts.Count == 1;
        var symbolViews = new List<SimpleSymbol>();

        // In a row, x grows before each placement, so the first symbol sits one width plus padding
        // from zero; the centering step below removes that offset.
        if (orderedLine)
        {
            var x = 0f;

            foreach (var weightedSymbol in symbols)
            {
                var symbolObject = Util.InstantiateOnParent(SymbolView.gameObject, m_symbolContainer.transform);
                var symbolView = symbolObject.GetComponent<SimpleSymbol>();

                symbolView.ArtSet = artSet;
                symbolView.WeightedSymbol = weightedSymbol;

                var symbolBounds = Util.CalculateBounds(symbolObject);

                x += symbolBounds.size.x + TextPadding;

                var position = new Vector3(x, 0);

                symbolObject.transform.localPosition = position;

                symbolViews.Add(symbolView);
            }

            if (labels != null)
            {
                SetAdditionalInfoText(labels);
            }
            else
            {
                // After the caption object is destroyed, Unity treats the AdditionalInfoText
                // reference as null, which the later null check relies on.
                DestroyImmediate(AdditionalInfoText.gameObject);
            }
        }
        else
        {
            for (var i = 0; i < symbols.Count; i++)
            {
                // Create all the symbol objects
                var weightedSymbol = symbols[i];
                var symbolObject = Util.InstantiateOnParent(SymbolView.gameObject, m_symbolContainer.transform);
                var symbolView = symbolObject.GetComponent<SimpleSymbol>();

                symbolView.ArtSet = artSet;
                symbolView.WeightedSymbol = weightedSymbol;

                if (symbols.Count > 1)
                {
                    symbolObject.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                }

                var symbolBounds = Util.CalculateBounds(symbolObject);

                Vector3 position;

                // One symbol sits at the origin and two sit side by side. Three form a triangle
                // with the middle one raised, and four or more use two alternating columns.
                switch (symbols.Count)
                {
                    case 1:
                        position = Vector3.zero;
                        break;
                    case 2:
                        var x = i * (symbolBounds.size.x + TextPadding);
                        position = new Vector3(x, 0, 0);
                        break;
                    case 3:
                        float lineX;
                        float lineY;

                        switch (i)
                        {
                            case 0:
                                lineX = 0;
                                lineY = -(symbolBounds.size.y + TextPadding);
                                break;
                            case 1:
                                lineX = (symbolBounds.size.x + TextPadding) / 2;
                                lineY = 0;
                                break;
                            case 2:
                                lineX = symbolBounds.size.x + TextPadding;
                                lineY = -(symbolBounds.size.y + TextPadding);
                                break;
                            default:
                                lineX = 0;
                                lineY = 0;
                                break;
                        }

                        position = new Vector3(lineX, lineY, 0);

                        break;
                    default:
                        // Even indices go left and odd ones go right, and each index steps down
                        // half a symbol height plus padding. Example: extents.y 0.5 and padding
                        // 0.1 give y of -0.6, -1.2 and -1.8 for indices 0 to 2.
                        var left = i % 2;

                        var posX = left * (symbolBounds.size.x + TextPadding);
                        var posY = (i + 1) * -(symbolBounds.extents.y + TextPadding);

                        position = new Vector3(posX, posY, 0);
                        break;
                }

                symbolObject.transform.localPosition = position;

                symbolViews.Add(symbolView);
            }

            // Generated captions are appended one per line after any labels passed in. A scatter
            // entry with two symbols and no labels gets "Mixed" then "Scatter".
            var textList = new List<string>();

            if (symbols.Count > 1)
            {
                textList.Add("Mixed");
            }
            else if (symbols.Count == 1 && symbols[0].Symbol.IsWild())
            {
                textList.Add("Wild");
            }

            if (type == "Scatter")
            {
                textList.Add("Scatter");
            }

            foreach (var s in textList)
            {
                if (labels == null)
                {
                    labels = s;
                }
                else
                {
                    labels = labels + "\n" + s;
                }
            }

            if (labels != null)
            {
                SetAdditionalInfoText(labels);
            }
            else
            {
                DestroyImmediate(AdditionalInfoText.gameObject);
            }
        }

        // Apply the offset
        var symBounds = Util.CalculateBounds(m_symbolContainer);
        // Subtracting the bounds' center from each symbol and from the caption centers the group
        // on the container's origin.
        var symCenter = symBounds.center;

        foreach (var symbol in symbolViews)
        {
            symbol.transform.localPosition -= symCenter;
        }

        if (AdditionalInfoText != null)
        {
            AdditionalInfoText.transform.localPosition -= symCenter;
        }

        // Create a container for all the payout numbers
        m_textContainer = new GameObject("PayoutTextRoot");
        m_textContainer.transform.parent = transform;

        // Create all the payout objects
        var y = 0f;

        if (IsSinglePay)
        {
            var payoutObject = Util.InstantiateOnParent(SinglePay.gameObject, m_textContainer.transform);
            var payoutTextView = payoutObject.GetComponent<PayoutText>();
            payoutTextView.Payout.text = string.Format("{0:n0}", payouts[0].Value);
            payoutTextView.Payout.Commit();
            payoutTextView.transform.localPosition = new Vector3(0, TextPadding);
        }
        else
        {
            for (int i = 0; i < payouts.Count; i++)
            {
                // Rows past the end of PayoutStyles reuse the last style; with two styles, row 3
                // uses index 1.
                var style = PayoutStyles[Mathf.Min(PayoutStyles.Length - 1, i)];
                var payoutObject = Util.InstantiateOnParent(style.gameObject, m_textContainer.transform);
                var payoutTextView = payoutObject.GetComponent<PayoutText>();

                payoutTextView.Count.text = payouts[i].Key + " =";
                payoutTextView.Count.Commit();
                payoutTextView.Payout.text = string.Format("{0:n0}", payouts[i].Value);
                payoutTextView.Payout.Commit();
                payoutTextView.transform.localPosition = new Vector3(0, y + TextPadding);
                // Both labels are committed before Bounds is read, so the row height reflects the
                // new text. Dropping y by padding plus that height stacks the rows downward.
                y -= TextPadding + payoutTextView.Bounds.size.y;
            }
        }

        // Apply the size to the backing to contain both the text and symbols
        symBounds = Util.CalculateBounds(m_symbolContainer);
        var textBounds = Util.CalculateBounds(m_textContainer);

        float sizeX;
        float sizeY;

        // Vertical puts symbols above text, and Horizontal puts them to its left. Each adds
        // SymbolPadding at both edges and between the groups. Example (Vertical): symbols 2x1,
        // text 1.5x0.8 and padding 0.1 give 2.2 by 2.1.
        switch (layout)
        {
            case Layout.Vertical:
                sizeX = Mathf.Max(symBounds.size.x, textBounds.size.x) + 2 * SymbolPadding;
                sizeY = symBounds.size.y + textBounds.size.y + 3 * SymbolPadding;

                // Symbols are centered at sizeX/2 with their top one padding below the origin, and
                // the text starts one padding under them. Both containers sit at z -0.01, with the
                // backing at z 0.
                m_symbolContainer.transform.localPosition = new Vector3(sizeX / 2, -SymbolPadding - symBounds.extents.y,
                    -0.01f);
                m_textContainer.transform.localPosition = new Vector3(sizeX / 2 - textBounds.extents.x,
                    -(symBounds.size.y + SymbolPadding * 2), -0.01f);
                break;
            case Layout.Horizontal:
                sizeX = symBounds.size.x + textBounds.size.x + 3 * SymbolPadding;
                sizeY = Mathf.Max(symBounds.size.y, textBounds.size.y) + 2 * SymbolPadding;

                m_symbolContainer.transform.localPosition = new Vector3(SymbolPadding + symBounds.extents.x, -(sizeY / 2),
                    -0.01f);
                m_textContainer.transform.localPosition = new Vector3(symBounds.size.x + SymbolPadding * 2,
                    -sizeY / 2 + textBounds.extents.y, -0.01f);
                break;
            default:
                throw new ArgumentOutOfRangeException("layout", layout, null);
        }

        Backing.transform.localPosition = default(Vector3);
        // The size is multiplied by 100 before it is assigned, matching TweakLayout.
        Backing.dimensions = new Vector2(sizeX, sizeY) * 100;
    }

    /// <summary>
    /// Must run after the symbols are placed, since it measures their container. It reparents the
    /// caption into that container's local space and puts it one TextPadding below the symbols'
    /// lower edge.
    /// </summary>
    private void SetAdditionalInfoText(string text)
    {
        var symBounds = Util.CalculateBounds(m_symbolContainer);

        AdditionalInfoText.transform.parent = m_symbolContainer.transform;

        AdditionalInfoText.text = text;
        AdditionalInfoText.Commit();

        var bounds = Util.CalculateBounds(AdditionalInfoText);

        AdditionalInfoText.transform.localPosition = new Vector3(-bounds.extents.x,
            symBounds.center.y - (symBounds.extents.y + TextPadding), -0.1f);
    }

    /// <summary>
    /// Each move is conditional. The text moves only if its bottom stays at or above -size.y; e.g.
    /// size.y 3, textPos.y -1 and height 1.5 give -2.5, so it moves. The symbols move only if their
    /// lower edge stays at or above the text container's y. The backing is always resized.
    /// </summary>
    public void TweakLayout(Vector2 size, Vector3 symbolPos, Vector3 textPos)
    {
        if (textPos.y - Util.CalculateBounds(m_textContainer).size.y >= -size.y)
        {
            m_textContainer.transform.localPosition = textPos;
        }

        if (symbolPos.y - Util.CalculateBounds(m_symbolContainer).extents.y >= m_textContainer.transform.localPosition.y)
        {
            m_symbolContainer.transform.localPosition = symbolPos;
        }

        Backing.dimensions = new Vector2(size.x, size.y) * 100;
    }
}
