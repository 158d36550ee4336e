/*
 * Places a camera a given distance back along its own forward axis from a target point on the
 * ground plane, plus a fixed offset, and rebuilds that position every frame. The target moves in
 * three ways: by direct drag offsets (MoveBy), by a fling velocity that FixedUpdate slows with
 * friction (GlideToStop), or by a timed lerp toward a point and distance (Focus). A two-finger
 * pinch changes the distance. Update also clamps the target into a rectangle turned 45 degrees
 * about the vertical axis. Drag, fling and pinch are ignored while input is disabled, and Reset
 * restores the defaults and stops running lerps.
 */
using UnityEngine;
using System.Collections;

public class DistanceCamera : MonoBehaviour
{
	private float distance = 0.0f;
	private float distanceToLerp = 0.0f;

	public float Distance
	{
		get { return distance; }
	}

	public void SetOffset(Vector3 offset)
	{
		cameraOffset = offset;
	}

	public void EnableInput(bool value)
	{
		enableInput = value;
	}

	/// <summary>
	/// Panning may start only when input is enabled, no window is open, there is at most one touch,
	/// and any earlier pinch has been fully released. After a pinch, lifting one finger still
	/// leaves this false until every touch is gone.
	/// </summary>
	public bool CanMove()
	{
		if (!enableInput || WindowManager.numOpenWindows > 0)
		{
			return false;
		}
		
		return Input.touchCount <= 1 && releasedAfterZoom;
	}

	public void MoveBy(Vector3 offset)
	{
		if (!enableInput)
		{
			return;
		}
		
		// Clearing the glide stops a leftover fling from adding to a direct drag.
		glideVelocity = Vector3.zero;
		
		targetPosition += offset;
	}

	public void GlideToStop(Vector3 velocity)
	{
		if (!enableInput)
		{
			return;
		}

		// Caps the fling speed but keeps its direction; a velocity of (100, 0, 0) with
		// MaxGlideSpeed 64 becomes (64, 0, 0).
		if (velocity.sqrMagnitude > MaxGlideSpeed * MaxGlideSpeed)
		{
			velocity = velocity.normalized;
			velocity *= MaxGlideSpeed;
		}

		glideVelocity = velocity;
	}

	public IEnumerator FocusCoroutine(Vector3 position, float distance, float duration)
	{
		glideVelocity = Vector3.zero;
		StopAllCoroutines();

		// Starts from the current target and distance, so the focus begins without a jump.
		yield return StartCoroutine(LerpFocus(targetPosition, position, this.distance, distance, duration));
	}

	public void Focus(Vector3 position, float distance, float duration)
	{
		StartCoroutine(FocusCoroutine(position, distance, duration));
	}

	public void Reset()
	{
		// Stopping coroutines first keeps a running focus lerp from overwriting the restored
		// target and distance.
		StopAllCoroutines();

		distance = DefaultDistance;
		distanceToLerp = 0.0f;

		targetPosition = Vector3.zero;
		glideVelocity = Vector3.zero;

		transform.position = cameraOffset + targetPosition - (transform.forward * distance);

		enableInput = true;
	}

	[Range(0.01f, 1f)]
	public float GlideFriction = 0.1f;
	public float GlideStrength = 1f;
	public float MaxGlideSpeed = 64f;

	public float ZoomStrength = 4f;
	public float ZoomDuration = 0.25f;
	public float DefaultDistance = 16f;
	public float DistanceMin = 4f;
	public float DistanceMax = 32f;
	public float AtmoVolume = 0.1f;

	public Vector2 Limits = new Vector2(100, 100);
	
	private Vector3 targetPosition = new Vector3();
	private Vector3 glideVelocity = new Vector3();
	private Vector3 cameraOffset = new Vector3();
	private bool enableInput = true;
	private bool releasedAfterZoom = true;
	private Vector2 oldtouch1 = Vector2.zero;
	private Vector2 oldtouch2 = Vector2.zero;

	void Start()
	{
		// ZoomDuration is a divisor in LerpDistance, so a value of zero or less is replaced before
		// use.
		if (ZoomDuration <= 0.0f)
		{
			Debug.LogWarning("Invalid zoom duration of " + ZoomDuration + " seconds! (Setting to 0.25 seconds.)");
			ZoomDuration = 0.25f;
		}

		Reset();
	}

	void Update()
	{
		if (enableInput)
		{
			HandleInput();
		}
		
		if (Limits.x <= 0.0f)
		{
			Debug.LogWarning("Invalid distance camera limit width " + Limits.x + "! Setting to default value of 100.");
			Limits.x = 100.0f;
		}

		if (Limits.y <= 0.0f)
		{
			Debug.LogWarning("Invalid distance camera limit depth " + Limits.y + "! Setting to default value of 100.");
			Limits.y = 100.0f;
		}

		// Half of Limits on each turned axis; Limits of (100, 100) allow -50 to 50.
		float threeQuatX = Limits.x * 0.5f;
		float threeQuatY = Limits.y * 0.5f;
		float negativeThreeQuatX = -threeQuatX;
		float negativeThreeQuatY = -threeQuatY;
		// Projects the target onto axes turned 45 degrees. With a factor of 1/√2, a target at
		// (100, 0, 0) gives about (70.7, 70.7). Both values clamp to 50, which maps back to about
		// (70.7, 0, 0), with y forced to 0.
		float isoXPos = (targetPosition.x - targetPosition.z) * MathHelper.OneOverRootTwo;
		float isoYPos = (targetPosition.z + targetPosition.x) * MathHelper.OneOverRootTwo;

		isoXPos = Mathf.Clamp(isoXPos, negativeThreeQuatX, threeQuatX);
		isoYPos = Mathf.Clamp(isoYPos, negativeThreeQuatY, threeQuatY);
		
		// Inverse of the projection: scaling (isoX + isoY) and (isoY - isoX) by the same factor
		// recovers x and z.
		targetPosition.Set((isoXPos + isoYPos) * MathHelper.OneOverRootTwo, 0.0f, (isoYPos - isoXPos) * MathHelper.OneOverRootTwo);

		// The four corners of the clamp rectangle in world space, drawn as red debug lines each
		// frame.
		Vector3 topLeft = new Vector3((negativeThreeQuatX + negativeThreeQuatY) * MathHelper.OneOverRootTwo, 0.0f, (negativeThreeQuatY - negativeThreeQuatX) * MathHelper.OneOverRootTwo);
		Vector3 topRight = new Vector3((threeQuatX + negativeThreeQuatY) * MathHelper.OneOverRootTwo, 0.0f, (negativeThreeQuatY - threeQuatX) * MathHelper.OneOverRootTwo);
		Vector3 bottomLeft = new Vector3((negativeThreeQuatX + threeQuatY) * MathHelper.OneOverRootTwo, 0.0f, (threeQuatY - negativeThreeQuatX) * MathHelper.OneOverRootTwo);
		Vector3 bottomRight = new Vector3((threeQuatX + threeQuatY) * MathHelper.OneOverRootTwo, 0.0f, (threeQuatY - threeQuatX) * MathHelper.OneOverRootTwo);

		Debug.DrawLine(topLeft, topRight, Color.red);
		Debug.DrawLine(topLeft, bottomLeft, Color.red);
		Debug.DrawLine(bottomLeft, bottomRight, Color.red);
		Debug.DrawLine(topRight, bottomRight, Color.red);
		
		// Only the position is written, so the camera's rotation alone sets the viewing angle.
		transform.position = cameraOffset + targetPosition - (transform.forward * distance);
	}

	void FixedUpdate()
	{
		if (glideVelocity.sqrMagnitude > 0.0f)
		{
			float deltaTime = Time.fixedDeltaTime;
			float timeScale = Time.timeScale;
			// At zero time scale the glide freezes. Above 1, both the step and the friction are
			// divided by the scale; at timeScale 2 a step moves half as far and friction 0.1 acts
			// as 0.05.
			if (timeScale <= 0.0f)
			{
				timeScale = 0.0f;
				deltaTime = 0.0f;
			}
			else if (timeScale > 1.0f)
			{
				timeScale = 1.0f / timeScale;
				deltaTime *= timeScale;
			}
			
			targetPosition += glideVelocity * (GlideStrength * deltaTime);
			// With GlideFriction 0.1 at timeScale 1, a speed of 64 drops to 57.6 after one step.
			glideVelocity *= 1.0f - (GlideFriction * timeScale);

			// Multiplying alone never reaches zero, so the glide snaps to zero once speed is 0.1
			// or less.
			if (glideVelocity.sqrMagnitude <= 0.01f)
			{
				glideVelocity = Vector3.zero;
			}
		}
	}

	private void HandleInput()
	{
		HandleZoom();
	}

	private void HandleZoom()
	{
		if (WindowManager.numOpenWindows > 0)
		{
			return;
		}

		if (Input.touchCount == 2)
		{
			// On the first pinch frame, or when a finger newly touches down, the old positions are
			// set to the current ones. This makes the first delta zero instead of a jump from
			// stale values.
			if (releasedAfterZoom || Input.GetTouch (0).phase == TouchPhase.Began || Input.GetTouch (1).phase == TouchPhase.Began) {
				releasedAfterZoom = false;
				oldtouch1 = Input.GetTouch (0).position;
				oldtouch2 = Input.GetTouch (1).position;
				// Dividing by screen size makes the pinch a fraction of the screen, the same on
				// any resolution.
				oldtouch1.x /= Screen.width;
				oldtouch1.y /= Screen.height;
				oldtouch2.x /= Screen.width;
				oldtouch2.y /= Screen.height;
			}
			glideVelocity = Vector3.zero;
			Vector2 temptouch1 = Input.GetTouch (0).position;
			Vector2 temptouch2 = Input.GetTouch (1).position;
			temptouch1.x /= Screen.width;
			temptouch1.y /= Screen.height;
			temptouch2.x /= Screen.width;
			temptouch2.y /= Screen.height;
			Vector2 delta0 = temptouch1 - temptouch2;
			Vector2 delta1 = oldtouch1 - oldtouch2;
			oldtouch1 = temptouch1;
			oldtouch2 = temptouch2;
			// Positive when the fingers spread. Spreading by 0.01 of the screen cuts distance by
			// about 5, moving the camera closer, within DistanceMin to DistanceMax.
			float deltamag = delta0.magnitude - delta1.magnitude;
			Debug.Log ("pinch delta = " +deltamag);
			distance = distance - deltamag*500.2f;
			if (distance < DistanceMin) {
				distance = DistanceMin;
			}
			if (distance > DistanceMax) {
				distance = DistanceMax;
			}
		}
		// Only when every finger is lifted does releasedAfterZoom become true again, which
		// re-enables CanMove.
		if (Input.touchCount == 0)
		{
			if(!releasedAfterZoom)
			{
				releasedAfterZoom = true;
			}
		}
	}

	private IEnumerator LerpDistance(float startDistance, float stopDistance)
	{
		startDistance = Mathf.Clamp(startDistance, DistanceMin, DistanceMax);
		stopDistance = Mathf.Clamp(stopDistance, DistanceMin, DistanceMax);

		// The blend rises from 0 toward 1 in unscaled time, so it keeps running while the game is
		// paused. The loop ends before the blend reaches 1, so the last lines snap to the exact
		// stop value.
		float blendFactor = 1.0f / ZoomDuration;
		float blendTime = 0.0f;
		while (blendTime < ZoomDuration)
		{
			float lerpedDistance = Mathf.Lerp(startDistance, stopDistance, blendTime * blendFactor);
			distanceToLerp -= lerpedDistance - distance;
			distance = lerpedDistance;
			
			yield return null;
			
			blendTime += Time.unscaledDeltaTime;
		}

		distanceToLerp = 0.0f;
		distance = stopDistance;
	}

	private IEnumerator LerpFocus(Vector3 startPosition, Vector3 stopPosition, float startDistance, float stopDistance, float duration)
	{
		startDistance = Mathf.Clamp(startDistance, DistanceMin, DistanceMax);
		stopDistance = Mathf.Clamp(stopDistance, DistanceMin, DistanceMax);

		distanceToLerp = stopDistance - startDistance;
		float blendFactor = 1.0f / duration;
		float blendTime = 0.0f;
		// A duration of zero or less skips the loop and sets the final target and distance at
		// once.
		while (blendTime < duration)
		{
			float blend = blendTime * blendFactor;

			targetPosition = Vector3.Lerp(startPosition, stopPosition, blend);
			
			float lerpedDistance = Mathf.Lerp(startDistance, stopDistance, blend);
			distanceToLerp -= lerpedDistance - distance;
			distance = lerpedDistance;

			yield return null;

			blendTime += Time.unscaledDeltaTime;
		}

		targetPosition = stopPosition;
		distanceToLerp = 0.0f;
		distance = stopDistance;
	}
}
