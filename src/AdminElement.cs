using System;
using UnityEngine;

/// <summary>
/// Enumeration for admin page element types
/// </summary>
public enum AdminElementType
{
    BUTTON,
    TEXT_AREA,
    TEXT_FIELD,
    LABEL
}

/// <summary>
/// Class to contain element display and logic
/// </summary>
public class AdminElement
{
    public AdminElementType ElementType;
    public string Text;
    public Action<AdminElement> Handler;
    public Color? BGColorOverride;
    public int HeightMultiplier;
    public float MaxWidth;

    /// <summary>
    /// Constructor for button
    /// </summary>
    /// <param name="text">display text</param>
    /// <param name="handler">button callback</param>
    public AdminElement(AdminElementType elementType, string text, Action<AdminElement> handler = null,
        Color? bgColorOverride = null, int heightMultiplier = 1, float maxWidth = 0 )
    {
        ElementType = elementType;
        Text = text;
        Handler = handler;
        BGColorOverride = bgColorOverride;
        HeightMultiplier = heightMultiplier;
        MaxWidth = maxWidth;   
    }
}
