using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The start, from the loader scene to build mode against the server stand-in, and the return to
/// the loader when the connection is lost.
/// </summary>
public class StartTests
{
	[Fact]
	public void LoaderLogsInAndBuildsTheIsland()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			Assert.Equal(LoginScreen.MainSceneName, EngineHost.LoadedLevelName);
			Assert.NotEmpty(player.BuildingStates);
			Assert.All(player.BuildingStates, state => Assert.NotNull(state.BuildingObject));
			Assert.NotNull(player.HomeBaseState);
			Assert.True(player.Gold > 0);

			IngameUi hud = IngameUi.ActiveInstance;
			Assert.Equal(player.Name, hud.nameText.text);
			Assert.Equal(player.Jewels.ToString(), hud.gemsText.text);
			Assert.Equal(HumanReadable.StringOfInt(player.Gold), hud.coinsText.text);
			Assert.Equal(HumanReadable.StringOfInt(player.Chicken), hud.chickenText.text);
			// The level the HUD shows follows the experience points, as the replies add them:
			// ExperienceToLevelScale 100 needs 100 points for level 2 and 400 for level 3.
			Assert.Equal("1", hud.levelText.text);
			player.ExperiencePoints = 399;
			Assert.Equal("2", hud.levelText.text);
			player.ExperiencePoints = 400;
			Assert.Equal("3", hud.levelText.text);
		}
	}

	[Fact]
	public void LostConnectionReturnsToTheLoaderAndReusesTheCachedData()
	{
		using (GameRun run = new GameRun())
		{
			run.StopServer();
			run.StartServer();
			// No word from the server for longer than the timeout: the connection counts as lost.
			for (int i = 0; i < 100 && !NetworkConnection.IsLost(); i++)
			{
				EngineHost.Step(1f);
			}
			Assert.True(NetworkConnection.IsLost());
			Assert.True(run.StepUntil(() => EngineHost.LoadedLevelName == Scenes.Loader, 10));
			Assert.True(run.StepUntil(() => EngineHost.LoadedLevelName == LoginScreen.MainSceneName
				&& GameState.ActiveMode == GameState.BUILDMODE, 30));
			Assert.NotEmpty(GameState.PlayerState.BuildingStates);
			Assert.DoesNotContain(run.ServerLog, line => line.Contains("HTTP GET"));
		}
	}
}
