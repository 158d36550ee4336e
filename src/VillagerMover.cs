using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Villager that wanders random points within radius 20 of the origin, flees to the opponent's home
/// base on RunAway, and hops over mapping walls.
/// </summary>
public class VillagerMover : CustomNavAgent {
	
	// state
	private EVillagerState currentState = EVillagerState.Wander;
	
	public GameObject Model;
	private Animator animator;
	Vector3 oldLocalVelocity = Vector3.zero;
	
	bool destinationReached;

	// is the script started yet?
	public bool isStartDone = false;
	
	private float jumpMaxTime = .2f;
	private bool canjump;
	private bool jumping = false;
	
	private GameObject wallJumped;
	private float originalY;
	
	/// <summary>
	/// Start also runs again from RunAway in boss events, so the isStartDone guard keeps setup to a
	/// single run.
	/// </summary>
	protected override void Start() {
		// Do awake only once, it will be called again when the object get's reactivated
		if (!this.isStartDone) {
			this.isStartDone = true;
			
			animator = Model.GetComponent<Animator>();

			// Randomize position in a circular region around origin						
			Vector2 randomPosition2D = UnityEngine.Random.insideUnitCircle * 20f;
			transform.position = new Vector3(randomPosition2D.x, 0.1f, randomPosition2D.y);

			RandomizeTarget();
			
			// The target is set before base.Start so the first path is requested with a valid
			// destination.
			base.Start();
			
			SwitchState(EVillagerState.Wander);
		
			this.originalY = Model.transform.position.y;
			
			// Wall jumping is turned off in scout, battle and replay modes; elsewhere villagers climb walls
			// through the trigger handlers.
			if (GameState.ActiveMode == GameState.SCOUTMODE || GameState.ActiveMode == GameState.BATTLEMODE || GameState.ActiveMode == GameState.REPLAYMODE) {
				this.canjump = false;
			}
			else {
				this.canjump = true;
			}

		}
	}
	
	protected override void OnTargetReached() {
		// Pinning the target to the current position keeps the agent from pushing on past the
		// reached point.
		destinationReached = true;
		
		// Is there anything better than this to stop the user from going through walls?
		this.TargetPosition = transform.position; 
	}	
	
	/// <summary>
	/// base.Update must run first because it fills Velocity, which MatchAnimation reads.
	/// </summary>
	protected override void Update() {
		// base.Update() has to be called first since it fills the velocity, use that velocity in the function below
		base.Update();
		
		switch (currentState) {
		case EVillagerState.Idle:
			ProcessSpawn();
			break;
		case EVillagerState.Wander:
			ProcessWander();
			break;
		case EVillagerState.RunAway:
			ProcessRunAway();
			break;
		case EVillagerState.Die:
			ProcessDie();
			break;
		}
	
		// Match the animation direction with the AI move direction
		MatchAnimation();
	}
	
	
	/// <summary>
	/// Eases the model toward y 1.5 each frame; progress runs to 1 although t reaches 1 after
	/// jumpMaxTime (0.2 s), so the loop lingers at full height for the rest of the second.
	/// </summary>
	private	IEnumerator Climb() {
		float progress = 0;
		while (progress < 1) {
			Vector3 firstPosition = this.Model.transform.position;
			Vector3 secondPosition = firstPosition;
			secondPosition.y = 1.5f;
			
			progress += Time.deltaTime;
			float tlerp = progress/jumpMaxTime;
			Vector3 newPos = Vector3.Lerp(firstPosition, secondPosition, tlerp);
			this.Model.transform.position = newPos;
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Mirror of Climb, returning the model to the height recorded in Start.
	/// </summary>
	private	IEnumerator Fall() {
		float progress = 0;
		while (progress < 1) {
			Vector3 firstPosition = this.Model.transform.position;
			Vector3 secondPosition = firstPosition;
			secondPosition.y = this.originalY;
			
			progress += Time.deltaTime;
			float tlerp = progress/jumpMaxTime;
			Vector3 newPos = Vector3.Lerp(firstPosition, secondPosition, tlerp);
			this.Model.transform.position = newPos;
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Called in the Idle state and switches to Idle again, so an idle villager stays idle.
	/// </summary>
	private void ProcessSpawn() {
		SwitchState(EVillagerState.Idle);
	}

	private void ProcessIdle() {
	}
	
	private void ProcessRunAway() {
		if(destinationReached){
			// Reaching the flee target destroys the villager through the Die transition.
			SwitchState(EVillagerState.Die);
		}
	}

	private void ProcessDie() {
		
	}
	
	private void ProcessWander() {
		if (destinationReached) {
			destinationReached = false;	

			RandomizeTarget();
		}
	}
	
	/* Switches the state
	 * INITIALIZE ON EXIT
	 */
	private void SwitchState(EVillagerState state) {
		// switching from die is not possible
		if (currentState == EVillagerState.Die) {
			Debug.LogWarning("A dying villager cannot switch its state to " + state + "! Ignoring.");
			return;
		}
		
		switch(state) {
		case EVillagerState.Idle:
			break;
		case EVillagerState.Wander:
			// randomize target when switching to wander
			this.RandomizeTarget();
			break;
		case EVillagerState.RunAway:
			break;
		case EVillagerState.Die:
			SoundHelper.playAgentSound(gameObject, (int)SpecialIDsTable.ActiveInstance.GruntTypeID, "die", true);
			// Destroy takes effect at the end of the frame, so currentState is still set to Die
			// below.
			Destroy(gameObject);
			break;
		default:
			Debug.LogError("Illegal villager state : " + state);
			break;				
		}
		
		this.currentState = state;
	}
	
	private void MatchAnimation() {
		Vector3 localVelocity = this.Velocity;
		
		// Approximately in pixels:
		// idle radius = 0.45
		localVelocity.Normalize();
		
		// Dont wiggle
		if (this.oldLocalVelocity != localVelocity) {
		
			// Velocity was normalized above, so this only tells a moving agent (length 1) from a
			// stopped one (length 0).
			if(localVelocity.sqrMagnitude > 0.36f) {
				animator.SetFloat("LookX", localVelocity.normalized.x);
				animator.SetFloat("LookZ", localVelocity.normalized.z);
			} else {
				animator.SetFloat("LookX", 0);
				animator.SetFloat("LookZ", 0);
			}

		}
		
		this.oldLocalVelocity = localVelocity;
	}
	
	public void RunAway() {
		if (GameState.ActiveMode == GameState.BATTLEMODE) {
			Start();
		}
		// The flee target is the opponent's home base; speed is multiplied on every call, so
		// repeated calls compound it.
		this.TargetPosition = GameState.OpponentState.HomeBaseState.BuildingObject.transform.position;
		
		// Run faster
		this.maxSpeed *= 2.75f;
		
		this.UpdatePath();
		// The collider is turned off while fleeing, which also stops the wall trigger callbacks.
		collider.enabled = false;
		
		SwitchState(EVillagerState.RunAway);
	}
	
	private void RandomizeTarget() {
		
		// Randomize position in a circular region around origin						
		Vector3 randomPosition = UnityEngine.Random.insideUnitSphere * 20f;
		// insideUnitSphere is flattened to ground height, so the points are not uniform over the
		// disc as insideUnitCircle would be.
		randomPosition.y = 0.1f;
		
		this.TargetPosition = randomPosition;
		
		
		// About one target change in five plays the "yeah" sound.
		if (UnityEngine.Random.value < 0.2f) {
			SoundHelper.playAgentSound(gameObject, (int)SpecialIDsTable.ActiveInstance.GruntTypeID, "yeah", false);
		}
		
		this.UpdatePath();
	}
	
	public void TakeDamage() {
		SoundHelper.playAgentSound(gameObject, (int)SpecialIDsTable.ActiveInstance.GruntTypeID, "pain", true);
	}

	public void MessageDespawn() {
	}
	
	void OnTriggerEnter(Collider other) {
		
		if(!canjump){
			return;	
		}
		
		// A second wall entered mid-jump only replaces the tracked wall, without restarting the
		// climb.
		if (other.gameObject.layer == (int)Layer.MappingWall) {
			if(!this.jumping){
				StopAllCoroutines();
				StartCoroutine(Climb());
			}
			this.wallJumped = other.gameObject;
			this.jumping = true;
		}
	}
	
	void OnTriggerExit(Collider other){
		
		if(!canjump){
			return;	
		}
		
		if(wallJumped != null){
			
			// Only leaving the wall that started the jump ends it, so overlapping other triggers
			// does not drop the model early.
			if(other.gameObject == this.wallJumped){
				StopAllCoroutines();
				StartCoroutine(Fall());
				this.wallJumped = null;
				this.jumping = false;
			}
		}
	}
	
	private enum EVillagerState {

		Idle,
				
		Wander,
		
		RunAway,
		
		Die

	}
}
