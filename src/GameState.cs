/*
 * Holds the game's session state in static fields: the player's and opponent's UserState, the
 * active mode, and the opponent snapshot and ring ids. Initialize resets these along with the
 * timer, hint and world map systems. SwitchMode then moves the game between modes by turning the
 * per-mode UI objects on or off, rebuilding the grid from one of the two states and resetting the
 * battle manager's villagers, agents and building states. PlayerCanAfford checks a balance in
 * playerState and, when the player is short, either queues a server purchase or opens a buy
 * window. Battle mode expects scout mode to come right before it, and leaving build mode hides the
 * player's timers.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityBSONClient;

public static class GameState
{
	// Modes
	public const int BUILDMODE = 1;
	public const int EXPLOREMODE = 2;
	public const int SCOUTMODE = 3;
	public const int BATTLEMODE = 4;
	public const int LOOTMODE = 5;
	public const int VISITMODE = 6;
	public const int REPLAYMODE = 10;
	/// <summary>
	/// ActiveMode reports NOMODE after Initialize until the first SwitchMode call.
	/// </summary>
	private const int NOMODE = 0;

	// Payment methods
	private const int SERVER_PURCHASE_NONE = global::PaymentMethod.None;
	private const int SERVER_PURCHASE_NETWORK = global::PaymentMethod.Mobile;

	// Resource types
	private const int RESOURCE_TYPE_GEMS = GameResource.Jewels;
	private const int RESOURCE_TYPE_FOOD = GameResource.Chicken;
	private const int RESOURCE_TYPE_GOLD = GameResource.Gold;

	// Agent status
	private const int AGENT_STATUS_READY = AgentStatus.Ready;

	/// <summary>
	/// UsePayment is readonly and starts as true, so PaymentMethod returns SERVER_PURCHASE_NETWORK;
	/// it returns SERVER_PURCHASE_NONE only if UsePayment is false.
	/// </summary>
	public static readonly bool UsePayment = true;							// Flagship features stuff
	public static int PaymentMethod										// Overall payment method for the game
	{
		get {
			if (!UsePayment) {
				return SERVER_PURCHASE_NONE;
			}

			return SERVER_PURCHASE_NETWORK;
		}
	}

	/// <summary>
	/// Each state is created once and reused. Initialize clears it in place, so the objects
	/// returned by PlayerState and OpponentState stay the same for the whole session.
	/// </summary>
	private static UserState playerState = new UserState();
	private static UserState opponentState = new UserState();

	private static int activeMode = NOMODE;

	// ---- public access to states ----

	public static UserState PlayerState
	{
		get { return playerState; }
	}

	public static UserState OpponentState
	{
		get { return opponentState; }
	}

	/// <summary>
	/// -1 means no snapshot is set. Initialize resets both ids, and only SetOpponentSnapshotID
	/// assigns them.
	/// </summary>
	private static int opponentSnapshotID = -1; // unique identifier for the snapshot we're viewing
	private static int opponentSnapshotRingID = -1; // keep track of the ring id of the opponent

	public static int OpponentSnapshotID { get { return opponentSnapshotID; } }

	public static int OpponentSnapshotRingID { get { return opponentSnapshotRingID; } }

	// ---- public access to variables reflecting the game state ----

	public static int ActiveMode
	{
		get { return activeMode; }
	}

	// ---- public methods ----

	public static void Initialize()
	{
		playerState.Clear();
		opponentState.Clear();
		
		opponentSnapshotID = -1;
		opponentSnapshotRingID = -1;

		activeMode = NOMODE;

		MasterTimer.Initialize();
		BuildingResourceTimer.Initialize();
		IslandResourceTimer.Initialize();
		BuildingActivityTimer.Initialize();
		InteractionHint.Initialize();

		WorldMap.Hide();
	}

	/// <summary>
	/// Only writes to the log; on success it includes the local social user's name.
	/// </summary>
	private static void ProcessAuthentication(bool success)
	{
		if( success == true )
		{
			Debug.Log( "User Authenticated : " + Social.localUser.userName );
		}
		else
		{
			Debug.Log( "Failed to authenticate" );
		}
	}

	public static void SetOpponentSnapshotID(int snapshotID, int ringID)
	{
		opponentSnapshotID = snapshotID;
		opponentSnapshotRingID = ringID;
	}

	/// <summary>
	/// Example: Gold 300 and amountRequired 500 gives affordable false and shortAmount 200. With
	/// showWindow and TutorialLevel below 90, it queues a buy of 200 gold and returns true.
	/// Otherwise it opens the buy window for 200 and returns false. An unknown resource logs an
	/// error and leaves affordable false with shortAmount 0, so the purchase or window path still
	/// runs with 0.
	/// </summary>
	public static bool PlayerCanAfford(int resourceID, int amountRequired, bool showWindow = true)
	{
		bool affordable = false;
		int shortAmount = 0;

		switch (resourceID) {
		case RESOURCE_TYPE_GEMS:
			affordable = playerState.Jewels >= amountRequired;
			// shortAmount goes negative when the player can afford the amount, but it is read only
			// when affordable is false.
			shortAmount = amountRequired - playerState.Jewels;
			break;

		case RESOURCE_TYPE_FOOD:
			affordable = playerState.Chicken >= amountRequired;
			shortAmount = amountRequired - playerState.Chicken;
			break;

		case RESOURCE_TYPE_GOLD:
			affordable = playerState.Gold >= amountRequired;
			shortAmount = amountRequired - playerState.Gold;
			break;
				
		default:
			Debug.LogError("Cannot handle unknown resource type!");
			break;
		}

		//Window showing to buy resources
		if (affordable == false && showWindow)
		{
			//ALSO, if this is earlier in the tutorial, skip the buy screen and just buy the shit.
			if (PlayerState.TutorialLevel < 90)
			{
				//Don't show an error, we're teaching the player.  Go to the purchase
				CommandQueue.PushToServer(new ServerCmdResourceBuy(resourceID, shortAmount));
				// Returns true as soon as the buy command is queued, so the caller goes ahead as
				// if the player could pay.
				return true;
			}
			else
			{
				// The window is built from the prefab and then placed under GuiParent.
				GameObject PurchaseObject = (GameObject)GameObject.Instantiate(PrefabLibrary.ActiveInstance.BuyResourceWindowPrefab);
				BuyResourceScreen BuyScreen = PurchaseObject.GetComponent<BuyResourceScreen>();
				BuyScreen.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
				// Setting the parent keeps the world position, which is the prefab's own position.
				// Copying that value into localPosition places the window at the prefab's offset
				// relative to GuiParent.
				BuyScreen.transform.localPosition = BuyScreen.transform.position;
				BuyScreen.SetUpWindow(resourceID, shortAmount);
			}
		}
			
		return affordable;
	}

	public static void SwitchMode(int mode)
	{
		// VISITMODE is left out of this check, so calling it again while in visit mode rebuilds
		// the scene from the current opponentState.
		if (activeMode == mode && mode != VISITMODE)
		{
			Debug.Log("The game state is mode " + mode + " already! Ignoring.");
			return;
		}

		int oldMode = activeMode;
		// activeMode changes before any work is done, so an unknown mode stays stored even though
		// the default case returns with only an error log.
		activeMode = mode;

		Grid gridManager = Grid.ActiveInstance;
		BattleManager battleManager = BattleManager.ActiveInstance;

		//Hide the village timers
		if ( oldMode == BUILDMODE)
		{
			// Timers are hidden only when leaving build mode; the build mode case shows them
			// again.
			playerState.HideTimers();
			BuilderIcon.updateStatus();
		}
		
		switch (mode)
		{
		// Build mode clears opponentState and rebuilds the grid from playerState with no ship
		// state. It then respawns villagers, readies agents and restores the home music and UI
		// values.
		case BUILDMODE:
			WorldMap.Hide();

			ScoutModeUI.ActiveInstance.SetEnabled(false);
			BattleModeUI.ActiveInstance.SetEnabled(false);
			VisitModeUI.ActiveInstance.SetEnabled(false);
			
			BuildModeUI.ActiveInstance.ResetCamera();
			FxHelper.ClearAll();
			gridManager.CleanUpAfterBattle();
			gridManager.ClearBuildings();
			
			opponentState.Clear();

			BuildModeUI.ActiveInstance.SetEnabled(true);
			
			// Must come after ClearBuildings, so the old buildings are gone before the player's
			// base is laid out.
			gridManager.SetUpBuildings(playerState, null);
			
			battleManager.ClearVillagers();
			battleManager.ClearDecoAgentsShip();
			battleManager.ClearBattleBuildingStates();
			battleManager.ClearBattleAgentStates();
			battleManager.SpawnVillagers();

			playerState.ShowTimers();
			playerState.PrepareReadyAgentsForBattle();
			
			IngameUi.ActiveInstance.SetBuildMode();
			
			{
				var heroAgentState = playerState.HeroState;
				
				// The hero patrols only when its status is ready; its prefab is looked up by
				// template type id and level.
				if (heroAgentState != null && heroAgentState.Status == AGENT_STATUS_READY)
				{
					battleManager.CreatePatrollingAgent(heroAgentState,
						PrefabDB.ActiveInstance.GetAgentPrefab(heroAgentState.Template.TypeID, heroAgentState.Template.Level));
				}
			}
			
			battleManager.CreateShipAgentBatch(playerState);

			SoundHelper.playHomeMusic();
			IngameUi.ActiveInstance.updateShopItemCount();
			IngameUi.ActiveInstance.UpdateValues();
			break;
			
		// Explore mode leaves the grid alone. It only turns off the four mode UIs, clears the
		// battle manager's agents and shows the world map.
		case EXPLOREMODE:
			BuildModeUI.ActiveInstance.SetEnabled(false);
			ScoutModeUI.ActiveInstance.SetEnabled(false);
			BattleModeUI.ActiveInstance.SetEnabled(false);
			VisitModeUI.ActiveInstance.SetEnabled(false);

			FxHelper.ClearAll();
			
			battleManager.ClearVillagers();
			battleManager.ClearDecoAgentsShip();
			battleManager.ClearBattleBuildingStates();
			battleManager.ClearBattleAgentStates();
			
			WorldMap.Show();
			IngameUi.ActiveInstance.SetExploreMode();

			break;
			
		case SCOUTMODE:
			WorldMap.Hide();

			BuildModeUI.ActiveInstance.SetEnabled(false);
			BattleModeUI.ActiveInstance.SetEnabled(false);
			VisitModeUI.ActiveInstance.SetEnabled(false);
			
			ScoutModeUI.ActiveInstance.ResetCamera();
			FxHelper.ClearAll();
			gridManager.CleanUpAfterBattle();
			gridManager.ClearBuildings();

			ScoutModeUI.ActiveInstance.SetEnabled(true);
			
			// Scouting lays out the opponent's buildings together with the player's ship state,
			// then places the opponent's defensive agents.
			gridManager.SetUpBuildings(opponentState, playerState.ShipState);
			
			battleManager.ClearVillagers();
			battleManager.ClearDecoAgentsShip();
			battleManager.ClearBattleBuildingStates();
			battleManager.ClearBattleAgentStates();
			battleManager.SetUpDefensiveAgents(opponentState.BattleAgentStates);
			battleManager.SpawnVillagers();
			
			IngameUi.ActiveInstance.SetScoutMode();

			// Position the ship within the battle manager as if we had dropped off the 
			//   troops already. They should be getting ready too.
			opponentState.ShipState.BuildingObject.transform.position = PrefabLibrary.ActiveInstance.ShipAttackPosition.position;
			opponentState.ShipState.BuildingObject.transform.rotation = PrefabLibrary.ActiveInstance.ShipAttackPosition.rotation;
			
			// The ship agent batch always comes from playerState, after the opponent ship object
			// has been moved to ShipAttackPosition.
			battleManager.CreateShipAgentBatch(playerState);
			
			break;
			
		case BATTLEMODE:
			// An invalid previous mode is only logged and the switch still goes ahead. Battle
			// setup relies on the grid and defensive agents that scout mode put in place.
			if (oldMode != SCOUTMODE)
			{
				Debug.LogError("Entered battle mode from invalid mode " + oldMode + "!");
			}

			ScoutModeUI.ActiveInstance.SetEnabled(false);
			BattleModeUI.ActiveInstance.SetEnabled(true);

			battleManager.FleeVillagers();
			
			// Only the building states returned here, plus the offensive agents readied from
			// playerState, are handed to BeginBattle.
			List<BuildingState> activeBuildingStates = battleManager.SetBattleBuildingStates(opponentState.BuildingStates);
			List<AgentState> activeAgentStates = battleManager.ReadyOffensiveAgentStates(playerState.BattleAgentStates);
			List<AgentState> activeDefensiveAgentStates = opponentState.BattleAgentStates;
			
			BattleModeUI.ActiveInstance.BeginBattle(playerState.ShipState, activeBuildingStates, activeAgentStates, activeDefensiveAgentStates);
			
			//Arm the offensive buildings after we have populated the BattleModeUI
			gridManager.ArmDefenses(true);

			IngameUi.ActiveInstance.SetBattleMode();
			BattleMenu.ActiveInstance.SetUpWindow();

			SoundHelper.startBattleLoop();
			
			break;

		case LOOTMODE:
			BattleModeUI.ActiveInstance.SetEnabled(false);
			battleManager.ClearBattleAgentStates();
			battleManager.ClearBattleBuildingStates();

			//If we won the battle, increament the amount of time we get in the lab from here on out
			if(battleManager.WasBattleWon())
			{
				// Runs once each time loot mode is entered after a won battle. The same-mode check
				// at the top stops a repeated LOOTMODE call from adding to it twice.
				PlayerState.JakeLevel++;
				IngameUi.ActiveInstance.CheckMobilePlayerRenamePoint();
			}

			battleManager.DisplayLoot();
			IngameUi.ActiveInstance.SetLootMode();
			IngameUi.ActiveInstance.UpdateValues();
			break;
			
		// Visit mode matches scout mode's scene setup but also shows PlayerMenu. It creates no
		// ship agent batch and sets the visitor UI before resetting the camera.
		case VISITMODE:
			WorldMap.Hide();

			BuildModeUI.ActiveInstance.SetEnabled(false);
			ScoutModeUI.ActiveInstance.SetEnabled(false);
			BattleModeUI.ActiveInstance.SetEnabled(false);
			
			IngameUi.ActiveInstance.SetVisitorMode();
			
			VisitModeUI.ActiveInstance.ResetCamera();
			FxHelper.ClearAll();
			gridManager.CleanUpAfterBattle();
			gridManager.ClearBuildings();
						
			VisitModeUI.ActiveInstance.SetEnabled(true);
			
			gridManager.SetUpBuildings(opponentState, playerState.ShipState);
			
			battleManager.ClearVillagers();
			battleManager.ClearDecoAgentsShip();
			battleManager.ClearBattleBuildingStates();
			battleManager.ClearBattleAgentStates();
			battleManager.SetUpDefensiveAgents(opponentState.BattleAgentStates);
			battleManager.SpawnVillagers();
			
			IngameUi.ActiveInstance.PlayerMenu.SetActive(true);
			
			// Position the ship within the battle manager as if we had dropped off the 
			//   troops already. They should be getting ready too.
			opponentState.ShipState.BuildingObject.transform.position = PrefabLibrary.ActiveInstance.ShipAttackPosition.position;
			opponentState.ShipState.BuildingObject.transform.rotation = PrefabLibrary.ActiveInstance.ShipAttackPosition.rotation;
			
			break;
			
		// Replay reuses the visit mode camera and UI and lays out the opponent's base without a
		// ship state. It loads the building states for playback without starting a battle or
		// arming defenses.
		case REPLAYMODE:
			WorldMap.Hide();

			BuildModeUI.ActiveInstance.SetEnabled(false);
			ScoutModeUI.ActiveInstance.SetEnabled(false);
			BattleModeUI.ActiveInstance.SetEnabled(false);

			VisitModeUI.ActiveInstance.ResetCamera();
			FxHelper.ClearAll();
			gridManager.CleanUpAfterBattle();
			gridManager.ClearBuildings();
			
			VisitModeUI.ActiveInstance.SetEnabled(true);
			
			gridManager.SetUpBuildings(opponentState, null);
			
			battleManager.ClearVillagers();
			battleManager.ClearDecoAgentsShip();
			battleManager.ClearBattleBuildingStates();
			battleManager.ClearBattleAgentStates();
			battleManager.SpawnVillagers();

			battleManager.SetBattleBuildingStates(opponentState.BuildingStates);
			
			IngameUi.ActiveInstance.SetReplayMode();
			
			// Position the ship within the battle manager as if we had dropped off the 
			//   troops already. They should be getting ready too.
			opponentState.ShipState.BuildingObject.transform.position = PrefabLibrary.ActiveInstance.ShipAttackPosition.position;
			opponentState.ShipState.BuildingObject.transform.rotation = PrefabLibrary.ActiveInstance.ShipAttackPosition.rotation;
			
			// Play the sound of a replay connecting
			SoundManager.PlayConnection("fight", false, 0);
			
			break;
			
		default:
			Debug.LogError("Cannot handle unknown game state mode " + mode + "!");
			return;
		}
		
		// Ambient sound is adjusted after every mode switch that reaches this line. Ignored
		// same-mode calls and unknown modes return before it.
		AtmoSoundUtility.adjustToMode();
	}
}
