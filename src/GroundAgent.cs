using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walking unit. In battle it asks the battle manager for its next action, walks to the place the
/// manager picks, attacks the manager's target with its template's damage, range and interval, and
/// records what it does for the replay. Outside battle it walks to the ship, patrols around the
/// shrine or stands as a decoration on the ship. Replays are driven by ReplayAgent, not by this.
/// </summary>
[RequireComponent(typeof(Health))]
public class GroundAgent : CustomNavAgent
{
	/// <summary>
	/// Key this class registers its idle, act and move callbacks under with the battle manager.
	/// </summary>
	public static readonly int KIND = typeof(GroundAgent).GetHashCode();

	/// <summary>
	/// An idle agent asks for a new action this often.
	/// </summary>
	private const float IdleThinkInterval = 1.0f;

	/// <summary>
	/// A patrolling agent, or one walking after another agent, asks again this often on the way, so
	/// it notices intruders and follows a moving target.
	/// </summary>
	private const float MoveThinkInterval = 0.5f;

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

	private const float PatrolPauseMin = 1.0f;
	private const float PatrolPauseMax = 3.0f;

	/// <summary>
	/// Decorations stand within this share of the ship's size around its centre.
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
	private bool patrolling = false;
	private bool goingToShip = false;
	private bool isZombie = false;
	private bool zombiefied = false;
	private bool noCorpse = false;

	/// <summary>
	/// What the agent walks to or attacks; hasTarget tells a destroyed target (Unity null) from
	/// none given.
	/// </summary>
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
	private float patrolPause = 0.0f;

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
		// Triggers, traps and the clean-up after a battle find agents by this tag.
		gameObject.tag = "Agent";
	}

	/// <summary>
	/// Places the agent, takes speed and attack interval from its template and fills its health.
	/// Zombies get the zombie colour on their health bar.
	/// </summary>
	public void SetUpAgent(Vector3 position, bool isZombie)
	{
		AgentTemplate template = agentState.Template;
		this.isZombie = isZombie;

		transform.position = position;
		TargetPosition = position;
		StopPath();

		maxSpeed = template.MovementSpeed;
		// Milliseconds to seconds, as for the buildings.
		attackInterval = template.AttackInterval * 0.001f;

		animator = gameObject.GetComponentInChildren<Animator>();
		// Only pure ground bombers leave nothing behind, as in the replay.
		noCorpse = template.Filter.Equals((int)AgentFilter.GROUND_EXPLODING);

		Color healthbarColor;
		if (isZombie)
		{
			healthbarColor = agentState.IsDefensive ? PrefabLibrary.ActiveInstance.ColorZombieEnemies : PrefabLibrary.ActiveInstance.ColorZombieAllies;
		}
		else
		{
			healthbarColor = agentState.IsDefensive ? PrefabLibrary.ActiveInstance.ColorHealthbarEnemies : PrefabLibrary.ActiveInstance.ColorHealthbarAllies;
		}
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
	/// Walks rounds around the shrine of the island it defends, pausing between them. In battle the
	/// rounds go on while no intruder is near.
	/// </summary>
	public void StartPatrolling()
	{
		patrolling = true;
		patrolPause = 0.0f;
		if (GameState.ActiveMode != GameState.REPLAYMODE)
		{
			Patrol();
		}
	}

	/// <summary>
	/// Walks to the ship and then stands on it as a decoration.
	/// </summary>
	public void GoToShip()
	{
		BuildingState shipState = GetShipState();
		if (shipState == null)
		{
			Debug.LogWarning("There is no ship for " + BuildingFactory.GetDescriptiveAgentName(agentState) + " to go to! Ignoring.");
			return;
		}

		patrolling = false;
		goingToShip = true;
		MoveTo(shipState.BuildingObject.transform.position, null);
	}

	//========================================================================
	// Reactions
	//========================================================================

	public void ReactToDamage(bool healed)
	{
		if (healed)
		{
			SoundHelper.playAgentSound(gameObject, agentState.Template.TypeID, "yeah");
		}
		else
		{
			SoundHelper.playAgentSound(gameObject, agentState.Template.TypeID, "pain");
		}
	}

	/// <summary>
	/// Turns on an agent that attacked it, unless it is already fighting. Healers do not hit back.
	/// </summary>
	public void SelfDefend(GameObject attacker)
	{
		if (!aiStarted || attacker == null || currentState == State.Despawn || currentState == State.Act
			|| agentState.Template.DamageAmount <= 0)
		{
			return;
		}

		float range = agentState.Template.AttackRange;
		Vector3 position = transform.position;
		if (BattleManager.IsOutOfRange(range, position, attacker))
		{
			// The same approach point the battle manager gives defenders: range away from the
			// attacker, back along the line toward this agent.
			Vector3 destination = attacker.transform.position;
			Vector3 offset = position - destination;
			offset.y = 0.0f;
			offset.Normalize();
			destination += offset * range;
			MoveTo(destination, attacker);
		}
		else
		{
			Act(attacker);
		}
	}

	/// <summary>
	/// Marks the agent to rise as a zombie if it dies of the hit about to land.
	/// </summary>
	public void EnableZombiefication()
	{
		zombiefied = true;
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
		// A walk cut short ends where the agent fell, so the replay carries it there.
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

		if (zombiefied && GameState.ActiveMode == GameState.BATTLEMODE)
		{
			Zombify(position);
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// The battle is over: stop walking and fighting and stand where the agent is.
	/// </summary>
	public void MessageDisarm()
	{
		if (currentState == State.Despawn)
		{
			return;
		}

		aiStarted = false;
		patrolling = false;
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
		patrolling = false;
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

	private void ProcessIdle()
	{
		if (patrolPause > 0.0f)
		{
			patrolPause -= Time.deltaTime;
		}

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

		// Buildings stay put, so a walk to one is not reconsidered on the way.
		bool targetMoves = hasTarget && target.GetComponent<Building>() == null;
		if (!patrolling && !targetMoves)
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

		if (patrolling && !hasTarget)
		{
			patrolPause = Random.Range(PatrolPauseMin, PatrolPauseMax);
		}
		thinkDelay = 0.0f;
	}

	//========================================================================
	// Decisions
	//========================================================================

	/// <summary>
	/// In battle the battle manager decides; elsewhere a patrolling agent walks its next round.
	/// During a replay the recorded events move the agent, so it decides nothing.
	/// </summary>
	private void Think()
	{
		if (!aiStarted || currentState == State.Despawn)
		{
			return;
		}

		int mode = GameState.ActiveMode;
		if (mode == GameState.REPLAYMODE)
		{
			return;
		}

		if (mode == GameState.BATTLEMODE)
		{
			RequestAction();
		}
		else if (patrolling && patrolPause <= 0.0f && currentState == State.Idle)
		{
			Patrol();
		}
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

	/// <summary>
	/// Nothing to attack: stand, or go on patrolling once the pause is over. A patrol round under
	/// way is not interrupted.
	/// </summary>
	private void Idle()
	{
		if (currentState == State.Move)
		{
			if (patrolling && !hasTarget)
			{
				return;
			}
			StopMoving();
		}
		else
		{
			SwitchState(State.Idle);
		}

		// A healer may be told to wait next to an agent it cannot help; it only stands there.
		target = null;
		hasTarget = false;

		if (patrolling && patrolPause <= 0.0f)
		{
			Patrol();
		}
	}

	/// <summary>
	/// Attacks right away when the interval allows, else waits in place for it.
	/// </summary>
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
	/// Each new way starts with a move event at the current position, so the replay moves the
	/// agent from there to where the next move event finds it.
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

	/// <summary>
	/// Rounds go to a random point at the shrine of the island defended (the player's own at home),
	/// or near the agent when there is no shrine.
	/// </summary>
	private void Patrol()
	{
		UserState owner = (GameState.ActiveMode == GameState.BUILDMODE) ? GameState.PlayerState : GameState.OpponentState;
		BuildingState shrineState = owner.ShrineState;

		Vector3 destination;
		if (shrineState != null && shrineState.BuildingObject != null)
		{
			destination = BattleManager.ComputePatrollingPosition(agentState.Template.AttackRange, shrineState);
		}
		else
		{
			Vector2 offset = Random.insideUnitCircle * Mathf.Max(agentState.Template.AttackRange, 1.0f);
			destination = transform.position;
			destination.x += offset.x;
			destination.z += offset.y;
		}

		MoveTo(destination, null);
	}

	//========================================================================
	// Combat Logic
	//========================================================================

	/// <summary>
	/// Bombers blow up, healers and the priestess lob a shell that heals or hurts where it lands
	/// (Mortar), and everyone else hits the target through the battle manager. An agent that is
	/// hit turns on its attacker, and a zombie's victim rises as a zombie if the bite kills it.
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
			if (isZombie)
			{
				BattleManager.EnableZombiefication(template.DamageAmount, targetStates);
			}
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

		GameObject explosionFx = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.ExplosionFx1, targetPosition, Quaternion.identity);
		explosionFx.transform.parent = PrefabLibrary.ActiveInstance.FXParent;
		Destroy(explosionFx, 2.0f);
		Camera.main.SendMessage("ShakeMedium");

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
		Animator corpseAnimator = corpse.GetComponent<Animator>();
		corpseAnimator.SetBool("death", true);
		Destroy(corpse, 5.0f);
	}

	/// <summary>
	/// The zombie rises where the agent fell, at the quantized point the replay stores, and is
	/// registered for recording like a spawner's unit.
	/// </summary>
	private void Zombify(Vector3 position)
	{
		Vector3 spawnPosition = GeneralHelper.ComputeQuantizedWorldPosition(position);

		AgentState zombieState = new AgentState();
		BattleManager.ActiveInstance.Zombify(zombieState, agentState, spawnPosition);
		// Agents that cannot be zombified are refused without an object.
		if (zombieState.AgentObject == null)
		{
			return;
		}

		BattleModeUI.ActiveInstance.RegisterDefensiveAgentForRecording(zombieState);
		ReplayManager.RecordEvent(zombieState.ReplayIndex, ReplayEventTypes.Spawn, GeneralHelper.ComputeQuantizedWorldIndex(spawnPosition));
	}

	//========================================================================
	// Helpers
	//========================================================================

	/// <summary>
	/// Only a battle is recorded.
	/// </summary>
	private void Record(byte eventType, ushort value)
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

	/// <summary>
	/// Walking looks along the way, fighting looks at the target.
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

	public static void RegisterCallbacks()
	{
		BattleManager.ActiveInstance.RegisterAgentCallbacks(KIND, IdleCallback, ActCallback, MoveCallback);
	}

	/// <summary>
	/// Battle manager hooks: idle stands (or patrols), act attacks the target, move walks to the
	/// destination after the target (or to a guided point with no target).
	/// </summary>
	public static void IdleCallback(AgentState agentState, GameObject target, Vector3 destination)
	{
		GroundAgent agent = GetAgent(agentState);
		if (agent != null)
		{
			agent.Idle();
		}
	}

	public static void ActCallback(AgentState agentState, GameObject target, Vector3 destination)
	{
		GroundAgent agent = GetAgent(agentState);
		if (agent != null && target != null)
		{
			agent.Act(target);
		}
	}

	public static void MoveCallback(AgentState agentState, GameObject target, Vector3 destination)
	{
		GroundAgent agent = GetAgent(agentState);
		if (agent != null)
		{
			agent.MoveTo(destination, target);
		}
	}

	/// <summary>
	/// The agent that asked, if it still lives and decides; every answer ends its wait.
	/// </summary>
	private static GroundAgent GetAgent(AgentState agentState)
	{
		if (agentState.AgentObject == null)
		{
			return null;
		}

		GroundAgent agent = agentState.AgentObject.GetComponent<GroundAgent>();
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
