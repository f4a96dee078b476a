namespace Engine
{
	public partial class BundleDescription
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public int Version { get; set; }
		public string LoadType { get; set; }
		public int Lobby { get; set; }
		public ViewType ViewType { get; set; }
	}
}
