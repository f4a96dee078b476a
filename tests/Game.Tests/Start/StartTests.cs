/*
 * Starts the game as a new player and checks that loading fills its progress bar and opens the
 * lobby.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests.Start
{
	[Collection("Engine")]
	public class StartTests
	{
		[Fact]
		public void TheLoadingScreenRunsItsPipelineAndOpensTheLobby()
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<LobbyOrthoLogic>() != null));
			Assert.Equal(1f, Object.FindObjectOfType<PreLobbyLogic>().ProgressBar.Value);
		}
	}
}
