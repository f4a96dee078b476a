using System;
using Game.Tests.Start;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests.Jobs
{
	[Collection("Engine")]
	public class BonusJobsTests
	{
		private readonly ITestOutputHelper m_out;

		public BonusJobsTests(ITestOutputHelper output)
		{
			m_out = output;
		}

		[Fact]
		public void Explore()
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>() != null));
			GameRun.RunUntil(() => false, 3f);
			LoadTarget target = UnityEngine.Object.FindObjectOfType<LoadTarget>();
			target.MachineName = "PickAWheel";
			target.LoadType = "Local";
			Util.LoadSlotLevel("PickAWheel");
			bool loaded = GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<SimpleMachineRoot>() != null && UnityEngine.Object.FindObjectOfType<SimpleMachineRoot>().Logic != null, 20f);
			GameRun.RunUntil(() => false, 3f);
			m_out.WriteLine("loaded " + loaded);
			SimpleMachineRoot root = UnityEngine.Object.FindObjectOfType<SimpleMachineRoot>();
			m_out.WriteLine("credits " + UserManager.Instance.User.Credits);
			m_out.WriteLine(string.Join(",", Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<tk2dUIItem>(), i => i.name)));
			for (int i = 0; i < 3; i++)
			{
				Program.Click("SpinButton");
				GameRun.RunUntil(() => false, 6f);
				m_out.WriteLine("machine " + root.Logic.CurrentMachine + " credits " + UserManager.Instance.User.Credits + " pickn " + UserManager.Instance.User.GetResource("PickN").Count + " wheel " + UserManager.Instance.User.GetResource("MegaWheel").Count);
			}
			m_out.WriteLine(Program.Screen());
		}
	}
}
