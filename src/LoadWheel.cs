/*
 * Spins the wheel object around its forward axis at circleSpeed degrees per second.
 */
using UnityEngine;

public class LoadWheel : MonoBehaviour {
	public GameObject wheel;
	public float circleSpeed = -1;

	void OnDisable () {
	}

	void Update () {
		wheel.transform.Rotate (Vector3.forward, circleSpeed * Time.deltaTime);
	}
}
