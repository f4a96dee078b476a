// Stand-in for ELAN (Easy Local Android Notifications): no notification ever opens the game, so there is no notification id.
public static class ELANManager
{
	private static int notifId = -1;

	public static int GetNotifID()
	{
		return notifId;
	}

	public static void ClearNotifID()
	{
		notifId = -1;
	}
}
