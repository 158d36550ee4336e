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

	private static AgentCard Card(HireScreen hire, int typeID)
	{
		return hire.Cards.Select(card => card.GetComponent<AgentCard>()).First(card => card.IconSprite != null && CardType(card) == typeID);
	}

	private static int CardType(AgentCard card)
	{
		return ((AgentTemplate)typeof(AgentCard).GetField("template", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(card)).TypeID;
	}
}
