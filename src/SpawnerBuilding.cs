/*
 * Runs a building that spawns agents while a non-defensive agent stays inside its trigger
 * collider. SetUp resolves the template and prefab of the agent to emit, giving the emitted
 * template the building's damage. Arm enables the collider, and trigger events or the battle act
 * callback set a target and switch to Emit. ProcessEmit then creates one agent per attackInterval,
 * and only in battle mode. Despawn is final and goes through the battle manager as in the other
 * buildings.
 */
using UnityEngine;

public class SpawnerBuilding : MonoBehaviour
{
	/// <summary>
	/// The hash code is the key for this class's callbacks in the battle manager.
	/// </summary>
	public static readonly int KIND = typeof(SpawnerBuilding).GetHashCode();

	public enum EmitType {
		ZombieChicken,
		GruntZombie
	}

	public EmitType Type = EmitType.GruntZombie;

	private BuildingState buildingState;

	/// <summary>
	/// Seconds until the next spawn is allowed. Update counts it down, and Emit resets it.
	/// </summary>
	private float attackDelay = 0.0f;
	private float attackInterval = 0.3f;
	private bool armed = false;
	private GameObject target;

	/// <summary>
	/// Filled in SetUp. The template is written into a new AgentTemplate so that the DamageAmount
	/// override lands on that separate instance.
	/// </summary>
	private AgentTemplate emitTemplate;
	private GameObject emitPrefab;

	private enum State {
		Idle,
		Emit,
		Despawn
	}
	
	private State currentState;

	public void SetUp(BuildingState buildingState)
	{
		this.buildingState = buildingState;
		BuildingTemplate template = buildingState.Template;
		attackInterval = template.AttackInterval * 0.001f;

		switch(Type) {
		case EmitType.ZombieChicken: {
			// Looks up the chicken template and prefab by type ID with a second argument of 1.
			int type = SpecialIDsTable.ActiveInstance.ZombieChickenTypeID;
			AgentTemplate template2 = TemplateDB.GetAgentTemplateByType(type, 1);
			emitTemplate = new AgentTemplate();
			AgentTemplate.Copy(emitTemplate, template2);
			emitTemplate.DamageAmount = this.buildingState.Template.DamageAmount;
			emitPrefab = PrefabDB.ActiveInstance.GetAgentPrefab(type, 1);
			break;
		}

		case EmitType.GruntZombie: {
			int type = SpecialIDsTable.ActiveInstance.GruntTypeID;
			// The grunt template is used only to reach its ZombifiedID template. The prefab comes
			// from the zombified-prefab lookup keyed by the grunt type.
			AgentTemplate template2 = TemplateDB.GetAgentTemplateByType(type, 1);
			template2 = TemplateDB.GetAgentTemplateByType(template2.ZombifiedID, 1);
			emitTemplate = new AgentTemplate();
			AgentTemplate.Copy(emitTemplate, template2);
			emitTemplate.DamageAmount = this.buildingState.Template.DamageAmount;
			emitPrefab = PrefabDB.ActiveInstance.GetZombifiedAgentPrefab(type, 1);
			break;	
		}

		// An unknown Type returns here, before the null check below.
		default:
			Debug.LogError("Invalid spawn type " + Type + "!");
			return;
		}

		// A failed lookup is only logged. Emit would still run with the null template or prefab.
		if (emitTemplate == null || emitPrefab == null) {
			Debug.LogError("Spawner setup failed!");
		}
	}
	
	public void Arm(bool value) {
		armed = value;
		// Trigger events arrive only while armed. Start applies the same rule to the initial
		// disarmed state.
		collider.enabled = value;
		target = null;
		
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
			
		case State.Emit:
			ProcessEmit();
			break;
			
		case State.Despawn:
			break;
			
		default:
			Debug.LogError("Illegal spawner building state: " + currentState);
			break;
		}
		
		if (attackDelay > 0.0f)
			attackDelay -= Time.deltaTime;
	}

	/// <summary>
	/// Stay is used rather than Enter, so after a target leaves, another eligible agent already
	/// inside is picked on the next physics step. Only non-defensive agents tagged "Agent" qualify.
	/// </summary>
	private void OnTriggerStay(Collider hitTarget)
	{
		if (target == null && hitTarget.gameObject.tag == "Agent") {
			GroundAgent agent = hitTarget.gameObject.GetComponent<GroundAgent>();
			if (agent != null && !agent.AgentState.IsDefensive) {
				target = hitTarget.gameObject;
				SwitchState(State.Emit);
			}
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		// Only the departure of the current target resets the spawner. Other agents leaving are
		// ignored.
		if (target == other.gameObject) {
			target = null;
			SwitchState(State.Idle);
		}
	}

	/// <summary>
	/// There is no arming check here, so the act callback can put a disarmed spawner into Emit.
	/// </summary>
	private void SwitchState(State state)
	{
		if (currentState == State.Despawn) {
			Debug.LogWarning("A dying spawner building cannot switch its state to " + state + "! Ignoring.");
			return;
		}

		switch (state) {
		case State.Idle:
			break;
			
		case State.Emit:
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
	
	private void ProcessEmit()
	{
		if (target == null) {
			SwitchState(State.Idle);
			return;
		}

		// Outside battle mode the spawner stays in Emit but creates nothing.
		if (GameState.ActiveMode != GameState.BATTLEMODE)
			return;

		if (attackDelay <= 0.0f) {
			Emit();
		}
	}

	private void ProcessDespawn()
	{
		if(BattleManager.ActiveInstance.BuildingDespawn(buildingState)) {
			if (GameState.ActiveMode == GameState.BATTLEMODE) {
				ReplayManager.RecordEvent(buildingState.ReplayIndex, ReplayEventTypes.Despawn, 
				                          GeneralHelper.ComputeQuantizedWorldIndex(buildingState.BuildingObject.transform.position));
			}

			transform.parent.gameObject.GetComponent<Building>().Destruct();
		}
	}
	
	private void Emit()
	{
		// InstanceID -1 and the building link mark the agent as spawned by this building. It is
		// registered for recording before the Spawn event reads state.ReplayIndex.
		AgentState state = new AgentState();
		state.InstanceID = -1;
		state.BuildingInstanceID = buildingState.InstanceID;
		state.WaitSeconds = 0;
		state.Template = emitTemplate;
		BattleModeUI.ActiveInstance.RegisterDefensiveAgentForRecording(state);

		// The quantized position is used both for the replay event and for placing the agent, so
		// the two agree.
		Vector3 position = GeneralHelper.ComputeQuantizedWorldPosition(transform.position);
		ReplayManager.RecordEvent(state.ReplayIndex, ReplayEventTypes.Spawn, 
		                          GeneralHelper.ComputeQuantizedWorldIndex(position));

		switch (Type) {
		case EmitType.ZombieChicken:
			BattleManager.ActiveInstance.CreateDefensiveAgent(state, emitPrefab, position);
			break;
		case EmitType.GruntZombie:
			BattleManager.ActiveInstance.CreateZombieAgent(state, emitPrefab, position);
			break;
		}

		// With an AttackInterval of 2000 ms, one agent appears every 2 s while the target stays.
		attackDelay = attackInterval;
		
		SoundHelper.playBuildingAttackSound(transform.parent.gameObject, buildingState.Template.TypeID);
	}
	
	public static void RegisterCallbacks()
	{
		BattleManager.ActiveInstance.RegisterBuildingCallbacks(KIND, IdleCallback, ActCallback);
	}
	
	public static void IdleCallback(BuildingState buildingState, GameObject target)
	{
		SpawnerBuilding bob = buildingState.BuildingObject.GetComponent<SpawnerBuilding>();
		bob.SwitchState(State.Idle);
	}
	
	/// <summary>
	/// Sets the target and enters Emit directly, bypassing the trigger checks.
	/// </summary>
	public static void ActCallback(BuildingState buildingState, GameObject target)
	{
		SpawnerBuilding bob = buildingState.BuildingObject.GetComponent<SpawnerBuilding>();
		bob.target = target;
		bob.SwitchState(State.Emit);
	}
}
