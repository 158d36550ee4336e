using UnityEngine;

/// <summary>
/// Keeps an overlay (timer, hint, label, pointer) on a 3D object in the world: each frame it moves
/// to the target's position and scales with the distance to the main camera, so its size on
/// screen stays the same while the camera zooms. The camera only moves, never turns, so the
/// prefab's own orientation keeps facing it.
/// </summary>
public class Follow3dObject : MonoBehaviour
{
	/// <summary>
	/// The object followed; null leaves the overlay where it is, so a caller can place it by hand.
	/// </summary>
	public GameObject Target;

	/// <summary>
	/// Scale per unit of camera distance, times the overlay's own scale; at a distance of 16 a
	/// factor of 0.05 gives 0.8 times its own scale. Zero or less leaves the scale alone.
	/// </summary>
	public float scaleFactor = 0.05f;

	/// <summary>
	/// Below this camera distance the overlay stops shrinking; 0 lets it shrink all the way.
	/// </summary>
	public float stopScaleAtMinDist = 0.0f;

	/// <summary>
	/// The overlay's own scale, put back when a caller clears Target to place it by hand.
	/// </summary>
	private Vector3 baseScale = Vector3.one;
	private bool scaled = false;

	private void Awake()
	{
		baseScale = transform.localScale;
	}

	/// <summary>
	/// LateUpdate runs after the target and the camera have moved this frame, so the overlay never
	/// lags a frame behind.
	/// </summary>
	private void LateUpdate()
	{
		if (Target == null)
		{
			// A target destroyed meanwhile (Unity null, the reference still set) leaves the overlay
			// where it was; one cleared on purpose gets its own scale back.
			if (scaled && ReferenceEquals(Target, null))
			{
				transform.localScale = baseScale;
				scaled = false;
			}
			return;
		}

		Vector3 targetPosition = Target.transform.position;
		transform.position = targetPosition;

		Camera mainCamera = Camera.main;
		if (mainCamera == null)
		{
			return;
		}

		if (scaleFactor <= 0.0f)
		{
			return;
		}

		float distance = Vector3.Distance(mainCamera.transform.position, targetPosition);
		if (distance < stopScaleAtMinDist)
		{
			distance = stopScaleAtMinDist;
		}

		transform.localScale = baseScale * (scaleFactor * distance);
		scaled = true;
	}
}
