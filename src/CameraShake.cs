/*
 * Shakes the camera by handing a random offset to the required DistanceCamera every LateUpdate
 * while a shake is active. Each Shake method loads one magnitude/duration preset and resets the
 * timer, so a new call replaces any shake already running.
 */
using System;
using UnityEngine;

[RequireComponent(typeof (DistanceCamera))]
public class CameraShake : MonoBehaviour {
	
	public float SmallMagnitude = 0.3f;
	public float SmallDuration = 0.4f;
	
	public float MediumMagnitude = 0.4f;
	public float MediumDuration = 0.5f;
	
	public float BigMagnitude = 0.7f;
	public float BigDuration = 0.7f;
	
	private float magnitude = 0.1f;
	private float duration = 2;
	
	private float timer = 0;
	private bool shake = false;
	
	private DistanceCamera distanceCamera;
	
	// Use this for initialization
	void Start () {
	distanceCamera = GetComponent<DistanceCamera>();
	}
	
	public void ShakeSmall() {
		magnitude = SmallMagnitude;
		duration = SmallDuration;
		shake = true;
		timer = 0;
	}
	
	public void ShakeMedium() {
		magnitude = MediumMagnitude;
		duration = MediumDuration;
		shake = true;
		timer = 0;
	}

	public void ShakeBig() {
		magnitude = BigMagnitude;
		duration = BigDuration;
		shake = true;
		timer = 0;
	}

	
	void LateUpdate () {
		
		if (!shake)
			return;
		
		// Determine a random direction
		Vector3 direction = new Vector3(UnityEngine.Random.Range(-magnitude, magnitude),UnityEngine.Random.Range(-magnitude, magnitude),UnityEngine.Random.Range(-magnitude, magnitude));
		
		timer += Time.deltaTime;
		
		// Clamping the timer to duration makes the final frame's scale exactly zero, so the last
		// offset sent is zero and the camera comes to rest centred.
		if (timer >= duration) {
			timer = duration;
			
			shake = false;
		}

		// Scale magnitude based on remaining time
		float scale = this.magnitude*(duration - timer);
		
		// Each component starts in [-magnitude, magnitude] and is scaled by magnitude*(duration -
		// timer); for the medium preset (0.4, 0.5) at timer 0.1 the scale is 0.4*0.4 = 0.16, so no
		// component exceeds 0.064.
		direction *= scale;
		
		// Add this to the cameraoffset
		distanceCamera.SetOffset(direction);

		
	}
	

}
