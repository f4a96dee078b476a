/*
 * A lazily created single instance stores the linked account as a JSON string on the current user
 * under one key. Setting the account to null removes that key. The account counts as linked only
 * when it has a non-empty PlayerId.
 */
using Newtonsoft.Json;

public class MarqueeRewardsManager
{
	private const string AccountKey = "MarqueeRewardsAccount";
	private static MarqueeRewardsManager instance;

	public static MarqueeRewardsManager Instance
	{
		get { return instance ?? (instance = new MarqueeRewardsManager()); }
	}

	public MarqueeRewardsAccount LinkedAccount
	{
		get
		{
			Engine.User user = UserManager.Instance.User;
			// Each read builds a new object from the stored string, so changes to that object are
			// kept only when it is assigned back.
			return user != null && user.HasString(AccountKey) ? JsonConvert.DeserializeObject<MarqueeRewardsAccount>(user.GetString(AccountKey)) : null;
		}
		set
		{
			if (value == null)
			{
				UserManager.Instance.User.UnsetString(AccountKey);
				return;
			}
			UserManager.Instance.User.SetString(AccountKey, JsonConvert.SerializeObject(value));
		}
	}

	public bool IsFeatureEnabled()
	{
		return PlatformConstants.GetConfig<MarqueeRewardsConfig>() != null;
	}

	public bool IsLinked()
	{
		MarqueeRewardsAccount account = LinkedAccount;
		return account != null && !string.IsNullOrEmpty(account.PlayerId);
	}
}
