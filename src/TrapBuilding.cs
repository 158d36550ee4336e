/*
 * Runs a one-shot trap. Its collider is active only while armed, and the first non-defensive agent
 * to enter switches it to Explode. On the next Update, ProcessExplode spawns a splash effect and
 * damages agents within the splash radius that pass the airborne filter. It then disarms itself,
 * despawning in battle mode and otherwise returning to Idle. As in the sibling buildings, Despawn
 * is final and is only entered through SwitchState.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrapBuilding : MonoBehaviour
{
	/// <summary>
	/// The hash code is the key for this class's callbacks in the battle manager.
	/// </summary>
	public static readonly int KIND = typeof(TrapBuilding).GetHashCode();

	private BuildingState buildingState;
	private bool armed = false;

	private enum State {
		Idle,
		Explode,
		Despawn
	}
	
	private State currentState;

	public void SetUp(BuildingState buildingState)
	{
		this.buildingState = buildingState;
	}
	
	public void Arm(bool value) {
		armed = value;
		// Arming enables the trigger, and disarming stops entry events. Start applies the initial
		// disarmed state.
		collider.enabled = value;
		
		SwitchState(State.Idle);
	}

	public void MessageDespawn()
	{
		SwitchState(State.Despawn);
	}

	private void Start()
	{
		collider.enabled = armed;
	}
	
	private void Update()
	{
		switch (currentState) {
		case State.Idle:
			ProcessIdle();
			break;
			
		case State.Explode:
			ProcessExplode();
			break;
			
		case State.Despawn:
			break;
			
		default:
			Debug.LogError("Illegal trap building state: " + currentState);
			break;
		}
	}

	/// <summary>
	/// No target is stored. Any qualifying entry just requests Explode, and the blast happens in
	/// the next Update.
	/// </summary>
	private void OnTriggerEnter(Collider hitTarget)
	{
		if (hitTarget.gameObject.tag == "Agent") {
			GroundAgent agent = hitTarget.gameObject.GetComponent<GroundAgent>();
			if (agent != null && !agent.AgentState.IsDefensive) {
				SwitchState(State.Explode);
			}
		}
	}
	
	private void SwitchState(State state)
	{
		if (currentState == State.Despawn) {
			Debug.LogWarning("A dying spawner building cannot switch its state to " + state + "! Ignoring.");
			return;
		}
		
		switch (state) {
		case State.Idle:
			break;
			
		case State.Explode:
			break;
		
		case State.Despawn:
			ProcessDespawn();
			break;
			
		default:
			Debug.LogError("Switching to illegal spawner building state: " + state);
			break;
		}
		
		currentState = state;
	}
	
	private void ProcessIdle()
	{
	}
	
	/// <summary>
	/// This runs once: every path below leaves the Explode state in the same call.
	/// </summary>
	private void ProcessExplode()
	{
		// The splash effect is placed at the trap and configured with fixed values. The damage
		// itself is dealt by ApplyDamage below.
		GameObject splash = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.mortarSplash, transform.position, Quaternion.identity);
		splash.transform.parent = PrefabLibrary.ActiveInstance.WeaponsParent;

		RangeDamage rangeDamage = splash.GetComponent<RangeDamage>();
		rangeDamage.SetUp(0.0f);
		rangeDamage.Duration = 1.0f;
		rangeDamage.RadiusMultiplier = 15.0f;

		List<AgentState> qualifiedAgents = new List<AgentState>();
		List<AgentState> agentsInRange = new List<AgentState>();
		BattleManager.ActiveInstance.GatherTargets(null, null, qualifiedAgents, null);
		List<AgentState> airborneAgents = new List<AgentState>();
		// The candidate list is replaced by only those agents that match AIRBORNE_BIT. Only they
		// are then range-checked against AttackSplashRadius.
		BattleManager.GetFilteredAgents(AgentFilter.AIRBORNE_BIT, qualifiedAgents, airborneAgents);
		qualifiedAgents = airborneAgents;
		
		BattleManager.GetAgentsInRange(transform.position,
		                               buildingState.Template.AttackSplashRadius,
		                               qualifiedAgents, agentsInRange);
		BattleManager.ApplyDamage(false, buildingState.Template.DamageAmount, 1.0f, 
		                          PriorityTarget.DefaultPriorityTargetAny, null, agentsInRange);

		// The trap disarms itself so it cannot fire again until Arm(true) is called.
		armed = false;
		collider.enabled = false;

		// Outside battle mode the trap stays in place, disarmed and Idle, instead of being
		// removed.
		if(GameState.ActiveMode == GameState.BATTLEMODE)
			SwitchState(State.Despawn);
		else
			SwitchState(State.Idle);
	}
	
	private void ProcessDespawn()
	{
		if(BattleManager.ActiveInstance.BuildingDespawn(buildingState)) {
			if(GameState.ActiveMode == GameState.BATTLEMODE) {
				ReplayManager.RecordEvent(buildingState.ReplayIndex, ReplayEventTypes.Despawn, 
				                          GeneralHelper.ComputeQuantizedWorldIndex(buildingState.BuildingObject.transform.position));
			}

			transform.parent.gameObject.GetComponent<Building>().Destruct();
		}
	}
	
	public static void RegisterCallbacks()
	{
		BattleManager.ActiveInstance.RegisterBuildingCallbacks(KIND, IdleCallback, ActCallback);
	}
	
	public static void IdleCallback(BuildingState buildingState, GameObject target)
	{
		TrapBuilding bob = buildingState.BuildingObject.GetComponent<TrapBuilding>();
		bob.SwitchState(State.Idle);
	}
	
	/// <summary>
	/// Forces Explode regardless of arming, and the blast happens on the next Update.
	/// </summary>
	public static void ActCallback(BuildingState buildingState, GameObject target)
	{
		TrapBuilding bob = buildingState.BuildingObject.GetComponent<TrapBuilding>();
		bob.SwitchState(State.Explode);
	}
}
