using UnityEngine;

/// <summary>
/// Moves its object on the ground in a straight line toward TargetPosition at maxSpeed and calls
/// OnTargetReached once on arrival. Subclasses set the target, then call UpdatePath to start.
/// </summary>
public class CustomNavAgent : MonoBehaviour
{
	/// <summary>
	/// Ground speed in units per second.
	/// </summary>
	public float maxSpeed = 1.5f;

	/// <summary>
	/// Closer than this on the ground counts as arrived.
	/// </summary>
	private const float EndReachedDistance = 0.05f;

	private Vector3 targetPosition;
	private Vector3 velocity = Vector3.zero;

	/// <summary>
	/// True while no path is being followed; UpdatePath clears it and arrival sets it again.
	/// </summary>
	private bool targetReached = true;

	/// <summary>
	/// Only x and z are used; the agent keeps its own height.
	/// </summary>
	public Vector3 TargetPosition
	{
		get { return targetPosition; }
		set { targetPosition = value; }
	}

	/// <summary>
	/// Ground velocity of the last Update; zero while standing.
	/// </summary>
	public Vector3 Velocity
	{
		get { return velocity; }
	}

	/// <summary>
	/// Starts following the path to the target set before Start.
	/// </summary>
	protected virtual void Start()
	{
		UpdatePath();
	}

	/// <summary>
	/// Steps toward the target; a step that would pass it lands on it exactly, so the arrival
	/// position does not depend on the frame time.
	/// </summary>
	protected virtual void Update()
	{
		if (targetReached)
		{
			velocity = Vector3.zero;
			return;
		}

		Vector3 position = transform.position;
		Vector3 toTarget = targetPosition - position;
		toTarget.y = 0.0f;

		float distance = toTarget.magnitude;
		float step = maxSpeed * Time.deltaTime;
		if (distance <= EndReachedDistance || distance <= step)
		{
			position.x = targetPosition.x;
			position.z = targetPosition.z;
			transform.position = position;

			velocity = Vector3.zero;
			targetReached = true;
			OnTargetReached();
			return;
		}

		velocity = toTarget * (maxSpeed / distance);
		transform.position = position + velocity * Time.deltaTime;
	}

	/// <summary>
	/// (Re)starts the way to the current TargetPosition; the way is a straight line, so nothing is
	/// searched.
	/// </summary>
	public void UpdatePath()
	{
		targetReached = false;
	}

	/// <summary>
	/// Stands still where the agent is, without calling OnTargetReached.
	/// </summary>
	protected void StopPath()
	{
		targetReached = true;
		velocity = Vector3.zero;
	}

	/// <summary>
	/// Called once when the agent arrives at TargetPosition.
	/// </summary>
	protected virtual void OnTargetReached()
	{
	}
}
