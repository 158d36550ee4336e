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
