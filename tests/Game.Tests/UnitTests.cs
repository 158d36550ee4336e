/*
 * Drives the unit jobs through the UI as a player would: each test opens a screen from a
 * building's context menu, clicks its cards and buttons, then steps the game until the server's
 * replies have changed the player state. Sent counts the matching lines in the server log to prove
 * which requests went out, or did not. Card and UpgradeCard find a card by reading a private
 * template field through GameRun.Private, and the TypeID constants select which card.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The unit jobs, run as a user runs them from the start against the server stand-in: hiring in
/// the tavern, finishing the training with jewels, cancelling it, upgrading a unit type in the
/// camp, and the info screens of a unit and of the ship.
/// </summary>
public class UnitTests
{
	/// <summary>
	/// Agent and building type ids, compared with Template.TypeID in Card, UpgradeCard and Tavern.
	/// </summary>
	private const int GruntTypeID = 1;
	private const int PistoleraTypeID = 2;
	private const int CannonTypeID = 7;
	private const int TavernType = 16;
	private const int FoundryType = 22;

	[Fact]
	public void HiredUnitTrainsAndWalksToTheShip()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			int onShip = player.BattleAgentStates.Count;
			int xp = player.ExperiencePoints;
			HireScreen hire = OpenHireScreen(run);
			run.Click(Card(hire, GruntTypeID).AgentButton);
			HireQueue queue = Tavern().HireQueue;
			// The test waits for a positive InstanceID before it relies on the queued unit.
			Assert.True(run.StepUntil(() => queue.CurrentAgentState != null && queue.CurrentAgentState.InstanceID > 0));
			Assert.Single(queue.AgentStates);
			run.Step(2);
			Assert.StartsWith("1/", hire.occupiedTavernSlots.text);
			// The timer text is taken before and after 60 steps; a changed text shows the
			// countdown is running.
			string shown = hire.timerTextMesh.text;
			run.Step(60);
			Assert.NotEqual(shown, hire.timerTextMesh.text);
			AgentState grunt = queue.CurrentAgentState;

			// The training ends (UnitBuyDone, then the pushes UnitStatusUpdate and UnitBuyComplete):
			// the unit leaves the queue for the ship, walks there from the tavern, and the ship's
			// slot counter counts it.
			Assert.True(run.StepUntil(() => player.BattleAgentStates.Contains(grunt), 8));
			Assert.Empty(queue.AgentStates);
			Assert.True(run.StepUntil(() => grunt.AgentObject != null, 3));
			Assert.True(player.ExperiencePoints > xp);
			Assert.True(Sent(run, "UnitBuyDone") > 0);
			Vector3 ship = player.ShipState.BuildingObject.transform.position;
			Assert.True(run.StepUntil(() => Vector3.Distance(grunt.AgentObject.transform.position, ship) < player.ShipState.Template.Size, 10));
			ShipSlotCounter counter = EngineHost.FindObjectsOfType<ShipSlotCounter>().Single();
			Assert.Equal((onShip + 1).ToString(), counter.countText.text);
			// The bar holds the float share of used ship space: for example, 6 of 20 slots gives
			// 0.3.
			Assert.Equal(player.OccupiedShipSpace / (float)player.ShipCapacity, counter.bar.Value);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void TrainingFinishesNowWithJewels()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			int onShip = player.BattleAgentStates.Count;
			HireScreen hire = OpenHireScreen(run);
			HireQueue queue = Tavern().HireQueue;
			run.Click(Card(hire, PistoleraTypeID).AgentButton);
			run.Click(Card(hire, PistoleraTypeID).AgentButton);
			Assert.True(run.StepUntil(() => queue.AgentStates.All(agent => agent.InstanceID > 0)));
			run.Step(2);
			Assert.True(hire.instantButton.gameObject.activeSelf);
			// The instant price is read from the button label and must equal the queue's own
			// computed cost, which the jewel check later subtracts.
			int cost = int.Parse(hire.instantButtonAmount.text);
			Assert.Equal(queue.ComputeInstantHireCost(), cost);
			int jewels = player.Jewels;
			FinishNow(run, hire);
			// UnitBuyListForce, then UnitBuyDone for each: both board the ship at once.
			Assert.True(run.StepUntil(() => queue.AgentStates.Count == 0, 5));
			Assert.Equal(jewels - cost, player.Jewels);
			Assert.Equal(player.Jewels.ToString(), IngameUi.ActiveInstance.gemsText.text);
			Assert.Equal(onShip + 2, player.BattleAgentStates.Count);
			Assert.Equal(1, Sent(run, "UnitBuyListForce"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void UnitInTrainingIsCancelledOnlyWhileEnoughTimeRemains()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			HireScreen hire = OpenHireScreen(run);
			HireQueue queue = Tavern().HireQueue;
			run.Click(Card(hire, PistoleraTypeID).AgentButton);
			run.Click(Card(hire, GruntTypeID).AgentButton);
			Assert.True(run.StepUntil(() => queue.AgentStates.All(agent => agent.InstanceID > 0)));
			run.Step(40);
			int chicken = player.Chicken;
			// Queue cards are in hire order, so cards[0] is the pistolera and cards[1] is the
			// grunt.
			SmallAgentCard[] cards = QueueCards(hire);
			Assert.Equal(2, cards.Length);
			// The grunt's own training lasts 3 s, no more than MinimumCancelSeconds: the
			// confirmation closes without cancelling it.
			run.Click(cards[1].CancelButton);
			run.Click(EngineHost.FindObjectsOfType<AbortConfirmScreen>().Single().confirmButton);
			// A cancel that the rules refuse must send no UnitBuyCancel and leave both units
			// queued.
			Assert.Equal(0, Sent(run, "UnitBuyCancel"));
			Assert.Equal(2, queue.AgentStates.Count);

			Assert.True(cards[0].CancelButton.gameObject.activeSelf);
			run.Click(cards[0].CancelButton);
			AbortConfirmScreen abort = EngineHost.FindObjectsOfType<AbortConfirmScreen>().Single();
			run.Click(abort.confirmButton);
			Assert.True(run.StepUntil(() => queue.AgentStates.Count == 1));
			Assert.Equal(GruntTypeID, queue.AgentStates[0].Template.TypeID);
			// Half the training cost comes back.
			Assert.Equal(chicken + player.GetAgentUpgrade(PistoleraTypeID).Template.TrainingCost / 2, player.Chicken);
			Assert.Single(QueueCards(HireScreen.ActiveInstance));
			Assert.Equal(1, Sent(run, "UnitBuyCancel"));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void UnitTypeUpgradeStartsInTheCampIsCancelledAndIsBoughtAtOnce()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			AgentUpgrade grunts = player.GetAgentUpgrade(GruntTypeID);
			AgentTemplate next = TemplateDB.GetNextLevelAgentTemplate(grunts.Template);
			int chicken = player.Chicken;
			UpgradeAgentsScreen screen = OpenUpgradeScreen(run);
			run.Click(UpgradeCard(screen, GruntTypeID).AgentButton);
			Assert.Equal(next.UpgradeCost.ToString(), screen.upgradeAmountText.text);
			run.Click(screen.upgradeButton);
			// A positive WaitSeconds is what marks the upgrade as started.
			Assert.True(run.StepUntil(() => grunts.WaitSeconds > 0));
			Assert.Equal(4, grunts.Status);
			Assert.Equal(chicken - next.UpgradeCost, player.Chicken);
			Assert.NotNull(BuildingActivityTimer.GetAgentUpgradeTimer());

			// Cancelled: half the cost comes back and the type stays at its level.
			screen = OpenUpgradeScreen(run);
			Assert.True(screen.cancelUpgradeButton.gameObject.activeSelf);
			run.Click(screen.cancelUpgradeButton);
			run.Click(EngineHost.FindObjectsOfType<AbortConfirmScreen>().Single().confirmButton);
			Assert.True(run.StepUntil(() => grunts.Status == 0));
			// The net cost after a cancel is half the price, rounded up: an upgrade cost of 100
			// leaves the player 50 down, and 75 leaves 38 down.
			Assert.Equal(chicken - next.UpgradeCost + next.UpgradeCost / 2, player.Chicken);
			Assert.Null(BuildingActivityTimer.GetAgentUpgradeTimer());
			// The grunt type starts at level 1 and a cancel must not raise it.
			Assert.Equal(1, grunts.Template.Level);
			Assert.Equal(1, Sent(run, "UnitUpgradeCancel"));

			// Bought at once with jewels: the instant button with no upgrade running.
			int jewels = player.Jewels;
			screen = OpenUpgradeScreen(run);
			// The card is selected again so the instant amount on the fresh screen belongs to the
			// grunt.
			run.Click(UpgradeCard(screen, GruntTypeID).AgentButton);
			int cost = int.Parse(screen.instantAmountText.text);
			run.Click(screen.instantUpgradeButton);
			run.Click(EngineHost.FindObjectsOfType<ForceConfirmScreen>().Single().confirmBtn);
			Assert.True(run.StepUntil(() => grunts.Template == next));
			Assert.Equal(jewels - cost, player.Jewels);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void UnitTypeUpgradeFinishesNowAndTheNextLevelIsHired()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			AgentUpgrade grunts = player.GetAgentUpgrade(GruntTypeID);
			AgentTemplate next = TemplateDB.GetNextLevelAgentTemplate(grunts.Template);
			UpgradeAgentsScreen screen = OpenUpgradeScreen(run);
			run.Click(UpgradeCard(screen, GruntTypeID).AgentButton);
			run.Click(screen.upgradeButton);
			Assert.True(run.StepUntil(() => grunts.WaitSeconds > 0));

			// Finished now with jewels (UnitUpgradeForce), then UnitUpgradeDone and the
			// UnitUpgradeComplete push: the type takes the next level's template.
			int jewels = player.Jewels;
			screen = OpenUpgradeScreen(run);
			// One step lets the reopened screen fill its instant amount before the label is
			// parsed.
			run.Step();
			int cost = int.Parse(screen.instantAmountText.text);
			run.Click(screen.instantUpgradeButton);
			run.Click(EngineHost.FindObjectsOfType<ForceConfirmScreen>().Single().confirmBtn);
			Assert.True(run.StepUntil(() => grunts.Template == next));
			Assert.Equal(0, grunts.Status);
			Assert.Equal(jewels - cost, player.Jewels);
			// The message template has its [AGENT] and [LEVEL] placeholders filled with the new
			// template's name and level.
			string done = LocalizationDB.GetStringForID(101).Replace("[AGENT]", next.Name).Replace("[LEVEL]", next.Level.ToString());
			Assert.True(GameRun.Shown(done));
			Assert.Equal(1, Sent(run, "UnitUpgradeForce"));
			Assert.Equal(1, Sent(run, "UnitUpgradeDone"));

			// From then on the tavern hires the next level.
			HireScreen hire = OpenHireScreen(run);
			AgentCard card = Card(hire, GruntTypeID);
			Assert.Equal(next.TrainingCost.ToString(), card.costTextMesh.text);
			run.Click(card.AgentButton);
			Assert.True(run.StepUntil(() => Tavern().HireQueue.AgentStates.Count == 1 && Tavern().HireQueue.AgentStates[0].InstanceID > 0));
			Assert.Equal(next, Tavern().HireQueue.AgentStates[0].Template);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void InfoScreensOfAUnitAndOfTheShip()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			HireScreen hire = OpenHireScreen(run);
			AgentTemplate grunt = player.GetAgentUpgrade(GruntTypeID).Template;
			run.Click(Card(hire, GruntTypeID).InfoButton);
			InfoScreenAgent unit = EngineHost.FindObjectsOfType<InfoScreenAgent>().Single();
			Assert.StartsWith(grunt.Name + " ", unit.titleText.text);
			Assert.EndsWith(" 1", unit.titleText.text);
			Assert.Equal(grunt.Health.ToString(), unit.HPText.text);
			Assert.Equal(grunt.TrainingCost.ToString(), unit.costsText.text);
			Assert.Equal(grunt.Size.ToString(), unit.slotsText.text);
			// The shown damage per second is 1000 times damage over interval, rounded up: damage 8
			// with interval 1500 gives 5.33, shown as 6.
			Assert.Equal(Mathf.CeilToInt(1000f * grunt.DamageAmount / grunt.AttackInterval).ToString(), unit.DPStext.text);
			run.Click(unit.closeBtn);
			run.Click(hire.exitButton);

			// The ship: from the slot counter on the HUD, its load and crew by type.
			run.Click(EngineHost.FindObjectsOfType<ShipSlotCounter>().Single().button);
			InfoScreenShip ship = EngineHost.FindObjectsOfType<InfoScreenShip>().Single();
			Assert.StartsWith(player.ShipState.Template.Name + " ", ship.titleText.text);
			Assert.StartsWith(player.OccupiedShipSpace + "/" + player.ShipCapacity + " ", ship.fillStateText.text);
			Assert.StartsWith(player.BattleAgentStates.Count + " ", ship.unitCountText.text);
			SmallAgentCard[] crew = ship.scrollableAreaQueue.contentContainer.GetComponentsInChildren<SmallAgentCard>();
			// The crew cards list unit counts per type in ascending TypeID: 3 grunts and 1
			// pistolera give "3" then "1".
			Assert.Equal(player.BattleAgentStates.GroupBy(agent => agent.Template.TypeID).OrderBy(type => type.Key).Select(type => type.Count().ToString()),
				crew.Select(card => card.CountText.text));
			run.Click(ship.closeBtn);
			Assert.Empty(EngineHost.FindObjectsOfType<InfoScreenShip>());
			Assert.True(BuildModeUI.ActiveInstance.enabled);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void HiringStopsAtAFullQueueAndAFullShip()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			HireScreen hire = OpenHireScreen(run);
			HireQueue queue = Tavern().HireQueue;
			AgentCard grunt = Card(hire, GruntTypeID);
			// Clicks the grunt card once per queue slot to fill the queue exactly.
			for (int i = 0; i < queue.Capacity; i++)
			{
				run.Click(grunt.AgentButton);
			}
			Assert.True(run.StepUntil(() => queue.AgentStates.All(agent => agent.InstanceID > 0)));
			Assert.True(hire.buildingFullIndicator.activeSelf);
			// The queue is full: the next hire is refused with a message and nothing is sent.
			int chicken = player.Chicken;
			run.Click(grunt.AgentButton);
			// The extra click after the queue is full must not reach the server, so the UnitBuy
			// count still equals the capacity. The trailing space in Sent's prefix keeps
			// UnitBuyDone lines out of this count.
			Assert.Equal(queue.Capacity, Sent(run, "UnitBuy"));
			Assert.Equal(queue.Capacity, queue.AgentStates.Count);
			Assert.Equal(chicken, player.Chicken);
			string refusal = LocalizationDB.GetStringForID(213).Replace("[X]", player.GetAgentUpgrade(GruntTypeID).Template.Name);
			Assert.True(GameRun.Shown(refusal));

			// All of them board at once; two more fill the ship and the third has no room: only
			// the two that fit are finished now, and the third waits in the queue.
			FinishNow(run, hire);
			Assert.True(run.StepUntil(() => queue.AgentStates.Count == 0, 5));
			// Free ship slots after the first batch has boarded.
			int free = player.ShipCapacity - player.OccupiedShipSpace;
			hire = OpenHireScreen(run);
			// The loop runs free + 1 times, one hire more than the free slots, so the queue ends
			// with a unit that cannot board.
			for (int i = 0; i <= free; i++)
			{
				run.Click(Card(hire, GruntTypeID).AgentButton);
			}
			Assert.True(run.StepUntil(() => queue.AgentStates.All(agent => agent.InstanceID > 0)));
			// Only units that fit on the ship count toward the instant finish.
			Assert.Equal(free, queue.ComputeMaxHireCount());
			FinishNow(run, hire);
			Assert.True(run.StepUntil(() => player.OccupiedShipSpace == player.ShipCapacity, 5));
			hire = OpenHireScreen(run);
			// Two steps let the screen refresh its full-ship indicators before they are checked.
			run.Step(2);
			Assert.Single(queue.AgentStates);
			Assert.True(hire.shipFullIndicator.activeSelf);
			Assert.True(hire.UnitNotFitIndicator.activeSelf);
			Assert.False(hire.instantButton.gameObject.activeSelf);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void CannonballsStopAtTheProjectileCap()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			run.CloseNews();
			// The foundry is placed through the shop, then finished with jewels so it can train
			// cannons.
			BuildingState foundry = run.PlaceFromShop(FoundryType, 2, 30);
			Assert.True(run.StepUntil(() => foundry.InstanceID > 0 && foundry.Status == 1));
			run.Click(Select(run, foundry).ButtonForceFinish);
			// Confirms every force dialog that has opened; if none opened, the loop does nothing.
			foreach (ForceConfirmScreen confirm in EngineHost.FindObjectsOfType<ForceConfirmScreen>())
			{
				run.Click(confirm.confirmBtn);
			}
			Assert.True(run.StepUntil(() => foundry.Status == 0, 5));

			run.Click(Select(run, foundry).ButtonHireAgent);
			HireScreen hire = HireScreen.ActiveInstance;
			for (int i = 0; i < GameConfiguration.ProjectileCapacity; i++)
			{
				run.Click(Card(hire, CannonTypeID).AgentButton);
			}
			Assert.True(run.StepUntil(() => foundry.HireQueue.AgentStates.All(agent => agent.InstanceID > 0)));
			// Each queued cannon counts toward ProjecileWeaponCount, which now equals the cap.
			Assert.Equal(GameConfiguration.ProjectileCapacity, player.ProjecileWeaponCount);
			// At the cap the card is shown locked; a hire says why and sends nothing.
			int gold = player.Gold;
			run.Click(Card(hire, CannonTypeID).AgentButton);
			Assert.Equal(GameConfiguration.ProjectileCapacity, Sent(run, "UnitBuy"));
			Assert.True(hire.unavailableBox.activeSelf);
			Assert.Equal(LocalizationDB.GetStringForID(98), hire.unavailableText.text);
			Assert.Equal(GameConfiguration.ProjectileCapacity, foundry.HireQueue.AgentStates.Count);
			// The refused hire must not charge any gold.
			Assert.Equal(gold, player.Gold);
			Assert.Empty(EngineHost.Errors);
		}
	}

	//----------------------------------------------------------------------------------------
	// Helpers
	//----------------------------------------------------------------------------------------


	/// <summary>How many of the command the server stand-in has received (its log is a moment late).</summary>
	private static int Sent(GameRun run, string command)
	{
		// Each call advances the game ten steps before reading the log, so calling Sent also moves
		// the run forward.
		run.Step(10);
		// Matches lines that start with "<- ServerCmd", the name and a space. The trailing space
		// keeps "UnitBuy" from also counting "UnitBuyDone" or "UnitBuyCancel".
		return run.ServerLog.Count(line => line.StartsWith("<- ServerCmd" + command + " "));
	}



	/// <summary>Taps the building on the island (press, release) so its context menu opens.</summary>
	private static ContextBuildings Select(GameRun run, BuildingState building)
	{
		run.CloseNews();
		// Taps the building's world position; the shared context menu must be active after the
		// tap, or the assertion fails.
		run.Tap(building.BuildingObject.transform.position);
		ContextBuildings context = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Assert.True(context.gameObject.activeSelf);
		return context;
	}

	private static HireScreen OpenHireScreen(GameRun run)
	{
		run.Click(Select(run, Tavern()).ButtonHireAgent);
		Assert.NotNull(HireScreen.ActiveInstance);
		return HireScreen.ActiveInstance;
	}

	private static SmallAgentCard[] QueueCards(HireScreen hire)
	{
		return hire.scrollableAreaQueue.contentContainer.GetComponentsInChildren<SmallAgentCard>();
	}

	private static BuildingState Tavern()
	{
		// Takes the first building of the tavern type; First throws if the player has none.
		return GameState.PlayerState.BuildingStates.First(state => state.Template.TypeID == TavernType);
	}

	/// <summary>
	/// Finishes the training now with the hire screen's instant button, confirming the price when
	/// the confirmation asks for it.
	/// </summary>
	private static void FinishNow(GameRun run, HireScreen hire)
	{
		string cost = hire.instantButtonAmount.text;
		run.Click(hire.instantButton);
		// SingleOrDefault returns null when no confirmation opened and throws if more than one is
		// open.
		ForceConfirmScreen confirm = EngineHost.FindObjectsOfType<ForceConfirmScreen>().SingleOrDefault();
		if (confirm != null)
		{
			// The confirmation must quote the price the button showed before the click.
			Assert.Equal(cost, confirm.costText.text);
			run.Click(confirm.confirmBtn);
		}
	}

	private static UpgradeAgentsScreen OpenUpgradeScreen(GameRun run)
	{
		run.Click(Select(run, GameState.PlayerState.CampState).ButtonUpgradeAgent);
		return EngineHost.FindObjectsOfType<UpgradeAgentsScreen>().Single();
	}

	private static AgentUpgradeCard UpgradeCard(UpgradeAgentsScreen screen, int typeID)
	{
		// Matches on the card's private nextLevelTemplate, so the type id is read from the level
		// the card would upgrade to.
		return screen.scrollableArea.contentContainer.GetComponentsInChildren<AgentUpgradeCard>().First(card => GameRun.Private<AgentTemplate>(card, "nextLevelTemplate").TypeID == typeID);
	}

	private static AgentCard Card(HireScreen hire, int typeID)
	{
		// Reads each hire card's private template field; First throws if no card has the type.
		return hire.Cards.Select(card => card.GetComponent<AgentCard>()).First(card => GameRun.Private<AgentTemplate>(card, "template").TypeID == typeID);
	}
}
