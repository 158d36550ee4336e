using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the walking and the flying unit share. In battle the agent asks the battle manager for its
/// next action, goes in a straight line to the place the manager picks, attacks the manager's
/// target with its template's damage, range and interval, and records what it does for the
/// replay. Outside battle it goes to the ship or stands on it as a decoration. Each kind registers
/// its own callbacks under its own KIND and adds what only it does.
/// </summary>
public abstract class BattleAgent : CustomNavAgent
{
	/// <summary>
	/// An idle agent asks for a new action this often.
	/// </summary>
	protected const float IdleThinkInterval = 1.0f;

	/// <summary>
	/// An agent after another agent asks again this often on the way, to follow it.
	/// </summary>
	protected const float MoveThinkInterval = 0.5f;

	/// <summary>
	/// Slack on the attack range: the battle manager places an agent exactly at its range, where
	/// rounding could call it out of range.
	/// </summary>
	private const float ArrivalTolerance = 0.1f;

	/// <summary>
	/// An unanswered request is given up after this long and asked again; the manager drops
	/// queued requests when it clears its lists.
	/// </summary>
	private const float RequestTimeout = 1.0f;

	/// <summary>
	/// Decorations stand within this share of the ship's size around its centre.
	/// </summary>
	private const float ShipDeckSpread = 0.25f;

	/// <summary>
	/// Arc height of the healing and voodoo shells, as the replay uses.
	/// </summary>
	private const float ShellHeight = 9.0f;

	protected enum State
	{
		Inactive,
		Idle,
		Move,
		Act,
		Despawn
	}

	protected State currentState = State.Inactive;

	protected AgentState agentState;
	protected Animator animator;

	protected bool aiStarted = false;
	protected bool goingToShip = false;
	protected bool noCorpse = false;

	/// <summary>
	/// What the agent goes to or attacks; hasTarget tells a destroyed target (Unity null) from
	/// none given.
	/// </summary>
	protected GameObject target;
	protected bool hasTarget = false;

	protected bool waitingForAction = false;
	private float requestTime = 0.0f;

	/// <summary>
	/// An attack decided but not yet dealt. It is dealt in Update, never inside a battle manager
	/// callback: a kill there would take entries out of the manager's idle list while it walks it.
	/// </summary>
	private bool attackPending = false;

	private float attackInterval = 0.0f;
	private float attackDelay = 0.0f;
	protected float thinkDelay = 0.0f;

	public AgentState AgentState
	{
		get { return agentState; }
	}

	/// <summary>
	/// The KIND of the concrete class, marked on the state at spawn.
	/// </summary>
	protected abstract int AgentKind { get; }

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
		this.agentState.Kind = AgentKind;
		// Triggers, traps and the clean-up after a battle find agents by this tag.
		gameObject.tag = "Agent";
	}

	/// <summary>
	/// Places the agent, takes speed and attack interval from its template and fills its health
	/// with a bar of the given colour.
	/// </summary>
	protected void SetUpAgent(Vector3 position, Color healthbarColor)
	{
		AgentTemplate template = agentState.Template;

		transform.position = position;
		TargetPosition = position;
		StopPath();

		maxSpeed = template.MovementSpeed;
		// Milliseconds to seconds, as for the buildings.
		attackInterval = template.AttackInterval * 0.001f;

		animator = gameObject.GetComponentInChildren<Animator>();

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
	/// Goes to the ship and then stands on it as a decoration.
	/// </summary>
	public void GoToShip()
	{
		BuildingState shipState = GetShipState();
		if (shipState == null)
		{
			Debug.LogWarning("There is no ship for " + BuildingFactory.GetDescriptiveAgentName(agentState) + " to go to! Ignoring.");
			return;
		}

		StopPatrolling();
		goingToShip = true;
		MoveTo(shipState.BuildingObject.transform.position, null);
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
		// A way cut short ends where the agent fell, so the replay carries it there.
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

		OnDespawned(position);

		Destroy(gameObject);
	}

	/// <summary>
	/// The battle is over: stop going and fighting and stay where the agent is.
	/// </summary>
	public void MessageDisarm()
	{
		if (currentState == State.Despawn)
		{
			return;
		}

		aiStarted = false;
		StopPatrolling();
		waitingForAction = false;
		if (currentState == State.Move)
		{
			StopPath();
			Record(ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(transform.position));
		}
		SwitchState(State.Idle);
	}

	/// <summary>
	/// Puts the agent on the deck of the ship in sight as a decoration that no longer decides
	/// anything.
	/// </summary>
	public void SnapToShip()
	{
		BuildingState shipState = GetShipState();
		if (shipState == null)
		{
			return;
		}

		goingToShip = false;
		StopPatrolling();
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
		// Moves first; arriving calls OnTargetReached within this call.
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
			ProcessIdle();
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

	protected virtual void ProcessIdle()
	{
		thinkDelay -= Time.deltaTime;
		if (thinkDelay <= 0.0f)
		{
			thinkDelay = IdleThinkInterval;
			Think();
		}
	}

	private void ProcessMove()
	{
		// The target was destroyed on the way: stop and decide anew.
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

		if (!AsksOnTheWay())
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
	/// Only a moving target is worth asking about again on the way: buildings stay put.
	/// </summary>
	protected virtual bool AsksOnTheWay()
	{
		return hasTarget && target.GetComponent<Building>() == null;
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
			if (TargetGone() || agentState.Template.DamageAmount < 0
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

		OnArrived();
		thinkDelay = 0.0f;
	}

	//========================================================================
	// Decisions
	//========================================================================

	/// <summary>
	/// Only a battle is decided, by the battle manager; replays move the agent by their events.
	/// </summary>
	protected virtual void Think()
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
		if (!aiStarted || goingToShip || !hasTarget || TargetGone()
			|| GameState.ActiveMode != GameState.BATTLEMODE || agentState.Template.DamageAmount < 0)
		{
			return false;
		}

		return !BattleManager.IsOutOfRange(agentState.Template.AttackRange + ArrivalTolerance, transform.position, target);
	}

	/// <summary>
	/// The target is destroyed, or is a building the battle took off the island in this frame: its
	/// object goes only at the frame's end.
	/// </summary>
	private bool TargetGone()
	{
		Building building = target == null ? null : target.GetComponent<Building>();
		return target == null || (building != null && building.State.BuildingObject == null);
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

	/// <summary>
	/// Nothing to attack: stand where the agent is.
	/// </summary>
	protected virtual void Idle()
	{
		if (currentState == State.Move)
		{
			StopMoving();
		}
		else
		{
			SwitchState(State.Idle);
		}

		// A healer may be told to wait next to an agent it cannot help; it only stands there.
		target = null;
		hasTarget = false;
	}

	/// <summary>
	/// Attacks right away when the interval allows, else waits in place for it.
	/// </summary>
	protected void Act(GameObject target)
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
	/// Each new way starts with a move event at the current position, so the replay moves the
	/// agent from there to where the next move event finds it.
	/// </summary>
	protected void MoveTo(Vector3 destination, GameObject target)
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
	// Kind Specifics
	//========================================================================

	/// <summary>
	/// Ends the rounds of an agent that walks them; the agent has stopped deciding on its own.
	/// </summary>
	protected virtual void StopPatrolling()
	{
	}

	/// <summary>
	/// Called when the agent has arrived somewhere with nothing to attack, before it thinks again.
	/// </summary>
	protected virtual void OnArrived()
	{
	}

	/// <summary>
	/// Called on death, after the corpse and before the object is destroyed.
	/// </summary>
	protected virtual void OnDespawned(Vector3 position)
	{
	}

	/// <summary>
	/// Called with the agents about to be hit, before they turn on this attacker.
	/// </summary>
	protected virtual void OnHittingAgents(List<AgentState> targetStates)
	{
	}

	/// <summary>
	/// Shows the bomber's end after its damage is dealt; it despawns next.
	/// </summary>
	protected abstract void ShowExplosion(Vector3 targetPosition);

	/// <summary>
	/// Sets up the dead agent's figure before it plays its death animation.
	/// </summary>
	protected virtual void SetUpCorpse(GameObject corpse)
	{
	}

	//========================================================================
	// Combat Logic
	//========================================================================

	/// <summary>
	/// Bombers blow up, healers and the priestess lob a shell that heals or hurts where it lands
	/// (Mortar), and everyone else hits the target through the battle manager. An agent that is
	/// hit turns on its attacker.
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
			List<AgentState> targetStates = new List<AgentState> { targetState };
			OnHittingAgents(targetStates);
			BattleManager.ApplyDefense(agentState, targetStates);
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
	/// The bomber damages everything around the target and dies without a corpse.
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

		ShowExplosion(targetPosition);

		noCorpse = true;
		MessageDespawn();
	}

	/// <summary>
	/// Attackers hit the buildings and the defenders in the radius, defenders hit the attackers.
	/// </summary>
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
	/// The dead agent's figure stays for five seconds playing its death animation, as in the replay.
	/// </summary>
	private void LeaveCorpse()
	{
		// A figure on the agent's own object would copy the agent itself.
		if (animator == null || animator.gameObject == gameObject)
		{
			return;
		}

		GameObject corpse = (GameObject)Instantiate(animator.gameObject, animator.transform.position, animator.transform.rotation);
		corpse.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
		SetUpCorpse(corpse);
		Animator corpseAnimator = corpse.GetComponent<Animator>();
		corpseAnimator.SetBool("death", true);
		Destroy(corpse, 5.0f);
	}

	//========================================================================
	// Helpers
	//========================================================================

	/// <summary>
	/// Only a battle is recorded.
	/// </summary>
	protected void Record(byte eventType, ushort value)
	{
		if (GameState.ActiveMode != GameState.BATTLEMODE)
		{
			return;
		}

		ReplayManager.RecordEvent(agentState.ReplayIndex, eventType, value);
	}

	/// <summary>
	/// Entering idle from another state is recorded, so the replay switches to the idle animation.
	/// </summary>
	protected void SwitchState(State state)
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

	/// <summary>
	/// Moving looks along the way, fighting looks at the target.
	/// </summary>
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
		BattleAgent agent = agentObject.GetComponent<BattleAgent>();
		return agent == null ? null : agent.AgentState;
	}

	/// <summary>
	/// The ship in sight: the player's at home, the one offshore of the opponent's island otherwise
	/// (the grid hands the player's ship object over to the opponent's ship state there).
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

	/// <summary>
	/// Registers the battle manager hooks for agents of class T under its KIND: idle stands, act
	/// attacks the target, move goes to the destination after the target (or to a guided point with
	/// no target).
	/// </summary>
	protected static void RegisterCallbacks<T>(int kind) where T : BattleAgent
	{
		BattleManager.ActiveInstance.RegisterAgentCallbacks(kind, IdleCallback<T>, ActCallback<T>, MoveCallback<T>);
	}

	private static void IdleCallback<T>(AgentState agentState, GameObject target, Vector3 destination) where T : BattleAgent
	{
		T agent = GetAgent<T>(agentState);
		if (agent != null)
		{
			agent.Idle();
		}
	}

	private static void ActCallback<T>(AgentState agentState, GameObject target, Vector3 destination) where T : BattleAgent
	{
		T agent = GetAgent<T>(agentState);
		if (agent != null && target != null)
		{
			agent.Act(target);
		}
	}

	private static void MoveCallback<T>(AgentState agentState, GameObject target, Vector3 destination) where T : BattleAgent
	{
		T agent = GetAgent<T>(agentState);
		if (agent != null)
		{
			agent.MoveTo(destination, target);
		}
	}

	/// <summary>
	/// The agent that asked, if it still lives and decides; every answer ends its wait.
	/// </summary>
	private static T GetAgent<T>(AgentState agentState) where T : BattleAgent
	{
		if (agentState.AgentObject == null)
		{
			return null;
		}

		T agent = agentState.AgentObject.GetComponent<T>();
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
