/*
 * Runs a building with no attack. It idles until MessageDespawn, then asks the battle manager to
 * despawn it. If that is accepted, it records a replay event in battle mode and destroys the
 * Building.
 */
using UnityEngine;

public class UnarmedBuilding : MonoBehaviour
{
	public static readonly int KIND = typeof(UnarmedBuilding).GetHashCode();

	private BuildingState buildingState;

	private enum State {
		Idle,
		Despawn
	}

	private State currentState;

	public void SetUp(BuildingState buildingState)
	{
		this.buildingState = buildingState;
	}

	public void MessageDespawn()
	{
		SwitchState(State.Despawn);
	}

	private void Update()
	{
		switch (currentState) {
		case State.Idle:
			ProcessIdle();
			break;

		case State.Despawn:
			break;

		default:
			Debug.LogError("Illegal unarmed building state : " + currentState);
			break;
		}
	}

	private void SwitchState(State state)
	{
		// Despawn is final, and later requests are only logged.
		if(currentState == State.Despawn) {
			Debug.LogWarning("A dying unarmed building cannot switch its state to " + state + "! Ignoring.");
		    return;
		}

		switch (state) {
		case State.Idle:
			break;

		case State.Despawn:
			ProcessDespawn();
			break;

		default:
			Debug.LogError("Switching to illegal unarmed building state: " + state);
			break;
		}

		currentState = state;
	}

	private void ProcessIdle()
	{
		
	}

	private void ProcessDespawn()
	{
		if(BattleManager.ActiveInstance.BuildingDespawn(buildingState)) {
			if(GameState.ActiveMode == GameState.BATTLEMODE) {
				ReplayManager.RecordEvent(buildingState.ReplayIndex, ReplayEventTypes.Despawn, 
				                          GeneralHelper.ComputeQuantizedWorldIndex(buildingState.BuildingObject.transform.position));
			}

			// Unlike the other buildings, the Building component is looked up on this object, not
			// on its parent.
			gameObject.GetComponent<Building>().Destruct();
		}	
	}

	public static void RegisterCallbacks()
	{
		BattleManager.ActiveInstance.RegisterBuildingCallbacks(KIND, IdleCallback, ActCallback);
	}
	
	public static void IdleCallback(BuildingState buildingState, GameObject target)
	{
		UnarmedBuilding bob = buildingState.BuildingObject.GetComponent<UnarmedBuilding>();
		bob.SwitchState(State.Idle);
	}
	
	/// <summary>
	/// Empty, so act notifications have no effect on this building.
	/// </summary>
	public static void ActCallback(BuildingState buildingState, GameObject target)
	{
	}
}
