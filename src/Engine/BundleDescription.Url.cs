namespace Engine
{
	public partial class BundleDescription
	{
		// The machine's asset bundle on the content server, e.g. <base>/Content/1.10.1/Android/<Name>.
		public string GetURL(string platform, string version)
		{
			return PlatformConstants.REMOTE_GAME_BASE + "/Content/" + version + platform + Name;
		}
	}
}
