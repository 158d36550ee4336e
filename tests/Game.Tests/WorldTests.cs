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
			Assert.Equal(battle.StolenWorkers, battle.LootWorkers);
			// The battle HUD counts up the skulls of the destruction goals met.
			BattleLootCounter loot = BattleModeUI.ActiveInstance.LootCounter;
			Assert.True(run.StepUntil(() => loot.DisplayLootSkulls > 0 && loot.skullsText.text == "+" + HumanReadable.StringOfInt(loot.DisplayLootSkulls)));
			Assert.Equal(gold - GameConfiguration.AttackCostGoldPerRing + battle.LootGold, GameState.PlayerState.Gold);
			Assert.Contains(run.ServerLog, line => line.Contains("ServerCmdIslandAttackSpawnUnit"));

			BattleResultScreen result = EngineHost.FindObjectsOfType<BattleResultScreen>().Single();
			Assert.Equal(battle.LootGold.ToString(), result.res1AmountText.text);
			Assert.Equal(battle.LootChicken.ToString(), result.res2AmountText.text);
			result.exitBtn.SimulateClick();
			Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.EXPLOREMODE
				&& run.ServerLog.Any(line => line.Contains("ServerCmdBattleGift"))));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void VisitingAPlayerFromTheLeaderboardShowsTheIslandWithoutAttack()
	{
		using (GameRun run = new GameRun())
		{
			run.CloseNews();
			IngameUi.ActiveInstance.leaderboardBtn.SimulateClick();
			Assert.True(run.StepUntil(() => LeaderboardScreen.ActiveInstance != null && LeaderboardScreen.Cards.Count > 0));
			LeaderboardCard card = LeaderboardScreen.Cards.Select(c => c.GetComponent<LeaderboardCard>())
				.First(c => c.entry.data.id != GameState.PlayerState.UserID);
			card.VisitButton.SimulateClick();
			PlayerDetailScreen detail = EngineHost.FindObjectsOfType<PlayerDetailScreen>().Single();
			detail.visitButton.SimulateClick();
			Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.VISITMODE));
			Assert.Equal(card.entry.data.id, GameState.OpponentState.UserID);
			Assert.NotEmpty(GameState.OpponentState.BuildingStates);
			Assert.All(GameState.OpponentState.BuildingStates, state => Assert.NotNull(state.BuildingObject));
			Assert.True(VisitModeUI.ActiveInstance.enabled);
		}
	}

	[Fact]
	public void TappingAConqueredIslandCollectsItsResources()
	{
		using (GameRun run = new GameRun())
		{
			IslandWorldMap island = Scout(run);
			Assert.True(Fight(run).WasBattleWon());
			EngineHost.FindObjectsOfType<BattleResultScreen>().Single().exitBtn.SimulateClick();
			Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.EXPLOREMODE && !ExploreModeUI.selectionBlocked));
			Assert.Equal(GameState.PlayerState.UserID, island.OwnerID);

			// The island produces on the server's clock for a while.
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			run.StepUntil(() => clock.Elapsed.TotalSeconds > 2 && island.ResourceAmount > 0);
			int gold = GameState.PlayerState.Gold;
			run.Tap(island.transform.position, 3, 2);
			Assert.True(run.StepUntil(() => GameState.PlayerState.Gold > gold));
			Assert.Equal(0, island.ResourceAmount);
		}
	}

	[Fact]
	public void ChangingTheEnemyOfAnIslandChargesGoldAndShowsANewOwnerFromOffTheMap()
	{
		using (GameRun run = new GameRun())
		{
			int gold = GameState.PlayerState.Gold;
			OpenWorldMap(run);
			IslandWorldMap island = WorldMap.ActiveInstance.Islands.Single(i => i.OwnerName == "Morgan Flint");
			ChangeEnemy(run, island);
			// Silas Grey is the one player of data/world.json who holds no island of the map.
			Assert.Equal("Silas Grey", island.OwnerName);
			Assert.Equal(gold - GameConfiguration.EnemyChangeGoldPerRing, GameState.PlayerState.Gold);
			Assert.Equal(WorldMap.ActiveInstance.Islands.Length, WorldMap.ActiveInstance.Islands.Select(i => i.OwnerID).Distinct().Count());
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void AttackWhileAwayIsPushedAtLoginAndShownInTheAttackLog()
	{
		using (GameRun run = new GameRun())
		{
			int gold = GameState.PlayerState.Gold;
			BattleManager battle = RaidFromAnotherDevice(run);
			int lootGold = battle.LootGold;
			int damage = Mathf.FloorToInt(battle.CalculateDestructionPercentage() * 100f);

			// Back on the first device the push tells of the attack once the news is closed.
			SwitchDevice(run, FirstDevice);
			run.CloseNews();
			Assert.True(run.StepUntil(() => !string.IsNullOrEmpty(BattleMessenger.ActiveInstance.EventText.text)));
			Assert.Equal(gold - lootGold, GameState.PlayerState.Gold);

			IngameUi.ActiveInstance.attackHistoryBtn.SimulateClick();
			Assert.True(run.StepUntil(() => EngineHost.FindObjectsOfType<BattleLogCard>().Length > 0));
			EngineHost.FindObjectsOfType<BattleLogCard>().Single().detailsButton.SimulateClick();
			BattleLogDetailScreen details = EngineHost.FindObjectsOfType<BattleLogDetailScreen>().Single();
			Assert.EndsWith(SecondName, details.enemyNameText.text);
			Assert.Equal(lootGold.ToString(), details.goldAmountText.text);
			Assert.StartsWith(damage + "% ", details.percentageText.text);
		}
	}

	[Fact]
	public void ReplayFromTheLogDestroysTheBuildingsOfTheBattleAtEachSpeedAndRepeats()
	{
		using (GameRun run = new GameRun())
		{
			RaidFromAnotherDevice(run);
			int[] destroyed = Destroyed;
			Assert.NotEmpty(destroyed);
			SwitchDevice(run, FirstDevice);
			run.CloseNews();
			IngameUi.ActiveInstance.attackHistoryBtn.SimulateClick();
			Assert.True(run.StepUntil(() => EngineHost.FindObjectsOfType<BattleLogCard>().Length > 0));
			EngineHost.FindObjectsOfType<BattleLogCard>().Single().detailsButton.SimulateClick();
			EngineHost.FindObjectsOfType<BattleLogDetailScreen>().Single().replayButton.SimulateClick();

			FastForwardBtn fastForward = IngameUi.ActiveInstance.FastForwardButton.GetComponent<FastForwardBtn>();
			// Each playback starts at the first speed; the repeat plays it again at the next one.
			for (int speed = 1; speed < fastForward.SpeedValues.Length; speed++)
			{
				Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.REPLAYMODE && fastForward.Button.gameObject.activeInHierarchy));
				for (int click = 0; click < speed; click++)
				{
					fastForward.Button.SimulateClick();
				}
				Assert.Equal(fastForward.SpeedValues[speed], Time.timeScale);
				Assert.True(run.StepUntil(() => fastForward.RepeatButton.gameObject.activeInHierarchy, 15));
				Assert.Equal(destroyed, DestroyedIDs());
				fastForward.RepeatButton.SimulateClick();
			}

			Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.REPLAYMODE && fastForward.Button.gameObject.activeInHierarchy));
			IngameUi.ActiveInstance.travelBtn.SimulateClick();
			Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.BUILDMODE));
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(EngineHost.Errors);
		}
	}

	private static string FirstDevice;
	private static string SecondName;
	/// <summary>The buildings the last battle destroyed, by instance id.</summary>
	private static int[] Destroyed;

	private static int[] DestroyedIDs()
	{
		return BattleManager.ActiveInstance.DestroyedBuildings.Select(state => state.InstanceID).OrderBy(id => id).ToArray();
	}

	/// <summary>
	/// The program restarts on another device, whose player changes the enemy of an island to the
	/// first player, scouts and attacks it.
	/// </summary>
	private static BattleManager RaidFromAnotherDevice(GameRun run)
	{
		FirstDevice = GameConfiguration.DeviceUID;
		int firstID = GameState.PlayerState.UserID;
		SwitchDevice(run, "second-device");
		SecondName = GameState.PlayerState.Name;
		OpenWorldMap(run);
		IslandWorldMap island = WorldMap.ActiveInstance.Islands.Single(i => i.OwnerName == "Morgan Flint");
		// The first player is one of the two who hold no island of the map.
		do
		{
			ChangeEnemy(run, island);
		}
		while (island.OwnerID != firstID);
		Scout(run, island);
		BattleManager battle = Fight(run, 3);
		EngineHost.FindObjectsOfType<BattleResultScreen>().Single().exitBtn.SimulateClick();
		Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.EXPLOREMODE));
		return battle;
	}

	/// <summary>
	/// Logs out and starts the program again as a player on the given device.
	/// </summary>
	private static void SwitchDevice(GameRun run, string device)
	{
		NetworkConnection.Disconnect();
		PlayerPrefs.SetString("DeviceUID", device);
		typeof(GameConfiguration).GetField("deviceUID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		Application.LoadLevel(Scenes.Loader);
		Assert.True(run.StepUntil(() => EngineHost.LoadedLevelName == Scenes.Loader));
		Assert.True(run.StepUntil(() => EngineHost.LoadedLevelName == LoginScreen.MainSceneName
			&& GameState.ActiveMode == GameState.BUILDMODE, 30));
	}

	/// <summary>Taps the island on the open map, confirms a new enemy and waits for the new owner.</summary>
	private static void ChangeEnemy(GameRun run, IslandWorldMap island)
	{
		int owner = island.OwnerID;
		run.Tap(island.transform.position, 3, 2);
		ContextBuildings context = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Assert.True(context.ButtonChangeEnemy.gameObject.activeSelf);
		context.ButtonChangeEnemy.SimulateClick();
		EngineHost.FindObjectsOfType<ConfirmScreen>().Single().confirmButton.SimulateClick();
		Assert.True(run.StepUntil(() => island.OwnerID != owner));
	}

	/// <summary>Opens the map, taps the first enemy island in reach and clicks scout.</summary>
	private static IslandWorldMap Scout(GameRun run)
	{
		OpenWorldMap(run);
		IslandWorldMap island = WorldMap.ActiveInstance.Islands.First(i => i.Template.Ring == 1 && i.OwnerID > 0);
		Scout(run, island);
		return island;
	}

	/// <summary>Taps the island on the map and clicks scout.</summary>
	private static void Scout(GameRun run, IslandWorldMap island)
	{
		run.Tap(island.transform.position, 3, 2);
		ContextBuildings context = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Assert.True(context.ButtonScout.gameObject.activeSelf);
		context.ButtonScout.SimulateClick();
		Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.SCOUTMODE));
	}

	/// <summary>
	/// Clicks attack, picks each unit card in turn and drops its units beside the island, then lets
	/// the battle run until the result screen shows; after the given number of buildings destroyed
	/// and a tower's shot the player leaves the battle with the travel button.
	/// </summary>
	private static BattleManager Fight(GameRun run, int leaveAfter = int.MaxValue)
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
				run.Tap(center + new Vector3(-22f, 0f, -10f + i++), 3, 2);
			}
		}
		BattleManager battle = BattleManager.ActiveInstance;
		// The player leaves only once a tower has shot at the troops (only towers shoot bullets).
		bool towerFired = false;
		Assert.True(run.StepUntil(() => (towerFired |= EngineHost.FindObjectsOfType<Bullet>().Length > 0)
			&& battle.DestroyedBuildings.Count >= leaveAfter || BattleModeUI.ActiveInstance.HasBattleEnded(), 15));
		Assert.True(towerFired);
		if (!BattleModeUI.ActiveInstance.HasBattleEnded())
		{
			IngameUi.ActiveInstance.travelBtn.SimulateClick();
			EngineHost.FindObjectsOfType<ConfirmScreen>().Single().confirmButton.SimulateClick();
		}
		// The result clears the battle's lists.
		Destroyed = DestroyedIDs();
		Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.LOOTMODE, 15));
		return BattleManager.ActiveInstance;
	}

	/// <summary>Clicks the travel button in build mode and waits for the overview.</summary>
	private static void OpenWorldMap(GameRun run)
	{
		run.CloseNews();
		IngameUi.ActiveInstance.travelBtn.SimulateClick();
		Assert.True(run.StepUntil(() => GameState.ActiveMode == GameState.EXPLOREMODE && !ExploreModeUI.selectionBlocked));
	}


}
