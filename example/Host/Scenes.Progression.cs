// The progression's part of the start: what the challenges, achievements and rocket cards look up in the scenes.
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterProgression()
	{
		Scene("PersistedElements", () =>
		{
			PersistedElements();
			// The label that tells where the challenges' config came from (ChallengeManager finds it by name).
			GameObject manager = s_Roots.Find(r => r.name == "PersistedElements");
			Child(manager, "ChallengeConfigTracker", typeof(GUIText), typeof(ChallengeConfigTracker));
		});
	}
}
