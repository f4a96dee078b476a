/// <summary>
/// Four outcomes of a permission request: granted, declined, not asked, not granted.
/// </summary>
public enum FBPermissionResult
{
	Granted,
	Declined,
	NotAsked,
	NotGranted
}
