using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walking unit. In battle it asks the battle manager for its next action, walks to the place the
/// manager picks, attacks the manager's target with its template's damage, range and interval, and
/// records what it does for the replay. Outside battle it walks to the ship, patrols around the
/// shrine or stands as a decoration on the ship. Replays are driven by ReplayAgent, not by this.
/// </summary>
[RequireComponent(typeof(Health))]
public class GroundAgent : BattleAgent
{
	/// <summary>
	/// Key this class registers its idle, act and move callbacks under with the battle manager.
	/// </summary>
	public static readonly int KIND = typeof(GroundAgent).GetHashCode();

	private const float PatrolPauseMin = 1.0f;
	private const float PatrolPauseMax = 3.0f;

	private bool patrolling = false;
	private bool isZombie = false;
	private bool zombiefied = false;

	private float patrolPause = 0.0f;

	protected override int AgentKind
	{
		get { return KIND; }
	}

	//========================================================================
	// Setup
	//========================================================================

	/// <summary>
	/// Places the agent, takes speed and attack interval from its template and fills its health.
	/// Zombies get the zombie colour on their health bar.
	/// </summary>
	public void SetUpAgent(Vector3 position, bool isZombie)
	{
		this.isZombie = isZombie;

		Color healthbarColor;
		if (isZombie)
		{
			healthbarColor = agentState.IsDefensive ? PrefabLibrary.ActiveInstance.ColorZombieEnemies : PrefabLibrary.ActiveInstance.ColorZombieAllies;
		}
		else
		{
			healthbarColor = agentState.IsDefensive ? PrefabLibrary.ActiveInstance.ColorHealthbarEnemies : PrefabLibrary.ActiveInstance.ColorHealthbarAllies;
		}
		SetUpAgent(position, healthbarColor);

		// Only pure ground bombers leave nothing behind, as in the replay.
		noCorpse = agentState.Template.Filter.Equals((int)AgentFilter.GROUND_EXPLODING);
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
	// Patrols
	//========================================================================

	protected override void ProcessIdle()
	{
		if (patrolPause > 0.0f)
		{
			patrolPause -= Time.deltaTime;
		}

		base.ProcessIdle();
	}

	/// <summary>
	/// A patrolling agent asks again on the way, so it notices intruders.
	/// </summary>
	protected override bool AsksOnTheWay()
	{
		return patrolling || base.AsksOnTheWay();
	}

	protected override void StopPatrolling()
	{
		patrolling = false;
	}

	protected override void OnArrived()
	{
		if (patrolling && !hasTarget)
		{
			patrolPause = Random.Range(PatrolPauseMin, PatrolPauseMax);
		}
	}

	/// <summary>
	/// In battle the battle manager decides; elsewhere a patrolling agent walks its next round.
	/// During a replay the recorded events move the agent, so it decides nothing.
	/// </summary>
	protected override void Think()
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
			base.Think();
		}
		else if (patrolling && patrolPause <= 0.0f && currentState == State.Idle)
		{
			Patrol();
		}
	}

	/// <summary>
	/// Nothing to attack: stand, or go on patrolling once the pause is over. A patrol round under
	/// way is not interrupted.
	/// </summary>
	protected override void Idle()
	{
		if (currentState == State.Move && patrolling && !hasTarget)
		{
			return;
		}

		base.Idle();

		if (patrolling && patrolPause <= 0.0f)
		{
			Patrol();
		}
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
	/// A zombie's victim rises as a zombie if the bite kills it.
	/// </summary>
	protected override void OnHittingAgents(List<AgentState> targetStates)
	{
		if (isZombie)
		{
			BattleManager.EnableZombiefication(agentState.Template.DamageAmount, targetStates);
		}
	}

	/// <summary>
	/// The ground bomber goes up in an explosion that shakes the camera.
	/// </summary>
	protected override void ShowExplosion(Vector3 targetPosition)
	{
		GameObject explosionFx = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.ExplosionFx1, targetPosition, Quaternion.identity);
		explosionFx.transform.parent = PrefabLibrary.ActiveInstance.FXParent;
		Destroy(explosionFx, 2.0f);
		Camera.main.SendMessage("ShakeMedium");
	}

	protected override void OnDespawned(Vector3 position)
	{
		if (zombiefied && GameState.ActiveMode == GameState.BATTLEMODE)
		{
			Zombify(position);
		}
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
	// Static Registration
	//========================================================================

	public static void RegisterCallbacks()
	{
		RegisterCallbacks<GroundAgent>(KIND);
	}
}
