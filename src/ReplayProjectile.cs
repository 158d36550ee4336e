/*
 * Moves a replayed projectile in response to events from a ReplayTrackPlayer. SetUp stores the
 * agent state, explosion prefab and arc height; SetupEventHandlers subscribes the spawn, despawn
 * and move handlers, and ResetEventHandlers removes them again using the stored player, so it must
 * follow SetupEventHandlers. Spawn places and shows the projectile, Move starts an arc that Update
 * follows, and Despawn plays the explosion, sound and camera shake before hiding it.
 */
using UnityEngine;

public class ReplayProjectile : MonoBehaviour {

	private AgentState agentState;

	private ReplayTrackPlayer player;
	
	Vector3 startMovePosition = Vector3.zero;
	Vector3 stopMovePosition = Vector3.zero;
	Vector3 controlPosition = Vector3.zero;
	float moveTimer = 0;
	float moveDuration = 0;
	float controlHeight = 0;
	bool moving = false;

	GameObject explosionFx;

	public void SetUp(AgentState agentState, GameObject explosionFx, TrailRenderer trail, float height) {
		this.agentState = agentState;
		this.explosionFx = explosionFx;
		
		controlHeight = height;
		
		if (trail != null) {
			trail.sortingLayerName = "Overlay";
		}
	}
	
	public void SetupEventHandlers(ReplayTrackPlayer player) {
		this.player = player;
		
		player.OnSpawn += new ReplayTrackPlayer.ReplaySpawnHandler(SpawnHandler);
		player.OnDespawn += new ReplayTrackPlayer.ReplayDespawnHandler(DespawnHandler);
		player.OnMove += new ReplayTrackPlayer.ReplayMoveHandler(MoveHandler); 
	}
	
	public void ResetEventHandlers() {
		// Removal with new delegates succeeds because delegate equality compares target and
		// method, not instance.
		player.OnSpawn -= new ReplayTrackPlayer.ReplaySpawnHandler(SpawnHandler);
		player.OnDespawn -= new ReplayTrackPlayer.ReplayDespawnHandler(DespawnHandler);
		player.OnMove -= new ReplayTrackPlayer.ReplayMoveHandler(MoveHandler);

		player = null;
	}

	void Update() {
		if (!moving)
			return;
			
		moveTimer += Time.deltaTime;

		// moveDuration is always above zero here, since MoveHandler returns before storing a
		// non-positive duration; Clamp01 then holds the projectile at the stop position once the
		// timer passes the duration.
		float tlerp = Mathf.Clamp01( moveTimer / moveDuration);
		transform.position = GeneralHelper.DoBezier( startMovePosition, controlPosition, stopMovePosition, tlerp );

		// Debug: Draw firing vector
		Vector3 vector = Vector3.up * 4;
		Debug.DrawRay(transform.position, vector, Color.yellow, 1, false);
	}

	void SpawnHandler(Vector3 position) {
		// Move projectile to position
		transform.position = position;
		
		// Enable the projectile
		agentState.AgentObject.SetActive(true);
	}

	void DespawnHandler(Vector3 position) {
		// Disable projectile
		
		Vector3 fxPosition = position;
		// The explosion appears two units above the impact point, sits under FXParent and is
		// destroyed after two seconds.
		fxPosition.y += 2;
		
		GameObject explosion = (GameObject)Instantiate(explosionFx, fxPosition, Quaternion.identity);
		explosion.transform.parent = PrefabLibrary.ActiveInstance.FXParent;
		Destroy(explosion.gameObject, 2);
		
		SoundHelper.play3DSound(string.Empty, position, "building_collapse", null, false, 1f);
		// SendMessage requires a receiver by default, so the main camera needs a component with
		// ShakeMedium, such as CameraShake.
		Camera.main.SendMessage("ShakeMedium");
		
		transform.position = position;
		transform.gameObject.SetActive(false);
	}

	void MoveHandler(Vector3 startPosition, Vector3 stopPosition, float duration){
		// If duration is 0 simply move the projectile to the stop position and stop moving

		// Debug: Draw firing vector
		Vector3 vector = Vector3.up * 4;

		if (duration <= 0) {
			transform.position = stopPosition;
			moving = false;
			
			Debug.DrawRay(stopPosition, vector, Color.cyan, 10, false);
			
			return;
		} else {
			
			// For any positive duration the given start is replaced by the opponent ship's
			// position; the projectile only snaps there when it isn't already moving.
			startPosition = GameState.OpponentState.ShipState.BuildingObject.transform.position;
			
			if(!moving) {
				transform.position = startPosition;
				Debug.DrawRay(startPosition, vector, Color.cyan, 10, false);
			}
		}
			
		this.startMovePosition = startPosition;
		this.stopMovePosition = stopPosition;
		// The arc's control point is the midpoint raised by controlHeight; start (0,0,0), stop
		// (10,0,0) and height 5 give (5,5,0).
		this.controlPosition = (this.startMovePosition + this.stopMovePosition) * 0.5f;
		this.controlPosition.y += controlHeight;

		this.moveDuration = duration;
		this.moveTimer = 0;
		moving = true;

		Debug.DrawLine(startMovePosition + vector, stopMovePosition + vector, Color.green, 10, false);
	}


}
