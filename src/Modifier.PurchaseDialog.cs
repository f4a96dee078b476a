using Engine;
using System;

/// <summary>
/// This modifier opens the purchase dialog
/// 
/// e.g.
///
/// {
///     "Key":"PurchaseDialog",
///     "Action": "<action>"
/// }
public class PurchaseDialogModifier : Modifier
{
    public const string ConfigKey = "PurchaseDialog";

    public string Action = string.Empty;

    public PurchaseDialogModifier(string action) : base()
    {
        // Comes from the config "Action" value. A null argument replaces the empty default.
        Action = action;
    }

}
