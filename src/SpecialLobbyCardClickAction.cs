/// <summary>
/// What tapping a special lobby card does: open a machine, a promo dialog or a sales dialog.
/// </summary>
public enum SpecialLobbyCardClickAction
{
	OpenMachine,
	OpenPromoDialog,
	OpenSalesDialog
}
