using UnityEngine;

/// <summary>
/// Moves a decorative copy of a flying agent: either it drops to the ground (a shot-down corpse or
/// debris) or it flies off and removes itself. Whoever adds it chooses with Fall or FlyAway.
/// </summary>
public class DecoParrot : MonoBehaviour
{
	private const float Gravity = 9.81f;
	private const float GroundHeight = 0.0f;

	private const float FlyAwayClimbSpeed = 3.0f;
	private const float FlyAwaySpeed = 6.0f;
	private const float FlyAwayAcceleration = 4.0f;
	private const float FlyAwayDuration = 3.0f;

	private enum State
	{
		None,
		Fall,
		FlyAway
	}

	private State currentState = State.None;

	private float gravityScale = 1.0f;
	private float verticalSpeed = 0.0f;

	private Vector3 flyDirection = Vector3.forward;
	private float flySpeed = 0.0f;

	/// <summary>
	/// Drops the object under gravity times value until it lies on the ground; 2 falls twice as
	/// fast as 1. It is not destroyed here, the caller times that.
	/// </summary>
	public void Fall(float value)
	{
		gravityScale = value;
		verticalSpeed = 0.0f;
		currentState = State.Fall;
	}

	/// <summary>
	/// Climbs away from the island centre, picking up speed, and is destroyed after
	/// FlyAwayDuration seconds. No random numbers are drawn, so a seeded battle is not disturbed.
	/// </summary>
	public void FlyAway()
	{
		Vector3 direction = transform.position;
		direction.y = 0.0f;
		// Right above the centre there is no way out, so it leaves along +z.
		if (direction.sqrMagnitude <= 0.0f)
		{
			direction = Vector3.forward;
		}
		flyDirection = direction.normalized;
		flySpeed = FlyAwaySpeed;
		currentState = State.FlyAway;

		Destroy(gameObject, FlyAwayDuration);
	}

	private void Update()
	{
		switch (currentState)
		{
		case State.Fall:
			ProcessFall();
			break;

		case State.FlyAway:
			ProcessFlyAway();
			break;
		}
	}

	private void ProcessFall()
	{
		verticalSpeed += Gravity * gravityScale * Time.deltaTime;

		Vector3 position = transform.position;
		position.y -= verticalSpeed * Time.deltaTime;
		// Landing stops the fall; the object then rests on the ground.
		if (position.y <= GroundHeight)
		{
			position.y = GroundHeight;
			currentState = State.None;
		}
		transform.position = position;
	}

	private void ProcessFlyAway()
	{
		flySpeed += FlyAwayAcceleration * Time.deltaTime;

		Vector3 position = transform.position;
		position += flyDirection * (flySpeed * Time.deltaTime);
		position.y += FlyAwayClimbSpeed * Time.deltaTime;
		transform.position = position;
	}
}
