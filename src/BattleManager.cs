/*
 * Runs the combat side of a battle or replay and keeps the shared state it needs: which attacking
 * agents are still waiting to deploy (ready), which are on the field (fighting) and which died
 * (lost), plus the defending agents and the buildings still standing. Agents and buildings request
 * work through GiveNextAgentAction and GiveNextBuildingAction. LateUpdate then works through a
 * bounded batch of those requests each frame, picks a target for each agent, and hands the result
 * to the idle, act or move callbacks registered for that agent's kind. BuildingDespawn updates the
 * destruction score, the loot and the win flags. Static helpers handle range checks, damage and
 * target lists for the agent and building code. SetBattleLoot must run before
 * SetBattleBuildingStates, because SetBattleLoot resets the running destruction total that
 * SetBattleBuildingStates then adds to.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleManager : MonoBehaviour
{
	
	/// <summary>
	/// Signature of the per-kind agent handlers. LateUpdate calls one of them with the chosen
	/// target object (or null) and a world position: the target's position to act on, a reachable
	/// destination to move to, or the agent's own position when idling.
	/// </summary>
	public delegate void AgentCallback(AgentState agentState, GameObject target, Vector3 destination);
	/// <summary>
	/// Signature of the per-kind building handlers, stored by RegisterBuildingCallbacks and keyed
	/// by building kind.
	/// </summary>
	public delegate void BuildingCallback(BuildingState buildingState, GameObject target);
	
	/// <summary>
	/// Stays -1 until InitalizeBattle sets it.
	/// </summary>
	private int battleID = -1;
	private int battleSeed;
	
	/// <summary>
	/// Loot and destruction limits. SetBattleLoot sets the three resource maxima. The destruction
	/// maximum is summed from building health in SetBattleBuildingStates.
	/// </summary>
	private int battleMaxJewels;
	private int battleMaxChicken;
	private int battleMaxGold;
	private int battleMaxDestruction;
	
	/// <summary>
	/// Running totals for the current battle. Only BuildingDespawn raises them, and SetBattleLoot
	/// sets them back to zero.
	/// </summary>
	private int battleJewels;
	private int battleChicken;
	private int battleGold;
	private int battleDestruction;
	private int stolenWorkers;
	
	/// <summary>
	/// Win flags. Their property setters show a message only when a flag changes from false to
	/// true.
	/// </summary>
	private bool everythingDestroyed;
	private bool majorityDestroyed;
	private bool homeBaseDestroyed;
	
	/// <summary>
	/// Loot values stored as given by SetLoot. Nothing in this class computes them.
	/// </summary>
	private int lootJewels;
	private int lootChicken;
	private int lootGold;
	private int lootWorkers;
	private int lootSkulls;
	
  	private List<GameObject> villagers = new List<GameObject>(); 
  	private List<GameObject> DecoAgentsShip = new List<GameObject>(); 

	/// <summary>
	/// Upper limit on idle requests handled per LateUpdate. For example, with 50 queued agent
	/// requests and a limit of 32, 32 are handled this frame and 18 wait for the next.
	/// </summary>
	public int MaxUpdateIterations = 32;
	
	/// <summary>
	/// One first-in, first-out queue of ready agents per template type ID.
	/// GetNextReadyOffensiveAgentState takes agents from the front of these queues.
	/// </summary>
	private Dictionary<int, Queue<AgentState>> readyOffensiveAgentsByTypeID = new Dictionary<int, Queue<AgentState>>();
	/// <summary>
	/// Fighting attackers grouped by their template filter mask. Awake creates one list for each
	/// AgentFilter.Filters entry, and agents whose mask has no list are left out of every group.
	/// </summary>
	private Dictionary<int, List<AgentState>> filteredFightingOffensiveAgents = new Dictionary<int, List<AgentState>>();
	
	/// <summary>
	/// Lifecycle lists for attacking agents. An agent moves from ready to fighting through
	/// SetFightingAgentState, and from fighting to lost through AgentDespawn.
	/// </summary>
	private List<AgentState> readyOffensiveAgents = new List<AgentState>();
	private List<AgentState> fightingOffensiveAgents = new List<AgentState>();
	/// <summary>
	/// Queue of agents waiting for a target decision. The same agent can appear more than once,
	/// which is why the despawn code removes every copy.
	/// </summary>
	private List<AgentState> idleAgentStates = new List<AgentState>();
	private List<AgentState> lostOffensiveAgents = new List<AgentState>();
	
	private List<AgentState> fightingDefensiveAgents = new List<AgentState>();

	/// <summary>
	/// Player-given move orders, one destination per agent. A later order for the same agent in the
	/// same frame replaces the earlier one. LateUpdate applies these and then clears the
	/// dictionary.
	/// </summary>
	private Dictionary<AgentState, Vector3> guidedOffensiveAgents = new Dictionary<AgentState, Vector3>();
	
	/// <summary>
	/// Victory buildings are the subset that count towards winning. When that list is empty,
	/// everything counts as destroyed. Fighting buildings are every attackable, non-ship building
	/// that is not under construction.
	/// </summary>
	private List<BuildingState> victoryBuildings = new List<BuildingState>();
	private List<BuildingState> fightingBuildings = new List<BuildingState>();
	private List<BuildingState> idleBuildingStates = new List<BuildingState>();
	private List<BuildingState> destroyedBuildings = new List<BuildingState>();
	
	/// <summary>
	/// The three agent dictionaries are always filled together by RegisterAgentCallbacks, so a kind
	/// present in the idle dictionary is also present in the act and move dictionaries.
	/// </summary>
	private Dictionary<int, AgentCallback> agentIdleCallbacks = new Dictionary<int, AgentCallback>();
	private Dictionary<int, AgentCallback> agentActCallbacks = new Dictionary<int, AgentCallback>();
	private Dictionary<int, AgentCallback> agentMoveCallbacks = new Dictionary<int, AgentCallback>();
	
	private Dictionary<int, BuildingCallback> buildingIdleCallbacks = new Dictionary<int, BuildingCallback>();
	private Dictionary<int, BuildingCallback> buildingActCallbacks = new Dictionary<int, BuildingCallback>();

	#region Properties

	/// <summary>
	/// Set in Awake, so the most recently awakened instance wins.
	/// </summary>
	private static BattleManager activeInstance = null;
	public static BattleManager ActiveInstance
	{
		get { return activeInstance; }
	}
	
	public int BattleID
	{
		get { return battleID; }
	}
	
	public int BattleSeed
	{
		get { return battleSeed; }
	}
	
	public int BattleMaxJewels
	{
		get { return battleMaxJewels; }
	}
	
	public int BattleMaxChicken
	{
		get { return battleMaxChicken; }
	}
	
	public int BattleMaxGold
	{
		get { return battleMaxGold; }
	}
	
	public int BattleMaxDestruction
	{
		get { return battleMaxDestruction; }
	}
	
	public int BattleJewels
	{
		get { return battleJewels; }
	}
	
	public int BattleChicken
	{
		get { return battleChicken; }
	}
	
	public int BattleGold
	{
		get { return battleGold; }
	}
	
	public int BattleDestruction
	{
		get { return battleDestruction; }
	}
	
	public int StolenWorkers
	{
		get { return stolenWorkers; }
	}
	
	public int LootJewels
	{
		get { return lootJewels; }
	}
	
	public int LootChicken
	{
		get { return lootChicken; }
	}
	
	public int LootGold
	{
		get { return lootGold; }
	}
	
	public int LootWorkers
	{
		get { return lootWorkers; }
	}

	public int LootSkulls
	{
		get { return lootSkulls; }
	}

	public bool EverythingDestroyed
	{
		get { return everythingDestroyed; }
		set
		{
			// The message only shows when the flag changes from false to true. Assigning true
			// again shows nothing, and assigning false clears the flag silently.
			if (!everythingDestroyed && value)
				OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(205),
					OnscreenMessages.ActiveInstance.copperColor, false);
			everythingDestroyed = value;
		}
	}
	
	public bool MajorityDestroyed
	{
		get { return majorityDestroyed; }
		set
		{
			// Same one-time message rule as EverythingDestroyed, with its own localized string.
			if (!majorityDestroyed && value)
				OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(204),
					OnscreenMessages.ActiveInstance.copperColor, false);
			majorityDestroyed = value;
		}
	}
		
	public bool HomeBaseDestroyed
	{
		get { return homeBaseDestroyed; }
		set
		{
			// Same one-time message rule, raised when a home base building is destroyed.
			if (!homeBaseDestroyed && value)
				OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(206),
					OnscreenMessages.ActiveInstance.copperColor, false);
			homeBaseDestroyed = value;
		}
	}
	
	public List<BuildingState> DestroyedBuildings
	{
		get { return destroyedBuildings; }
	}
	
	#endregion
	#region API
	
	/// <summary>
	/// Stores the handlers for one agent kind. Registering an existing kind logs a warning and
	/// replaces all three handlers, so the three dictionaries stay in step.
	/// </summary>
	public void RegisterAgentCallbacks(int kind, AgentCallback idle, AgentCallback act, AgentCallback move)
	{
		if (agentIdleCallbacks.ContainsKey(kind))
		{
			Debug.LogWarning("There are already action callbacks registered for the agent kind " + kind + "! Overwriting.");
			agentIdleCallbacks[kind] = idle;
			agentActCallbacks[kind] = act;
			agentMoveCallbacks[kind] = move;
		}
		else
		{
			agentIdleCallbacks.Add(kind, idle);
			agentActCallbacks.Add(kind, act);
			agentMoveCallbacks.Add(kind, move);
		}
	}
	
	/// <summary>
	/// Queues the agent for a target decision in a later LateUpdate. Agents of unregistered kinds
	/// are dropped with a warning, which keeps LateUpdate's callback lookups from failing for
	/// queued agents.
	/// </summary>
	public void GiveNextAgentAction(AgentState agentState)
	{
		int kind = agentState.Kind;
		
		if (!agentIdleCallbacks.ContainsKey(kind))
		{
			Debug.LogWarning("The agent kind " + kind + " is not registered at this point! Ignoring!");
		}
		else
		{
			idleAgentStates.Add(agentState);
		}
	}
	
	/// <summary>
	/// Records a destination the agent must move to in the next LateUpdate, replacing any earlier
	/// one. The agent's kind is not checked here, so the move lookup in LateUpdate needs a
	/// registered kind.
	/// </summary>
	public void GuideAgentTo(AgentState agentState, Vector3 destination)
	{
		if (guidedOffensiveAgents.ContainsKey(agentState))
		{
			guidedOffensiveAgents[agentState] = destination;
		}
		else
		{
			guidedOffensiveAgents.Add(agentState, destination);
		}
	}
	
	/// <summary>
	/// Deals one hit of the agent's template damage to the target through a MessageDamage message.
	/// The priority multiplier applies only when the priority category is set (not -1), the
	/// attacker is not defensive, the priority is a building, and the target's Building state
	/// matches the priority. It matches by type ID when the priority filter ID is -1, and by filter
	/// otherwise.
	/// </summary>
	public static void AgentAttack(AgentState agentState, GameObject target)
	{
		float multiplier = 1f;
		PriorityTarget priority = agentState.Template.Priority;
		bool prioritizeTarget = true;
		if (priority.CategoryID != -1 && !agentState.IsDefensive)
		{
			if (priority.IsBuilding)
			{
				Building building = target.GetComponent<Building>();
				BuildingState state = null;
				// A target without a Building component, or with no state, can never get the
				// priority bonus.
				if (building != null)
				{
					state = building.State;
				}
				if (state != null)
				{
					if (priority.FilterID == -1)
					{
						if (state.Template.TypeID != priority.TypeID)
						{
							prioritizeTarget = false;
						}
					}
					else if (!state.Template.Filter.Contains(priority.FilterID))
					{
						prioritizeTarget = false;
					}
				}
				else
				{
					prioritizeTarget = false;
				}
			}
			else
			{
				prioritizeTarget = false;
			}
		}
		else
		{
			prioritizeTarget = false;
		}
		// Example: a DamageAmount of 10 with a PriorityDamageMultiplier of 3 sends 30 to a
		// matching building, and 10 to anything else.
		if (prioritizeTarget)
		{
			multiplier = agentState.Template.PriorityDamageMultiplier;
		}
		
		float damage = agentState.Template.DamageAmount * multiplier;
		// DontRequireReceiver lets the call pass silently for targets that have no damage handler.
		target.SendMessage("MessageDamage", damage, SendMessageOptions.DontRequireReceiver);
	}
	
	public bool AgentDespawn(AgentState agentState)
	{
		// just in case there is duplicate ai
		int pos;
		// Removes every queued copy, because GiveNextAgentAction does not prevent duplicates.
		while ((pos = idleAgentStates.IndexOf(agentState)) >= 0)
		{
			idleAgentStates.RemoveAt(pos);
		}
		
		// Because of the short-circuit, the defensive list is only searched when the agent was not
		// fighting on offense. Returns false for agents in neither list.
		if (!fightingOffensiveAgents.Remove(agentState) && !fightingDefensiveAgents.Remove(agentState))
		{
			return false;
		}
		
		// Runs for defensive agents too. They never joined a filter list, so List.Remove simply
		// finds nothing.
		RemoveFromOffensiveFilter(agentState);
		
		// register this guy if it's an attack unit
		if (!agentState.IsDefensive)
		{
			// Lost attackers are collected for GetLostOffensiveAgentStates.
			lostOffensiveAgents.Add(agentState);
		}
		
		return true;
	}
	
	/// <summary>
	/// Stores both handlers for one building kind. Re-registering a kind logs a warning and
	/// replaces them.
	/// </summary>
	public void RegisterBuildingCallbacks(int kind, BuildingCallback idle, BuildingCallback act)
	{
		if (buildingIdleCallbacks.ContainsKey(kind))
		{
			Debug.LogWarning("There are already action callbacks registered for the building kind " + kind + "! Overwriting.");
			buildingIdleCallbacks[kind] = idle;
			buildingActCallbacks[kind] = act;
		}
		else
		{
			buildingIdleCallbacks.Add(kind, idle);
			buildingActCallbacks.Add(kind, act);
		}
	}
	
	/// <summary>
	/// Queues a building for processing, dropping buildings of unregistered kinds with a warning.
	/// </summary>
	public void GiveNextBuildingAction(BuildingState buildingState)
	{
		int kind = buildingState.Kind;
		
		if (!buildingIdleCallbacks.ContainsKey(kind))
		{
			Debug.LogWarning("The building kind " + kind + " is not registered at this point! Ignoring!");
		}
		else
		{
			idleBuildingStates.Add(buildingState);
		}
	}
	
	/// <summary>
	/// Sends the template damage to the target without any priority multiplier, and always reports
	/// true.
	/// </summary>
	public bool BuildingAttack(BuildingState buildingState, GameObject target)
	{
		float damage = buildingState.Template.DamageAmount;
		target.SendMessage("MessageDamage", damage, SendMessageOptions.DontRequireReceiver);
		return true;
	}
	
	public bool BuildingDespawn(BuildingState buildingState)
	{
		// just in case there is duplicate ai
		int pos;
		// Removes every queued copy of the building before any other check.
		while ((pos = idleBuildingStates.IndexOf(buildingState)) >= 0)
		{
			idleBuildingStates.RemoveAt(pos);
		}
		
		// if wall & trap don't bother - walls"n'stuff
		if (buildingState.Template.Filter.Contains(BuildingFilter.WALL_BIT.With(BuildingFilter.TRAP_BIT)))
		{
			// Buildings whose filter contains the combined wall and trap mask (as
			// BuildingFilter.Contains defines it) stop here, so they never reach the destruction
			// score, the loot or the win checks.
			return true;
		}
		
		// if wasn't registered don't bother
		if (!fightingBuildings.Remove(buildingState))
		{
			// Buildings that were never registered by SetBattleBuildingStates (ships, buildings
			// under construction) or were already removed return false, so a second despawn cannot
			// count twice.
			return false;
		}
		
		pos = victoryBuildings.IndexOf(buildingState);
		if (pos >= 0)
		{
			victoryBuildings.RemoveAt(pos);
		}
		
		// check if we are playing a battle or a _ordinary_ replay
		if (GameState.ActiveMode == (int)GameState.REPLAYMODE
			&& ReplayManager.IsActive())
		{
			// continue
		}
		else if (GameState.ActiveMode != (int)GameState.BATTLEMODE
			|| BattleModeUI.ActiveInstance.HasBattleEnded())
		{
			// A replay with ReplayManager active continues on to scoring. Outside battle mode, or
			// once the battle has ended, the building leaves the lists but scores nothing.
			return true;
		}

		// Scoring. Destruction adds the template health only for buildings that count towards the
		// win. Example: with a maximum of 2000 and a running total of 1100, the percentage is
		// 0.55, which is compared against GameConfiguration.WinConditionPercentageThreshold.
		destroyedBuildings.Add(buildingState);
		if (buildingState.Template.CountsTowardsWin)
		{
			battleDestruction += buildingState.Template.Health;
		}
		float destructionPercentage = CalculateDestructionPercentage();
		// Each flag is combined with its old value using OR, so none of these three lines can
		// clear a flag. A setter message appears only on the frame the condition first holds.
		MajorityDestroyed = majorityDestroyed || destructionPercentage >= GameConfiguration.WinConditionPercentageThreshold;
		EverythingDestroyed = everythingDestroyed || victoryBuildings.Count <= 0;
		HomeBaseDestroyed = homeBaseDestroyed || buildingState.Template.Filter.Contains(BuildingFilter.HOME_BASE_BIT);
		
		// amass loot if building delivers it
		if (buildingState.Template.Filter.Contains(BuildingFilter.RESOURCE_BIT))
		{
			// Resource type IDs 1, 2 and 3 map to jewels, chicken and gold. Any other ID is logged
			// and adds nothing.
			switch (buildingState.Template.ResourceType)
			{
				case 1:
					battleJewels += buildingState.ResourceAmount;
					break;
				case 2:
					battleChicken += buildingState.ResourceAmount;
					break;
				case 3:
					battleGold += buildingState.ResourceAmount;
					break;
				default:
					Debug.LogError("Battle manager cannot handle unknown resource type ID " + buildingState.Template.ResourceType
						+ " of " + buildingState.Template.Name + " Level " + buildingState.Template.Level + "!");
					break;
			}
		
			// return the worker to the player, besides we won't need them inside the replays
			if (buildingState.Template.ResourceGenerationPerHour > 0 && buildingState.Workers > 1)
			{
				// Every worker but one counts as stolen from a producing building. Example: 3
				// workers give 2 stolen. A building with 0 or 1 workers, or with no hourly
				// generation, gives none.
				stolenWorkers += buildingState.Workers - 1;
			}
		}
		
		// display the destruction
		IngameUi.ActiveInstance.UpdateDestructionProgress(destructionPercentage);
		
		return true;
	}
	
	public float CalculateDestructionPercentage()
	{
		// Float division clamped to 1. Example: 1500 of 1200 gives 1.25, reported as 1.
		return Mathf.Min(((float)battleDestruction / (float)battleMaxDestruction), 1f);
	}
	
	public int GetReadyOffensiveAgentCount()
	{
		return readyOffensiveAgents.Count;
	}
	
	/// <summary>
	/// Empties every agent list for a new battle. The filter lists keep their keys from Awake, but
	/// the ready-by-type dictionary loses its keys, so GetOffensiveAgentTypeIDs returns nothing
	/// until agents are readied again.
	/// </summary>
	public void ClearBattleAgentStates()
	{
		// clear the fighting agents sorted by filter
		foreach (List<AgentState> agentStates in filteredFightingOffensiveAgents.Values)
		{
			agentStates.Clear();
		}
		
		// clear the ready agents sorted by type ID
		foreach (Queue<AgentState> agentStates in readyOffensiveAgentsByTypeID.Values)
		{
			agentStates.Clear();
		}
		readyOffensiveAgentsByTypeID.Clear();
		
		// clear references in use
		readyOffensiveAgents.Clear();
		fightingOffensiveAgents.Clear();
		lostOffensiveAgents.Clear();
		
		idleAgentStates.Clear();
		guidedOffensiveAgents.Clear();
		fightingDefensiveAgents.Clear();
	}
	
	public void SetUpDefensiveAgents(List<AgentState> agentStates)
	{
		// A null or empty list and a missing shrine both end the call early, with no agents
		// spawned.
		if (agentStates == null || agentStates.Count <= 0)
		{
			return;
		}
		
		BuildingState shrineState = GameState.OpponentState.ShrineState;
		if (shrineState == null)
		{
			Debug.LogWarning("There is no shrine!");
			return;
		}
		
		AgentTemplate template;
		foreach (AgentState agentState in agentStates)
		{
			template = agentState.Template;
			// Only hero agents are spawned, and a hero whose zombified ID equals its own type ID
			// is skipped.
			if (!template.Filter.Contains(AgentFilter.HERO_BIT)
				|| template.ZombifiedID == template.TypeID)
			{
				continue;
			}
			
			// The patrol spot is computed from the shrine's footprint and the hero's attack range.
			Vector3 position = ComputePatrollingPosition(agentState.Template.AttackRange, shrineState);
			CreateDefensiveAgent(agentState, PrefabDB.ActiveInstance.GetAgentPrefab(agentState.Template.TypeID, agentState.Template.Level), position);
		}
	}
	
	/// <summary>
	/// Adds every agent with Ready status to both the per-type queue and the flat ready list, in
	/// input order. Other statuses are ignored. The return value is the manager's own list, not a
	/// copy, and passing the same agent again adds it twice.
	/// </summary>
	public List<AgentState> ReadyOffensiveAgentStates(List<AgentState> agentStates)
	{
		Queue<AgentState> typedAgentStates;
		foreach (AgentState agentState in agentStates)
		{
			if (agentState.Status != AgentStatus.Ready)
			{
				continue;
			}
			
			int agentTypeID = agentState.Template.TypeID;
			// A queue is created the first time a type ID appears, so the key set lists every type
			// readied in this battle.
			if (readyOffensiveAgentsByTypeID.ContainsKey(agentTypeID))
			{
				typedAgentStates = readyOffensiveAgentsByTypeID[agentTypeID];
			}
			else
			{
				typedAgentStates = new Queue<AgentState>();
				readyOffensiveAgentsByTypeID.Add(agentTypeID, typedAgentStates);
			}
			
			typedAgentStates.Enqueue(agentState);
			readyOffensiveAgents.Add(agentState);
		}
		return readyOffensiveAgents;
	}
	
	public AgentState GetNextReadyOffensiveAgentState(int typeID)
	{
		AgentState agentState = null;
		// Returns null when the type was never readied or its queue is empty.
		if (readyOffensiveAgentsByTypeID.ContainsKey(typeID))
		{
			// grab id, places agent with id first to the back of queue
			Queue<AgentState> typedAgentsState = readyOffensiveAgentsByTypeID[typeID];
			
			if (typedAgentsState.Count > 0)
			{
				// Takes the oldest ready agent of the type and moves it to the fighting lists
				// before the card counts refresh, so the UI sees the reduced count.
				agentState = typedAgentsState.Dequeue();
				SetFightingAgentState(agentState);
				
				BattleMenu.ActiveInstance.UpdateCardCounts();
			}
		}
		
		return agentState;
	}
	
	public void SetFightingAgentState(AgentState agentState)
	{
		// Removes the agent from the ready list and adds it to the fighting list and its filter
		// group. GetNextReadyOffensiveAgentState reaches this after taking the agent from its type
		// queue.
		readyOffensiveAgents.Remove(agentState);
		fightingOffensiveAgents.Add(agentState);
		
		AddToOffensiveFilter(agentState);
	}
	
	/// <summary>
	/// Both getters return the manager's live lists.
	/// </summary>
	public List<AgentState> GetFightingOffensiveAgentStates()
	{
		return fightingOffensiveAgents;
	}
	
	public List<AgentState> GetLostOffensiveAgentStates()
	{
		return lostOffensiveAgents;
	}
	
	public int GetOffensiveAgentCount(int typeID)
	{
		// couldn't get type
		int size = -1;
		// -1 means the type was never readied in this battle. 0 means it was readied and every
		// agent of it has since been deployed.
		if (readyOffensiveAgentsByTypeID.ContainsKey(typeID))
		{
			// grab id
			Queue<AgentState> typedAgentsState = readyOffensiveAgentsByTypeID[typeID];
			size = typedAgentsState.Count;
		}
		
		return size;
	}
	
	public Dictionary<int, Queue<AgentState>>.KeyCollection GetOffensiveAgentTypeIDs()
	{
		return readyOffensiveAgentsByTypeID.Keys;
	}
	
	/// <summary>
	/// Empties every building list, but leaves the loot and destruction counters for SetBattleLoot
	/// to reset.
	/// </summary>
	public void ClearBattleBuildingStates()
	{
		victoryBuildings.Clear();
		fightingBuildings.Clear();
		destroyedBuildings.Clear();
		idleBuildingStates.Clear();
	}
	
	/// <summary>
	/// Registers the opponent's buildings for combat and adds up their health and stored resources.
	/// Call it after SetBattleLoot, because the maximum destruction is added to, not reset, here.
	/// The resource sums are only compared with the maxima set earlier, and a mismatch logs a
	/// warning but changes nothing.
	/// </summary>
	public List<BuildingState> SetBattleBuildingStates(List<BuildingState> buildingStates)
	{
		// reset values, add victory condition
		int jewels = 0;
		int chicken = 0;
		int gold = 0;
		foreach (BuildingState buildingState in buildingStates)
		{
			// Buildings under construction and ship buildings are left out of every list, so
			// BuildingDespawn later returns false for them.
			if (buildingState.Status == BuildingStatus.CONSTRUCTION || buildingState.Template.Filter.Contains(BuildingFilter.SHIP_BIT))
			{
				continue;
			}

			// add cheevo bonus count only if it counts towards win
			if (buildingState.Template.CountsTowardsWin)
			{
				victoryBuildings.Add(buildingState);
			}
			fightingBuildings.Add(buildingState);
			
			// add the buildings health to the total max destruction
			if (buildingState.Template.CountsTowardsWin)
			{
				// Example: counted buildings with health 400, 600 and 1000 give a maximum
				// destruction of 2000, the denominator used by CalculateDestructionPercentage.
				battleMaxDestruction += buildingState.Template.Health;
			}
			
			// add the resource amount
			if (buildingState.ResourceAmount > 0)
			{
				// Only buildings that hold resources are added up, using the same type mapping as
				// BuildingDespawn.
				switch (buildingState.Template.ResourceType)
				{
					case 1:
						jewels += buildingState.ResourceAmount;
						break;
					case 2:
						chicken += buildingState.ResourceAmount;
						break;
					case 3:
						gold += buildingState.ResourceAmount;
						break;
					default:
						Debug.LogError("Battle manager cannot handle unknown resource type ID " + buildingState.Template.ResourceType
							+ " of " + buildingState.Template.Name + " Level " + buildingState.Template.Level + "!");
						break;
				}
			}
		}
		
		if (battleMaxJewels != jewels)
		{
			Debug.LogWarning("The total amount of jewels in the buildings (" + jewels + ") does not match the maximum battle loot (" + battleMaxJewels + ")!");
		}
		if (battleMaxChicken != chicken)
		{
			Debug.LogWarning("The total amount of chicken in the buildings (" + chicken + ") does not match the maximum battle loot (" + battleMaxChicken + ")!");
		}
		if (battleMaxGold != gold)
		{
			Debug.LogWarning("The total amount of gold in the buildings (" + gold + ") does not match the maximum battle loot (" + battleMaxGold + ")!");
		}
		
		return fightingBuildings;
	}
	
	/// <summary>
	/// Destroys every spawned villager object and empties the list.
	/// </summary>
	public void ClearVillagers()
  	{
    		foreach (GameObject villager in villagers)
   		{
      			Destroy (villager);
    		}
    		villagers.Clear ();
  	}
  	public void SpawnVillagers()
  	{
	    	GameObject villagerPrefab = PrefabLibrary.ActiveInstance.VillagerPrefab;
	    	GameObject villager;
	    	int amount;
	    	
	    	// The count is the relevant player's level times 2, doubled again and capped at 15.
	    	// Example: level 3 gives 6, then 12. Level 4 gives 8, then 16, capped to 15.
	    	if (GameState.ActiveMode == (int)GameState.BUILDMODE)
	    	{
		    	amount = GameState.PlayerState.Level * 2;
	    	}
	    	else
	    	{
	     		amount = GameState.OpponentState.Level * 2;
	    	}
	    	
	    	// value derived from war definition
	    amount = Mathf.Min (amount * 2, 15);
	    
	    for (int i = 0; i < amount; i++)
	    {
	     		 villager = Instantiate(villagerPrefab) as GameObject;
	      		villager.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
	     		villagers.Add(villager);
	    	}
	}
	
	/// <summary>
	/// Entries that are null are skipped. The message is sent without DontRequireReceiver, so Unity
	/// logs an error for a villager that has no RunAway handler.
	/// </summary>
	public void FleeVillagers()
	{
		foreach (GameObject villager in villagers)
		{
			
			if (villager != null)
			{
				villager.SendMessage("RunAway");
			}
			
			
		}
	}
	
	/// <summary>
	/// Destroys every remaining ship decoration agent and empties the list.
	/// </summary>
	public void ClearDecoAgentsShip()
  	{
    		foreach (GameObject agent in DecoAgentsShip)
   		{
      			Destroy (agent);
    		}
    		DecoAgentsShip.Clear ();
  	}
	
	/// <summary>
	/// Stores the resource maxima and resets every running counter and win flag directly on the
	/// fields, which skips the setter messages. The destruction bar also goes back to zero.
	/// </summary>
	public void SetBattleLoot(int battleMaxJewels, int battleMaxChicken, int battleMaxGold)
	{
		Debug.Log("Initializing battle loot: " + battleMaxJewels + " J, " + battleMaxChicken + "C, " + battleMaxGold + "G");
		this.battleMaxJewels = battleMaxJewels;
		this.battleMaxChicken = battleMaxChicken;
		this.battleMaxGold = battleMaxGold;
		
		battleMaxDestruction = 0;
		battleJewels = 0;
		battleChicken = 0;
		battleGold = 0;
		battleDestruction = 0;
		stolenWorkers = 0;
		everythingDestroyed = false;
		majorityDestroyed = false;
		homeBaseDestroyed = false;
		
		IngameUi.ActiveInstance.UpdateDestructionProgress(0f);
	}
	
	/// <summary>
	/// Seeds Unity's global random generator. Later Random.Range and insideUnitCircle calls in this
	/// class, such as the 20-degree approach spread and the patrol points, then follow the sequence
	/// that belongs to this seed.
	/// </summary>
	public void InitalizeBattle(int battleID, int battleSeed)
	{
		this.battleID = battleID;
		this.battleSeed = battleSeed;
		UnityEngine.Random.seed = battleSeed;
	}
	
	/// <summary>
	/// Destroying the home base or reaching the majority threshold both count as a win.
	/// </summary>
	public bool WasBattleWon()
	{
		return (homeBaseDestroyed || majorityDestroyed);
	}
	
	/// <summary>
	/// Reports the attacking player as winner after a won battle, and the opponent otherwise.
	/// </summary>
	public int DetermineWinnerUserID()
	{
		int userID;
		if (WasBattleWon())
		{
			// no defenses left, player won the battle
			userID = GameState.PlayerState.UserID;
		}
		else
		{
			// opponent won the battle
			userID = GameState.OpponentState.UserID;
		}
		
		return userID;
	}
	
	public void SetLoot(int jewels, int chicken, int gold, int workers, int skulls, int battleRef)
	{
		lootJewels = jewels;
		lootChicken = chicken;
		lootGold = gold;
		lootWorkers = workers;
		lootSkulls = skulls;
	}
	
	/// <summary>
	/// Instantiate places the window at its prefab position. Copying that into localPosition after
	/// parenting keeps the same offset relative to the GUI parent.
	/// </summary>
	public void DisplayLoot()
	{
		GameObject resultWindow = Instantiate(PrefabLibrary.ActiveInstance.BattleResultWindowPrefab) as GameObject;
		resultWindow.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		resultWindow.transform.localPosition = resultWindow.transform.position;
	}
	
	/// <summary>
	/// Creates the decorative agent that belongs to a ship. It acts only in build mode, or in scout
	/// mode when the agent is on the ship. When the agent is not on the ship, a ground or flying
	/// agent starts its AI and walks to the ship.
	/// </summary>
	public void CreateShipAgent(AgentState agentState, GameObject agentPrefab, Vector3 position, bool isOnShip = false)
	{
		if (GameState.ActiveMode == (int)GameState.BUILDMODE
			|| (GameState.ActiveMode == (int)GameState.SCOUTMODE && isOnShip))
		{
			agentState.AgentObject = Instantiate(agentPrefab) as GameObject;
			agentState.AgentHealth = agentState.AgentObject.GetComponent<Health>();
			BuildingFactory.SetAgentName(agentState);
			agentState.AgentObject.SendMessage("Spawn", agentState);
			
			// Ground and flying agents are parented under the shared agents node and placed at the
			// position.
			if (agentState.Kind == GroundAgent.KIND)
			{
				agentState.AgentObject.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
				GroundAgent groundAgent = agentState.AgentObject.GetComponent<GroundAgent>();
				groundAgent.SetUpAgent(position, false);
				if (!isOnShip)
				{
					groundAgent.StartAI();
					groundAgent.GoToShip();
				}
			}
			else if (agentState.Kind == ProjectileAgent.KIND)
			{
				// make him shoot
				if (!isOnShip)
				{
					// A projectile agent never keeps its object. When it is not on the ship, it
					// plays a fake cannonball effect and a sound, and then its object and health
					// references are dropped.
					Instantiate(FxLibrary.ActiveInstance.CannonBallFakeFX, position, Quaternion.identity);
					SoundHelper.playAgentSound(agentState.AgentObject, agentState.Template.TypeID, "yeah", false, false);
				}
				Destroy(agentState.AgentObject);
				agentState.AgentObject = null;
				agentState.AgentHealth = null;
			}
			else if (agentState.Kind == FlyingAgent.KIND)
			{
				agentState.AgentObject.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
				FlyingAgent flyingAgent = agentState.AgentObject.GetComponent<FlyingAgent>();
				flyingAgent.SetUpAgent(position);
				if (!isOnShip)
				{
					flyingAgent.StartAI();
					flyingAgent.GoToShip();
				}
			}
			else
			{
				Debug.LogError("BattleManager : UNKNOWN KIND !!! " + agentState.Kind);
			}
		}
}
	
	/// <summary>
	/// Creates a ground agent that patrols in build mode, scout mode or the tutorial, starting from
	/// the zero position. Flying and projectile kinds fall back to CreateShipAgent with isOnShip
	/// set to true.
	/// </summary>
	public void CreatePatrollingAgent(AgentState agentState, GameObject agentPrefab)
	{
		if (GameState.ActiveMode != (int)GameState.BUILDMODE
			&& GameState.ActiveMode != (int)GameState.SCOUTMODE
			&& !Tutorial.isActive)
		{
			return;
		}
		
		agentState.AgentObject = Instantiate(agentPrefab) as GameObject;
		agentState.AgentHealth = agentState.AgentObject.GetComponent<Health>();
		BuildingFactory.SetAgentName(agentState);
		agentState.AgentObject.SendMessage("Spawn", agentState);
		
		if (agentState.Kind == GroundAgent.KIND)
		{
			agentState.AgentObject.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
			GroundAgent groundAgent = agentState.AgentObject.GetComponent<GroundAgent>();
			groundAgent.SetUpAgent(Vector3.zero, false);
			groundAgent.StartAI();
			groundAgent.StartPatrolling();
		}
		else if (agentState.Kind == FlyingAgent.KIND
			|| agentState.Kind == ProjectileAgent.KIND)
		{
			Debug.LogWarning("Patrolling is unsupported for agent kind " + agentState.Kind + "! Creating a ship agent instead.");
			CreateShipAgent(agentState, agentPrefab, Vector3.zero, true);
		}
		else
		{
			Debug.LogError("Unknown agent kind " + agentState.Kind + "!");
		}
	}
	
	public void CreateOffensiveAgent(AgentState agentState, GameObject agentPrefab, Vector3 position)
	{
		// Works only during a battle or a replay.
		if (GameState.ActiveMode != (int)GameState.BATTLEMODE
			&& GameState.ActiveMode != (int)GameState.REPLAYMODE)
		{
			Debug.LogWarning("Offensive agents can only be created iduring battle (or replay)!");
			return;
		}
		
		if (GameState.ActiveMode == (int)GameState.BATTLEMODE)
		{  
	  		foreach (GameObject agent in DecoAgentsShip)
	  		{
	  			if(agent == null)
	  			{
	  				continue;
	  			}
	  			
	  			if(agent.GetComponent<GroundAgent>())
	  			{
		      			if(agent.GetComponent<GroundAgent>().AgentState.Template.TypeID == agentState.Template.TypeID)
		    			{
		                			Destroy(agent);
		                			break;
		             		} 
	  			}
	  			else if (agent.GetComponent<FlyingAgent>())
				{
		              		if(agent.GetComponent<FlyingAgent>().AgentState.Template.TypeID == agentState.Template.TypeID)
		                	{
		                			Destroy(agent);
		                			break;
		              		} 
				} 	    
		}
		}

		// SendMessage Spawn passes the state to the new object before any kind-specific setup
		// runs.
		agentState.AgentObject = Instantiate(agentPrefab) as GameObject;
		agentState.AgentHealth = agentState.AgentObject.GetComponent<Health>();
		BuildingFactory.SetAgentName(agentState);
		agentState.AgentObject.SendMessage("Spawn", agentState);
		
		if (agentState.Kind == GroundAgent.KIND)
		{
			agentState.AgentObject.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
			GroundAgent groundAgent = agentState.AgentObject.GetComponent<GroundAgent>();
			groundAgent.SetUpAgent(position, false);
			groundAgent.StartAI();
		}
		else if (agentState.Kind == FlyingAgent.KIND)
		{
			agentState.AgentObject.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
			FlyingAgent flyingAgent = agentState.AgentObject.GetComponent<FlyingAgent>();
			flyingAgent.SetUpAgent(position);
			flyingAgent.StartAI();
		}
		else if (agentState.Kind == ProjectileAgent.KIND)
		{
			if (GameState.ActiveMode == (int)GameState.BATTLEMODE
			|| GameState.ActiveMode == (int)GameState.REPLAYMODE)
			{
				agentState.AgentObject.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
				ProjectileAgent projectileAgent = agentState.AgentObject.GetComponent<ProjectileAgent>();
				// A projectile agent gets both its spawn position and the opponent ship's
				// position.
				projectileAgent.SetUpAgent(position, GameState.OpponentState.ShipState.BuildingObject.transform.position);
			}
			else
			{
				Destroy(agentState.AgentObject);
				agentState.AgentObject = null;
				agentState.AgentHealth = null;
			}
		}
		else
		{
			Debug.LogError("BattleManager : UNKNOWN KIND !!! " + agentState.Kind);
		}
	}
	
	/// <summary>
	/// Spawns a defending agent. IsDefensive is set before Spawn is sent, so the object sees itself
	/// as a defender. The agent joins fightingDefensiveAgents and, when its filter is exactly HERO,
	/// starts patrolling.
	/// </summary>
	public void CreateDefensiveAgent(AgentState agentState, GameObject agentPrefab, Vector3 position)
	{
		agentState.IsDefensive = true;
		
		agentState.AgentObject = Instantiate(agentPrefab) as GameObject;
		agentState.AgentHealth = agentState.AgentObject.GetComponent<Health>();
		BuildingFactory.SetAgentName(agentState);
		agentState.AgentObject.SendMessage("Spawn", agentState);
		
		if (agentState.Kind != GroundAgent.KIND)
		{
			Debug.LogError("Unsupported agent kind " + agentState.Kind + " in " + agentState.AgentObject.name + "!");
		}
		
		agentState.AgentObject.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
		GroundAgent groundAgent = agentState.AgentObject.GetComponent<GroundAgent>();
		groundAgent.SetUpAgent(position, false);
		groundAgent.StartAI();
		if (agentState.Template.Filter.Equals((int)AgentFilter.HERO))
		{
			groundAgent.StartPatrolling();
		}
		
		fightingDefensiveAgents.Add(agentState);
		
		SoundHelper.playAgentSound(agentState.AgentObject, agentState.Template.TypeID, "yeah", false, false);
	}
	
	/// <summary>
	/// Spawns a zombie as a defender. The true flag passed to SetUpAgent marks the zombie setup,
	/// and the agent joins fightingDefensiveAgents so that attackers can target it.
	/// </summary>
	public void CreateZombieAgent(AgentState agentState, GameObject agentPrefab, Vector3 position)
	{
		agentState.IsDefensive = true;
		
		agentState.AgentObject = Instantiate(agentPrefab) as GameObject;
		agentState.AgentHealth = agentState.AgentObject.GetComponent<Health>();
		BuildingFactory.SetAgentName(agentState);
		agentState.AgentObject.SendMessage("Spawn", agentState);
		
		if (agentState.Kind != GroundAgent.KIND)
		{
			Debug.LogError("Unsupported agent kind " + agentState.Kind + " in " + agentState.AgentObject.name + "!");
		}
		
		agentState.AgentObject.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
		GroundAgent groundAgent = agentState.AgentObject.GetComponent<GroundAgent>();
		groundAgent.SetUpAgent(position, true);
		groundAgent.StartAI();
		
		fightingDefensiveAgents.Add(agentState);
		
		SoundHelper.playAgentSound(agentState.AgentObject, agentState.Template.TypeID, "die", true, false);
		Debug.Log("---------------- zombie " + BuildingFactory.GetDescriptiveAgentName(agentState));
	}
	
	/// <summary>
	/// Places every non-hero battle agent of the user on the ship as decoration. Projectile agents
	/// lose their object inside CreateShipAgent, so only ground and flying objects are snapped and
	/// recorded for CreateOffensiveAgent to remove later.
	/// </summary>
	public void CreateShipAgentBatch(UserState userState)
	{
		foreach (AgentState agentState in userState.BattleAgentStates)
		{
			if (agentState.Template.Filter.Contains(AgentFilter.HERO_BIT))
			{
				continue;
			}
			
			CreateShipAgent(agentState, PrefabDB.ActiveInstance.GetAgentPrefab(agentState.Template.TypeID, agentState.Template.Level), Vector3.zero, true);

			if (agentState.Kind != ProjectileAgent.KIND && agentState.AgentObject != null)
			{
				agentState.AgentObject.SendMessage("SnapToShip", SendMessageOptions.DontRequireReceiver);
				DecoAgentsShip.Add(agentState.AgentObject);
			}
		}
	}
	
	public void Zombify(AgentState zombieState, AgentState agentState, Vector3 position)
	{
		// A ZombifiedID of 0 means the agent has no zombie form.
		if (agentState.Template.ZombifiedID == 0)
		{
			Debug.LogWarning("Cannot zombify " + BuildingFactory.GetDescriptiveAgentName(agentState) + "!");
			return;
		}
		
		// create delta for following replays
		zombieState.InstanceID = -agentState.InstanceID;
		// The zombie takes the negated instance ID of the agent it replaces, so 42 becomes -42.
		// Its building link is set to -1 and it has no wait. Its template is the zombified type at
		// level 1.
		zombieState.BuildingInstanceID = -1;
		zombieState.WaitSeconds = 0;
		zombieState.Template = TemplateDB.GetAgentTemplateByType(agentState.Template.ZombifiedID, 1);
		
		// The prefab is looked up by the original agent's type and level, not by the zombie
		// template.
		GameObject zombifiedAgentPrefab = PrefabDB.ActiveInstance.GetZombifiedAgentPrefab(agentState.Template.TypeID, agentState.Template.Level);
		ActiveInstance.CreateZombieAgent(zombieState, zombifiedAgentPrefab, position);
	}
	
	/// <summary>
	/// Sends MessageDisarm to every fighting attacker and defender.
	/// </summary>
	public void DisarmAgents()
	{
		foreach (AgentState agentState in fightingOffensiveAgents)
		{
			agentState.AgentObject.SendMessage("MessageDisarm", SendMessageOptions.DontRequireReceiver);
		}
		
		foreach (AgentState agentState in fightingDefensiveAgents)
		{
			agentState.AgentObject.SendMessage("MessageDisarm", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	#endregion
	#region Static API

	private void Awake()
	{
		// Must run before any battle. Each filter mask gets an empty list here because
		// AddToOffensiveFilter refuses masks without one. Each agent and building kind then
		// registers its callbacks, without which GiveNextAgentAction drops every agent.
		activeInstance = this;
		
		foreach (AgentFilter filter in AgentFilter.Filters)
		{
			// add filter as a key
			filteredFightingOffensiveAgents.Add(filter.Mask, new List<AgentState>());
		}
		
		GroundAgent.RegisterCallbacks();
		FlyingAgent.RegisterCallbacks();
		ProjectileAgent.RegisterCallbacks();
		
		ShooterBuilding.RegisterCallbacks();
		UnarmedBuilding.RegisterCallbacks();
		SpawnerBuilding.RegisterCallbacks();
	}
	
	/// <summary>
	/// Works in battle and replay modes only. Each frame it decides targets for a batch of idle
	/// agents, applies the player's move orders, and checks whether the battle should end.
	/// </summary>
	private void LateUpdate()
	{
		if (GameState.ActiveMode != (int)GameState.BATTLEMODE
			&& GameState.ActiveMode != (int)GameState.REPLAYMODE)
		{
			return;
		}
		

		
		// i is declared outside the loop because it holds the processed count for RemoveRange
		// afterwards.
		int i = 0;
		
		int idleStatesCount = Mathf.Min(MaxUpdateIterations, idleAgentStates.Count);
		for (; i < idleStatesCount; ++i)
		{
			AgentState agentState = idleAgentStates[i];
			// Defenders hunt attackers. Attackers with non-negative damage pick targets by
			// priority. Attackers with negative damage take the healer path.
			if (agentState.IsDefensive)
			{
				DefensiveAgentSelectTarget(agentState);
			}
			else if (agentState.Template.DamageAmount >= 0)
			{
				OffensiveAgentSelectTargets(agentState);
			}
			else
			{
				OffensiveHealerAgentSelectTargets(agentState);
			}
			
		}
		
		// Only the first i entries were handled. Entries after them wait for a later frame.
		idleAgentStates.RemoveRange(0, i);
		
		
		// Building requests are removed in batches of the same size without invoking any building
		// callback here.
		idleStatesCount = Mathf.Min(MaxUpdateIterations, idleBuildingStates.Count);
		
		idleBuildingStates.RemoveRange(0, idleStatesCount);
		
		// A guided agent loses its queued idle requests, so its target choice does not override
		// the move order on later frames.
		foreach (AgentState agentState in guidedOffensiveAgents.Keys)
		{
			while ((i = idleAgentStates.IndexOf(agentState)) >= 0) {
				idleAgentStates.RemoveAt(i);
			}
		}
		
		// The move callback receives no target object and the player's destination. The agent's
		// kind must be registered, or the dictionary lookup throws.
		foreach (AgentState agentState in guidedOffensiveAgents.Keys)
		{	
			agentMoveCallbacks[agentState.Kind].Invoke(agentState, null, guidedOffensiveAgents[agentState]);
		}
		guidedOffensiveAgents.Clear();
		
		
		
		// check end game conditions
		if (GameState.ActiveMode == (int)GameState.BATTLEMODE)
		{
			// the conditions
			if (everythingDestroyed || (readyOffensiveAgents.Count <= 0 && fightingOffensiveAgents.Count <= 0))
			{
				// This check runs on each LateUpdate of a live battle, so EndBattle is called
				// again on every frame while everything is destroyed or no attacker is ready or
				// fighting.
				BattleModeUI.ActiveInstance.EndBattle(BattleModeUI.ActiveInstance.BattleEndDelayDuration);
			}
		}
	}
	
	/// <summary>
	/// Filter groups are looked up by the whole mask cast to int. An agent whose mask is valid but
	/// is not one of the keys made in Awake is warned about and left out, so GetAgentsByFilter
	/// never offers it as a target.
	/// </summary>
	private void AddToOffensiveFilter(AgentState agentState)
	{
		AgentFilter filter = agentState.Template.Filter;
		if (!filter.IsValidRange())
		{
			Debug.LogWarning(BuildingFactory.GetDescriptiveAgentName(agentState) + " of template ID " + agentState.Template.ID
					 + " has an invalid agent filter (" + filter.Mask + ")! Skipping addition to filtered agents.");
			return;
		}
		
		if (!filteredFightingOffensiveAgents.ContainsKey((int)filter))
		{
			Debug.LogWarning(BuildingFactory.GetDescriptiveAgentName(agentState) + " of template ID " + agentState.Template.ID
				+ " has an unknown agent filter (" + filter.Mask + ")! Skipping addition to filtered agents.");
			return;
		}
		
		filteredFightingOffensiveAgents[(int)filter].Add(agentState);
	}
	
	/// <summary>
	/// The reverse of AddToOffensiveFilter, using the same whole-mask key.
	/// </summary>
	private void RemoveFromOffensiveFilter(AgentState agentState)
	{
		AgentFilter filter = agentState.Template.Filter;
		if (!filter.IsValidRange())
		{
			Debug.LogWarning("An invalid agent filter has been encountered! Skipping removal from filtered agents.");
			return;
		}
		
		filteredFightingOffensiveAgents[(int)filter].Remove(agentState);
	}
	
	/// <summary>
	/// The result holds the manager's own per-filter lists, not copies, so callers must not change
	/// them while searching.
	/// </summary>
	public List<List<AgentState>> GetAgentsByFilter(AgentFilter filterMask)
	{
		List<List<AgentState>> filteredTargets = new List<List<AgentState>>();
		
		// return any if that's the filter
		if (filterMask == AgentFilter.ANY)
		{
			// ANY returns every group, including empty ones.
			filteredTargets.AddRange(filteredFightingOffensiveAgents.Values);
			return filteredTargets;
		}
		
		// else go filter by filter
		foreach (int filterKey in filteredFightingOffensiveAgents.Keys)
		{
			// Each group key is tested against the requested mask with BitMaskOps.AreNoneSet, and
			// groups it reports as true are left out.
			if (BitMaskOps.AreNoneSet(filterKey, (int)filterMask))
			{
				continue;
			}
			
			filteredTargets.Add(filteredFightingOffensiveAgents[filterKey]);
		}
		
		return filteredTargets;
	}
	
	/// <summary>
	/// Index 0 of the grid's wall result is taken as the wall group. The closest wall is found by
	/// squared distance, which keeps the same order as the real distance without a square root.
	/// Returns null when there are no walls.
	/// </summary>
	public Health AgentSelectWall(AgentState agentState)
	{
		List<List<BuildingState>> buildingStates = Grid.ActiveInstance.GetBuildingsByFilter(BuildingFilter.WALL);
		
		Health toAttack = null;
		float minDist = float.MaxValue;
		
		Vector3 pos = agentState.AgentObject.transform.position;
		foreach (BuildingState state in buildingStates[0])
		{
			float dist = (state.BuildingObject.transform.position - pos).sqrMagnitude;
			if (dist < minDist)
			{
				toAttack = state.BuildingHealth;
				minDist = dist;
			}
		}
		
		return toAttack;
	}
	
	private void DefensiveAgentSelectTarget(AgentState agentState)
	{
		// Defenders only consider attackers in the ground and hero groups. Null objects and other
		// defenders are skipped, and the closest by squared distance wins.
		List<List<AgentState>> targetAgents = GetAgentsByFilter(AgentFilter.GROUND_BIT.With(AgentFilter.HERO_BIT));
		Health toAttack = null;
		float minDist = float.MaxValue;
		
		Vector3 pos = agentState.AgentObject.transform.position;
		foreach (List<AgentState> states in targetAgents)
		{
			foreach (AgentState state in states)
			{
				if (state.AgentObject == null || state.IsDefensive)
				{
					continue;
				}
				float dist = (state.AgentObject.transform.position - pos).sqrMagnitude;
				if (dist < minDist)
				{
					toAttack = state.AgentHealth;
					minDist = dist;
				}
			}
		}
		
		int kind = agentState.Kind;
		// With no target, the idle callback gets the defender's own position.
		if (toAttack != null)
		{
			Vector3 agentPosition = toAttack.transform.position;
			float range = agentState.Template.AttackRange;
			if (IsOutOfRange(range, pos, toAttack.gameObject))
			{
				// The destination is the point at attack range from the target, on the horizontal
				// line towards the defender. Example: defender at (10,0,0), target at the origin,
				// range 3: the offset (10,0,0) normalizes to (1,0,0), scales to 3, and the
				// destination is (3,0,0).
				Vector3 offset = pos - agentPosition;
				offset.y = 0; // we care only for horizontal offset
				offset.Normalize();
				offset *= range;
				agentPosition += offset;
				agentMoveCallbacks[kind].Invoke(agentState, toAttack.gameObject, agentPosition);
			}
			else
			{
				// When in range, the act callback gets the target object and the target's own
				// position.
				agentActCallbacks[kind].Invoke(agentState, toAttack.gameObject, agentPosition);
			}
		}
		else
		{
			agentIdleCallbacks[kind].Invoke(agentState, null, pos);
		}
	}
	
	/// <summary>
	/// Chooses between healing and following. The heal candidate is the closest injured attacker
	/// other than the healer itself. The fallback target is the closest attacker of a different
	/// type, used only to move towards or idle beside. Defenders are never considered.
	/// </summary>
	private void OffensiveHealerAgentSelectTargets(AgentState agentState)
	{
		List<List<AgentState>> targetAgents = GetAgentsByFilter(AgentFilter.ANY);
		
		Vector3 pos = agentState.AgentObject.transform.position;
		Health toAttack = null;
		float minDist = float.MaxValue;
		Health toHeal = null;
		float minHealth = float.MaxValue;
		
		int ownTypeID = agentState.Template.TypeID;
		foreach (List<AgentState> states in targetAgents)
		{
			foreach (AgentState state in states)
			{				
				if (state == agentState)
				{
					continue;
				}
				
				if (state.AgentObject == null || state.AgentHealth == null || state.IsDefensive)
				{
					continue;
				}
				float dist = (state.AgentObject.transform.position - pos).sqrMagnitude;
				// Agents of the healer's own type are never chosen as the follow target, but they
				// can still be healed.
				if (dist < minDist && state.Template.TypeID != ownTypeID)
				{
					toAttack = state.AgentHealth;
					minDist = dist;
				}
				
				// Only agents below full health count as heal candidates. Despite its name,
				// minHealth stores the squared distance of the nearest one.
				if (state.AgentHealth.Percentage >= 1f)
				{
					continue;
				}
				
				if (dist < minHealth)
				{
					toHeal = state.AgentHealth;
					minHealth = dist;
				}
			}
		}
		
		// An injured healer with no one else to heal heals itself. That target is at distance 0,
		// so the act branch is taken.
		if (toHeal == null && agentState.AgentHealth.Percentage < 1f)
		{
			toHeal = agentState.AgentHealth;
		}
		
		bool healing = true;
		// With nothing to heal, the follow target takes its place, and healing is set to false so
		// the healer never acts on it.
		if (toHeal == null)
		{
			toHeal = toAttack;
			healing = false;
		}
		
		int kind = agentState.Kind;
		// With neither kind of target, the healer idles at its own position.
		if (toHeal == null)
		{
			agentIdleCallbacks[kind].Invoke(agentState, null, pos);
			return;
		}
		
		Vector3 agentPosition = toHeal.transform.position;
		// Unlike IsOutOfRange, this uses the full 3D distance, so height differences count.
		float distance = Vector3.Distance(pos, agentPosition);
		if (distance < agentState.Template.AttackRange)
		{
			if (healing)
			{
				agentActCallbacks[kind].Invoke(agentState, toHeal.gameObject, agentPosition);
			}
			else
			{
				// A healer near a healthy follow target calls the idle callback, but passes that
				// target so the handler knows whom it is near.
				agentIdleCallbacks[kind].Invoke(agentState, toHeal.gameObject, agentPosition);
			}
		}
		else
		{
			
			// Out of range, the healer moves to a point 0.75 of its range from the target.
			// Example: a range of 4 gives a radius of 3.
			float infiniteRadius = (agentState.Template.AttackRange) * 0.75f;
			float currAngle = 0f;
			float aimOffset = 0f;
			
			Vector3 positionOffset;
			Vector3 agentDirection = agentPosition -pos;
			
			// The signed angle between the direction to the target and -X is turned into radians
			// with a random spread of ±20 degrees. Cosine and sine of that angle then place the
			// point around the target in the XZ plane.
			int offSetCrossUp = Vector3.Cross(agentDirection, new Vector3(-1f,0,0)).y <0 ? -1 : 1;
			aimOffset =  offSetCrossUp * Vector3.Angle(agentDirection, new Vector3(-1,0,0));
			
			currAngle =  (aimOffset + UnityEngine.Random.Range(-20f,20f)) * (Mathf.PI/180);
			
			
			positionOffset.x = infiniteRadius * UnityEngine.Mathf.Cos(currAngle);
			positionOffset.z = infiniteRadius * UnityEngine.Mathf.Sin(currAngle);
			positionOffset.y = 0;
			
			agentPosition += positionOffset;
			
			
			agentMoveCallbacks[kind].Invoke(agentState, toHeal.gameObject, agentPosition);
		}
	}
	
	/// <summary>
	/// Chooses an attacker's target in fallback stages that depend on its priority. Every stage
	/// compares squared distances and shares the same minDist, so a later stage can only replace a
	/// target with a closer one. An agent whose priority is neither a building nor an agent goes
	/// straight to the final stage.
	/// </summary>
	private void OffensiveAgentSelectTargets(AgentState agentState)
	{
		PriorityTarget priority = agentState.Template.Priority;
		
		List<List<BuildingState>> targetBuildings;
		List<List<AgentState>> targetAgents;
		
		// filter the buildings (removing ships, traps and obstacles)
		BuildingFilter unbLayerFilterMask = BuildingFilter.ANY
			.Without(BuildingFilter.SHIP_BIT)
			.Without(BuildingFilter.TRAP_BIT)
			.Without(BuildingFilter.OBSTACLE_BIT);
		// Ships, traps and obstacles are never targets. Distraction buildings are also left out,
		// unless the priority filter belongs to the distraction bit, in which case they stay
		// available.
		BuildingFilter targetLayerFilterMask = unbLayerFilterMask.Without(BuildingFilter.DISTRACTION_BIT);
		BuildingFilter buildingFilterMask;
		if (BuildingFilter.DISTRACTION_BIT.Contains(priority.FilterID))
		{
			// if the agents primary target is a distraction one, let it prevail to the bitter end ...
			buildingFilterMask = unbLayerFilterMask;
		}
		else
		{
			buildingFilterMask = targetLayerFilterMask;
		}
		targetBuildings = Grid.ActiveInstance.GetBuildingsByFilter(buildingFilterMask);
		
		// filter the agents
		targetAgents = GetAgentsByFilter(AgentFilter.ANY);
		
		Health toAttack = null;
		float minDist = float.MaxValue;
		
		Vector3 position = agentState.AgentObject.transform.position;
		
		if (priority.IsBuilding)
		{
			// Only groups whose first building's filter contains the priority filter are searched.
			// Empty groups are skipped.
			if (priority.FilterID != -1)
			{
				foreach (List<BuildingState> states in targetBuildings)
				{
					if (states.Count <= 0 || !states[0].Template.Filter.Contains(priority.FilterID))
					{
						continue;
					}
					
					// if the agent has a priority target type, loot it
					bool closestTarget = true;
					// Inside a matching group, buildings of the priority type are preferred.
					// closestTarget stays true, allowing the any-building pass below, only when no
					// priority-type building in this group beat the current minimum.
					if (priority.TypeID != -1)
					{
						foreach (BuildingState state in states)
						{
							if (state.Template.TypeID != priority.TypeID)
							{
								continue;
							}
							
							float bordDist = (state.BuildingObject.transform.position - position).sqrMagnitude;
							if (bordDist < minDist)
							{
								toAttack = state.BuildingHealth;
								minDist = bordDist;
								closestTarget = false;
							}
						}
					}
					
					// if no targets were found (or the search was initially skipped), pick the closest from this group of filtered targets
					if (closestTarget)
					{
						// Because minDist carries across groups, the result is the closest
						// building over all matching groups, not just the last one.
						foreach (BuildingState state in states)
						{
							float bordDist = (state.BuildingObject.transform.position - position).sqrMagnitude;
							if (bordDist < minDist)
							{
								toAttack = state.BuildingHealth;
								minDist = bordDist;
							}
						}
					}
				}
			}
			
			// if there still is no target, find the closest building of any kind, but walls
			if (toAttack == null)
			{
				// Second stage: the closest building in any group whose first entry's mask is
				// exactly WALL is skipped, so walls are only targeted when nothing else remains.
				foreach (List<BuildingState> states in targetBuildings)
				{
					if (states.Count <= 0 || states[0].Template.Filter.Mask == (int)BuildingFilter.WALL)
					{
						continue;
					}
					
					foreach (BuildingState state in states)
					{
						float dist = (state.BuildingObject.transform.position - position).sqrMagnitude;
						if (dist < minDist)
						{
							toAttack = state.BuildingHealth;
							minDist = dist;
						}
					}
				}
			}
			
			// if there still is no target, find the closest wall
			if (toAttack == null)
			{
				// Third stage, reached only when the two stages before found nothing: every group
				// is searched, including walls.
				foreach (List<BuildingState> states in targetBuildings)
				{
					foreach (BuildingState state in states)
					{
						float dist = (state.BuildingObject.transform.position - position).sqrMagnitude;
						if (dist < minDist)
						{
							toAttack = state.BuildingHealth;
							minDist = dist;
						}
					}
				}
			}
			
			// if there still is no target, eventually defend
			if (toAttack == null)
			{
				// Last building-priority stage: attack the closest defending agent, such as a hero
				// or zombie.
				foreach (List<AgentState> states in targetAgents)
				{
					foreach (AgentState state in states)
					{
						if (state.AgentObject == null)
						{
							continue;
						}
						if (!state.IsDefensive)
						{
							continue;
						}
						float agentDist = (state.AgentObject.transform.position - position).sqrMagnitude;
						if (agentDist < minDist)
						{
							toAttack = state.AgentHealth;
							minDist = agentDist;
						}
					}
				}
			}
		}
		else if (priority.IsAgent)
		{
			// find the closest agent
			if (priority.FilterID != -1)
			{
				// Agent priorities match whole groups whose first agent's mask equals the priority
				// filter exactly, not by containment.
				foreach (List<AgentState> states in targetAgents)
				{
					if (states.Count <= 0 || states[0].Template.Filter.Mask != priority.FilterID)
					{
						continue;
					}
					
					// if the agent has a priority target type, loot it
					if (priority.TypeID != -1)
					{
						// Agents of the priority type come first. The attacker's own health
						// component is used to skip itself.
						foreach (AgentState state in states)
						{
							if (state.AgentObject == null)
							{
								continue;
							}
							
							if (state.Template.TypeID != priority.TypeID)
							{
								continue;
							}
							
							if (agentState.AgentHealth == state.AgentHealth)
							{
								continue;
							}
							
							float agentDist = (state.AgentObject.transform.position - position).sqrMagnitude;
							if (agentDist < minDist)
							{
								toAttack = state.AgentHealth;
								minDist = agentDist;
							}
						}
					}
					
					// toAttack carries over between groups, so after one group yields a target,
					// later groups only run the type-matched pass above.
					if (toAttack == null)
					{
						
						foreach (AgentState state in states)
						{
							if (state.AgentObject == null)
							{
								continue;
							}
							
							float agentDist = (state.AgentObject.transform.position - position).sqrMagnitude;
							if (agentState.AgentHealth == state.AgentHealth)
							{
								continue;
							}
							
							if (agentDist < minDist)
							{
								toAttack = state.AgentHealth;
								minDist = agentDist;
							}
						}
					}
				}
			}
			
			// if there still is no target, attack any agent
			if (toAttack == null)
			{
				// With no matching group, any other fighting agent is taken, the closest one.
				foreach (List<AgentState> states in targetAgents)
				{
					foreach (AgentState state in states)
					{
						if (state.AgentObject == null)
						{
							continue;
						}
						
						float agentDist = (state.AgentObject.transform.position - position).sqrMagnitude;
						if (agentState.AgentHealth == state.AgentHealth)
						{
							continue;
						}
						
						if (agentDist < minDist)
						{
							toAttack = state.AgentHealth;
							minDist = agentDist;
						}
					}
				}
			}
			
			// if there still is no target, find the closest building, because we are in a prestigious 3 agent world :)
			if (toAttack == null)
			{
				// An agent-priority attacker falls back to the closest building when no agent is
				// left.
				foreach (List<BuildingState> states in targetBuildings)
				{
					foreach (BuildingState state in states)
					{
						float dist = (state.BuildingObject.transform.position - position).sqrMagnitude;
						if (dist < minDist)
						{
							toAttack = state.BuildingHealth;
							minDist = dist;
						}
					}
				}
			}
		}
		
		// if there still is no target, find the closest building of any kind
		if (toAttack == null)
		{
			// Final stage: the closest building, then agents from every group, where an agent only
			// replaces the building if it is closer, since minDist is shared.
			foreach (List<BuildingState> states in targetBuildings)
			{
				foreach (BuildingState state in states)
				{
					float dist = (state.BuildingObject.transform.position - position).sqrMagnitude;
					if (dist < minDist)
					{
						toAttack = state.BuildingHealth;
						minDist = dist;
					}
				}
			}
			
			// if there still is no target, find a agent
			foreach (List<AgentState> states in targetAgents)
			{
				foreach (AgentState state in states)
				{
					if (state.AgentObject == null)
					{
						continue;
					}
					
					float agentDist = (state.AgentObject.transform.position - position).sqrMagnitude;
					if (agentState.AgentHealth == state.AgentHealth)
					{
						continue;
					}
					
					if (!agentState.IsDefensive)
					{
						continue;
					}
					
					if (agentDist < minDist)
					{
						toAttack = state.AgentHealth;
						minDist = agentDist;
					}
				}
			}			
		}
		
		int kind = agentState.Kind;
		// The attacker idles at its own position when nothing was found.
		if (toAttack != null)
		{
			Vector3 toAttackPosition = toAttack.transform.position;
			float range = agentState.Template.AttackRange;
			if (IsOutOfRange(range, position, toAttack.gameObject))
			{
				// Only buildings have a footprint. Agent targets keep a size of 0.
				float buildingSize = 0;
				Building building = toAttack.gameObject.GetComponent<Building>();
				if (building != null)
				{
					buildingSize = building.State.Template.Size;
				}
				
				// The approach direction runs from the target towards the attacker, turned by a
				// random ±20 degrees around Y, so attackers on the same target spread around it.
				Vector3 agentOffset = Quaternion.Euler(0f, UnityEngine.Random.Range(-20f, 20f), 0f) * (position - toAttackPosition);
				agentOffset.Normalize();
				// Example: range 2 and building size 4 place rangedOrigin 2 + 2 = 4 units from the
				// center along that direction. GetRangedPosition then pulls it in until it lies
				// within range of the footprint.
				Vector3 rangedOrigin = toAttackPosition + agentOffset * (range + buildingSize * .5f);
				Vector3 toAttackRangedPosition = GetRangedPosition(range, rangedOrigin, toAttackPosition, buildingSize);
				
				Debug.DrawLine(position, rangedOrigin, Color.white, 10f);
				Debug.DrawLine(rangedOrigin, toAttackRangedPosition, Color.magenta, 10f);
				
				
				agentMoveCallbacks[kind].Invoke(agentState, toAttack.gameObject, toAttackRangedPosition);
			}
			else
			{
				// When in range, the act callback gets the target's own position.
				agentActCallbacks[kind].Invoke(agentState, toAttack.gameObject, toAttackPosition);
			}
		}
		else
		{
			agentIdleCallbacks[kind].Invoke(agentState, null, position);
		}
	}
	
	/// <summary>
	/// Appends the current battle targets to any non-null lists the caller passes in. Non-wall
	/// buildings come from fightingBuildings, walls from the grid's first wall group, and agents
	/// from both fighting lists. Nothing is cleared first.
	/// </summary>
	public void GatherTargets(List<BuildingState> buildings, List<BuildingState> walls, List<AgentState> offensiveAgensts,
		List<AgentState> defensiveAgents)
	{
		if (buildings != null)
		{
			foreach (BuildingState state in fightingBuildings)
			{
				if (state.Template.Filter.Contains(BuildingFilter.WALL_BIT))
				{
					continue;
				}
				
				buildings.Add(state);
			}
		}
		
		if (offensiveAgensts != null)
		{
			fightingOffensiveAgents.ForEach(
			(AgentState state) => { offensiveAgensts.Add(state); });
		}
		
		if (defensiveAgents != null)
		{
			fightingDefensiveAgents.ForEach(
			(AgentState state) => { defensiveAgents.Add(state); });
		}
			
		if (walls != null)
		{
			Grid.ActiveInstance.GetBuildingsByFilter(BuildingFilter.WALL)[0].ForEach(
				(BuildingState state) => { walls.Add(state); });
		}
	}
	
	/// <summary>
	/// Deals damage to every building and agent that is still alive in the given lists. Buildings
	/// can get the priority multiplier under the same rules as AgentAttack, except that no Building
	/// component is needed. Agents always take the base damage, and an agent priority only logs a
	/// warning. The result is true whenever a list was non-null, even if it was empty or every
	/// entry was skipped.
	/// </summary>
	public static bool ApplyDamage(bool isDefensive, float damageAmount, float priorityDamageMultiplier, PriorityTarget priority, List<BuildingState> targetBuildings,
		List<AgentState> targetAgents)
	{
		bool impact = false;
		
		// walls are actually separate from buildings
		if (targetBuildings != null)
		{
			// validate each building
			foreach (BuildingState buildingState in targetBuildings)
			{
				// skip destroyed buildings
				if (buildingState.BuildingHealth == null || buildingState.BuildingHealth.Value <= 0f)
				{
					// Buildings with no health component or with health at 0 or below take
					// nothing.
					continue;
				}
				
				bool prioritizeTarget = true;
				if (priority.CategoryID != -1 && !isDefensive)
				{
					if (priority.IsBuilding)
					{
						if (priority.FilterID == -1)
						{
							if (buildingState.Template.TypeID != priority.TypeID)
							{
								prioritizeTarget = false;
							}
						}
						else if (!buildingState.Template.Filter.Contains(priority.FilterID))
						{
							prioritizeTarget = false;
						}
					}
					else
					{
						prioritizeTarget = false;
					}
				}
				else
				{
					prioritizeTarget = false;
				}
				
				// check for a priority building and apply mulitplier
				float multiplier = 1f;
				// Example: a base of 20 with a multiplier of 1.5 deals 30 to a matching building.
				if (prioritizeTarget)
				{
					multiplier = priorityDamageMultiplier;
				}
				
				buildingState.BuildingHealth.MessageDamage(damageAmount * multiplier);
			}
			impact = true;
		}
		
		if (targetAgents != null)
		{
			foreach (AgentState targetState in targetAgents)
			{
				// skip dead agents
				if (targetState.AgentHealth == null || targetState.AgentHealth.Value <= 0f)
				{
					continue;
				}
				
				// agent priorities are not supported
				if (priority.CategoryID != -1 && !isDefensive && priority.IsAgent)
				{
					// The warning is logged once per living agent hit, not once per call.
					Debug.LogWarning("Priority targets of type agent are not supported, yet! Any multipliers will not be applied.");
				}
				
				targetState.AgentHealth.MessageDamage(damageAmount);
			}
			impact = true;
		}
		
		return impact;
	}
	
	/// <summary>
	/// Sends the healing amount through MessageDamage to each agent below full health. Returns true
	/// only when at least one agent qualified, so an empty list or a fully healthy group gives
	/// false.
	/// </summary>
	public static bool ApplyHealing(float healingAmount, List<AgentState> targetAgents)
	{
		bool impact = false;
		foreach (AgentState targetState in targetAgents)
		{
			if (targetState.AgentHealth.Percentage >= 1f)
			{
				continue;
			}
			
			impact = true;
			targetState.AgentHealth.MessageDamage(healingAmount);
		}
		return impact;
	}
	
	/// <summary>
	/// Makes each ground target that has an object defend itself against the sender agent's object.
	/// Other kinds are skipped.
	/// </summary>
	public static void ApplyDefense(AgentState agentState, List<AgentState> targetAgents)
	{
		GameObject sender = agentState.AgentObject;
		foreach (AgentState targetState in targetAgents)
		
		{
			if(targetState.Kind != GroundAgent.KIND)
			{
				continue;
			}
			
			GameObject targetAgentObject = targetState.AgentObject;
			if(targetAgentObject == null)
			{
				continue;
			}
			
			GroundAgent targetGroundAgent = targetAgentObject.GetComponent<GroundAgent>();
			targetGroundAgent.SelfDefend(sender);
		}
	}
	
	/// <summary>
	/// Marks ground agents for zombification when this hit would bring them to zero or less.
	/// Example: damage 20 marks an agent at 15 health but not one at 25.
	/// </summary>
	public static void EnableZombiefication(float damageAmount, List<AgentState> targetAgents)
	{
		foreach (AgentState targetState in targetAgents)
		{
			if (targetState.Kind != GroundAgent.KIND || targetState.AgentHealth.Value > damageAmount)
			{
				continue;
			}
			
			targetState.AgentObject.GetComponent<GroundAgent>().EnableZombiefication();
		}
	}

	/// <summary>
	/// Appends the non-null targets whose filter does not contain the excluded bits. The output
	/// list is not cleared.
	/// </summary>
	public static void GetFilteredAgents(AgentFilter excludeFilterBits, List<AgentState> targets, List<AgentState> filteredTargets)
	{
		foreach (AgentState target in targets)
		{
			if (target == null || target.Template.Filter.Contains(excludeFilterBits))
			{
				continue;
			}
			
			filteredTargets.Add(target);
		}
	}
	
	/// <summary>
	/// Appends only targets that have a state, an object, a health component and positive health.
	/// The output list is not cleared.
	/// </summary>
	public static void GetAliveAgents(List<AgentState> targets, List<AgentState> aliveTargets)
	{
		foreach (AgentState target in targets)
		{
			if (target == null || target.AgentObject == null || target.AgentHealth == null || target.AgentHealth.Value <= 0f)
			{
				continue;
			}
			
			aliveTargets.Add(target);
		}
	}
	
	/// <summary>
	/// Picks a random direction from the building's center at a distance of half the building size.
	/// Each offset component is at most half the size, so GetRangedPosition's footprint reduction
	/// gives a zero vector and returns the point unchanged. For example, size 4 gives a point 2
	/// units from the center in a random direction.
	/// </summary>
	public static Vector3 ComputePatrollingPosition(float range, BuildingState targetBuildingState)
	{
		float buildingSize = targetBuildingState.Template.Size;
		
		float halfBuildingSize = buildingSize * 0.5f;
		Vector2 offset = UnityEngine.Random.insideUnitCircle.normalized * halfBuildingSize;
		
		Vector3 targetPosition = targetBuildingState.BuildingObject.transform.position;
		Vector3 position = targetPosition;
		position.x += offset.x;
		position.z += offset.y;
		
		position = GetRangedPosition(range, position, targetPosition, buildingSize);
		Debug.DrawRay(position, Vector3.up * 5f, Color.green, 2f);
		return position;
	}
	
	/// <summary>
	/// Measures range to the closest point of the building's square footprint on the horizontal
	/// plane. A null state counts as out of range.
	/// </summary>
	public static bool IsBuildingOutOfRange(float range, Vector3 position, BuildingState targetState)
	{
		if (targetState == null)
		{
			Debug.LogError("Invalid state has been passed!");
			return true;
		}
		
		bool outOfRange = true;		
		
		// compute the distance from the agent to the center of the target building
		Vector3 targetPosition = targetState.BuildingObject.transform.position;
		Vector2 d = new Vector2(
			Mathf.Abs(position.x - targetPosition.x),
			Mathf.Abs(position.z - targetPosition.z)
		);
		
		// compute the closest cell and the total range needed for an agent to attack
		float halfBuildingSize = targetState.Template.Size * 0.5f;
		float requiredRange = range + halfBuildingSize;
		
		// no need to compute if the target is right there and an attacker building
		bool rRangeCheck = d.x > requiredRange || d.y > requiredRange;
		if (!rRangeCheck)
		{
			// reduces the range if the agent is closer to a specific building cell
			d.x = d.x - halfBuildingSize;
			// Each axis gap is reduced to the footprint edge, with a floor of zero. Example: gaps
			// of (4,1), range 3, size 4 reduce to (2,0), and 4 ≤ 9 means in range.
			d.y = d.y - halfBuildingSize;
			if (d.x < 0) {
				d.x = 0;
			}
			if (d.y < 0) {
				d.y = 0;
			}
			
			// agent is within range of the _closest_ point of the building
			outOfRange = d.sqrMagnitude > range * range;
		}
		
		return outOfRange;
	}
	
	/// <summary>
	/// Compares horizontal center-to-center distance, squared, against the range squared, so height
	/// is ignored.
	/// </summary>
	public static bool IsAgentOutOfRange(float range, Vector3 position, Vector3 targetPosition)
	{
		Vector2 d = new Vector2(
			position.x - targetPosition.x,
			position.z - targetPosition.z
		);
		
		return d.sqrMagnitude > range * range;
	}
	
	/// <summary>
	/// Targets with a Building component use the footprint check. Anything else is treated as a
	/// point.
	/// </summary>
	public static bool IsOutOfRange(float range, Vector3 position, GameObject target)
	{
		Building building = target.GetComponent<Building>();
		if (building != null)
		{
			return IsBuildingOutOfRange(range, position, building.State);
		}
		else
		{
			return IsAgentOutOfRange(range, position, target.transform.position);
		}
	}
	
	/// <summary>
	/// Returns the point on the path from position towards the target where the remaining gap to
	/// the target's footprint equals range. A point already within range is returned unchanged.
	/// Example: position (10,0,0), target at the origin, size 4, range 3: the vector (-10,0,0)
	/// shrinks to (-8,0,0), a move of 8 - 3 = 5, ending at (5,0,0).
	/// </summary>
	public static Vector3 GetRangedPosition(float range, Vector3 position, Vector3 targetPosition, float targetSize)
	{
		Vector3 vectorToTarget = targetPosition - position;
		
		// we care only for horizontal offset
		vectorToTarget.y = 0;
		
		// turn it into a zero-sized target by reducing their selection (_N_ arces --> triangle-nish buildings) :(
		if (targetSize > 0f) {
			float halfTargetSize = targetSize * 0.5f;
			float dx = vectorToTarget.x;
			float dz = vectorToTarget.z;
			float dxSign = 1;
			float dzSign = 1;
			if (dx < 0)
			{
				dx = -dx;
				dxSign = -dxSign;
			}
			if (dz < 0)
			{
				dz = -dz;
				dzSign = -dzSign;
			}
			
			// Subtracting half the size on each axis, keeping the sign, turns a square footprint
			// into a point target. When the position is inside the footprint, both components
			// become 0.
			dx -= halfTargetSize;
			dz -= halfTargetSize;
			if (dx < 0)
			{
				dx = 0;
			}
			if (dz < 0)
			{
				dz = 0;
			}
			
			vectorToTarget.x = dx * dxSign;
			vectorToTarget.z = dz * dzSign;
		}
		float offsetDistance = vectorToTarget.magnitude - range;
		// Clamping to zero means the caller never moves away from a target that is already in
		// range.
		if (offsetDistance < 0)
		{
			offsetDistance = 0;
		}
		vectorToTarget.Normalize();
		vectorToTarget *= offsetDistance;
		
		// translate it back to the global coordinate space
		vectorToTarget = vectorToTarget + position;
		
		return vectorToTarget;
	}
	
	/// <summary>
	/// Appends the living buildings whose footprint lies within range of the position. The output
	/// list is not cleared.
	/// </summary>
	public static void GetBuildingsInRange(Vector3 position, float range, List<BuildingState> targets, List<BuildingState> targetsInRange)
	{
		foreach (BuildingState target in targets)
		{
			if (target == null || target.BuildingObject == null || target.BuildingHealth == null || target.BuildingHealth.Value <= 0f)
			{
				continue;
			}
			
			// check if the opponent building in the attackers range
			if (IsBuildingOutOfRange(range, position, target))
			{
				continue;
			}
			
			targetsInRange.Add(target);
		}
	}
	
	/// <summary>
	/// Appends the living agents within horizontal range and draws a red debug line to each. The
	/// output list is not cleared.
	/// </summary>
	public static void GetAgentsInRange(Vector3 position, float range, List<AgentState> targets, List<AgentState> targetsInRange)
	{
		foreach (AgentState target in targets)
		{
			if (target == null || target.AgentObject == null || target.AgentHealth == null || target.AgentHealth.Value <= 0f)
			{
				continue;
			}
			
			// check if the opponent agent is in the attackers range
			if (IsAgentOutOfRange(range, position, target.AgentObject.transform.position))
			{
				continue;
			}
			
			// draw a debug line from the position to the target
			Debug.DrawLine(position, target.AgentObject.transform.position, Color.red, 10f);
			
			targetsInRange.Add(target);
		}
	}
	
	/// <summary>
	/// Returns the building whose footprint edge is closest, using the same axis reduction as
	/// IsBuildingOutOfRange. Ties keep the first one found, and an empty list returns null.
	/// </summary>
	public static BuildingState GetClosestBuilding(Vector3 position, List<BuildingState> targets)
	{
		// find the closest one
		float minDist = float.MaxValue;
		float dist, halfSize;
		BuildingState closestBuilding = null;
		Vector3 buildingPosition;
		Vector2 distanceToBorder = new Vector2();
		
		// add some offset for the draw line
		Vector3 offset = new Vector3(0f, 0f, 0f);
	    
		foreach (BuildingState building in targets)
		{
			// compute the distance from the agent to the center of the target building
			buildingPosition = building.BuildingObject.transform.position;
			distanceToBorder.Set(
				buildingPosition.x - position.x,
				buildingPosition.z - position.z
			);
			
			if (distanceToBorder.x < 0) {
				distanceToBorder.x = -distanceToBorder.x;
			}
			if (distanceToBorder.y < 0) {
				distanceToBorder.y = -distanceToBorder.y;
			}
			
			// reduces the range if the agent is closer to a specific building cell
			halfSize = building.Template.Size * 0.5f;
			distanceToBorder.x = distanceToBorder.x - halfSize;
			distanceToBorder.y = distanceToBorder.y - halfSize;
			if (distanceToBorder.x < 0) {
				distanceToBorder.x = 0;
			}
			if (distanceToBorder.y < 0) {
				distanceToBorder.y = 0;
			}
			
			// check if the opponent building is closer than the last one found
			dist = distanceToBorder.sqrMagnitude;
			if (dist < minDist)
			{
				closestBuilding = building;
				minDist = dist;
				
				// draw a debug line from the position to the target
				Debug.DrawLine(position + offset, buildingPosition + offset, Color.cyan, 10f);
				// Each new best candidate raises the next debug line by 0.125 so the lines do not
				// overlap.
				offset.y += 0.125f;
			}
		}
		
		return closestBuilding;
	}
	
	/// <summary>
	/// Returns the agent whose object center is closest by squared distance. An empty list returns
	/// null, and ties keep the first one found.
	/// </summary>
	public static AgentState GetClosestAgent(Vector3 position, List<AgentState> targets)
	{
		// find the closest one
		float minDist = float.MaxValue;
		float dist;
		AgentState closestAgent = null;
		
		foreach (AgentState agent in targets)
		{
			// compute the distance from the agent to the center of the target agent
			dist = (agent.AgentObject.transform.position - position).sqrMagnitude;
			if (dist < minDist)
			{
				closestAgent = agent;
				minDist = dist;
			}
		}
		
		return closestAgent;
	}	
	#endregion
}
