using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flying unit, an attacker only. In battle it asks the battle manager for its next action, flies
/// in a straight line to the place the manager picks, attacks the manager's target with its
/// template's damage, range and interval, and records what it does for the replay. Defenders on
/// foot and traps leave it alone. A bomber dives into its target; a shot-down flyer falls.
/// Outside battle it flies to the ship or sits on it as a decoration.
/// </summary>
[RequireComponent(typeof(Health))]
public class FlyingAgent : CustomNavAgent
{
	/// <summary>
	/// Key this class registers its idle, act and move callbacks under with the battle manager.
	/// </summary>
	public static readonly int KIND = typeof(FlyingAgent).GetHashCode();

	/// <summary>
	/// An idle agent asks for a new action this often.
	/// </summary>
	private const float IdleThinkInterval = 1.0f;

	/// <summary>
	/// A flyer after another agent asks again this often on the way, to follow it.
	/// </summary>
	private const float MoveThinkInterval = 0.5f;

	/// <summary>
	/// Slack on the attack range: the battle manager places an agent exactly at its range, where
	/// rounding could call it out of range.
	/// </summary>
	private const float ArrivalTolerance = 0.1f;

	/// <summary>
	/// An unanswered request is given up after this long and asked again.
	/// </summary>
	private const float RequestTimeout = 1.0f;

	/// <summary>
	/// Decorations sit within this share of the ship's size around its centre.
	/// </summary>
	private const float ShipDeckSpread = 0.25f;

	/// <summary>
	/// Arc height of the healing and voodoo shells, as the replay uses.
	/// </summary>
	private const float ShellHeight = 9.0f;

	private enum State
	{
		Inactive,
		Idle,
		Move,
		Act,
		Despawn
	}

	private State currentState = State.Inactive;

	private AgentState agentState;
	private Animator animator;

	private bool aiStarted = false;
	private bool goingToShip = false;
	private bool noCorpse = false;

	private GameObject target;
	private bool hasTarget = false;

	private bool waitingForAction = false;
	private float requestTime = 0.0f;

	/// <summary>
	/// An attack decided but not yet dealt. It is dealt in Update, never inside a battle manager
	/// callback: a kill there would take entries out of the manager's idle list while it walks it.
	/// </summary>
	private bool attackPending = false;

	private float attackInterval = 0.0f;
	private float attackDelay = 0.0f;
	private float thinkDelay = 0.0f;

	public AgentState AgentState
	{
		get { return agentState; }
	}

	//========================================================================
	// Setup
	//========================================================================

	/// <summary>
	/// The "Spawn" message sent right after the object is created; it binds the state and marks
	/// its kind, which the sender reads next.
	/// </summary>
	public void Spawn(AgentState agentState)
	{
		this.agentState = agentState;
		this.agentState.Kind = KIND;
		gameObject.tag = "Agent";
	}

	/// <summary>
	/// Places the agent, takes speed and attack interval from its template and fills its health.
	/// The position is the point on the ground below it; the figure flies above it in the prefab.
	/// </summary>
	public void SetUpAgent(Vector3 position)
	{
		AgentTemplate template = agentState.Template;

		transform.position = position;
		TargetPosition = position;
		StopPath();

		maxSpeed = template.MovementSpeed;
		attackInterval = template.AttackInterval * 0.001f;

		animator = gameObject.GetComponentInChildren<Animator>();

		Color healthbarColor = agentState.IsDefensive ? PrefabLibrary.ActiveInstance.ColorHealthbarEnemies : PrefabLibrary.ActiveInstance.ColorHealthbarAllies;
		agentState.AgentHealth.Initialize(template.Health, healthbarColor, agentState.IsDefensive);

		SwitchState(State.Idle);
	}

	/// <summary>
	/// Lets the agent decide on its own: in battle it asks the battle manager from the next frame
	/// on. Decorations on the ship never get this.
	/// </summary>
	public void StartAI()
	{
		aiStarted = true;
		thinkDelay = 0.0f;
	}

	/// <summary>
	/// Flies to the ship and then sits on it as a decoration.
	/// </summary>
	public void GoToShip()
	{
		BuildingState shipState = GetShipState();
		if (shipState == null)
		{
			Debug.LogWarning("There is no ship for " + BuildingFactory.GetDescriptiveAgentName(agentState) + " to go to! Ignoring.");
			return;
		}

		goingToShip = true;
		MoveTo(shipState.BuildingObject.transform.position, null);
	}

	/// <summary>
	/// Health does not tell a flyer whether it was healed, so every change sounds as a hit.
	/// </summary>
	public void ReactToDamage()
	{
		SoundHelper.playAgentSound(gameObject, agentState.Template.TypeID, "pain");
	}

	//========================================================================
	// Message Handlers
	//========================================================================

	/// <summary>
	/// Death, broadcast by Health. As with the projectile agent, nothing happens when the battle
	/// manager refuses the despawn.
	/// </summary>
	public void MessageDespawn()
	{
		if (agentState == null || currentState == State.Despawn)
		{
			return;
		}

		if (!BattleManager.ActiveInstance.AgentDespawn(agentState))
		{
			Debug.LogError(BuildingFactory.GetDescriptiveAgentName(agentState) + " cannot die!");
			return;
		}

		Vector3 position = transform.position;
		if (currentState == State.Move)
		{
			Record(ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(position));
		}
		Record(ReplayEventTypes.Despawn, GeneralHelper.ComputeQuantizedWorldIndex(position));

		StopPath();
		aiStarted = false;
		SwitchState(State.Despawn);

		SoundHelper.playAgentSound(gameObject, agentState.Template.TypeID, "die");
		FxHelper.PlayDeathFx(position, agentState.Template.TypeID);

		if (!noCorpse)
		{
			LeaveCorpse();
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// The battle is over: stop flying and fighting and hover where the agent is.
	/// </summary>
	public void MessageDisarm()
	{
		if (currentState == State.Despawn)
		{
			return;
		}

		aiStarted = false;
		waitingForAction = false;
		if (currentState == State.Move)
		{
			StopPath();
			Record(ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(transform.position));
		}
		SwitchState(State.Idle);
	}

	/// <summary>
	/// Puts the agent on the ship in sight as a decoration that no longer decides anything.
	/// </summary>
	public void SnapToShip()
	{
		BuildingState shipState = GetShipState();
		if (shipState == null)
		{
			return;
		}

		goingToShip = false;
		aiStarted = false;
		StopPath();

		Vector2 offset = Random.insideUnitCircle * (shipState.Template.Size * ShipDeckSpread);
		Vector3 position = shipState.BuildingObject.transform.position;
		position.x += offset.x;
		position.z += offset.y;
		transform.position = position;
		TargetPosition = position;

		SwitchState(State.Idle);
	}

	//========================================================================
	// Update Loop
	//========================================================================

	/// <summary>
	/// Paths start with the commands above, not on Start.
	/// </summary>
	protected override void Start()
	{
	}

	protected override void Update()
	{
		base.Update();

		if (agentState == null)
		{
			return;
		}

		if (attackDelay > 0.0f)
		{
			attackDelay -= Time.deltaTime;
		}

		if (waitingForAction && Time.time - requestTime > RequestTimeout)
		{
			waitingForAction = false;
		}

		switch (currentState)
		{
		case State.Idle:
			thinkDelay -= Time.deltaTime;
			if (thinkDelay <= 0.0f)
			{
				thinkDelay = IdleThinkInterval;
				Think();
			}
			break;

		case State.Move:
			ProcessMove();
			break;

		case State.Act:
			ProcessAct();
			break;
		}

		MatchAnimation();
	}

	private void ProcessMove()
	{
		if (hasTarget && target == null)
		{
			StopMoving();
			thinkDelay = 0.0f;
			return;
		}

		if (GameState.ActiveMode != GameState.BATTLEMODE || !aiStarted || goingToShip)
		{
			return;
		}

		// Only a moving target is worth asking about again on the way.
		if (!hasTarget || target.GetComponent<Building>() != null)
		{
			return;
		}

		thinkDelay -= Time.deltaTime;
		if (thinkDelay <= 0.0f)
		{
			thinkDelay = MoveThinkInterval;
			RequestAction();
		}
	}

	/// <summary>
	/// Attacks as soon as the interval allows, and again each interval while the target lives and
	/// stays in range; when it does not, the battle manager decides anew.
	/// </summary>
	private void ProcessAct()
	{
		if (attackDelay > 0.0f)
		{
			return;
		}

		if (!attackPending)
		{
			// Hitting on while the target stands in range keeps the interval exact; anything else
			// goes back to the battle manager. Healers always ask, the wounded change.
			if (target == null || agentState.Template.DamageAmount < 0
				|| BattleManager.IsOutOfRange(agentState.Template.AttackRange + ArrivalTolerance, transform.position, target))
			{
				Think();
				return;
			}
		}

		attackPending = false;
		// The target may have died since the decision.
		if (target == null)
		{
			thinkDelay = 0.0f;
			SwitchState(State.Idle);
			return;
		}

		attackDelay = attackInterval;
		Attack(target);
	}

	protected override void OnTargetReached()
	{
		if (currentState != State.Move)
		{
			return;
		}

		if (CanActOnArrival())
		{
			Act(target);
			return;
		}

		Record(ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(transform.position));
		SwitchState(State.Idle);

		if (goingToShip)
		{
			SnapToShip();
			return;
		}

		thinkDelay = 0.0f;
	}

	//========================================================================
	// Decisions
	//========================================================================

	/// <summary>
	/// Only a battle is decided, by the battle manager; replays move the agent by their events.
	/// </summary>
	private void Think()
	{
		if (!aiStarted || currentState == State.Despawn || GameState.ActiveMode != GameState.BATTLEMODE)
		{
			return;
		}

		RequestAction();
	}

	/// <summary>
	/// Arriving where the battle manager sent it to attack a target, the agent attacks at once. The
	/// manager places it exactly at its range, where rounding could call it out of range and send
	/// it to the same spot again, so a little slack is allowed. Healers ask the manager instead,
	/// since it may have sent them next to an agent they are not to heal.
	/// </summary>
	private bool CanActOnArrival()
	{
		if (!aiStarted || goingToShip || !hasTarget || target == null
			|| GameState.ActiveMode != GameState.BATTLEMODE || agentState.Template.DamageAmount < 0)
		{
			return false;
		}

		return !BattleManager.IsOutOfRange(agentState.Template.AttackRange + ArrivalTolerance, transform.position, target);
	}

	private void RequestAction()
	{
		if (waitingForAction)
		{
			return;
		}

		waitingForAction = true;
		requestTime = Time.time;
		BattleManager.ActiveInstance.GiveNextAgentAction(agentState);
	}

	private void Idle()
	{
		if (currentState == State.Move)
		{
			StopMoving();
		}
		else
		{
			SwitchState(State.Idle);
		}

		target = null;
		hasTarget = false;
	}

	private void Act(GameObject target)
	{
		if (currentState == State.Move)
		{
			StopPath();
			Record(ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(transform.position));
		}

		this.target = target;
		hasTarget = true;
		attackPending = true;
		SwitchState(State.Act);
	}

	/// <summary>
	/// Each new way starts with a move event at the current position, as for the ground agents.
	/// </summary>
	private void MoveTo(Vector3 destination, GameObject target)
	{
		Record(ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(transform.position));

		this.target = target;
		hasTarget = target != null;

		TargetPosition = destination;
		UpdatePath();
		SwitchState(State.Move);
		thinkDelay = MoveThinkInterval;
	}

	private void StopMoving()
	{
		StopPath();
		Record(ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(transform.position));
		SwitchState(State.Idle);
	}

	//========================================================================
	// Combat Logic
	//========================================================================

	/// <summary>
	/// Bombers dive into the target, healers and the priestess lob a shell (Mortar), everyone else
	/// hits the target through the battle manager; an agent hit turns on its attacker.
	/// </summary>
	private void Attack(GameObject target)
	{
		AgentTemplate template = agentState.Template;
		Vector3 targetPosition = target.transform.position;

		Record(ReplayEventTypes.Act, GeneralHelper.ComputeQuantizedWorldIndex(targetPosition));
		SoundHelper.playAgentSound(gameObject, template.TypeID, "attack");

		if (template.Filter.Contains(AgentFilter.EXPLODING_BIT))
		{
			Explode(target, targetPosition);
			return;
		}

		AgentState targetState = GetAgentState(target);

		// A shell needs a splash radius, since Mortar takes a zero radius for a building's shell.
		if (template.DamageAmount < 0)
		{
			if (template.AttackSplashRadius > 0.0f)
			{
				LaunchShell(FxLibrary.ActiveInstance.healerProjectile, targetPosition);
			}
			else if (targetState != null)
			{
				BattleManager.ApplyHealing(template.DamageAmount, new List<AgentState> { targetState });
			}
			return;
		}

		if (template.TypeID == SpecialIDsTable.ActiveInstance.PriestessTypeID && template.AttackSplashRadius > 0.0f)
		{
			LaunchShell(FxLibrary.ActiveInstance.VoodooProjectile, targetPosition);
			return;
		}

		if (template.TypeID == SpecialIDsTable.ActiveInstance.PistoleraTypeID)
		{
			FxHelper.PlayPistolShotFx(transform.position);
		}

		if (targetState != null)
		{
			BattleManager.ApplyDefense(agentState, new List<AgentState> { targetState });
		}

		if (template.AttackSplashRadius > 0.0f)
		{
			ApplySplashDamage(targetPosition, template.AttackSplashRadius);
		}
		else
		{
			BattleManager.AgentAttack(agentState, target);
		}
	}

	/// <summary>
	/// The bomber damages everything around the target and is gone: its load drops as debris and
	/// the bird itself flies off, as the replay shows it.
	/// </summary>
	private void Explode(GameObject target, Vector3 targetPosition)
	{
		AgentTemplate template = agentState.Template;
		if (template.AttackSplashRadius > 0.0f)
		{
			ApplySplashDamage(targetPosition, template.AttackSplashRadius);
		}
		else
		{
			BattleManager.AgentAttack(agentState, target);
		}

		// The animator's first child is the visual body, as ReplayAgent assumes.
		if (animator != null && animator.gameObject != gameObject && animator.transform.childCount > 0)
		{
			GameObject bodyObject = animator.transform.GetChild(0).gameObject;
			GameObject debris = (GameObject)Instantiate(bodyObject, animator.transform.position, animator.transform.rotation);
			debris.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
			debris.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
			DecoParrot debrisDeco = debris.AddComponent<DecoParrot>();
			debrisDeco.Fall(2.0f);
			Destroy(debris, 0.5f);

			GameObject parrot = (GameObject)Instantiate(animator.gameObject, animator.transform.position, animator.transform.rotation);
			parrot.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
			DecoParrot deco = parrot.AddComponent<DecoParrot>();
			deco.FlyAway();
			parrot.transform.GetChild(0).gameObject.SetActive(false);
		}

		noCorpse = true;
		MessageDespawn();
	}

	private void ApplySplashDamage(Vector3 center, float radius)
	{
		AgentTemplate template = agentState.Template;

		List<BuildingState> buildings = new List<BuildingState>();
		List<AgentState> agents = new List<AgentState>();
		if (agentState.IsDefensive)
		{
			BattleManager.ActiveInstance.GatherTargets(null, null, agents, null);
		}
		else
		{
			BattleManager.ActiveInstance.GatherTargets(buildings, buildings, null, agents);
		}

		List<BuildingState> hitBuildings = new List<BuildingState>();
		List<AgentState> hitAgents = new List<AgentState>();
		BattleManager.GetBuildingsInRange(center, radius, buildings, hitBuildings);
		BattleManager.GetAgentsInRange(center, radius, agents, hitAgents);

		BattleManager.ApplyDamage(agentState.IsDefensive, template.DamageAmount, template.PriorityDamageMultiplier,
			template.Priority, hitBuildings, hitAgents);
	}

	private void LaunchShell(GameObject shellPrefab, Vector3 targetPosition)
	{
		GameObject shell = (GameObject)Instantiate(shellPrefab, transform.position, Quaternion.identity);
		shell.transform.parent = PrefabLibrary.ActiveInstance.WeaponsParent;
		Mortar projectile = shell.GetComponent<Mortar>();
		projectile.SetUp(agentState.Template.DamageAmount);
		projectile.Launch(transform.position, targetPosition, null, agentState, ShellHeight);
	}

	/// <summary>
	/// The shot-down figure falls to the ground playing its death animation and stays five seconds.
	/// </summary>
	private void LeaveCorpse()
	{
		if (animator == null || animator.gameObject == gameObject)
		{
			return;
		}

		GameObject corpse = (GameObject)Instantiate(animator.gameObject, animator.transform.position, animator.transform.rotation);
		corpse.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
		DecoParrot deco = corpse.AddComponent<DecoParrot>();
		deco.Fall(1.0f);
		Animator corpseAnimator = corpse.GetComponent<Animator>();
		corpseAnimator.SetBool("death", true);
		Destroy(corpse, 5.0f);
	}

	//========================================================================
	// Helpers
	//========================================================================

	private void Record(byte eventType, ushort value)
	{
		if (GameState.ActiveMode != GameState.BATTLEMODE)
		{
			return;
		}

		ReplayManager.RecordEvent(agentState.ReplayIndex, eventType, value);
	}

	private void SwitchState(State state)
	{
		if (currentState == State.Despawn)
		{
			return;
		}

		if (state == State.Idle && currentState != State.Idle && currentState != State.Inactive)
		{
			Record(ReplayEventTypes.Idle, 0);
		}

		// A decided attack lapses when the agent turns to something else.
		if (state != State.Act)
		{
			attackPending = false;
		}

		if (animator != null)
		{
			animator.SetBool("fight", state == State.Act);
			animator.SetBool("death", state == State.Despawn);
			animator.SetBool("idle", state == State.Idle);
		}

		currentState = state;
	}

	private void MatchAnimation()
	{
		if (animator == null)
		{
			return;
		}

		Vector3 lookDirection = Vector3.zero;
		if (currentState == State.Move)
		{
			lookDirection = Velocity;
		}
		else if (currentState == State.Act && target != null)
		{
			lookDirection = target.transform.position - transform.position;
		}

		lookDirection.y = 0.0f;
		if (lookDirection.sqrMagnitude <= 0.0f)
		{
			return;
		}

		lookDirection.Normalize();
		animator.SetFloat("LookX", lookDirection.x);
		animator.SetFloat("LookZ", lookDirection.z);
	}

	private static AgentState GetAgentState(GameObject agentObject)
	{
		GroundAgent groundAgent = agentObject.GetComponent<GroundAgent>();
		if (groundAgent != null)
		{
			return groundAgent.AgentState;
		}

		FlyingAgent flyingAgent = agentObject.GetComponent<FlyingAgent>();
		if (flyingAgent != null)
		{
			return flyingAgent.AgentState;
		}

		return null;
	}

	/// <summary>
	/// The ship in sight: the player's at home, the one offshore of the opponent's island otherwise.
	/// </summary>
	private static BuildingState GetShipState()
	{
		BuildingState shipState = GameState.PlayerState.ShipState;
		if (shipState == null || shipState.BuildingObject == null)
		{
			shipState = GameState.OpponentState.ShipState;
		}

		if (shipState == null || shipState.BuildingObject == null)
		{
			return null;
		}

		return shipState;
	}

	//========================================================================
	// Static Registration
	//========================================================================

	public static void RegisterCallbacks()
	{
		BattleManager.ActiveInstance.RegisterAgentCallbacks(KIND, IdleCallback, ActCallback, MoveCallback);
	}

	public static void IdleCallback(AgentState agentState, GameObject target, Vector3 destination)
	{
		FlyingAgent agent = GetAgent(agentState);
		if (agent != null)
		{
			agent.Idle();
		}
	}

	public static void ActCallback(AgentState agentState, GameObject target, Vector3 destination)
	{
		FlyingAgent agent = GetAgent(agentState);
		if (agent != null && target != null)
		{
			agent.Act(target);
		}
	}

	public static void MoveCallback(AgentState agentState, GameObject target, Vector3 destination)
	{
		FlyingAgent agent = GetAgent(agentState);
		if (agent != null)
		{
			agent.MoveTo(destination, target);
		}
	}

	/// <summary>
	/// The agent that asked, if it still lives and decides; every answer ends its wait.
	/// </summary>
	private static FlyingAgent GetAgent(AgentState agentState)
	{
		if (agentState.AgentObject == null)
		{
			return null;
		}

		FlyingAgent agent = agentState.AgentObject.GetComponent<FlyingAgent>();
		if (agent == null)
		{
			return null;
		}

		agent.waitingForAction = false;
		if (!agent.aiStarted || agent.currentState == State.Despawn)
		{
			return null;
		}

		return agent;
	}
}
