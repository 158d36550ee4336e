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
	private const int GruntTypeID = 1;
	private const int PistoleraTypeID = 2;

	[Fact]
	public void HiredUnitTrainsAndWalksToTheShip()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			int onShip = player.BattleAgentStates.Count;
			HireScreen hire = OpenHireScreen(run);
			Click(Card(hire, GruntTypeID).AgentButton);
			HireQueue queue = Tavern().HireQueue;
			Assert.True(run.StepUntil(() => queue.CurrentAgentState != null && queue.CurrentAgentState.InstanceID > 0));
			Assert.Single(queue.AgentStates);
			run.Step(2);
			Assert.StartsWith("1/", hire.occupiedTavernSlots.text);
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
			Vector3 ship = player.ShipState.BuildingObject.transform.position;
			float start = Vector3.Distance(grunt.AgentObject.transform.position, ship);
			run.Step(30);
			Assert.True(Vector3.Distance(grunt.AgentObject.transform.position, ship) < start);
			ShipSlotCounter counter = EngineHost.FindObjectsOfType<ShipSlotCounter>().Single();
			Assert.Equal((onShip + 1).ToString(), counter.countText.text);
			Assert.Equal(player.OccupiedShipSpace / (float)player.ShipCapacity, counter.bar.Value);
		}
	}

	[Fact]
	public void TrainingFinishesNowWithJewels()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			HireScreen hire = OpenHireScreen(run);
			HireQueue queue = Tavern().HireQueue;
			Click(Card(hire, PistoleraTypeID).AgentButton);
			Click(Card(hire, PistoleraTypeID).AgentButton);
			Assert.True(run.StepUntil(() => queue.AgentStates.All(agent => agent.InstanceID > 0)));
			run.Step(2);
			Assert.True(hire.instantButton.gameObject.activeSelf);
			int cost = int.Parse(hire.instantButtonAmount.text);
			Assert.Equal(queue.ComputeInstantHireCost(), cost);
			int jewels = player.Jewels;
			Click(hire.instantButton);
			run.Step();
			ForceConfirmScreen confirm = EngineHost.FindObjectsOfType<ForceConfirmScreen>().SingleOrDefault();
			if (confirm != null)
			{
				Assert.Equal(cost.ToString(), confirm.costText.text);
				Click(confirm.confirmBtn);
			}
			// UnitBuyListForce, then UnitBuyDone for each: both board the ship at once.
			Assert.True(run.StepUntil(() => queue.AgentStates.Count == 0, 5));
			Assert.Equal(jewels - cost, player.Jewels);
			Assert.Equal(player.Jewels.ToString(), IngameUi.ActiveInstance.gemsText.text);
			Assert.Equal(2, player.BattleAgentStates.Count(agent => agent.Template.TypeID == PistoleraTypeID) - 3);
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
			Click(Card(hire, PistoleraTypeID).AgentButton);
			Click(Card(hire, GruntTypeID).AgentButton);
			Assert.True(run.StepUntil(() => queue.AgentStates.All(agent => agent.InstanceID > 0)));
			run.Step(40);
			int chicken = player.Chicken;
			SmallAgentCard[] cards = QueueCards(hire);
			Assert.Equal(2, cards.Length);
			// The grunt's own training lasts 3 s, no more than MinimumCancelSeconds: the
			// confirmation closes without cancelling it.
			Click(cards[1].CancelButton);
			Click(EngineHost.FindObjectsOfType<AbortConfirmScreen>().Single().confirmButton);
			run.Step(30);
			Assert.Equal(2, queue.AgentStates.Count);

			Assert.True(cards[0].CancelButton.gameObject.activeSelf);
			Click(cards[0].CancelButton);
			AbortConfirmScreen abort = EngineHost.FindObjectsOfType<AbortConfirmScreen>().Single();
			Click(abort.confirmButton);
			Assert.True(run.StepUntil(() => queue.AgentStates.Count == 1));
			Assert.Equal(GruntTypeID, queue.AgentStates[0].Template.TypeID);
			Assert.Equal(chicken + 20, player.Chicken);
			Assert.Single(QueueCards(HireScreen.ActiveInstance));
		}
	}

	[Fact]
	public void UnitTypeUpgradeStartsInTheCampAndIsCancelled()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			AgentUpgrade grunts = player.GetAgentUpgrade(GruntTypeID);
			AgentTemplate next = TemplateDB.GetNextLevelAgentTemplate(grunts.Template);
			int chicken = player.Chicken;
			UpgradeAgentsScreen screen = OpenUpgradeScreen(run);
			Click(UpgradeCard(screen, GruntTypeID).AgentButton);
			Assert.Equal(next.UpgradeCost.ToString(), screen.upgradeAmountText.text);
			Click(screen.upgradeButton);
			Assert.True(run.StepUntil(() => grunts.WaitSeconds > 0));
			Assert.Equal(4, grunts.Status);
			Assert.Equal(chicken - next.UpgradeCost, player.Chicken);
			Assert.NotNull(BuildingActivityTimer.GetAgentUpgradeTimer());

			// Cancelled: half the cost comes back and the type stays at its level.
			screen = OpenUpgradeScreen(run);
			Assert.True(screen.cancelUpgradeButton.gameObject.activeSelf);
			Click(screen.cancelUpgradeButton);
			run.Step();
			Click(EngineHost.FindObjectsOfType<AbortConfirmScreen>().Single().confirmButton);
			Assert.True(run.StepUntil(() => grunts.Status == 0));
			Assert.Equal(chicken - next.UpgradeCost + next.UpgradeCost / 2, player.Chicken);
			Assert.Null(BuildingActivityTimer.GetAgentUpgradeTimer());
			Assert.Equal(1, grunts.Template.Level);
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
			Click(UpgradeCard(screen, GruntTypeID).AgentButton);
			Click(screen.upgradeButton);
			Assert.True(run.StepUntil(() => grunts.WaitSeconds > 0));

			// Finished now with jewels (UnitUpgradeForce), then UnitUpgradeDone and the
			// UnitUpgradeComplete push: the type takes the next level's template.
			int jewels = player.Jewels;
			screen = OpenUpgradeScreen(run);
			run.Step();
			int cost = int.Parse(screen.instantAmountText.text);
			Click(screen.instantUpgradeButton);
			run.Step();
			Click(EngineHost.FindObjectsOfType<ForceConfirmScreen>().Single().confirmBtn);
			Assert.True(run.StepUntil(() => grunts.Template == next));
			Assert.Equal(0, grunts.Status);
			Assert.Equal(jewels - cost, player.Jewels);

			// From then on the tavern hires the next level.
			HireScreen hire = OpenHireScreen(run);
			AgentCard card = Card(hire, GruntTypeID);
			Assert.Equal(next.TrainingCost.ToString(), card.costTextMesh.text);
			Click(card.AgentButton);
			Assert.True(run.StepUntil(() => Tavern().HireQueue.AgentStates.Count == 1 && Tavern().HireQueue.AgentStates[0].InstanceID > 0));
			Assert.Equal(next, Tavern().HireQueue.AgentStates[0].Template);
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
			Click(Card(hire, GruntTypeID).InfoButton);
			run.Step();
			InfoScreenAgent unit = EngineHost.FindObjectsOfType<InfoScreenAgent>().Single();
			Assert.StartsWith(grunt.Name + " ", unit.titleText.text);
			Assert.EndsWith(" 1", unit.titleText.text);
			Assert.Equal(grunt.Health.ToString(), unit.HPText.text);
			Assert.Equal(grunt.TrainingCost.ToString(), unit.costsText.text);
			Assert.Equal(grunt.Size.ToString(), unit.slotsText.text);
			Assert.Equal("10", unit.DPStext.text);
			Click(unit.closeBtn);
			Click(hire.exitButton);
			run.Step();

			// The ship: from the slot counter on the HUD, its load and crew by type.
			Click(EngineHost.FindObjectsOfType<ShipSlotCounter>().Single().button);
			run.Step();
			InfoScreenShip ship = EngineHost.FindObjectsOfType<InfoScreenShip>().Single();
			Assert.StartsWith(player.ShipState.Template.Name + " ", ship.titleText.text);
			Assert.StartsWith(player.OccupiedShipSpace + "/" + player.ShipCapacity + " ", ship.fillStateText.text);
			Assert.StartsWith(player.BattleAgentStates.Count + " ", ship.unitCountText.text);
			SmallAgentCard[] crew = ship.scrollableAreaQueue.contentContainer.GetComponentsInChildren<SmallAgentCard>();
			Assert.Equal(new[] { "5", "3" }, crew.Select(card => card.CountText.text));
			Click(ship.closeBtn);
			run.Step();
			Assert.Empty(EngineHost.FindObjectsOfType<InfoScreenShip>());
			Assert.True(BuildModeUI.ActiveInstance.enabled);
		}
	}

	//----------------------------------------------------------------------------------------
	// Helpers
	//----------------------------------------------------------------------------------------

	/// <summary>Raises the button's click as a tap on it would, and steps a frame.</summary>
	private static void Click(tk2dUIItem button)
	{
		button.SimulateClick();
	}

	/// <summary>Taps the building on the island (press, release) so its context menu opens.</summary>
	private static ContextBuildings Select(GameRun run, BuildingState building)
	{
		foreach (NewsScreen news in EngineHost.FindObjectsOfType<NewsScreen>())
		{
			Click(news.CloseButton);
			run.Step();
		}
		Input.mousePosition = Camera.main.WorldToScreenPoint(building.BuildingObject.transform.position);
		Input.PressButton("Left Click");
		run.Step();
		Input.ReleaseButton("Left Click");
		run.Step();
		ContextBuildings context = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Assert.True(context.gameObject.activeSelf);
		return context;
	}

	private static HireScreen OpenHireScreen(GameRun run)
	{
		Click(Select(run, Tavern()).ButtonHireAgent);
		run.Step();
		Assert.NotNull(HireScreen.ActiveInstance);
		return HireScreen.ActiveInstance;
	}

	private static SmallAgentCard[] QueueCards(HireScreen hire)
	{
		return hire.scrollableAreaQueue.contentContainer.GetComponentsInChildren<SmallAgentCard>();
	}

	private static BuildingState Tavern()
	{
		return GameState.PlayerState.BuildingStates.First(state => state.Template.Name == "Tavern");
	}

	private static UpgradeAgentsScreen OpenUpgradeScreen(GameRun run)
	{
		Click(Select(run, GameState.PlayerState.CampState).ButtonUpgradeAgent);
		run.Step();
		return EngineHost.FindObjectsOfType<UpgradeAgentsScreen>().Single();
	}

	private static AgentUpgradeCard UpgradeCard(UpgradeAgentsScreen screen, int typeID)
	{
		return screen.scrollableArea.contentContainer.GetComponentsInChildren<AgentUpgradeCard>().First(card => CardTemplate(card, "nextLevelTemplate").TypeID == typeID);
	}

	private static AgentCard Card(HireScreen hire, int typeID)
	{
		return hire.Cards.Select(card => card.GetComponent<AgentCard>()).First(card => card.IconSprite != null && CardType(card) == typeID);
	}

	private static int CardType(AgentCard card)
	{
		return CardTemplate(card, "template").TypeID;
	}

	/// <summary>The template a card shows (the cards keep it to themselves).</summary>
	private static AgentTemplate CardTemplate(Component card, string field)
	{
		return (AgentTemplate)card.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(card);
	}
}
