// The boot part of the start: the label that tells where the lobby's bundle config came from (Util.PromoteBundleToCurrent
// finds it by name), kept with the persisted elements whichever part builds them.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	static partial void RegisterBoot()
	{
		SceneManager.sceneLoaded -= AddBundleTracker;
		SceneManager.sceneLoaded += AddBundleTracker;
	}

	static void AddBundleTracker(Scene scene, LoadSceneMode mode)
	{
		GameObject persisted = GameObject.Find("PersistedElements");
		if (scene.name == "PersistedElements" && persisted != null)
		{
			Child(persisted, "BundleTracker", typeof(GUIText), typeof(BundleTracker));
		}
	}
}
