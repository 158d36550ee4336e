using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The village jobs of build mode, each run from the start against the server stand-in as a user
/// runs it: the HUD, the shop, the context menu and the windows clicked, the pointer pressed and
/// released on the island, frames stepped until the server's reply has been handled.
/// </summary>
public class VillageTests
{
	/// <summary>
	/// Button name handed to Input.PressButton and Input.ReleaseButton for the press-drag-release
	/// in MoveABuildingToAFreeCell.
	/// </summary>
	private const string LeftClick = "Left Click";
	/// <summary>
	/// Offset on the ground plane with y at 0, so the height of a point is unchanged. OnBuilding
	/// adds it to a building's position, and the move test adds it to the target cell's centre.
	/// </summary>
	private static readonly Vector3 OffCentre = new Vector3(0.75f, 0f, 0.75f);

	// The start island of data/world.json: building types and the free cell used for new buildings.
	private const int GoldMineType = 2;
	private const int ChickenRoasterType = 3;
	/// <summary>
	/// Upgraded only in the finish-now test, as the third job requested while every builder is
	/// busy.
	/// </summary>
	private const int GoldVaultType = 4;
	private const int ArcherTowerType = 7;
	/// <summary>
	/// The obstacle removed in RemoveAnObstacle, where clearing it costs gold and returns jewels.
	/// </summary>
	private const int PalmTreeType = 23;
	/// <summary>
	/// Cell indices are row-major, z * CellCountX + x; for a hypothetical CellCountX of 40 this
	/// cell would be 30 * 40 + 2 = 1202.
	/// </summary>
	private const int FreeCellX = 2;
	private const int FreeCellZ = 30;

	[Fact]
	public void ShopPlacesABuildingThatCompletes()
	{
		using (GameRun run = Start())
		{
			UserState player = GameState.PlayerState;
			int chicken = player.Chicken;
			int xp = player.ExperiencePoints;
			int busy = player.BusyBuilderCount;
			int count = player.BuildingStates.Count;

			// PlaceFromShop returns the new state before the server answers; its InstanceID
			// becomes positive only once the reply to ServerCmdBuildingBuy has been handled.
			BuildingState mine = run.PlaceFromShop(GoldMineType, FreeCellX, FreeCellZ);
			Assert.True(run.StepUntil(() => mine.InstanceID > 0));
			Assert.Contains(run.ServerLog, line => line.Contains("<- ServerCmdBuildingBuy"));
			Assert.Equal(count + 1, player.BuildingStates.Count);
			Assert.Equal(FreeCellZ * (int)Grid.ActiveInstance.CellCountX + FreeCellX, mine.CellIndex);
			// Status 1 marks a construction in progress; the upgrade test sees 2 while upgrading,
			// and 0 means idle.
			Assert.Equal(1, mine.Status);
			Assert.Equal(busy + 1, player.BusyBuilderCount);
			Assert.NotNull(BuildingActivityTimer.GetBuildingConstructionTimer(mine));
			// A new building is paid for in chicken at its template's BuildCost, and the HUD shows
			// the new total through HumanReadable.
			Assert.Equal(chicken - mine.Template.BuildCost, player.Chicken);
			Assert.Equal(HumanReadable.StringOfInt(player.Chicken), IngameUi.ActiveInstance.chickenText.text);

			// The construction's time runs out: Done, the completion push with its experience.
			Assert.True(run.StepUntil(() => mine.Status == 0 && player.ExperiencePoints > xp, 20));
			// Localized string 100 is a template; its three placeholders are filled with the
			// template's name, its level and the experience gained since the snapshot.
			string done = LocalizationDB.GetStringForID(100).Replace("[BUILDING]", mine.Template.Name)
				.Replace("[LEVEL]", mine.Template.Level.ToString()).Replace("[XP]", (player.ExperiencePoints - xp).ToString());
			Assert.True(GameRun.Shown(done));
			Assert.Equal(busy, player.BusyBuilderCount);
			Assert.Null(BuildingActivityTimer.GetBuildingConstructionTimer(mine));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void ShopSellsATypeThatNoBuildingUnlocks()
	{
		// The server's data without the gold mine's unlocking building: it is bought at once.
		string data = Directory.CreateTempSubdirectory().FullName;
		// Copies the whole data directory so that only the copy's statics.json is edited and the
		// repository's data stays untouched.
		foreach (string file in Directory.GetFiles(Path.Combine(GameRun.Root(), "data")))
		{
			File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
		}
		string statics = Path.Combine(data, "statics.json");
		// Deletes the single link record with id 1 as literal text. If the text does not match
		// exactly, the file is written back unchanged and the check on UnlockedByID below fails.
		File.WriteAllText(statics, File.ReadAllText(statics)
			.Replace("{\"id\": 1, \"parent_building_id_ref\": 11, \"child_building_id_ref\": 21},", ""));
		using (GameRun run = new GameRun("--data", data))
		{
			// Start takes no arguments, so this run closes the news itself.
			run.CloseNews();
			BuildingState mine = run.PlaceFromShop(GoldMineType, FreeCellX, FreeCellZ);
			Assert.Equal(0, TemplateDB.GetBuildingTemplateByType(GoldMineType, 1).UnlockedByID);
			Assert.True(run.StepUntil(() => mine.InstanceID > 0));
			Assert.Empty(EngineHost.Errors);
		}
		// Reached only when the using block completes without an exception.
		Directory.Delete(data, true);
	}

	[Fact]
	public void PlacingOnATakenCellIsRefused()
	{
		using (GameRun run = Start())
		{
			UserState player = GameState.PlayerState;
			int busy = player.BusyBuilderCount;
			int count = player.BuildingStates.Count;
			BuildingState tower = Building(ArcherTowerType);

			run.Click(IngameUi.ActiveInstance.shopBtn);
			run.Click(Card(GoldMineType).buyBtn);
			// Right after buy the selection is the building being raised, and a builder already
			// counts as busy before any placement.
			BuildingState raised = BuildModeUI.ActiveInstance.Selection;
			Assert.Equal(busy + 1, player.BusyBuilderCount);
			// The tap releases the pointer over the tower's cell, which is occupied.
			run.Tap(OnBuilding(tower));
			run.Step(5);

			// Released over the tower: the raise is cancelled, the building gone, the builder free.
			Assert.Null(BuildModeUI.ActiveInstance.Selection);
			// UnityEngine.Object converts to false once it has been destroyed, so this checks that
			// the raised building's object is gone.
			Assert.False(raised.BuildingObject);
			Assert.Equal(busy, player.BusyBuilderCount);
			Assert.Equal(count, player.BuildingStates.Count);
			Assert.DoesNotContain(run.ServerLog, line => line.Contains("<- ServerCmdBuildingBuy"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void MoveABuildingToAFreeCell()
	{
		using (GameRun run = Start())
		{
			BuildingState tower = Building(ArcherTowerType);
			Select(run, tower);

			// Pressed on the selected building, dragged to the free cell, released there.
			Input.mousePosition = Camera.main.WorldToScreenPoint(OnBuilding(tower));
			// Press, move and release are split over separate steps so that each phase of the drag
			// is seen in its own frames.
			Input.PressButton(LeftClick);
			run.Step(2);
			// The same OffCentre used for the press point, so the drag moves the building by
			// exactly the distance from its position to the free cell's centre.
			Input.mousePosition = Camera.main.WorldToScreenPoint(GameRun.CellCentre(FreeCellX, FreeCellZ, tower.Template.Size) + OffCentre);
			run.Step(2);
			Input.ReleaseButton(LeftClick);
			run.Step();

			int cell = FreeCellZ * (int)Grid.ActiveInstance.CellCountX + FreeCellX;
			// CellIndex changes only after the server accepts the move; the grid's own lookup must
			// agree.
			Assert.True(run.StepUntil(() => tower.CellIndex == cell));
			Assert.Equal(cell, Grid.ActiveInstance.GetCellID(tower));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void UpgradeWithResourcesAndInstantlyWithJewels()
	{
		using (GameRun run = Start())
		{
			UserState player = GameState.PlayerState;

			// With resources: the regular button, the builder busy and the timer running.
			BuildingState mine = Building(GoldMineType);
			int chicken = player.Chicken;
			int busy = player.BusyBuilderCount;
			UpgradeBuildingScreen screen = OpenUpgrade(run, mine);
			BuildingTemplate next = TemplateDB.GetNextLevelBuildingTemplate(mine.Template);
			// The window formats the next level's cost with HumanReadable, as the HUD does.
			Assert.Equal(HumanReadable.StringOfInt(next.BuildCost), screen.regularCurrencyAmount.text);
			run.Click(screen.regularBtn);
			Assert.True(run.StepUntil(() => BuildingActivityTimer.GetBuildingConstructionTimer(mine) != null));
			Assert.Equal(2, mine.Status);
			Assert.Equal(busy + 1, player.BusyBuilderCount);
			Assert.Equal(chicken - next.BuildCost, player.Chicken);

			// Instantly with jewels: the price the window shows is the one the server charges.
			BuildingState roaster = Building(ChickenRoasterType);
			int jewels = player.Jewels;
			next = TemplateDB.GetNextLevelBuildingTemplate(roaster.Template);
			screen = OpenUpgrade(run, roaster);
			// The instant price is read from the window, so the test holds whatever pricing rule
			// produced it.
			int price = int.Parse(screen.forceCurrencyAmount.text);
			run.Click(screen.instantBtn);
			ForceConfirmScreen confirm = Window<ForceConfirmScreen>();
			Assert.Equal(price.ToString(), confirm.costText.text);
			run.Click(confirm.confirmBtn);
			Assert.True(run.StepUntil(() => roaster.Template.ID == next.ID && roaster.Status == 0));
			// The next level's building stands in the old one's place.
			Assert.StartsWith(next.Name + " Level " + next.Level + " ", roaster.BuildingObject.name);
			Assert.Equal(jewels - price, player.Jewels);
			Assert.Equal(player.Jewels.ToString(), IngameUi.ActiveInstance.gemsText.text);
			// The instant upgrade takes no builder; the one busy builder is still the gold mine's.
			Assert.Equal(busy + 1, player.BusyBuilderCount);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void FinishAConstructionAndAnUpgradeNowWithJewels()
	{
		using (GameRun run = Start())
		{
			UserState player = GameState.PlayerState;
			BuildingState mine = Building(GoldMineType);
			BuildingTemplate mineNext = TemplateDB.GetNextLevelBuildingTemplate(mine.Template);
			run.Click(OpenUpgrade(run, mine).regularBtn);
			BuildingState built = run.PlaceFromShop(ChickenRoasterType, FreeCellX, FreeCellZ);
			Assert.True(run.StepUntil(() => BuildingActivityTimer.GetBuildingConstructionTimer(mine) != null
				&& BuildingActivityTimer.GetBuildingConstructionTimer(built) != null));
			// The mine's upgrade and the new roaster together occupy every builder.
			Assert.Equal(player.BuilderCapacity, player.BusyBuilderCount);
			// Expected template id per building once it finishes: the mine moves to its next
			// level, while a new construction keeps its own template.
			Dictionary<BuildingState, int> finished = new Dictionary<BuildingState, int>();
			finished[mine] = mineNext.ID;
			finished[built] = built.Template.ID;

			// Every builder busy: a third upgrade offers to finish the shortest activity now.
			int jewels = player.Jewels;
			run.Click(OpenUpgrade(run, Building(GoldVaultType)).regularBtn);
			ForceConfirmScreen force = Window<ForceConfirmScreen>();
			// Read before confirming, because the shortest timer is the one the confirmation
			// finishes; it can be either building.
			BuildingState first = BuildingActivityTimer.GetShortestActiveConstructionTimer().Building;
			int price = int.Parse(force.costText.text);
			run.Click(force.confirmBtn);
			Assert.True(run.StepUntil(() => first.Template.ID == finished[first] && first.Status == 0));
			Assert.Equal(jewels - price, player.Jewels);
			Assert.Equal(player.BuilderCapacity - 1, player.BusyBuilderCount);
			// The vault's upgrade is not started by finishing another job.
			Assert.Equal(0, Building(GoldVaultType).Status);

			// The other from its context menu, at the price the menu shows.
			BuildingState second = first == mine ? built : mine;
			jewels = player.Jewels;
			Select(run, second);
			price = int.Parse(Context().ForceFinishCost.text);
			run.Click(Context().ButtonForceFinish);
			Assert.True(run.StepUntil(() => second.Template.ID == finished[second] && second.Status == 0));
			Assert.Equal(jewels - price, player.Jewels);
			Assert.Equal(player.Jewels.ToString(), IngameUi.ActiveInstance.gemsText.text);
			// Both jobs are done, so no builder is left busy.
			Assert.Equal(0, player.BusyBuilderCount);
			Assert.Null(BuildingActivityTimer.GetBuildingConstructionTimer(second));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void CancelAConstructionAndAnUpgrade()
	{
		using (GameRun run = Start())
		{
			UserState player = GameState.PlayerState;
			int count = player.BuildingStates.Count;
			int busy = player.BusyBuilderCount;
			BuildingState mine = run.PlaceFromShop(GoldMineType, FreeCellX, FreeCellZ);
			Assert.True(run.StepUntil(() => mine.InstanceID > 0));
			int chicken = player.Chicken;

			Select(run, mine);
			run.Click(Context().ButtonCancelUpgrade);
			AbortConfirmScreen abort = Window<AbortConfirmScreen>();
			// Integer division, so an odd cost rounds down: a BuildCost of 75 refunds 37.
			int refund = mine.Template.BuildCost / 2;
			Assert.Equal(refund + " " + Currencies.GetLocalization(GameResource.Chicken), abort.amountTextMesh.text);
			run.Click(abort.confirmButton);

			// The cancelled building is removed from the state list, bringing the count back to
			// its value before the purchase.
			Assert.True(run.StepUntil(() => player.BuildingStates.Count == count));
			Assert.Equal(chicken + refund, player.Chicken);
			Assert.Equal(HumanReadable.StringOfInt(player.Chicken), IngameUi.ActiveInstance.chickenText.text);
			Assert.Equal(busy, player.BusyBuilderCount);
			// One more frame before the object check, since the object's removal is checked a
			// frame after the state's.
			run.Step();
			Assert.False(mine.BuildingObject);

			// A cancelled upgrade: half the next level's cost back, the building idle at its level.
			BuildingState roaster = Building(ChickenRoasterType);
			BuildingTemplate template = roaster.Template;
			run.Click(OpenUpgrade(run, roaster).regularBtn);
			Assert.True(run.StepUntil(() => BuildingActivityTimer.GetBuildingConstructionTimer(roaster) != null));
			int gold = player.Gold;
			Select(run, roaster);
			run.Click(Context().ButtonCancelUpgrade);
			run.Click(Window<AbortConfirmScreen>().confirmButton);
			Assert.True(run.StepUntil(() => roaster.Status == 0));
			// The refund for a cancelled upgrade is half the next level's cost, added to gold
			// here.
			Assert.Equal(gold + TemplateDB.GetNextLevelBuildingTemplate(template).BuildCost / 2, player.Gold);
			// The very template instance from before the upgrade, so the level did not change.
			Assert.Same(template, roaster.Template);
			Assert.Equal(busy, player.BusyBuilderCount);
			Assert.Null(BuildingActivityTimer.GetBuildingConstructionTimer(roaster));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void CollectWhatAGeneratorProduced()
	{
		using (GameRun run = Start())
		{
			UserState player = GameState.PlayerState;
			BuildingState mine = Building(GoldMineType);
			// Precondition: the mine must hold produce at the start, or the tap would have nothing
			// to collect.
			Assert.True(mine.ResourceAmount > 0);
			int gold = player.Gold;

			// A plain tap on a generator collects; no selection or menu is involved.
			run.Tap(OnBuilding(mine));
			Assert.True(run.StepUntil(() => player.Gold > gold));
			Assert.Equal(HumanReadable.StringOfInt(player.Gold), IngameUi.ActiveInstance.coinsText.text);
			// After collection, the player's gold agrees with the storage the buildings' state
			// computes.
			Assert.Equal(player.Gold, player.ComputeResourceStorageAmount(GameResource.Gold));
			Assert.Equal(0, mine.ResourceAmount);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void RemoveAnObstacle()
	{
		using (GameRun run = Start())
		{
			UserState player = GameState.PlayerState;
			BuildingState palm = Building(PalmTreeType);
			int gold = player.Gold;
			int jewels = player.Jewels;

			Select(run, palm);
			run.Click(Context().ButtonObstacle);
			InfoScreenEnv window = Window<InfoScreenEnv>();
			Assert.Equal(palm.Template.Name, window.titleText.text);
			// This window shows the cost through ToString, not through HumanReadable.
			Assert.Equal(palm.Template.BuildCost.ToString(), window.amountText.text);
			run.Click(window.confirmButton);

			Assert.True(run.StepUntil(() => !player.BuildingStates.Contains(palm)));
			Assert.Equal(gold - palm.Template.BuildCost, player.Gold);
			// Removing this obstacle returns jewels equal to its template's ResourceCapacity.
			Assert.Equal(jewels + palm.Template.ResourceCapacity, player.Jewels);
			// The object may outlive its state; up to five steps are allowed for it to disappear.
			Assert.True(run.StepUntil(() => !palm.BuildingObject, 5));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void HireWorkersForAGenerator()
	{
		using (GameRun run = Start())
		{
			UserState player = GameState.PlayerState;
			BuildingState roaster = Building(ChickenRoasterType);
			int workers = roaster.Workers;
			int gold = player.Gold;
			AgentTemplate worker = TemplateDB.GetAgentTemplateByID(SpecialIDsTable.ActiveInstance.WorkerTemplateID);

			Select(run, roaster);
			run.Click(Context().ButtonHireWorker);
			WindowHireWorker window = Window<WindowHireWorker>();
			// Free worker slots; the multi button hires them all at once.
			int missing = roaster.Template.Slots - workers;
			Assert.Equal(workers + "/" + roaster.Template.Slots + " " + LocalizationDB.GetStringForID(60), window.fillstateText.text);
			// The price is training cost times free slots: with two slots free and a cost of 100,
			// the text reads 200.
			Assert.Equal((worker.TrainingCost * missing).ToString(), window.multibuttonAmountText.text);
			run.Click(window.addMultiBtn);

			Assert.True(run.StepUntil(() => roaster.Workers == roaster.Template.Slots));
			Assert.Equal(gold - worker.TrainingCost * missing, player.Gold);
			run.Step();
			// Each hired worker appears as one WorkerMover under the building's object.
			Assert.Equal(roaster.Workers, roaster.BuildingObject.GetComponentsInChildren<WorkerMover>().Length);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void BuyMissingResourcesAndTheRefusalWhenJewelsAreTooFew()
	{
		using (GameRun run = Start())
		{
			UserState player = GameState.PlayerState;
			BuildingState hut = player.HomeBaseState;
			BuildingTemplate next = TemplateDB.GetNextLevelBuildingTemplate(hut.Template);
			// Precondition of the data: the hut's next level costs more gold than the player has.
			int shortfall = next.BuildCost - player.Gold;
			Assert.True(shortfall > 0);
			int jewels = player.Jewels;

			// The price the player can't pay: no upgrade is sent, the missing gold is offered.
			run.Click(OpenUpgrade(run, hut).regularBtn);
			BuyResourceScreen buy = Window<BuyResourceScreen>();
			Assert.Equal(HumanReadable.StringOfInt(shortfall) + " " + Currencies.GetLocalization(GameResource.Gold), buy.resAmountText.text);
			// The missing resources are offered before any upgrade request is sent.
			Assert.DoesNotContain(run.ServerLog, line => line.Contains("<- ServerCmdBuildingUpgrade"));
			int price = int.Parse(buy.costText.text);
			run.Click(buy.buyResBtn);
			// From the threshold on, the spend is confirmed first.
			run.Click(Window<ConfirmScreen>().confirmButton);
			// Exactly the shortfall is bought, leaving gold equal to the next level's cost.
			Assert.True(run.StepUntil(() => player.Gold == next.BuildCost));
			Assert.Equal(jewels - price, player.Jewels);
			Assert.Equal(player.Jewels.ToString(), IngameUi.ActiveInstance.gemsText.text);
			// Buying the gold does not start the upgrade.
			Assert.Equal(0, hut.Status);

			// Instantly, the upgrade costs more jewels than are left: the jump to the jewel shop.
			// The upgrade window stayed open.
			UpgradeBuildingScreen upgrade = Window<UpgradeBuildingScreen>();
			// Precondition: the instant price exceeds the jewels left after the purchase.
			Assert.True(int.Parse(upgrade.forceCurrencyAmount.text) > player.Jewels);
			run.Click(upgrade.instantBtn);
			run.Click(Window<ForceConfirmScreen>().confirmBtn);
			ConfirmScreen lack = Window<ConfirmScreen>();
			Assert.Equal(LocalizationDB.GetStringForID(199), lack.descTextMesh.text);
			run.Click(lack.confirmButton);
			// Confirming the lack of jewels opens the shop window, checked by its active state and
			// its private tab field.
			ShopUi shop = IngameUi.ActiveInstance.shopWindowLayout.GetComponent<ShopUi>();
			Assert.True(shop.gameObject.activeSelf);
			Assert.Equal(4, GameRun.Private<int>(shop, "shopTabId"));
			Assert.DoesNotContain(run.ServerLog, line => line.Contains("<- ServerCmdBuildingUpgrade"));
			// No jewels were spent beyond the resource purchase.
			Assert.Equal(jewels - price, player.Jewels);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void TheInfoScreenOfABuilding()
	{
		using (GameRun run = Start())
		{
			BuildingState tower = Building(ArcherTowerType);
			Select(run, tower);
			run.Click(Context().ButtonInfo);
			InfoScreen info = Window<InfoScreen>();
			// The title joins the name, localized string 2 and the level, separated by spaces.
			Assert.Equal(tower.Template.Name + " " + LocalizationDB.GetStringForID(2) + " " + tower.Template.Level, info.titleText.text);
			Assert.Equal(tower.Template.Description, info.descriptionText.text);
			Assert.Equal(tower.Template.Health.ToString(), info.statvalue1Text.text);
			run.Click(info.closeBtn);
			// Closing destroys the window, so no InfoScreen is left to find.
			Assert.Empty(EngineHost.FindObjectsOfType<InfoScreen>());
			Assert.Empty(EngineHost.Errors);
		}
	}

	//----------------------------------------------------------------------------------------
	// Helpers
	//----------------------------------------------------------------------------------------

	/// <summary>The start, and the news shown at login closed.</summary>
	private static GameRun Start()
	{
		GameRun run = new GameRun();
		run.CloseNews();
		// Every test starts with no window open, so Window<T> later finds only windows the test
		// opened.
		Assert.Equal(0, WindowManager.numOpenWindows);
		Assert.True(BuildModeUI.ActiveInstance.enabled);
		return run;
	}

	private static BuildingState Building(int typeID)
	{
		// The first building of the type in state order; First throws if the island has none.
		return GameState.PlayerState.BuildingStates.First(b => b.Template.TypeID == typeID);
	}

	/// <summary>The shop card of the type's first level, by its title.</summary>
	private static ShopCard Card(int typeID)
	{
		string title = TemplateDB.GetBuildingTemplateByType(typeID, 1).Name;
		// Single throws when no card or more than one card carries the title.
		return EngineHost.FindObjectsOfType<ShopCard>().Single(c => c.titleText.text == title);
	}

	/// <summary>The one open window of the type.</summary>
	private static T Window<T>() where T : Component
	{
		// Fails unless exactly one instance exists, and returns it.
		return Assert.Single(EngineHost.FindObjectsOfType<T>());
	}

	/// <summary>Taps the building: it is selected and its context menu shown.</summary>
	private static void Select(GameRun run, BuildingState building)
	{
		run.Tap(OnBuilding(building));
		// The same state object, not just an equal one, must be selected.
		Assert.Same(building, BuildModeUI.ActiveInstance.Selection);
		Assert.True(PrefabLibrary.ActiveInstance.ContextBuilding.activeSelf);
	}

	private static UpgradeBuildingScreen OpenUpgrade(GameRun run, BuildingState building)
	{
		Select(run, building);
		// The upgrade window opens only from the context menu of a selected building.
		run.Click(Context().ButtonUpgradeBuilding);
		return Window<UpgradeBuildingScreen>();
	}

	private static ContextBuildings Context()
	{
		// The context menu is one shared object; its buttons change with the selection.
		return PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
	}

	/// <summary>
	/// A ground point on the building, off its centre (the screen's centre, where the host's HUD
	/// buttons lie, when the building is the camera's focus).
	/// </summary>
	private static Vector3 OnBuilding(BuildingState building)
	{
		// Ground point at the building's position plus OffCentre, the tap target used by Select
		// and the other building taps.
		return building.BuildingObject.transform.position + OffCentre;
	}


}
