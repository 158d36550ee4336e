using UnityEngine;

/// <summary>
/// Idle-builder hint: shown while at least one of the player's builders has no task. UserState
/// calls updateStatus whenever a builder is taken or freed.
/// </summary>
public class BuilderIdle : MonoBehaviour {

	public GameObject idleIndicator;

	private static BuilderIdle activeInstance;

	private void Awake()
	{
		activeInstance = this;
	}

	private void OnEnable()
	{
		updateLocalStatus();
	}

	/// <summary>
	/// Also refreshes the builder icon, whose free count changes with the same events. Safe to
	/// call when no hint exists.
	/// </summary>
	public static void updateStatus()
	{
		if(activeInstance != null)
			activeInstance.updateLocalStatus();

		BuilderIcon.updateStatus();
	}

	private void updateLocalStatus()
	{
		UserState playerState = GameState.PlayerState;
		// Capacity is -1 without a builder building, which never counts as idle.
		bool idle = playerState.BuilderCapacity > playerState.BusyBuilderCount;
		idleIndicator.SetActive(idle);
	}
}
