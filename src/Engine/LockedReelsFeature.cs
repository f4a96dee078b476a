namespace Engine
{
	public class LockedReelsFeature
	{
	}
}
