/// <summary>
/// The VIP membership offer dialog under another type name, unchanged.
/// </summary>
public class VIPEducationDialog : VIPBecomeMemberDialog
{
}
