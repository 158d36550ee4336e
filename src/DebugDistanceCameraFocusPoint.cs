/*
 * Plays a chain of camera stops: activating a point locks DistanceCamera input, focuses it there,
 * waits Stay seconds, then hides the point and activates next.
 */
using UnityEngine;
using System.Collections;

public class DebugDistanceCameraFocusPoint : MonoBehaviour
{
	public DebugDistanceCameraFocusPoint next;

	public float Distance = 128;

	public float Duration = 2;

	public float Stay = 2;

	private void Awake()
	{
		gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		StartCoroutine(Focus());
	}

	private IEnumerator Focus()
	{
		var distanceCamera = Camera.main.GetComponent<DistanceCamera>();
		var position = transform.position;
		// Height is dropped, so the camera focuses on the point's ground position.
		position.y = 0;

		distanceCamera.EnableInput(false);
		yield return StartCoroutine(distanceCamera.FocusCoroutine(position, Distance, Duration));
		if (Stay > 0) yield return new WaitForSeconds(Stay);
		distanceCamera.EnableInput(true);
		gameObject.SetActive(false);

		if (next != null)
		{
			next.gameObject.SetActive(true);
		}
	}
}
