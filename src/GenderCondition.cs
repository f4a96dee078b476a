using System;
using Engine;
using Facebook.Unity;

/// <summary>
/// Compares the logged-in Facebook user's gender with Gender, ignoring case. If the user is not a
/// Facebook user, is not logged in, has no local profile, or has an empty gender, it returns
/// IncludeUnknown instead.
/// </summary>
public class GenderCondition : Condition
{
	public const string ConfigKey = "Gender";

	public GenderCondition(string gender, bool includeUnknown)
	{
		// A null gender throws here.
		Gender = gender.ToLower();
		IncludeUnknown = includeUnknown;
	}

	public string Gender {
		get;
		private set;
	}

	public bool IncludeUnknown {
		get;
		private set;
	}

	public override bool IsValid()
	{
		User user = UserManager.Instance.User;
		if (user.IsFBUser && FB.IsLoggedIn && FacebookManager.Instance.LocalUser != null) {
				
			FBUser fbUser = FacebookManager.Instance.LocalUser;

			if(!string.IsNullOrEmpty(fbUser.Gender)){
				return fbUser.Gender.ToLower() == Gender;
			}
		}
		return IncludeUnknown;
	}
}
