/*
 * Runs a defensive building that looks for agents, turns its archer or turret sprite toward one
 * and fires projectiles at it. SetUp must run before the first Update, because it caches the
 * building state, converts the attack interval to seconds and picks the projectile kind. Update
 * hands each frame to the current state. Idle wanders the view and searches for the closest agent
 * in range. Aim turns toward the target over 0.3 s, and Shoot fires whenever attackDelay has run
 * out. Arm, MessageDespawn and the battle-manager callbacks change state only through SwitchState,
 * where Despawn is final and a disarmed building cannot aim or shoot.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShooterBuilding : MonoBehaviour
{
	/// <summary>
	/// The type's hash code is the key under which RegisterCallbacks files this class's idle and
	/// act hooks with the battle manager.
	/// </summary>
	public static readonly int KIND = typeof(ShooterBuilding).GetHashCode();

	public GameObject ProjectilePrefab;

	private Archer archer;
	private Turret turret;

	public enum ProjectileType
	{
		Bullet,
		Mortar,
		Archer
	}

	public ProjectileType Type;

	private BuildingState buildingState;
	private Transform fxPosition;

	/// <summary>
	/// Seconds left before another shot may fire. Update counts it down in every state, and
	/// ProcessShoot resets it to attackInterval after each shot.
	/// </summary>
	private float attackDelay = 0.0f;
	/// <summary>
	/// In seconds. SetUp overwrites this default from the template.
	/// </summary>
	private float attackInterval = 0.3f;
	private const float AimAtTargetDuration = 0.3f;
	private bool armed = false;
	private GameObject target;

	/// <summary>
	/// Yaw in degrees that the building is turning toward. lookInterpolationAngle is the yaw it
	/// currently shows.
	/// </summary>
	private float lookAngle;
	private float lookInterpolationAngle;
	/// <summary>
	/// Shared timer. In Idle it counts down to the next random look angle, and in Aim it holds what
	/// is left of the 0.3 s turn.
	/// </summary>
	private float lookInterpolationDuration;

	private enum State {
		Idle,
		Aim,
		Shoot,
		Despawn
	}

	private State currentState;

	public Transform GetFxPosition()
	{
		return fxPosition;
	}

	public Archer GetArcher()
	{
		return archer;
	}

	public Turret GetTurret()
	{
		return turret;
	}

	public void SetUp(BuildingState buildingState, GameObject turretSprite, Transform fxPosition)
	{
		this.buildingState = buildingState;
		this.fxPosition = fxPosition;
		BuildingTemplate template = buildingState.Template;
		// The template gives milliseconds, so a value of 1500 becomes 1.5 seconds between shots.
		attackInterval = template.AttackInterval * 0.001f;
		archer = base.gameObject.GetComponentInChildren<Archer>();
		turret = turretSprite.GetComponent<Turret>();
		SpritesContainer cont = turretSprite.GetComponent<SpritesContainer>();

		cont.enabled = false;

		// An Archer child takes priority. The turret sprite is hidden and the turret is never set
		// up, and every later direction update also tries the archer first.
		if (this.archer != null) {
			turretSprite.renderer.enabled = false;
		}
		else if (this.turret != null)
			this.turret.SetUp(cont.Sprites);

		// A positive splash radius wins over type ID 7. Any other template fires the swivel
		// bullet.
		if(template.AttackSplashRadius > 0.0f) {
			Type = ProjectileType.Mortar;
			ProjectilePrefab = PrefabLibrary.ActiveInstance.projectileMortar1;
		}
		else if (template.TypeID == 7) {
			Type = ProjectileType.Archer;
			ProjectilePrefab = PrefabLibrary.ActiveInstance.projectileArcher1;
		}
		else {
			Type = ProjectileType.Bullet;
			ProjectilePrefab = PrefabLibrary.ActiveInstance.projectileSwivel;
		}
	}

	/// <summary>
	/// Clears the target and returns to Idle whether arming or disarming, so the next Idle frame
	/// searches again.
	/// </summary>
	public void Arm(bool value) {
		armed = value;
		target = null;

		SwitchState(State.Idle);
	}

	public void MessageDespawn()
	{
		SwitchState(State.Despawn);
	}

	/// <summary>
	/// The cooldown is counted after the state handler runs, so a shot fired this frame already
	/// loses this frame's deltaTime.
	/// </summary>
	private void Update()
	{
		switch (currentState) {
		case State.Idle:
			ProcessIdle();
			break;

		case State.Aim:
			ProcessAim();
			break;

		case State.Shoot:
			ProcessShoot();
			break;

		case State.Despawn:
			break;

		default:
			Debug.LogError("Illegal shooter building state: " + currentState);
			break;
		}

		if (attackDelay > 0.0f)
			attackDelay -= Time.deltaTime;
	}

	private void SwitchState(State state)
	{
		if (currentState == State.Despawn) {
			Debug.LogWarning("A dying shooter building cannot switch its state to " + state + "! Ignoring.");
			return;
		}

		// While disarmed, requests for Aim or Shoot become Idle, so callbacks cannot make the
		// building fire.
		if(!armed) {
			switch(state) {
			case State.Aim:
			case State.Shoot:
				state = State.Idle;
				break;
			}
		}

		// Exiting aim state
		if(GameState.ActiveMode == GameState.BATTLEMODE && 
		   currentState == State.Aim && state != State.Aim) {
			Vector3 target = transform.position + Quaternion.Euler(0, lookInterpolationAngle, 0) * (Vector3.forward * 2.0f);
			ReplayManager.RecordEvent(buildingState.ReplayIndex, ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(target));
		}

		switch (state) {
		case State.Idle:
			// A zero timer makes the next ProcessIdle pick a fresh random look angle right away.
			lookInterpolationDuration = 0.0f;
			break;

		case State.Aim:
			// Every aim lasts exactly AimAtTargetDuration. The Move event records the facing at
			// the start of the turn.
			lookInterpolationDuration = AimAtTargetDuration;

			if(GameState.ActiveMode == GameState.BATTLEMODE) {
				Vector3 target = transform.position + Quaternion.Euler(0, lookInterpolationAngle, 0) * (Vector3.forward * 2.0f);
				ReplayManager.RecordEvent(buildingState.ReplayIndex, ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(target));
			}
			break;

		case State.Shoot:
			break;

		case State.Despawn:
			ProcessDespawn();
			break;

		default:
			Debug.LogError("Switching to illegal shooter building state: " + state);
			break;
		}

		// The state is stored only after the entry actions, so ProcessDespawn runs while
		// currentState still holds the previous state.
		currentState = state;
	}

	private void ProcessIdle()
	{
		// Every 2 to 5 seconds a new random yaw is chosen. Lerp with deltaTime * 2 then closes
		// about 3.3% of the remaining gap per frame at 60 fps.
		lookInterpolationDuration -= Time.deltaTime;
		if (lookInterpolationDuration <= 0.0f) {
			lookInterpolationDuration = Random.Range(2.0f, 5.0f);
			lookAngle = Random.Range(0.0f, 360.0f);
		}

		lookInterpolationAngle = Mathf.Lerp(lookInterpolationAngle, lookAngle, Time.deltaTime * 2.0f);
		Vector3 direction = Quaternion.Euler(0, lookInterpolationAngle, 0) * Vector3.forward;
		direction.Normalize();
		if (this.archer != null)
			this.archer.SetDirection(direction);
		else if (this.turret != null)
			this.turret.SetDirection(direction);

		// The search runs only while there is no target. It gathers candidate agents, keeps those
		// within AttackRangeMax of the building and picks the closest one.
		if (target == null) {
			List<AgentState> qualifiedAgents = new List<AgentState>();
			List<AgentState> agentsInRange = new List<AgentState>();
			BattleManager.ActiveInstance.GatherTargets(null, null, qualifiedAgents,
			                                           null);
			BattleManager.GetAgentsInRange(transform.position,
			                               buildingState.Template.AttackRangeMax,
			                               qualifiedAgents, agentsInRange);

			if (agentsInRange.Count > 0) {
				target = BattleManager.GetClosestAgent(transform.position,
				                                       agentsInRange).AgentObject;
				SwitchState(State.Aim);
			}
		}
	}

	private void ProcessAim()
	{
		if (target == null) {
			SwitchState(State.Idle);
			return;
		}

		// Distance is measured on the ground plane. A destroyed target or one beyond
		// AttackRangeMax sends the building back to Idle.
		Vector3 direction = target.transform.position - transform.position;
		direction.y = 0.0f;

		if(direction.magnitude > buildingState.Template.AttackRangeMax) {
			target = null;
			SwitchState(State.Idle);
			return;
		}

		// t runs from 0 to 1 as the timer falls from 0.3 s. With 0.15 s left, t = 0.5 and the
		// sprite faces halfway between the start yaw and the target yaw. t is taken before the
		// decrement, so the first Aim frame shows t = 0.
		float t = 1.0f - (lookInterpolationDuration / AimAtTargetDuration);

		direction.Normalize();
		lookAngle = GeneralHelper.GetAngleFromDirection(direction);
		float angle = Mathf.Lerp(lookInterpolationAngle, lookAngle, t);
		Vector3 lookDir = Quaternion.Euler(0, angle, 0) * Vector3.forward;
		lookDir.Normalize();
		if (this.archer != null)
			this.archer.SetDirection(lookDir);
		else if (this.turret != null)
			this.turret.SetDirection(lookDir);

		lookInterpolationDuration -= Time.deltaTime;
		// Both angles snap to the angle reached, so a later Idle eases on from where the aim
		// stopped.
		if (lookInterpolationDuration <= 0.0f) {
			lookAngle = angle;
			lookInterpolationAngle = angle;

			SwitchState(State.Shoot);
		}
	}

	private void ProcessShoot()
	{
		if (target == null) {
			SwitchState(State.Idle);
			return;
		}

		Vector3 direction = transform.position - target.transform.position;
		direction.y = 0.0f;
		
		if(direction.magnitude > buildingState.Template.AttackRangeMax) {
			target = null;
			SwitchState(State.Idle);
			return;
		}
		
		// Shots fire only when the cooldown has expired. Between shots the sprite keeps tracking
		// the target every frame.
		if (attackDelay <= 0.0f) {
			Shoot();
			attackDelay = attackInterval;
		}

		direction = target.transform.position - transform.position;
		direction.y = 0.0f;
		direction.Normalize();

		if (this.archer != null)
			this.archer.SetDirection(direction);
		else if (this.turret != null)
			this.turret.SetDirection(direction);
	}

	private void ProcessDespawn()
	{
		// Replay recording and destruction of the parent Building happen only when the battle
		// manager accepts the despawn. Either way the state becomes Despawn.
		if(BattleManager.ActiveInstance.BuildingDespawn(buildingState)) {
			if(GameState.ActiveMode == GameState.BATTLEMODE) {
				ReplayManager.RecordEvent(buildingState.ReplayIndex, ReplayEventTypes.Despawn, 
				                          GeneralHelper.ComputeQuantizedWorldIndex(buildingState.BuildingObject.transform.position));
			}

			transform.parent.gameObject.GetComponent<Building>().Destruct();
		}
	}

	/// <summary>
	/// Each shot spawns ProjectilePrefab at fxPosition under the weapons parent. Bullet and Archer
	/// shots both launch a Bullet at the target's transform, while a Mortar is aimed at the
	/// target's position at firing time. An unknown Type returns before the animation, replay event
	/// and sound.
	/// </summary>
	private void Shoot()
	{
		GameObject projectile = (GameObject)Instantiate(ProjectilePrefab, fxPosition.position, Quaternion.identity);
		projectile.transform.parent = PrefabLibrary.ActiveInstance.WeaponsParent;

		switch (Type) {
		case ProjectileType.Bullet: {
				Bullet bullet = projectile.GetComponent<Bullet>();
				bullet.SetUp(buildingState.Template.DamageAmount);
				bullet.Launch(fxPosition.position, target.transform);
				break;
			}
		case ProjectileType.Mortar: {
				Mortar mortar = projectile.GetComponent<Mortar>();
				mortar.SetUp(buildingState.Template.DamageAmount);
				mortar.Launch(fxPosition.position, target.transform.position, buildingState, null, 20.0f);
				break;
			}
		case ProjectileType.Archer: {
				Bullet bullet = projectile.GetComponent<Bullet>();
				bullet.SetUp(buildingState.Template.DamageAmount);
				bullet.Launch(fxPosition.position, target.transform);
				break;
			}
		default:
			Debug.LogError("Invalid projectile type " + Type + "!");
			return;
		}

		if (this.archer != null)
			this.archer.PlayShootAnimation(true);
		if(GameState.ActiveMode == GameState.BATTLEMODE) {
			// The Act replay event records the target's quantized position.
			ReplayManager.RecordEvent(buildingState.ReplayIndex, ReplayEventTypes.Act, 
			                          GeneralHelper.ComputeQuantizedWorldIndex(target.transform.position));
		}
		SoundHelper.playBuildingAttackSound(transform.parent.gameObject, buildingState.Template.TypeID);
		FxHelper.PlayPistolShotFx (fxPosition.position);
	}
	
	public static void RegisterCallbacks()
	{
		BattleManager.ActiveInstance.RegisterBuildingCallbacks(KIND, IdleCallback, ActCallback);
	}
	
	public static void IdleCallback(BuildingState buildingState, GameObject target)
	{
		ShooterBuilding bob = buildingState.BuildingObject.GetComponent<ShooterBuilding>();
		bob.SwitchState(State.Idle);
	}
	
	/// <summary>
	/// Hands the building a target and requests Aim. On a disarmed building, SwitchState turns that
	/// request into Idle.
	/// </summary>
	public static void ActCallback(BuildingState buildingState, GameObject target)
	{
		ShooterBuilding bob = buildingState.BuildingObject.GetComponent<ShooterBuilding>();
		bob.target = target;
		bob.SwitchState(State.Aim);
	}
}
