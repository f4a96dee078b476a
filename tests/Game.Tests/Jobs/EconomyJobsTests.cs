using System.Linq;
using Assets.Payments;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	// The economy's jobs (45-51) from the start, as example/Host runs them.
	[Collection("Engine")]
	public class EconomyJobsTests
	{
		static T Active<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
		}

		static bool Shown(string name)
		{
			return UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Any(i => i.gameObject.name == name && i.gameObject.activeInHierarchy);
		}

		// A new player in the lobby, past the daily bonus and the game event, opens the store from the credit button.
		static VIPPurchaseDialog OpenStore()
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => Shown("CollectButton"), 60f));
			Program.Click("CollectButton");
			Assert.True(GameRun.RunUntil(() => Shown("EventCloseButton"), 20f));
			while (GameRun.RunUntil(() => Shown("EventCloseButton"), 5f))
			{
				GameRun.RunUntil(() => false, 1f);
				Program.Click("EventCloseButton");
			}
			Program.Click("BuyButton");
			Assert.True(GameRun.RunUntil(() => Active<VIPPurchaseDialog>() != null, 5f));
			return Active<VIPPurchaseDialog>();
		}

		[Fact]
		public void StoreShowsThePackagesAndAnUnpaidPurchaseLeavesTheCreditsWithItsFailureMessage()
		{
			VIPPurchaseDialog store = OpenStore();
			Assert.Equal("BRONZE VIP", store.LevelNameText.text);
			Assert.Equal("$4", store.PackageRows[5].ButtonDollarText.text);
			double credits = UserManager.Instance.User.Credits;
			Program.Click("Buy6");
			Assert.True(GameRun.RunUntil(() => Shown("MessageCloseButton"), 5f));
			PurchaseExecutor executor = Active<PurchaseExecutor>();
			Assert.Equal("PURCHASE FAILED", executor.MessageDialog.Title.text);
			Assert.Equal(credits, UserManager.Instance.User.Credits);
			Assert.Equal("credits_499", PlatformConstants.PurchaseManager.LastCancelledPackage.Name);
			Program.Click("MessageCloseButton");
			Assert.True(GameRun.RunUntil(() => Active<PurchaseExecutor>() == null, 3f));
		}

		[Fact]
		public void PaidPurchaseIsCreditedAndCelebrated()
		{
			VIPPurchaseDialog store = OpenStore();
			double credits = UserManager.Instance.User.Credits;
			double granted = store.PackageRows[5].Credits;
			IAP.AllowNextPurchase = true;
			Program.Click("Buy6");
			Assert.True(GameRun.RunUntil(() => Shown("CelebrationCloseButton"), 5f));
			Assert.Equal(credits + granted, UserManager.Instance.User.Credits);
			Assert.Equal(string.Format("{0:n0}", granted), Active<PurchaseCelebrationDialog>().CreditsText.text);
			Assert.Equal(499, UserManager.Instance.User.GetResource("LastPurchase").Count);
		}

		[Fact]
		public void PaidPurchaseGrantsVIPPointsThatRaiseTheTier()
		{
			OpenStore();
			IAP.AllowNextPurchase = true;
			Program.Click("Buy6");
			Assert.True(GameRun.RunUntil(() => Shown("CelebrationCloseButton"), 5f));
			Assert.Equal(500, VIPUserEx.GetVIPPoints(UserManager.Instance.User));
			Assert.Equal(1, VIPUserEx.CalculateVIPTier(UserManager.Instance.User));
			Assert.Equal("Silver", PlatformConstants.GetConfig<VIPConfig>().Tiers[1].Name);
		}
	}
}
