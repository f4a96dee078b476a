// Stand-in for the Singular SDK: app state and revenue reports are accepted and logged.
public class Singular
{
	private static Singular instance;

	public static Singular Instance
	{
		get { return instance ?? (instance = new Singular()); }
	}

	public void OnApplicationPause(bool paused)
	{
		UnityEngine.Debug.Log("[Singular] OnApplicationPause " + paused);
	}

	public void TrackRevenue(string productId, int quantity, double price)
	{
		UnityEngine.Debug.Log("[Singular] TrackRevenue " + productId + " x" + quantity + " " + price);
	}
}
