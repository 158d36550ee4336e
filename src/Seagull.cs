/*
 * Circles a seagull by rotating it around -Z at circleSpeed degrees per second.
 */
using UnityEngine;

public class Seagull : MonoBehaviour {
	private Vector3 rotator;
	public float circleSpeed = 1f;

	void Awake()
	{
	}

	void OnEnable()
	{ 
	}

	void Update () 
	{
		gameObject.transform.Rotate(Vector3.back, circleSpeed * Time.deltaTime);
	}
}
