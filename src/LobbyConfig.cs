// One lobby of the bundle config: its scene (Filename, e.g. "LobbyOrtho"), or for a remote lobby the asset bundle
// file on the content server ("Name.unity3d") and its version.
public class LobbyConfig
{
	public string Filename { get; set; }
	public bool IsRemote { get; set; }
	public int Version { get; set; }
}
