namespace Engine
{
	public class BundleDescription
	{
	}
}
