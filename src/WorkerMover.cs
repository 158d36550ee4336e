/*
 * Animates a stationary worker that cycles between Idle and Work: Update runs the current state's
 * timer, SwitchState applies each state's entry actions (timer reset, work sound and fight
 * animation, or death sound and destroy), and MatchAnimation faces the model toward the
 * grandparent transform every frame. Awake draws a random delay of up to half a second per worker,
 * so workers start out of step with each other.
 */
using System;
using UnityEngine;

public class WorkerMover: MonoBehaviour {
	
	// state
	private EWorkerState currentState;
	
	public GameObject Model;
	private Animator anim;
	public float AttackRate = 2f;
	int recourceIType;
	
	float delayTime;
	Vector3 localDirection;
	
	Vector3 mainBuildingPosition;

	float duration;

	void Awake() {
		anim = Model.GetComponent<Animator>();
		
		// currentState still holds its default Idle (the first enum member), so the Die guard lets
		// this call through.
		SwitchState(EWorkerState.Idle);
		
		delayTime = UnityEngine.Random.Range(0f, .5f);
	}
	
	void Start() {
		// Requires a grandparent transform; the facing direction is computed once here and never
		// updated.
		localDirection = transform.parent.parent.position - transform.position;
		localDirection.Normalize();
	}
	
	void Update() {

		switch (currentState) {
		case EWorkerState.Idle:
			ProcessIdle();
			break;
		case EWorkerState.Work:
			ProcessWork();
			break;
		case EWorkerState.Die:
			ProcessDie();
			break;
		}
	
		// Match the animation direction with the AI move direction
		MatchAnimation();
	}
	
	private void ProcessSpawn() {
		SwitchState(EWorkerState.Idle);
	}
	
	private void ProcessIdle() {
		
		duration += Time.deltaTime;
		// With AttackRate 2 and a delay of 0.3, work begins after 2.3 s idle; with the one-second
		// work phase a full cycle is 3.3 s.
		if(duration >= (AttackRate+delayTime)){
			duration = 0f;
			SwitchState(EWorkerState.Work);
		}
	}

	private void ProcessDie() {
		
	}
	
	private void ProcessWork() {
		duration += Time.deltaTime;
		
		if(duration >= 1f){
			duration = 0f;
			anim.SetBool("fight", false);
			anim.SetBool("idle", true);
			SwitchState(EWorkerState.Idle);
		}
	}
	
	/* Switches the state
	 * INITIALIZE ON EXIT
	 */
	private void SwitchState(EWorkerState state) {
		// switching from die is not possible
		if (currentState == EWorkerState.Die) {
			// Once in Die no further switch is made, and the object has already been handed to
			// Destroy.
			Debug.LogWarning("A dying villager cannot switch its state to " + state + "! Ignoring.");
			return;
		}
		
		switch(state) {
		case EWorkerState.Idle:
			duration = 0;
			break;
		case EWorkerState.Work:
			// play #resource# collecting sound
			SoundHelper.playWorkSound(gameObject, RecourceIType);
			
			// The sound uses whatever RecourceIType holds at that moment, 0 until it is assigned.
			anim.SetBool("fight", true);
			anim.SetBool("idle", false);
			duration = 0;
			break;
		case EWorkerState.Die:
			SoundHelper.playAgentSound(gameObject, (int)SpecialIDsTable.ActiveInstance.GruntTypeID, "die", true);
			Destroy(gameObject);
			break;
		default:
			Debug.LogError("Illegal villager state : " + state);
			break;				
		}
		
		this.currentState = state;
	}
	
	private void MatchAnimation() {
		// Approximately in pixels:
		// idle radius = 0.45
		
		if(localDirection.sqrMagnitude > 0.36f) {
			// After Start localDirection has length 1, above the 0.36 threshold, unless worker and
			// grandparent share a position, where Normalize leaves zero and both look values
			// become 0.
			anim.SetFloat("LookX", localDirection.normalized.x);
			anim.SetFloat("LookZ", localDirection.normalized.z);
		} else {
			anim.SetFloat("LookX", 0);
			anim.SetFloat("LookZ", 0);
		}
	}
		
	public void TakeDamage() {
		SoundHelper.playAgentSound(gameObject, (int)SpecialIDsTable.ActiveInstance.GruntTypeID, "pain", true);
	}
	
	public void MessageDespawn() {
	}
	
	public int RecourceIType{
		get {
			return this.recourceIType;
		}
		set{
			this.recourceIType = value;
		}
	}
	
	private enum EWorkerState {
	
		Idle,
				
		Work,
				
		Die
	}
}
