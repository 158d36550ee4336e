using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityBSONClient;

/// <summary>
/// Battle mode: a tap on the ground drops a unit of the selected type, a drag pans the camera. It
/// runs the battle clock, records the battle for its replay, reports the result to the server and
/// plays recorded battles back in replay mode.
/// </summary>
/// <remarks>
/// The replay entities are numbered in the order BeginBattle takes them: the attacking ship first,
/// then the buildings, then all offensive units, then the defensive units in the order they enter
/// the battle. The replay tables of ServerCmdIslandAttackDone list them in that order, so a replay
/// numbers them again from the tables alone.
/// </remarks>
[RequireComponent(typeof(DistanceCamera))]
public class BattleModeUI : MonoBehaviour
{
	/// <summary>
	/// The states of the input; the table stateUpdates is indexed by this enum's order.
	/// </summary>
	private enum State
	{
		Idle,
		Hold,
		Drag
	}

	private delegate void StateDelegate(BattleModeUI mode);

	private static StateDelegate[] stateUpdates =
	{
		IdleUpdate,
		HoldUpdate,
		DragUpdate
	};

	private const string ButtonName = "Left Click";

	private static BattleModeUI activeInstance = null;

	public static BattleModeUI ActiveInstance
	{
		get { return activeInstance; }
	}

	/// <summary>
	/// Seconds between the end of a battle and its report to the server, so the last blows are
	/// still seen.
	/// </summary>
	public float BattleEndDelayDuration = 2.0f;

	[Range(0.0f, 0.9f)]
	public float PointerThreshold = 0.01f;

	/// <summary>
	/// The loot counter of the battle HUD; optional.
	/// </summary>
	public BattleLootCounter LootCounter;

	private DistanceCamera distanceCamera = null;
	private State state = State.Idle;
	private Vector3 lastMousePosition = new Vector3();

	private int selectedTypeID = -1;
	private bool battleEnded = true;

	private List<BuildingState> recordedBuildings = new List<BuildingState>();
	private Collection<int> replayBuildingTable = new Collection<int>();
	private Collection<int> replayBuildingStatusTable = new Collection<int>();
	private Collection<int> replayOffensiveUnitTable = new Collection<int>();
	private Collection<int> replayDefensiveUnitTable = new Collection<int>();

	public void SetEnabled(bool value)
	{
		this.enabled = value;
		SwitchToState(State.Idle);

		// The perimeter shows where units may be dropped.
		Grid.ActiveInstance.Perimeter.MakeVisible(value);
	}

	/// <summary>
	/// Starts the recording. Every entity gets its replay index here, except the
	/// defensive units that enter later through RegisterDefensiveAgentForRecording.
	/// </summary>
	public void BeginBattle(BuildingState shipState, List<BuildingState> buildingStates, List<AgentState> offensiveAgentStates, List<AgentState> defensiveAgentStates)
	{
		battleEnded = false;
		selectedTypeID = -1;
		SwitchToState(State.Idle);

		recordedBuildings.Clear();
		recordedBuildings.Add(shipState);
		recordedBuildings.AddRange(buildingStates);
		// The ready list shrinks as units are dropped, so a copy is numbered.
		List<AgentState> offensiveStates = new List<AgentState>(offensiveAgentStates);

		replayBuildingTable = new Collection<int>();
		replayBuildingStatusTable = new Collection<int>();
		replayOffensiveUnitTable = new Collection<int>();
		replayDefensiveUnitTable = new Collection<int>();

		ReplayManager.RecordingStart();
		ReplayTrackRecorder[] recorders = ReplayManager.AllocateTrackRecorders((ushort)(recordedBuildings.Count + offensiveStates.Count));

		int index = 0;
		foreach (BuildingState buildingState in recordedBuildings)
		{
			buildingState.ReplayIndex = recorders[index++].GetEntityIndex();
			replayBuildingTable.Add(buildingState.InstanceID);
			replayBuildingStatusTable.Add(buildingState.Status);
		}
		foreach (AgentState agentState in offensiveStates)
		{
			agentState.ReplayIndex = recorders[index++].GetEntityIndex();
			replayOffensiveUnitTable.Add(agentState.Template.ID);
		}

		// The ship takes no position in a replay; it stays where the replay mode puts it.
		ReplayManager.RecordEvent(shipState.ReplayIndex, ReplayEventTypes.Spawn,
			GeneralHelper.ComputeQuantizedWorldIndex(PrefabLibrary.ActiveInstance.ShipAttackPosition.position));
		foreach (BuildingState buildingState in buildingStates)
		{
			if (buildingState.BuildingObject != null)
			{
				ReplayManager.RecordEvent(buildingState.ReplayIndex, ReplayEventTypes.Spawn,
					GeneralHelper.ComputeQuantizedWorldIndex(buildingState.BuildingObject.transform.position));
			}
		}

		// Only defenders already on the island (the heroes set up while scouting) are there now.
		if (defensiveAgentStates != null)
		{
			foreach (AgentState agentState in defensiveAgentStates)
			{
				if (agentState.AgentObject == null)
				{
					continue;
				}

				RegisterDefensiveAgentForRecording(agentState);
				ReplayManager.RecordEvent(agentState.ReplayIndex, ReplayEventTypes.Spawn,
					GeneralHelper.ComputeQuantizedWorldIndex(agentState.AgentObject.transform.position));
			}
		}

		if (LootCounter != null)
		{
			LootCounter.UpdateLoot();
		}

		Debug.Log("Battle " + BattleManager.ActiveInstance.BattleID + " has begun with " + recordedBuildings.Count + " buildings and "
			+ offensiveStates.Count + " units for " + GameConfiguration.BattleDuration + " seconds.");
	}

	/// <summary>
	/// Ends the battle now and reports it after the delay. Once ended, nothing more is dropped or
	/// counted as destroyed; later calls are ignored.
	/// </summary>
	public void EndBattle(float delay)
	{
		if (battleEnded)
		{
			return;
		}
		battleEnded = true;

		BattleTimer.ActiveInstance.StopCounter();
		BattleManager.ActiveInstance.DisarmAgents();
		Grid.ActiveInstance.ArmDefenses(false);

		if (BattleMenu.ActiveInstance != null)
		{
			BattleMenu.ActiveInstance.Close();
		}

		Debug.Log("Battle " + BattleManager.ActiveInstance.BattleID + " has ended with " + Mathf.FloorToInt(BattleManager.ActiveInstance.CalculateDestructionPercentage() * 100f)
			+ "% destruction, reporting in " + delay + " seconds.");
		Invoke("ReportBattle", delay);
	}

	public bool HasBattleEnded()
	{
		return battleEnded;
	}

	/// <summary>
	/// The unit type that the next tap drops, set by the battle menu.
	/// </summary>
	public void SetSelection(int typeID)
	{
		selectedTypeID = typeID;
	}

	/// <summary>
	/// Gives a defensive unit entering the battle the next replay index. It must run before the
	/// unit's spawn is recorded.
	/// </summary>
	public void RegisterDefensiveAgentForRecording(AgentState agentState)
	{
		ReplayTrackRecorder[] recorders = ReplayManager.AllocateTrackRecorders(1);
		if (recorders == null)
		{
			return;
		}

		agentState.ReplayIndex = recorders[0].GetEntityIndex();
		replayDefensiveUnitTable.Add(agentState.Template.ID);
	}

	void Awake()
	{
		activeInstance = this;
		distanceCamera = gameObject.GetComponent<DistanceCamera>();

		NetworkSetup();
	}

	void Update()
	{
		if (!battleEnded)
		{
			// The battle ends when the clock of the battle HUD, which IngameUi started, has run out.
			if (BattleTimer.ActiveInstance.RemainingSeconds <= 0.0f)
			{
				EndBattle(BattleEndDelayDuration);
			}

			if (LootCounter != null)
			{
				LootCounter.UpdateLoot();
			}
		}

		stateUpdates[(int)state](this);
	}

	private void NetworkSetup()
	{
		CommandProcessor.RegisterCallback(typeof(ClientCmdIslandAttackDoneResp), AttackDoneCallback);
		CommandProcessor.RegisterCallback(typeof(ClientCmdIslandAttackReplayResp), ReplayCallback);
	}

	/// <summary>
	/// Sends the result with the recorded replay. The deployed units are gone from the ship
	/// whatever the server answers.
	/// </summary>
	private void ReportBattle()
	{
		BattleManager battleManager = BattleManager.ActiveInstance;

		ReplayManager.RecordingStop();
		byte[] replayEventData = new byte[ReplayManager.ComputeReplayEventDataSize()];
		ReplayManager.SerializeTracksToBytes(ref replayEventData);

		// Damage is the health lost, the template's full health for a destroyed building.
		Collection<BuildingDamageDAO> damagedBuildings = new Collection<BuildingDamageDAO>();
		foreach (BuildingState buildingState in recordedBuildings)
		{
			int damage = 0;
			if (battleManager.DestroyedBuildings.Contains(buildingState))
			{
				damage = buildingState.Template.Health;
			}
			else if (buildingState.BuildingHealth != null)
			{
				damage = Mathf.RoundToInt((1.0f - buildingState.BuildingHealth.Percentage) * buildingState.Template.Health);
			}

			if (damage > 0)
			{
				BuildingDamageDAO damageDAO = new BuildingDamageDAO();
				damageDAO.userBuildingRef = buildingState.InstanceID;
				damageDAO.damage = damage;
				damagedBuildings.Add(damageDAO);
			}
		}

		Collection<int> killedUnitIds = new Collection<int>();
		foreach (AgentState agentState in battleManager.GetLostOffensiveAgentStates())
		{
			killedUnitIds.Add(agentState.InstanceID);
		}

		ServerCmdIslandAttackDone command = new ServerCmdIslandAttackDone(battleManager.BattleID, battleManager.DetermineWinnerUserID(),
			damagedBuildings, killedUnitIds, replayBuildingTable, replayBuildingStatusTable, replayOffensiveUnitTable,
			replayDefensiveUnitTable, replayEventData, Tutorial.isActive);
		command.averageDamage = Mathf.FloorToInt(battleManager.CalculateDestructionPercentage() * 100f);
		CommandQueue.PushToServer(command);

		GameState.PlayerState.RemoveDeployedAgents();
	}

	/// <summary>
	/// Takes the loot the server granted and shows the result.
	/// </summary>
	private static void AttackDoneCallback(IClientCmd command, Object parameter)
	{
		ClientCmdIslandAttackDoneResp response = (ClientCmdIslandAttackDoneResp)command;

		GameState.PlayerState.Jewels = response.credit.jewels;
		BuildModeUI.UpdatePlayerStorages(response.storageBuildings);

		if (GameState.ActiveMode != GameState.BATTLEMODE)
		{
			Debug.LogWarning("Ignoring the battle result outside of battle mode.");
			return;
		}

		if (response.errorCode != -1)
		{
			Debug.Log("Server has denied the result of the battle with ID " + BattleManager.ActiveInstance.BattleID + ": Error code " + response.errorCode + ".");
		}

		// Without loot the result shows nothing gained.
		BattleLootDAO battleLoot = response.battleLoot;
		int workers = 0;
		LootDAO loot = new LootDAO();
		if (battleLoot != null)
		{
			workers = battleLoot.workerJewels + battleLoot.workerChicken + battleLoot.workerGold;
			if (battleLoot.loot != null)
			{
				loot = battleLoot.loot;
			}
		}

		BattleManager.ActiveInstance.SetLoot(loot.jewels, loot.chicken, loot.gold, workers, loot.skulls, BattleManager.ActiveInstance.BattleID);
		GameState.PlayerState.Skulls += loot.skulls;
		GameState.PlayerState.ExperiencePoints += loot.xp;

		Debug.Log("Server has granted for the battle with ID " + BattleManager.ActiveInstance.BattleID + ": " + loot.jewels + " J, " + loot.chicken + " C, "
			+ loot.gold + " G, " + workers + " workers, " + loot.skulls + " skulls, " + loot.xp + " XP.");

		GameState.SwitchMode(GameState.LOOTMODE);
	}

	/// <summary>
	/// Builds the defender's island as it was attacked, switches to replay mode and plays the
	/// recording back. Asked again from replay mode (the repeat button), the island is built anew.
	/// </summary>
	private static void ReplayCallback(IClientCmd command, Object parameter)
	{
		ClientCmdIslandAttackReplayResp response = (ClientCmdIslandAttackReplayResp)command;

		if (response.island == null || response.island.buildings == null || response.replayEventData == null)
		{
			Debug.Log("Server has denied the replay of the battle with ID " + response.battleRef + ".");
			return;
		}

		UserState opponentState = GameState.OpponentState;
		// The attacker shown stays the one the battle log set.
		int attackerID = opponentState.UserID;
		string attackerName = opponentState.Name;
		int attackerSkulls = opponentState.Skulls;
		int attackerExperience = opponentState.ExperiencePoints;
		if (GameState.ActiveMode == GameState.REPLAYMODE)
		{
			GameState.SwitchMode(GameState.BUILDMODE);
		}
		opponentState.Clear();
		opponentState.UserID = attackerID;
		opponentState.Name = attackerName;
		opponentState.Skulls = attackerSkulls;
		opponentState.ExperiencePoints = attackerExperience;

		foreach (BuildingDAO buildingDAO in response.island.buildings)
		{
			BuildingState buildingState = BuildingState.FromDAO(buildingDAO);
			opponentState.AddBuildingState(buildingState);
			if (buildingState.Template.ResourceGenerationPerHour > 0)
			{
				BuildingResourceTimer.Stop(buildingState);
			}
		}

		BattleManager.ActiveInstance.InitalizeBattle(response.battleRef, response.seed);
		BattleManager.ActiveInstance.SetBattleLoot(0, 0, 0);
		GameState.SwitchMode(GameState.REPLAYMODE);

		activeInstance.StartPlayback(response);
	}

	private void StartPlayback(ClientCmdIslandAttackReplayResp response)
	{
		int buildingCount = response.replayBuildingTable == null ? 0 : response.replayBuildingTable.Count;
		int offensiveCount = response.replayOffensiveUnitTable == null ? 0 : response.replayOffensiveUnitTable.Count;
		int defensiveCount = response.replayDefensiveUnitTable == null ? 0 : response.replayDefensiveUnitTable.Count;
		int trackCount = buildingCount + offensiveCount + defensiveCount;

		ReplayManager.PlaybackStart();
		ReplayTrackPlayer[] players = ReplayManager.AllocateTrackPlayers((ushort)Mathf.Min(trackCount, ushort.MaxValue));
		if (players == null)
		{
			ReplayManager.PlaybackStop();
			return;
		}

		ReplayManager.DeserializeTracksFromBytes(response.replayEventData);
		// A corrupt recording has stopped the playback already.
		if (!ReplayManager.IsActive())
		{
			return;
		}

		UserState opponentState = GameState.OpponentState;
		for (int i = 0; i < buildingCount; i++)
		{
			// The first entry is the attacking ship, played by the ship the replay shows.
			BuildingState buildingState = (i == 0 ? opponentState.ShipState : opponentState.GetBuildingState(response.replayBuildingTable[i]));
			if (buildingState == null || buildingState.BuildingObject == null)
			{
				continue;
			}

			buildingState.ReplayIndex = players[i].EntityIndex;
			ShooterBuilding shooter = buildingState.BuildingObject.GetComponentInChildren<ShooterBuilding>();
			ReplayBuilding replayBuilding = buildingState.BuildingObject.AddComponent<ReplayBuilding>();
			if (shooter != null)
			{
				replayBuilding.SetUp(buildingState, shooter.GetArcher(), shooter.GetTurret(), shooter.ProjectilePrefab, shooter.GetFxPosition());
			}
			else
			{
				replayBuilding.SetUp(buildingState, null, null, null, null);
			}
			replayBuilding.SetupEventHandlers(players[i]);
		}

		for (int i = 0; i < offensiveCount; i++)
		{
			CreateReplayAgent(response.replayOffensiveUnitTable[i], false, players[buildingCount + i]);
		}

		for (int i = 0; i < defensiveCount; i++)
		{
			CreateReplayAgent(response.replayDefensiveUnitTable[i], true, players[buildingCount + offensiveCount + i]);
		}

		Debug.Log("Playing back the battle with ID " + response.battleRef + ": " + buildingCount + " buildings, " + offensiveCount
			+ " offensive and " + defensiveCount + " defensive units.");
	}

	/// <summary>
	/// Creates the unit of a track that spawns, hidden until its spawn, and drives it by the
	/// track instead of its own behaviour. A zombie comes from the zombified prefab of the unit it
	/// is made from.
	/// </summary>
	private void CreateReplayAgent(int templateID, bool isDefensive, ReplayTrackPlayer player)
	{
		if (!player.HasEventOfType(ReplayEventTypes.Spawn))
		{
			return;
		}

		AgentTemplate template = TemplateDB.GetAgentTemplateByID(templateID);
		if (template == null)
		{
			return;
		}

		GameObject prefab = PrefabDB.ActiveInstance.GetAgentPrefab(template.TypeID, template.Level);
		if (prefab == null)
		{
			AgentTemplate original = TemplateDB.GetAgentTemplateByZombiefiedID(template.TypeID);
			if (original != null)
			{
				prefab = PrefabDB.ActiveInstance.GetZombifiedAgentPrefab(original.TypeID, original.Level);
			}
		}
		if (prefab == null)
		{
			Debug.LogWarning("There is no prefab for the replayed agent template ID " + templateID + "! Skipping.");
			return;
		}

		AgentState agentState = new AgentState();
		agentState.InstanceID = -1;
		agentState.BuildingInstanceID = -1;
		agentState.IsDefensive = isDefensive;
		agentState.ReplayIndex = player.EntityIndex;
		agentState.Template = template;

		agentState.AgentObject = (GameObject)Instantiate(prefab);
		agentState.AgentObject.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
		agentState.AgentHealth = agentState.AgentObject.GetComponent<Health>();
		BuildingFactory.SetAgentName(agentState);
		agentState.AgentObject.SendMessage("Spawn", agentState);

		if (agentState.Kind == ProjectileAgent.KIND)
		{
			ProjectileAgent projectileAgent = agentState.AgentObject.GetComponent<ProjectileAgent>();
			projectileAgent.enabled = false;
			ReplayProjectile replayProjectile = agentState.AgentObject.AddComponent<ReplayProjectile>();
			replayProjectile.SetUp(agentState, projectileAgent.ExplosionFx, projectileAgent.Trail, projectileAgent.Height);
			replayProjectile.SetupEventHandlers(player);
		}
		else
		{
			BattleAgent battleAgent = agentState.AgentObject.GetComponent<BattleAgent>();
			if (battleAgent != null)
			{
				battleAgent.enabled = false;
			}

			ReplayAgent replayAgent = agentState.AgentObject.AddComponent<ReplayAgent>();
			replayAgent.SetUp(agentState);
			// The replay is watched by the defender, so the colours are the other way round.
			agentState.AgentHealth.Initialize(template.Health, isDefensive ? PrefabLibrary.ActiveInstance.ColorHealthbarAllies : PrefabLibrary.ActiveInstance.ColorHealthbarEnemies, isDefensive);
			replayAgent.SetupEventHandlers(player);
		}

		agentState.AgentObject.SetActive(false);
	}

	/// <summary>
	/// Drops the next ready unit of the selected type where the pointer meets the ground, outside
	/// the perimeter unless it is a projectile fired from the ship. With no such unit left the
	/// fighting hero is guided there instead.
	/// </summary>
	private void Drop(Vector3 screenPosition)
	{
		if (battleEnded || Tutorial.PreventPirateSpawning)
		{
			return;
		}

		Vector3 position;
		if (!GeneralHelper.CalculateHitPosition(screenPosition, out position))
		{
			return;
		}
		// Quantized as the replay stores it, so the replay spawns the unit at the same point.
		position = GeneralHelper.ComputeQuantizedWorldPosition(position);

		BattleManager battleManager = BattleManager.ActiveInstance;
		if (battleManager.GetOffensiveAgentCount(selectedTypeID) <= 0)
		{
			GuideHero(position);
			return;
		}

		AgentTemplate typeTemplate = TemplateDB.GetAgentTemplateByType(selectedTypeID, 1);
		bool isProjectile = typeTemplate != null && typeTemplate.Filter.Contains(AgentFilter.PROJECTILE_BIT);
		if (!isProjectile && !Grid.ActiveInstance.CanSpawnAt(position))
		{
			Debug.Log("Units cannot be dropped inside the perimeter at " + position + ".");
			return;
		}

		AgentState agentState = battleManager.GetNextReadyOffensiveAgentState(selectedTypeID);
		if (agentState == null)
		{
			return;
		}

		ReplayManager.RecordEvent(agentState.ReplayIndex, ReplayEventTypes.Spawn, GeneralHelper.ComputeQuantizedWorldIndex(position));
		battleManager.CreateOffensiveAgent(agentState, PrefabDB.ActiveInstance.GetAgentPrefab(agentState.Template.TypeID, agentState.Template.Level), position);

		CommandQueue.PushToServer(new ServerCmdIslandAttackSpawnUnit(battleManager.BattleID, agentState.InstanceID));
	}

	private void GuideHero(Vector3 position)
	{
		if (selectedTypeID != SpecialIDsTable.ActiveInstance.HeroTypeID)
		{
			return;
		}

		foreach (AgentState agentState in BattleManager.ActiveInstance.GetFightingOffensiveAgentStates())
		{
			if (agentState.Template.TypeID == selectedTypeID && agentState.AgentObject != null)
			{
				BattleManager.ActiveInstance.GuideAgentTo(agentState, position);
				return;
			}
		}
	}

	private void SwitchToState(State nextState)
	{
		state = nextState;
	}

	private static void IdleUpdate(BattleModeUI mode)
	{
		// Presses over the HUD or the unit cards neither drop nor pan.
		bool inUi = IngameUi.ActiveInstance.IsPointerInside()
			|| (BattleMenu.ActiveInstance != null && BattleMenu.ActiveInstance.IsPointerInside());
		if (inUi)
		{
			return;
		}

		if (Input.GetButtonDown(ButtonName))
		{
			mode.lastMousePosition = Input.mousePosition;
			mode.distanceCamera.GlideToStop(Vector3.zero);
			mode.SwitchToState(State.Hold);
		}
	}

	/// <summary>
	/// A release before the pointer leaves the threshold is a tap, which drops a unit; moving
	/// beyond it over the ground pans instead.
	/// </summary>
	private static void HoldUpdate(BattleModeUI mode)
	{
		if (Input.GetButtonUp(ButtonName))
		{
			mode.Drop(mode.lastMousePosition);
			mode.SwitchToState(State.Idle);
			return;
		}

		Vector3 mousePosition = Input.mousePosition;
		Vector3 ground;
		bool belowThreshold = GeneralHelper.PointerBelowScreenThreshold(mousePosition, mode.lastMousePosition, mode.PointerThreshold);
		if (!belowThreshold && mode.distanceCamera.CanMove() && GeneralHelper.CalculateHitPosition(mousePosition, out ground))
		{
			mode.lastMousePosition = mousePosition;
			mode.SwitchToState(State.Drag);
		}
	}

	private static void DragUpdate(BattleModeUI mode)
	{
		Vector3 mousePosition = Input.mousePosition;
		Vector3 newWorldPosition = new Vector3();
		bool onGround = mode.distanceCamera.CanMove() && GeneralHelper.CalculateHitPosition(mousePosition, out newWorldPosition);

		if (Input.GetButtonUp(ButtonName))
		{
			if (onGround)
			{
				Vector3 oldWorldPosition = newWorldPosition;
				GeneralHelper.CalculateHitPosition(mode.lastMousePosition, out newWorldPosition);
				mode.distanceCamera.GlideToStop((newWorldPosition - oldWorldPosition) / Time.smoothDeltaTime);
			}

			mode.SwitchToState(State.Idle);
			return;
		}

		if (onGround)
		{
			Vector3 oldWorldPosition = newWorldPosition;
			GeneralHelper.CalculateHitPosition(mode.lastMousePosition, out newWorldPosition);
			mode.distanceCamera.MoveBy(newWorldPosition - oldWorldPosition);
			mode.lastMousePosition = mousePosition;
		}
	}
}
