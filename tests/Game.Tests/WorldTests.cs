using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The world map, scouting, battle and replay jobs, run from the start against the server stand-in
/// as a user runs them: the travel button, taps on the map and the island, the battle menu.
/// </summary>
public class WorldTests
{
	[Fact]
	public void TravelButtonOpensTheWorldMapWithTheIslandsOfTheOverview()
	{
		using (GameRun run = new GameRun())
		{
			OpenWorldMap(run);
			IslandWorldMap[] islands = WorldMap.ActiveInstance.Islands;
			Assert.NotEmpty(islands);
			Assert.All(islands, island => Assert.True(island.OwnerID > 0));
			Assert.Contains(islands, island => island.OwnerName == "Morgan Flint");
		}
	}

	[Fact]
	public void ScoutingAnEnemyIslandShowsItsBuildingsAndTheLoot()
	{
		using (GameRun run = new GameRun())
		{
			IslandWorldMap island = Scout(run);
			Assert.Equal(island.OwnerID, GameState.OpponentState.UserID);
			Assert.NotEmpty(GameState.OpponentState.BuildingStates);
			Assert.All(GameState.OpponentState.BuildingStates, state => Assert.NotNull(state.BuildingObject));
			Assert.True(BattleManager.ActiveInstance.BattleMaxGold + BattleManager.ActiveInstance.BattleMaxChicken > 0);
		}
	}

	[Fact]
	public void AttackDropsTroopsFightsAndReportsTheResult()
	{
		using (GameRun run = new GameRun())
		{
			Scout(run);
			int gold = GameState.PlayerState.Gold;
			BattleManager battle = Fight(run);
			// Everything destroyed: the loot BattleManager counted is what the server granted.
			Assert.Equal(1f, battle.CalculateDestructionPercentage());
			Assert.True(battle.WasBattleWon());
			Assert.True(battle.BattleGold > 0);
			Assert.Equal(battle.BattleGold, battle.LootGold);
			Assert.Equal(battle.BattleChicken, battle.LootChicken);
			Assert.Equal(gold - GameConfiguration.AttackCostGoldPerRing + battle.LootGold, GameState.PlayerState.Gold);
			Assert.Contains(run.ServerLog, line => line.Contains("ServerCmdIslandAttackSpawnUnit"));

			BattleResultScreen result = EngineHost.FindObjectsOfType<BattleResultScreen>().Single();
			Assert.Equal(battle.LootGold.ToString(), result.res1AmountText.text);
			Assert.Equal(battle.LootChicken.ToString(), result.res2AmountText.text);
			result.exitBtn.SimulateClick();
			Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.EXPLOREMODE
				&& run.ServerLog.Any(line => line.Contains("ServerCmdBattleGift"))));
		}
	}

	/// <summary>Opens the map, taps the first enemy island in reach and clicks scout.</summary>
	private static IslandWorldMap Scout(GameRun run)
	{
		OpenWorldMap(run);
		IslandWorldMap island = WorldMap.ActiveInstance.Islands.First(i => i.Template.Ring == 1 && i.OwnerID > 0);
		Tap(run, island.transform.position);
		ContextBuildings context = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Assert.True(context.ButtonScout.gameObject.activeSelf);
		context.ButtonScout.SimulateClick();
		Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.SCOUTMODE));
		return island;
	}

	/// <summary>
	/// Clicks attack, picks each unit card in turn and drops its units beside the island, then lets
	/// the battle run until the result screen shows.
	/// </summary>
	private static BattleManager Fight(GameRun run)
	{
		IngameUi.ActiveInstance.startBattleModeBtn.SimulateClick();
		Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.BATTLEMODE));
		Vector3 center = GameState.OpponentState.HomeBaseState.BuildingObject.transform.position;
		int i = 0;
		foreach (BattleCard card in BattleMenu.ActiveInstance.Cards.ToArray())
		{
			card.ClickTarget.SimulateClick();
			run.Step();
			while (BattleManager.ActiveInstance.GetOffensiveAgentCount(card.TypeID) > 0 && i < 20)
			{
				Tap(run, center + new Vector3(-22f, 0f, -10f + i++));
			}
		}
		Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.LOOTMODE, 15));
		return BattleManager.ActiveInstance;
	}

	/// <summary>Clicks the travel button in build mode and waits for the overview.</summary>
	private static void OpenWorldMap(GameRun run)
	{
		CloseNews(run);
		IngameUi.ActiveInstance.travelBtn.SimulateClick();
		Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.EXPLOREMODE && !ExploreModeUI.selectionBlocked));
	}

	/// <summary>Closes the day's news the start shows, as a user does first.</summary>
	private static void CloseNews(GameRun run)
	{
		foreach (NewsScreen news in EngineHost.FindObjectsOfType<NewsScreen>())
		{
			news.CloseButton.SimulateClick();
		}
		run.Step();
	}

	/// <summary>Presses the pointer over a point of the world for a few frames and releases it.</summary>
	private static void Tap(GameRun run, Vector3 world)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(world);
		Input.PressButton("Left Click");
		run.Step(3);
		Input.ReleaseButton("Left Click");
		run.Step(2);
	}
}
