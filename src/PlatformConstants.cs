/*
 * Holds app-wide constants and a registry of service configuration objects. Field initializers
 * create the persistence list, the incentives and the purchase manager. The static constructor
 * then sets the string constants and fills PlatformConfigs, and GetConfig<T> looks entries up by
 * type. All of this is set up the first time any member of the class is used.
 */
using UnityEngine;
using Talvirio.Api;
using Engine;
using System.Linq;
using System.Collections.Generic;

public class PlatformConstants
{
	/// <summary>
	/// Holds objects of unrelated config types, so it is typed as object and searched by runtime
	/// type.
	/// </summary>
	private static readonly List<object> PlatformConfigs = new List<object>();

	/// <summary>
	/// An array of persistence back ends, here holding only a local file store.
	/// </summary>
	public static IPersistence[] Persistence = new IPersistence[] { new LocalFilePersistence() };
	
	/// <summary>
	/// The retention incentives
	/// </summary>
	public static List<Incentive> RetentionIncentives = new List<Incentive>() {
		(new RetentionIncentive()).Init(1, 50*Util.Thousand, Util.Thousand * 11),
		(new RetentionIncentive()).Init(2, 50*Util.Thousand, Util.Thousand * 12),
		(new RetentionIncentive()).Init(3, 50*Util.Thousand, Util.Thousand * 13),
		(new RetentionIncentive()).Init(5, 50*Util.Thousand, Util.Thousand * 14),
		(new RetentionIncentive()).Init(7, 50*Util.Thousand, Util.Thousand * 15),
	};
	
	/// <summary>
	/// Built by a field initializer, like RetentionIncentives above, before the static constructor
	/// runs.
	/// </summary>
	public static Incentive AfterNoonIncentive = new NoonIncentive().Init(2000f);

	/// <summary>
	/// Declared without values and assigned in the static constructor, which runs before any
	/// outside read.
	/// </summary>
	public static string FACEBOOK_APP_ID;
	public static string FACEBOOK_STAGING_APP_ID;
	public static string FACEBOOK_LIKE_URL;
	
	public static string APP_PREFIX;

	public static string LINK_SCHEME;
	public static string GAME_VERSION;
	public static string STATS_GAME_VERSION;
	/// <summary>
	/// The constructor assigns the same value again.
	/// </summary>
	public static string APP_TYPE = "slots";

	public static string REMOTE_BASE;
	public static string REMOTE_GAME_BASE;

	public static string SUPPORT_EMAIL;
	
	public static string SUPPORT_EMAIL_VIP;

	public static string SUPPORT_FAQ;

	public static string HIGHEST_WIN_LEADERBOARD_NAME;

	public static string TERMS_OF_SERVICE_URL;

	/// <summary>
	/// Created once during class initialization and shared through this static field.
	/// </summary>
	public static PurchaseManager PurchaseManager = new PurchaseManager();

	public static double StartingCredits;

	/// <summary>
	/// Static field initializers, including the empty PlatformConfigs list, run before this body,
	/// so adding to the list here works.
	/// </summary>
	static PlatformConstants()
	{
		// Init defaults
		FACEBOOK_APP_ID                   = "YOUR_FACEBOOK_APP_ID";
		FACEBOOK_STAGING_APP_ID           = "YOUR_FACEBOOK_APP_ID";
		FACEBOOK_LIKE_URL                 = "https://www.facebook.com/example/"; 
		APP_PREFIX                        = "sss";
		LINK_SCHEME                       = "SlotsX3"; 
		GAME_VERSION                      = "1.10.1";
		STATS_GAME_VERSION                = "1.10.1";
		APP_TYPE                          = "slots";
		REMOTE_BASE                       = "https://cdn.example";
		// Derived from REMOTE_BASE, so it must stay after that assignment.
		REMOTE_GAME_BASE                  = REMOTE_BASE + "/SlotsSlotsSlots";
		SUPPORT_EMAIL                     = "support@games.example";
		SUPPORT_EMAIL_VIP				  = "vip@games.example";
		SUPPORT_FAQ                       = "https://support.example/hc/en-us";
		HIGHEST_WIN_LEADERBOARD_NAME      = "TLVHighestWinLeaderboard";
		TERMS_OF_SERVICE_URL              = "http://games.example/tos.html";

		// The order of adding matters only for duplicate types, because GetConfig returns the
		// first match.
		PlatformConfigs.Add(new AdjustConfig(
			"YOUR_ADJUST_APP_ID",
			"YOUR_ADJUST_SPIN_CREDIT_TOKEN",
			"YOUR_ADJUST_DAILY_BONUS_CREDIT_TOKEN",
			"YOUR_ADJUST_FB_SHARE_CREDIT_TOKEN",
			null));
		PlatformConfigs.Add(new ChartboostConfig("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE"));
		PlatformConfigs.Add(new GooglePaymentConfig("YOUR_GOOGLE_PLAY_PUBLIC_KEY"));
		PlatformConfigs.Add(new RateAppConfig("market://details?id=net.example.SlotsSlotsSlots"));
		PlatformConfigs.Add(new AdMobConfig("YOUR_ADMOB_APP_UNIT_ID", "YOUR_ADMOB_REWARD_VIDEO_UNIT_ID", null));
		PlatformConfigs.Add(new ApplovinConfig());
		PlatformConfigs.Add(new AmplitudeConfig("YOUR_AMPLITUDE_KEY", 
		                                        "YOUR_AMPLITUDE_SECONDARY_KEY"));
		PlatformConfigs.Add(new ParseConfig("YOUR_PARSE_APP_ID", "YOUR_PARSE_DOTNET_KEY", "YOUR_PARSE_CLIENT_KEY"));
		PlatformConfigs.Add(new BugsnagConfig("[REPLACE]", Bugsnag.LogSeverity.Error));
		PlatformConfigs.Add(new SingularConfig("YOUR_SINGULAR_API_KEY"));
		PlatformConfigs.Add(new FacebookConfig()
			{
				Enabled = true,
				CreditGrantOnSignup = 100000
			});
		PlatformConfigs.Add(new FacebookGiftConfig
			{
				Gifts = new List<OpenGraphGift>
				{
					new OpenGraphGift
					{
						ObjectId = "YOUR_OPEN_GRAPH_OBJECT_ID",
						Title = "Send Credits to your friends",
						Message = "Gift free credits to your friends",
						Data = "{\"type\":\"credits\"}"
					}
				}
			});
		
		// Patched after being added. This lookup uses 'is', so unlike GetConfig it would also
		// match a subclass.
		var rateAppConfig = PlatformConfigs.FirstOrDefault(o => o is RateAppConfig) as RateAppConfig;
		if(rateAppConfig != null) {
			rateAppConfig.CreditIncentive = 100000;
			rateAppConfig.CreditReviewIncentive = 200000;
		}
		
		// Its position after the rate-app patch changes nothing, since GetConfig finds entries by
		// type.
		PlatformConfigs.Add (new SweepstakesConfig () {
			EmailCollectionReward = 200000
		});
		// Tiers are listed with PointRequirement rising from 0 to 1,000,000. CreditBonusPercent is
		// a fraction (0.3 for 30%) and DailyBonusPercent a multiplier, following the Silver notes.
		PlatformConfigs.Add(new VIPConfig()
		{
			PointsEarnedPerDollar = 100,
			GrandFatherCreditsPerDollar = 0f,
			Tiers = new [] {
				new VIPTier
				{
					Name = "Bronze",
					CreditBonusPercent = 0f,
					DailyBonusPercent = 0f, 
					PointRequirement = 0,
					TierColor = Util.GetColor(117, 62, 33, 255)
				},
				new VIPTier
				{
					Name = "Silver",
					CreditBonusPercent = 0.1f, //10% Bonus at Silver
					DailyBonusPercent = 1.5f,  //1.5x daily bonus at silver
					PointRequirement = 500,
					TierColor = Util.GetColor(104, 104, 104, 255)
				},
				new VIPTier
				{
					Name = "Gold",
					CreditBonusPercent = 0.3f, 
					DailyBonusPercent = 2f, 
					PointRequirement = 2500,
					TierColor = Util.GetColor(180, 134, 20, 255)
				},
				new VIPTier
				{
					Name = "Sapphire",
					CreditBonusPercent = 0.5f, 
					DailyBonusPercent = 3f,  
					PointRequirement = 12500,
					TierColor = Util.GetColor(0, 50, 95, 255)
				},
				new VIPTier
				{
					Name = "Emerald",
					CreditBonusPercent = 0.75f, 
					DailyBonusPercent = 5f,  
					PointRequirement = 40000,
					TierColor = Util.GetColor(1, 66, 13, 255)
				},
				new VIPTier
				{
					Name = "Ruby",
					CreditBonusPercent = 1f, 
					DailyBonusPercent = 7f,  
					PointRequirement = 100000,
					TierColor = Util.GetColor(102, 0, 0, 255)
				},
				new VIPTier
				{
					Name = "Diamond",
					CreditBonusPercent = 1.5f, 
					DailyBonusPercent = 10f,  
					PointRequirement = 500000,
					TierColor = Util.GetColor(74, 161, 154, 255)
				},
				new VIPTier
				{
					Name = "Black",
					CreditBonusPercent = 2f, 
					DailyBonusPercent = 15f,  
					PointRequirement = 1000000,
					TierColor = Util.GetColor(57, 37, 85, 255)
				}
			}
		});
		// Like the other entries, this is retrieved through GetConfig<UXConfig>() by its exact
		// type.
		PlatformConfigs.Add(new UXConfig()
		{
			VariableWinSpeed = true,
			DeluxeProgressives = true,
			LevelUpMusic = "LevelUp_uc"
		});
		PlatformConfigs.Add(new TalvirioConfig("https://talvirio.example", "slots-slots-slots", 30f, 4, 30, 16));
		PlatformConfigs.Add(new DailyBonusConfig()
		{
			StreakMultiplier = 50*Util.Thousand
		});
		PlatformConfigs.Add(new ResourceConfig { ResourceName = "Energy", PurchasePageName = "EnergyPage" });
		PlatformConfigs.Add(new MarqueeRewardsConfig { ShowAtLevel = 10, LinkReward = 100000 });

		StartingCredits = 200*Util.Thousand;
	}
	
	/// <summary>
	/// Gets the games configuration.
	/// </summary>
	/// <returns>The games configuration.</returns>
	public static ConfigType GetConfig<ConfigType>() where ConfigType : class
	{
		if(PlatformConfigs == null) return null;
		// Matches the exact runtime type only, so a subclass instance is never returned for its
		// base type. It returns null when no entry matches, and when several entries share a type,
		// the first one added wins.
		return PlatformConfigs.FirstOrDefault(config => config.GetType() == typeof(ConfigType)) as ConfigType;
	}
}
