/*
 * Describes a machine's asset bundle as read from config, and builds the URL it downloads from.
 */
namespace Engine
{
    public class BundleDescription
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int Version { get; set; }
        public string LoadType { get; set; }
        public int Lobby { get; set; }
        public ViewType ViewType { get; set; }
    

        // The machine's asset bundle on the content server, e.g. <base>/Content/1.10.1/Android/<Name>.
        public string GetURL(string platform, string version)
        {
            // No separators are added, so version and platform must carry their own trailing
            // slashes, e.g. "1.10.1/" and "Android/".
            return PlatformConstants.REMOTE_GAME_BASE + "/Content/" + version + platform + Name;
        }
    
}
}
