/*
 * Keeps one player's account data, currencies, payment bonuses, buildings and agents, and keeps
 * derived indexes in step with them. Adding or removing a building runs it through the
 * special-building handlers, which store single references to buildings with certain filter values
 * and file resource buildings as generators or storages by resource type; removal clears them
 * again. Agents move between queued, ready and battle lists, and each list change runs handlers
 * that track the hero and count projectile agents, while battle agents also occupy ship space.
 * Special-building handling is skipped while no SpecialIDsTable is active, so SetUpBuildings
 * reruns it for every building and then reassigns builders to waiting buildings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityBSONClient;
using UnityEngine;

public class UserState
{
	public UserState()
	{
	}

	#region Constants

	/// <summary>
	/// Codes compared with PaymentBonusDAO.bonus in the boni setter to pick which bonus field an
	/// entry sets; an entry with any other code is ignored.
	/// </summary>
	public const int Bonustype_Diebstahlversicherung = 1;
	public const int Bonustype_Baumeister = 2;
	public const int Bonustype_Kampfrabatt = 3;
	public const int Bonustype_Wechselbalg = 4;

	#endregion
	
	#region Member variables

	public int UserID;
	public int ServerRef;
	public int PortalID;

	public int Gold;
	public int Chicken;
	public int Jewels;
	public int Skulls;
	public int JakeLevel;
	/// <summary>
	/// level has no setter and is recomputed only when ExperiencePoints is assigned; Clear zeroes
	/// both fields directly, so no UI refresh happens there.
	/// </summary>
	private int experiencePoints;
	private int level;
	public int TutorialLevel;

	public bool HasShield;
	public string Name;

	public long LastLoginTimestamp;
	public long LastLogoutTimestamp;

	private int _bonus_Diebstahlversicherung;
	private int _bonus_Baumeister;
	private int _bonus_Kampfrabatt;
	private int _bonus_Wechselbalg;

	/// <summary>
	/// Last assigned bonus collection; assigning it through boni recomputes the four bonus fields.
	/// </summary>
	private Collection<PaymentBonusDAO> _boni;

	/// <summary>
	/// Every building of the player; the resource dictionaries, special references and builder
	/// tasks below hold states that were added here.
	/// </summary>
	private List<BuildingState> buildingStates = new List<BuildingState>();
	/// <summary>
	/// Resource type ID to the buildings that generate it, filled and emptied by the
	/// special-building handlers; the storage dictionary below does the same for storing buildings
	/// and feeds the storage sums.
	/// </summary>
	private Dictionary<int, List<BuildingState>> resourceGenerators = new Dictionary<int, List<BuildingState>>();
	private Dictionary<int, List<BuildingState>> resourceStorages = new Dictionary<int, List<BuildingState>>();

	/// <summary>
	/// Set by the special-building handlers when a building's filter equals one of the special
	/// values; a later building with the same filter replaces the reference, and removing such a
	/// building sets it to null.
	/// </summary>
	private BuildingState homeBaseState;
	private BuildingState allianceCaveState;
	private BuildingState shipState;
	private BuildingState builderState;
	private BuildingState lighthouseState;
	private BuildingState campState;
	private BuildingState shrineState;

	/// <summary>
	/// Buildings currently holding a builder; AllocateBuilder caps the count at BuilderCapacity,
	/// and the 3 only sets the list's starting capacity.
	/// </summary>
	private List<BuildingState> builderTasks = new List<BuildingState>(3);

	private List<AgentState> battleAgentStates = new List<AgentState>();
	private List<AgentState> readyAgentStates = new List<AgentState>();
	private List<AgentState> queuedAgentStates = new List<AgentState>();

	/// <summary>
	/// Running totals: summed Template.Size of battle agents, and the number of projectile agents
	/// across all three lists; SetShip rebuilds both from the lists.
	/// </summary>
	private int occupiedShipSpace;
	private int occupiedProjectileSlots;

	/// <summary>
	/// One upgrade per agent type ID; AddAgentUpgrade uses Dictionary.Add, which throws for a type
	/// already present.
	/// </summary>
	private Dictionary<int, AgentUpgrade> agentUpgrades = new Dictionary<int, AgentUpgrade>();
	private AgentState heroState;

	#endregion

	#region Properties
	
	public int Bonus_Diebstahlversicherung 
	{
		get 
		{
			return _bonus_Diebstahlversicherung;
		}
		set 
		{
			_bonus_Diebstahlversicherung = value;
			// Runs on every assignment, including the reset to 0 at the start of the boni setter,
			// so the shield icon refreshes even when no entry of this type follows.
			ShieldIcon.updateStatus();
		}
	}

		public int Bonus_Baumeister {
				get {
						return _bonus_Baumeister;
				}
				set {
						_bonus_Baumeister = value;
				}
		}

		public int Bonus_Kampfrabatt {
				get {
						return _bonus_Kampfrabatt;
				}
				set {
						_bonus_Kampfrabatt = value;
				}
		}

		public int Bonus_Wechselbalg {
				get {
						return _bonus_Wechselbalg;
				}
				set {
						_bonus_Wechselbalg = value;
				}
		}

		public Collection<PaymentBonusDAO> boni {

				get {
						return _boni;
				}

				set {
						_boni = value;

						// All four fields go to 0 first so a bonus missing from the new collection
						// ends up cleared; a null collection leaves them all at 0.
						Bonus_Diebstahlversicherung = 0;
						Bonus_Baumeister = 0;
						Bonus_Kampfrabatt = 0;
						Bonus_Wechselbalg = 0;

						if (_boni != null)
						foreach (PaymentBonusDAO bonus in boni) {
							// BuilderIcon is refreshed only when a Baumeister entry is present,
							// after its value is stored; the Kampfrabatt and Wechselbalg setters
							// refresh nothing.
							switch (bonus.bonus) {
								case Bonustype_Diebstahlversicherung:
							Bonus_Diebstahlversicherung = bonus.amount;
									break;

								case Bonustype_Baumeister:
							Bonus_Baumeister = bonus.amount;
									
							//update Icon in the scene
							BuilderIcon.updateStatus();
									break;

								case Bonustype_Kampfrabatt:
							Bonus_Kampfrabatt = bonus.amount;
									break;
								case Bonustype_Wechselbalg:
							Bonus_Wechselbalg = bonus.amount;
									break;
							}
						}
				}
		}

	public int ExperiencePoints
	{
		get { return experiencePoints; }
		set
		{
			experiencePoints = value;
			level = CalculateLevel(experiencePoints);
			// Skips the UI refresh when no IngameUi instance is active.
			if (IngameUi.ActiveInstance)
			{
				IngameUi.ActiveInstance.UpdateValues();
			}
		}
	}

	public int Level
	{
		get { return level; }
	}

	public BuildingState HomeBaseState
	{
		get { return homeBaseState; }
	}

	public BuildingState AllianceCaveState
	{
		get { return allianceCaveState; }
	}

	public BuildingState ShipState
	{
		get { return shipState; }
	}

	public BuildingState BuilderState
	{
		get { return builderState; }
	}

	public BuildingState LighthouseState
	{
		get { return lighthouseState; }
	}

	public BuildingState CampState
	{
		get { return campState; }
	}

	public BuildingState ShrineState
	{
		get { return shrineState; }
	}

	public List<BuildingState> BuildingStates
	{
		get { return buildingStates; }
	}

	/// <summary>
	/// -1 means no builder building exists; AllocateBuilder returns before comparing against it in
	/// that case, since builderState is then null.
	/// </summary>
	public int BuilderCapacity
	{
		get
		{
			var capacity = -1;
			if (builderState != null)
			{
				capacity = builderState.Template.Slots;
			}
			return capacity;
		}
	}

	public int BusyBuilderCount
	{
		get { return builderTasks.Count; }
	}

	/// <summary>
	/// -1 when there is no ship; AllocateShipSpace only warns about overflow when this is positive,
	/// so agents can be counted without a ship.
	/// </summary>
	public int ShipCapacity
	{
		get
		{
			var capacity = -1;
			if (shipState != null)
			{
				capacity = shipState.Template.Slots;
			}
			return capacity;
		}
	}

	public int OccupiedShipSpace
	{
		get { return occupiedShipSpace; }
	}

	public int ProjecileWeaponCount
	{
		get { return occupiedProjectileSlots; }
	}

	public AgentState HeroState
	{
		get { return heroState; }
	}

	public List<AgentState> BattleAgentStates
	{
		get { return battleAgentStates; }
	}

	public List<AgentState> ReadyAgentStates
	{
		get { return readyAgentStates; }
	}

	public List<AgentState> QueuedAgentStates
	{
		get { return queuedAgentStates; }
	}

	/// <summary>
	/// Returns the dictionary's live value view, so later AddAgentUpgrade or Clear calls show up in
	/// a reference the caller holds.
	/// </summary>
	public ICollection<AgentUpgrade> AgentUpgrades
	{
		get { return agentUpgrades.Values; }
	}

	#endregion

	#region Methods

	/// <summary>
	/// Linear search returning the first building with the instance ID, or null when none matches.
	/// </summary>
	public BuildingState GetBuildingState(int instanceID)
	{
		BuildingState state = null;
		foreach (var buildingState in buildingStates)
		{
			if (buildingState.InstanceID != instanceID)
			{
				continue;
			}
			state = buildingState;
			break;
		}
		return state;
	}

	/// <summary>
	/// Highest template level among buildings of the type, 0 if the player has none; e.g. buildings
	/// of one type at levels 2 and 4 give 4.
	/// </summary>
	public int GetMaxLevelForTypeID(int typeID)
	{
		var maxLevel = 0;
		foreach (var buildingState in buildingStates)
		{
			var template = buildingState.Template;
			if (template.TypeID == typeID && template.Level > maxLevel)
			{
				maxLevel = template.Level;
			}
		}
		return maxLevel;
	}

	public void PrepareReadyAgentsForBattle()
	{
		// Iterates over a copy because RemoveReadyAgentState removes from readyAgentStates, and
		// changing a list during its own foreach throws. Each agent's hero or projectile
		// bookkeeping is undone and redone, leaving those totals unchanged, while its ship space
		// is newly allocated.
		foreach (var agentState in new List<AgentState>(readyAgentStates))
		{
			RemoveReadyAgentState(agentState);
			AddBattleAgentState(agentState);
		}
	}

	/// <summary>
	/// Each break only leaves its own loop, so all three lists are searched and a match in a later
	/// list replaces an earlier one: an ID found in both the ready and queued lists returns the
	/// queued agent. Null when no list has it.
	/// </summary>
	public AgentState GetAgentState(int instanceID)
	{
		AgentState state = null;
		foreach (var agentState in battleAgentStates)
		{
			if (agentState.InstanceID != instanceID)
			{
				continue;
			}
			state = agentState;
			break;
		}
		foreach (var agentState in readyAgentStates)
		{
			if (agentState.InstanceID != instanceID)
			{
				continue;
			}
			state = agentState;
			break;
		}
		foreach (var agentState in queuedAgentStates)
		{
			if (agentState.InstanceID != instanceID)
			{
				continue;
			}
			state = agentState;
			break;
		}
		return state;
	}

	/// <summary>
	/// Same search over the battle and ready lists only; a ready match wins over a battle match.
	/// </summary>
	public AgentState GetBattleReadyAgentState(int instanceID)
	{
		AgentState state = null;
		foreach (var agentState in battleAgentStates)
		{
			if (agentState.InstanceID != instanceID)
			{
				continue;
			}
			state = agentState;
			break;
		}
		foreach (var agentState in readyAgentStates)
		{
			if (agentState.InstanceID != instanceID)
			{
				continue;
			}
			state = agentState;
			break;
		}
		return state;
	}

	public AgentState GetQueuedAgentState(int instanceID)
	{
		AgentState state = null;
		foreach (var agentState in queuedAgentStates)
		{
			if (agentState.InstanceID != instanceID)
			{
				continue;
			}
			state = agentState;
			break;
		}
		return state;
	}

	public AgentUpgrade AddAgentUpgrade(AgentTemplate typeTemplate)
	{
		var upgradeState = new AgentUpgrade();
		upgradeState.Template = typeTemplate;
		// Throws ArgumentException if this type already has an upgrade; check GetAgentUpgrade
		// first.
		agentUpgrades.Add(typeTemplate.TypeID, upgradeState);
		return upgradeState;
	}

	/// <summary>
	/// Returns null instead of throwing for a type without an upgrade.
	/// </summary>
	public AgentUpgrade GetAgentUpgrade(int typeID)
	{
		if (!agentUpgrades.ContainsKey(typeID))
		{
			return null;
		}
		return agentUpgrades[typeID];
	}

	/// <summary>
	/// Resets the player for reuse; ServerRef, PortalID, JakeLevel, TutorialLevel, boni and the
	/// bonus fields keep their values.
	/// </summary>
	public void Clear()
	{
		UserID = 0;
		Gold = 0;
		Chicken = 0;
		Jewels = 0;
		Skulls = 0;
		experiencePoints = 0;
		level = 0;
		HasShield = false;
		Name = string.Empty;
		LastLoginTimestamp = 0;
		LastLogoutTimestamp = 0;

		homeBaseState = null;
		allianceCaveState = null;
		shipState = null;
		builderState = null;
		lighthouseState = null;
		campState = null;
		shrineState = null;

		// Buildings go through RemoveBuildingState on a copy, which stops generator timers and
		// clears resource lists and special references before the list itself is emptied.
		foreach (var buildingState in new List<BuildingState>(buildingStates))
		{
			RemoveBuildingState(buildingState);
		}
		buildingStates.Clear();

		foreach (var generatorStates in resourceGenerators.Values)
		{
			generatorStates.Clear();
		}
		resourceGenerators.Clear();

		foreach (var storageStates in resourceStorages.Values)
		{
			storageStates.Clear();
		}
		resourceStorages.Clear();

		builderTasks.Clear();

		// Zeroed after the buildings are removed because removing a ship runs SetShip(null), which
		// recounts space and slots from the agent lists that are still filled at that point.
		occupiedShipSpace = 0;
		occupiedProjectileSlots = 0;

		heroState = null;
		battleAgentStates.Clear();
		readyAgentStates.Clear();
		queuedAgentStates.Clear();

		agentUpgrades.Clear();
	}

	/// <summary>
	/// Level is the square root of experience over ExperienceToLevelScale, plus one, truncated;
	/// e.g. with a scale of 100, 2500 points give sqrt(25)+1 = 6 and 0 points give 1.
	/// </summary>
	public static int CalculateLevel(int experiencePoints)
	{
		var level = Mathf.Sqrt(experiencePoints / GameConfiguration.ExperienceToLevelScale) + 1;
		return (int)level;
	}

	public void AddBuildingState(BuildingState buildingState)
	{
		buildingStates.Add(buildingState);
		HandleSpecialBuildingCreation(buildingState);
	}

	/// <summary>
	/// All buildings are added before any is handled, then handled in list order, so of two
	/// buildings with the same special filter the later one ends up referenced.
	/// </summary>
	public void AddBuildingStates(List<BuildingState> buildingStates)
	{
		this.buildingStates.AddRange(buildingStates);
		buildingStates.ForEach(state => HandleSpecialBuildingCreation(state));
	}

	/// <summary>
	/// Special references and resource lists are cleared before the building leaves the list;
	/// unlike creation, this runs even without an active SpecialIDsTable.
	/// </summary>
	public void RemoveBuildingState(BuildingState buildingState)
	{
		HandleSpecialBuildingDestruction(buildingState);
		buildingStates.Remove(buildingState);
	}
	
	/// <summary>
	/// Call after buildings were added while no SpecialIDsTable was active, or whenever builder
	/// tasks must be rebuilt. Rerunning creation does not file resource buildings twice, since
	/// duplicates are refused with a warning before a second timer starts; SetBuilder empties
	/// builderTasks, which the loop below refills.
	/// </summary>
	public void SetUpBuildings()
	{
		buildingStates.ForEach(state => HandleSpecialBuildingCreation(state)
													);
		// Only buildings still waiting need a builder; those with WaitSeconds of 0 or less are
		// skipped.
		foreach(var buildingState in buildingStates)
		{
			if(buildingState.WaitSeconds <= 0)
			{
				continue;
			}
			
		
			// These checks read the waiting building in this loop. Without a builder building,
			// AllocateBuilder only logs a warning.
			if(buildingState.Status == BuildingStatus.CONSTRUCTION && buildingState.Template.BuildDuration<= 1)
			{
				continue;
			}
			// This looks up the waiting building's next level. Its build duration decides whether
			// upgrades take a builder.
			var nextLevelBuildingTemplate = TemplateDB.GetNextLevelBuildingTemplate(buildingState.Template);
			if(buildingState.Status == BuildingStatus.UPGRADING && nextLevelBuildingTemplate.BuildDuration <= 1)
			{
				continue;
			}	
			
			// Waiting buildings in any other status reach this call too; once BuilderCapacity
			// tasks exist, AllocateBuilder warns and refuses the rest, so with 2 slots only the
			// first two qualifying buildings in list order get a builder.
			AllocateBuilder(buildingState);
		}
		
	}

	/// <summary>
	/// Timers are shown only in build mode, while HideTimers runs in any mode.
	/// </summary>
	public void ShowTimers()
	{
		if (GameState.ActiveMode != GameState.BUILDMODE)
		{
			Debug.LogWarning("Timers can only be shown in build mode! Ignoring.");
			return;
		}
		BuildingActivityTimer.ShowAll();
		BuildingResourceTimer.ShowAll();
	}

	public void HideTimers()
	{
		BuildingActivityTimer.HideAll();
		BuildingResourceTimer.HideAll();
	}

	#region Support

	private void HandleSpecialBuildingCreation(BuildingState buildingState)
	{
		// Without an active SpecialIDsTable nothing is recorded, not even resource buildings;
		// SetUpBuildings redoes this later.
		if (SpecialIDsTable.ActiveInstance == null)
		{
			return;
		}

		var template = buildingState.Template;

		var filter = template.Filter;
		// At most one special reference is set, chosen by the first special value the building's
		// filter equals.
		if (filter.Equals((int)BuildingFilter.HOME_BASE))
		{
			SetHomeBase(buildingState);
		}
		else if (filter.Equals((int)BuildingFilter.ALLIANCE_CAVE))
		{
			SetAllianceCave(buildingState);
		}
		else if (filter.Equals((int)BuildingFilter.BUILDER))
		{
			SetBuilder(buildingState);
		}
		else if (filter.Equals((int)BuildingFilter.CAMP))
		{
			SetCamp(buildingState);
		}
		else if (filter.Equals((int)BuildingFilter.SHRINE))
		{
			SetShrine(buildingState);
		}
		else if (filter.Equals((int)BuildingFilter.LIGHTHOUSE))
		{
			SetLighthouse(buildingState);
		}
		else if (filter.Equals((int)BuildingFilter.SHIP))
		{
			SetShip(buildingState);
		}

		// Only resource buildings with positive capacity are filed; any positive hourly generation
		// makes one a generator, otherwise it is a storage, so a building is never in both
		// dictionaries.
		if (template.ResourceCapacity <= 0 || !template.Filter.Contains(BuildingFilter.RESOURCE_BIT))
		{
			return;
		}
		if (template.ResourceGenerationPerHour > 0)
		{
			AddResourceGenerator(buildingState);
		}
		else
		{
			AddResourceStorage(buildingState);
		}
	}

	private void HandleSpecialBuildingDestruction(BuildingState buildingState)
	{
		var template = buildingState.Template;

		var filter = template.Filter;
		// The reference for the building's filter is set to null whether or not this building is
		// the one stored there.
		if (filter.Equals((int)BuildingFilter.HOME_BASE))
		{
			SetHomeBase(null);
		}
		else if (filter.Equals((int)BuildingFilter.ALLIANCE_CAVE))
		{
			SetAllianceCave(null);
		}
		else if (filter.Equals((int)BuildingFilter.BUILDER))
		{
			SetBuilder(null);
		}
		else if (filter.Equals((int)BuildingFilter.CAMP))
		{
			SetCamp(null);
		}
		else if (filter.Equals((int)BuildingFilter.SHRINE))
		{
			SetShrine(null);
		}
		else if (filter.Equals((int)BuildingFilter.LIGHTHOUSE))
		{
			SetLighthouse(null);
		}
		else if (filter.Equals((int)BuildingFilter.SHIP))
		{
			SetShip(null);
		}

		if (template.ResourceCapacity <= 0 || !template.Filter.Contains(BuildingFilter.RESOURCE_BIT))
		{
			return;
		}
		if (template.ResourceGenerationPerHour > 0)
		{
			RemoveResourceGenerator(buildingState);
		}
		else
		{
			RemoveResourceStorage(buildingState);
		}
	}

	private void AddResourceGenerator(BuildingState buildingState)
	{
		List<BuildingState> currentGenerators;
		if (resourceGenerators.ContainsKey(buildingState.Template.ResourceType))
		{
			currentGenerators = resourceGenerators[buildingState.Template.ResourceType];
		}
		else
		{
			currentGenerators = new List<BuildingState>();
			resourceGenerators.Add(buildingState.Template.ResourceType, currentGenerators);
		}
		// Returning here also skips starting the resource timer again.
		if (currentGenerators.Contains(buildingState))
		{
			Debug.LogWarning("The building " + buildingState.Template.Name + " has been included as a " +
				Currencies.GetLocalization(buildingState.Template.ResourceType) + " generator already! Ignoring.");
			return;
		}
		currentGenerators.Add(buildingState);
	  	BuildingResourceTimer.Start(buildingState);
	}

	/// <summary>
	/// Warns and leaves the dictionary unchanged when the type or the building is unknown;
	/// otherwise removes it and stops its resource timer.
	/// </summary>
	private void RemoveResourceGenerator(BuildingState buildingState)
	{
		if (!resourceGenerators.ContainsKey(buildingState.Template.ResourceType))
		{
			Debug.LogWarning("The resource type ID " + buildingState.Template.ResourceType +
				" is unknown and the presumed generator building " + buildingState.Template.Name +
				" cannot be removed! Ignoring.");
			return;
		}
		var currentGenerators = resourceGenerators[buildingState.Template.ResourceType];
		if (!currentGenerators.Contains(buildingState))
		{
			Debug.LogWarning("The building " + buildingState.Template.Name + " is not a " +
				Currencies.GetLocalization(buildingState.Template.ResourceType) + " generator and cannot be removed! Ignoring.");
			return;
		}
		currentGenerators.Remove(buildingState);
	   	BuildingResourceTimer.Stop(buildingState);
	}

	/// <summary>
	/// Same filing as for generators but without a timer; duplicates are warned about and skipped.
	/// </summary>
	private void AddResourceStorage(BuildingState buildingState)
	{
		List<BuildingState> currentStorages;
		if (resourceStorages.ContainsKey(buildingState.Template.ResourceType))
		{
			currentStorages = resourceStorages[buildingState.Template.ResourceType];
		}
		else
		{
			currentStorages = new List<BuildingState>();
			resourceStorages.Add(buildingState.Template.ResourceType, currentStorages);
		}
		if (currentStorages.Contains(buildingState))
		{
			Debug.LogWarning("The building " + buildingState.Template.Name + " has been included as a " +
				Currencies.GetLocalization(buildingState.Template.ResourceType) + " storage already! Ignoring.");
			return;
		}
		currentStorages.Add(buildingState);
	}

	private void RemoveResourceStorage(BuildingState buildingState)
	{
		if (!resourceStorages.ContainsKey(buildingState.Template.ResourceType))
		{
			Debug.LogWarning("The resource type ID " + buildingState.Template.ResourceType +
				" is unknown and the presumed storage building " + buildingState.Template.Name +
				" cannot be removed! Ignoring.");
			return;
		}
		var currentStorages = resourceStorages[buildingState.Template.ResourceType];
		if (!currentStorages.Contains(buildingState))
		{
			Debug.LogWarning("The building " + buildingState.Template.Name + " is not a " +
				Currencies.GetLocalization(buildingState.Template.ResourceType) + " storage and cannot be removed! Ignoring.");
			return;
		}
		currentStorages.Remove(buildingState);
	}

	/// <summary>
	/// Sums stored amounts over storage buildings of the resource, leaving out those under
	/// construction; generators are not counted. E.g. storages holding 300 and 500, plus one under
	/// construction holding 200, give 800; an unknown resource gives 0.
	/// </summary>
	public int ComputeResourceStorageAmount(int resourceID)
	{
		if (!resourceStorages.ContainsKey(resourceID))
		{
			return 0;
		}
		var buildingStates = resourceStorages[resourceID];
		var resourceAmount = 0;
		foreach (var buildingState in buildingStates)
		{
			if (buildingState.Status == BuildingStatus.CONSTRUCTION)
			{
				continue;
			}
			resourceAmount += buildingState.ResourceAmount;
		}
		return resourceAmount;
	}

	/// <summary>
	/// Same as the amount sum but adds each template's ResourceCapacity, again skipping buildings
	/// under construction.
	/// </summary>
	public int ComputeResourceStorageCapacity(int resourceID)
	{
		if (!resourceStorages.ContainsKey(resourceID))
		{
			return 0;
		}
		var buildingStates = resourceStorages[resourceID];
		var resourceAmount = 0;
		foreach (var buildingState in buildingStates)
		{
			if (buildingState.Status == BuildingStatus.CONSTRUCTION)
			{
				continue;
			}
			resourceAmount += buildingState.Template.ResourceCapacity;
		}
		return resourceAmount;
	}


	/// <summary>
	/// buildingIDs and resourceAmounts are parallel arrays matched by index; null, empty or
	/// unequal-length input is logged and nothing changes.
	/// </summary>
	public void UpdateStorages(int[] buildingIDs, int[] resourceAmounts)
	{
		if (buildingIDs == null || resourceAmounts == null || buildingIDs.Length <= 0 ||
			buildingIDs.Length != resourceAmounts.Length)
		{
			Debug.LogWarning("UpdateStorages failed:");
			Debug.LogWarning("-- buildingIds: " + buildingIDs);
			Debug.LogWarning("-- resourceAmounts: " + resourceAmounts);
			return;
		}
		for (var index = 0; index < buildingIDs.Length; index++)
		{
			// Looks buildings up in GameState.PlayerState rather than in this instance, and skips
			// IDs it cannot find.
			var buildingState = GameState.PlayerState.GetBuildingState(buildingIDs[index]);
			if (buildingState == null)
			{
				Debug.LogWarning("An unknown storage building ID " + buildingIDs[index] +
					" has been received from the server! Ignoring.");
				continue;
			}
			buildingState.ResourceAmount = resourceAmounts[index];
			BuildingFactory.UpdateFillState(buildingState);
		}
		// Recomputed once after all amounts are set, from storage buildings only, so these fields
		// mirror the storage sums rather than any single received value.
		Chicken = ComputeResourceStorageAmount(2);
		Gold = ComputeResourceStorageAmount(3);
	}

	/// <summary>
	/// Parallel ID and worker-count arrays as in UpdateStorages, but invalid input returns without
	/// logging; unknown IDs are skipped with a warning.
	/// </summary>
	public void UpdateWorkers(int[] buildingIDs, int[] buildingWorkers)
	{
		if (buildingIDs == null || buildingWorkers == null || buildingIDs.Length <= 0 ||
			buildingIDs.Length != buildingWorkers.Length)
		{
			return;
		}
		for (var index = 0; index < buildingIDs.Length; index++)
		{
			var buildingState = GameState.PlayerState.GetBuildingState(buildingIDs[index]);
			if (buildingState == null)
			{
				Debug.LogWarning("An building ID " + buildingIDs[index] +
					" has been received from the server! Ignoring.");
				continue;
			}
			buildingState.Workers = buildingWorkers[index];
		}
		// show new Workers in unity after situations where a worker has died/been hired
		if (GameState.ActiveMode == GameState.BUILDMODE)
		{
			// The second pass reads the just-updated buildings again: buildings with no workers
			// are skipped, those below their template's slot count get a hire hint, and each
			// remaining building's WorkersHandler rebuilds its workers.
			for (var index = 0; index < buildingIDs.Length; index++)
			{
				var buildingState = GameState.PlayerState.GetBuildingState(buildingIDs[index]);
				if (buildingState == null|| buildingState.Workers <1) {
					continue;
				}
					if(buildingState.Workers < buildingState.Template.Slots)
					{
						InteractionHint.SetHireWorkerForBuilding(buildingState);
					}
					var workerH = buildingState.BuildingObject.GetComponent<WorkersHandler>();
					workerH.SetUpWorkers();
			}
		}
	}

	/// <summary>
	/// Gives a builder only if a builder building exists, the building holds none yet and fewer
	/// than BuilderCapacity tasks are running; e.g. with 2 slots and 2 tasks the call warns and
	/// does nothing.
	/// </summary>
	public void AllocateBuilder(BuildingState buildingState)
	{
		if (builderState == null)
		{
			Debug.LogWarning("Cannot allocate a builder for an invalid building state! Ignoring.");
			return;
		}
		if (builderTasks.Contains(buildingState))
		{
			Debug.LogWarning("There is a builder working on " + buildingState.Template.Name + " (" +
				buildingState.InstanceID + ") already! Ignoring.");
			return;
		}
		if (builderTasks.Count >= BuilderCapacity)
		{
			Debug.LogWarning("Trying to allocate a builder for " + buildingState.Template.Name + " (" +
				buildingState.InstanceID + "), but all builders are already busy! Ignoring.");
			return;
		}
		builderTasks.Add(buildingState);

        BuilderIdle.updateStatus();
	}

	/// <summary>
	/// Freeing a building without a builder is a silent no-op; the idle indicator is refreshed only
	/// after an actual removal.
	/// </summary>
	public void FreeBuilder(BuildingState buildingState)
	{
		if (builderState == null)
		{
			Debug.LogWarning("Cannot free a builder for an invalid building state! Ignoring.");
			return;
		}
		if (!builderTasks.Contains(buildingState))
		{
			return;
		}
		builderTasks.Remove(buildingState);

        BuilderIdle.updateStatus();
	}

	/// <summary>
	/// Space is always added, even past capacity; the warning is the only reaction to an overflow.
	/// </summary>
	private void AllocateShipSpace(int size)
	{
		occupiedShipSpace += size;
		if (ShipCapacity > 0 && occupiedShipSpace > ShipCapacity)
		{
			Debug.LogWarning("Allocated too much ship space!");
		}
	}

	/// <summary>
	/// Clamped at 0 with a warning, so freeing more than was allocated cannot drive the total
	/// negative.
	/// </summary>
	private void FreeShipSpace(int size)
	{
		occupiedShipSpace -= size;
		if (occupiedShipSpace < 0)
		{
			occupiedShipSpace = 0;
			Debug.LogWarning("Freed too much ship space!");
		}
	}

	/// <summary>
	/// The count always rises; exceeding GameConfiguration.ProjectileCapacity only logs.
	/// </summary>
	public void AllocateProjectileSlot()
	{
		occupiedProjectileSlots++;
		if (occupiedProjectileSlots > GameConfiguration.ProjectileCapacity)
		{
			Debug.LogWarning("Allocated too many projectile weapon slots! Ignoring.");
		}
	}

	public void FreeProjectileSlot()
	{
		occupiedProjectileSlots--;
		if (occupiedProjectileSlots < 0)
		{
			occupiedProjectileSlots = 0;
			Debug.LogWarning("Freed too many projectile weapon slots!");
		}
	}

	/// <summary>
	/// Battle agents count toward ship space as well as the hero and projectile bookkeeping;
	/// removal undoes both.
	/// </summary>
	public void AddBattleAgentState(AgentState agentState)
	{
		battleAgentStates.Add(agentState);
		HandleSpecialAgentCreation(agentState);
		AllocateShipSpace(agentState.Template.Size);
	}

	public void RemoveBattleAgentState(AgentState agentState)
	{
		FreeShipSpace(agentState.Template.Size);
		HandleSpecialAgentDestruction(agentState);
		battleAgentStates.Remove(agentState);
	}

	/// <summary>
	/// Ready and queued agents take no ship space, only hero and projectile bookkeeping.
	/// </summary>
	public void AddReadyAgentState(AgentState agentState)
	{
		readyAgentStates.Add(agentState);
		HandleSpecialAgentCreation(agentState);
	}

	public void RemoveReadyAgentState(AgentState agentState)
	{
		HandleSpecialAgentDestruction(agentState);
		readyAgentStates.Remove(agentState);
	}

	public void AddQueuedAgentState(AgentState agentState)
	{
		queuedAgentStates.Add(agentState);
		HandleSpecialAgentCreation(agentState);
	}

	public void RemoveQueuedAgentState(AgentState agentState)
	{
		HandleSpecialAgentDestruction(agentState);
		queuedAgentStates.Remove(agentState);
	}

	/// <summary>
	/// Needs an active BattleManager; every lost or still fighting offensive agent is removed from
	/// the battle list, freeing its ship space.
	/// </summary>
	public void RemoveDeployedAgents()
	{
		BattleManager.ActiveInstance.GetLostOffensiveAgentStates().ForEach(
			agentState => RemoveBattleAgentState(agentState));
		BattleManager.ActiveInstance.GetFightingOffensiveAgentStates().ForEach(
			agentState => RemoveBattleAgentState(agentState));
	}

	private void HandleSpecialAgentCreation(AgentState agentState)
	{
		var filter = agentState.Template.Filter;
		// Hero is tested first, by exact equality, so a hero never takes a projectile slot; the
		// projectile bit is tested by Contains.
		if (filter.Equals((int)AgentFilter.HERO))
		{
			SetHero(agentState);
		}
		else if (filter.Contains(AgentFilter.PROJECTILE_BIT))
		{
			AllocateProjectileSlot();
		}
	}

	private void HandleSpecialAgentDestruction(AgentState agentState)
	{
		var filter = agentState.Template.Filter;
		if (filter.Equals((int)AgentFilter.HERO))
		{
			SetHero(null);
		}
		else if (filter.Contains(AgentFilter.PROJECTILE_BIT))
		{
			FreeProjectileSlot();
		}
	}

	#endregion

	#region Special state setters

	private void SetHomeBase(BuildingState state)
	{
		homeBaseState = state;
	}

	private void SetAllianceCave(BuildingState state)
	{
		allianceCaveState = state;
	}

	private void SetShip(BuildingState state)
	{
		// Clear ship resources.
		occupiedShipSpace = 0;
		// Both totals are rebuilt from the agent lists because they are running sums; without the
		// reset the same agents would be counted twice. The ship is assigned before allocation so
		// overflow warnings compare against the new ship's slots, and if any hero exists heroState
		// ends at the last one found in battle, ready, queued order.
		occupiedProjectileSlots = 0;
		shipState = state;
		// Allocate resources for existing units.
		foreach (var agentState in battleAgentStates)
		{
			AllocateShipSpace(agentState.Template.Size);
			HandleSpecialAgentCreation(agentState);
		}
		foreach (var agentState in readyAgentStates)
		{
			HandleSpecialAgentCreation(agentState);
		}
		foreach (var agentState in queuedAgentStates)
		{
			HandleSpecialAgentCreation(agentState);
		}
	}

	/// <summary>
	/// Runs for both a new builder building and its removal; SetUpBuildings or later
	/// AllocateBuilder calls must reassign the tasks.
	/// </summary>
	private void SetBuilder(BuildingState state)
	{
		// Drop all running builder tasks.
		builderTasks.Clear();
		builderState = state;
	}

	private void SetLighthouse(BuildingState state)
	{
		lighthouseState = state;
	}

	/// <summary>
	/// With a camp present, restarts the timer of one queued upgrade that still has wait time, the
	/// first in dictionary enumeration order; the break leaves any other queued upgrades without a
	/// timer.
	/// </summary>
	private void SetCamp(BuildingState state)
	{
		campState = state;
		if (state != null && agentUpgrades.Count > 0)
		{
			foreach (var upgradeState in agentUpgrades.Values)
			{
				if (upgradeState.Status == AgentStatus.UPGRADE_QUEUED && upgradeState.WaitSeconds > 0)
				{
					var nextLevelTemplate = TemplateDB.GetNextLevelAgentTemplate(upgradeState.Template);
					BuildingActivityTimer.StartAgentUpgradeTimer(upgradeState, nextLevelTemplate.UpgradeDuration);
					break;
				}
			}
		}
	}

	private void SetShrine(BuildingState state)
	{
		shrineState = state;
	}

	private void SetHero(AgentState state)
	{
		heroState = state;
	}

	#endregion

	#endregion
}
