/*
 * Runs countdowns for building construction or upgrade, agent hiring and agent upgrades, driven by
 * one static realtime tick. Each Start method creates a timer, seeds its remaining time from the
 * state's WaitSeconds, files it in the lookup for its kind, shows it and registers it.
 * TickCallback subtracts elapsed seconds from every registered timer, hands finished ones to
 * BuildModeUI and then stops them. StopTimer writes the remaining time back to WaitSeconds, so a
 * later Start resumes where it left off. CancelTimer and FinishTimer write zero instead, and an
 * on-screen ContextTimer is destroyed and rebuilt whenever visibility changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingActivityTimer
{
	/// <summary>
	/// Passed to MasterTimer in Initialize as the tick period, so TickCallback usually receives
	/// about one second per call.
	/// </summary>
	private const int intervalSeconds = 1;

	/// <summary>
	/// Holds int.MinValue once TickCallback has counted it to zero or below; IsCounting tests for
	/// exactly that value.
	/// </summary>
	private int remainingSeconds;

	/// <summary>
	/// Full duration used for display only; the Start methods raise it to the remaining time when
	/// the given total is smaller.
	/// </summary>
	private int totalSeconds;

	/// <summary>
	/// One of these three is set per timer, and it fixes the timer's kind; every branch below
	/// checks building, then agent, then upgrade in that order.
	/// </summary>
	private BuildingState buildingState;

	private AgentState agentState;

	private AgentUpgrade agentUpgrade;

	/// <summary>
	/// The on-screen timer widget, or null while hidden; whoever nulls it also destroys its
	/// GameObject.
	/// </summary>
	private ContextTimer context;

	#region Static Members
	/// <summary>
	/// Register and Deregister add to and remove from allTimers and activeTimers together, so both
	/// hold the same timers.
	/// </summary>
	private static List<BuildingActivityTimer> allTimers = new List<BuildingActivityTimer>();
	private static List<BuildingActivityTimer> activeTimers = new List<BuildingActivityTimer>();
	/// <summary>
	/// Scratch list filled during TickCallback and emptied at its end, because StopTimer cannot
	/// remove from allTimers while that list is being enumerated.
	/// </summary>
	private static List<BuildingActivityTimer> inactiveTimers = new List<BuildingActivityTimer>();

	/// <summary>
	/// Keyed by building, so each building has at most one construction timer and one training
	/// timer; only one agent upgrade timer exists at a time.
	/// </summary>
	private static Dictionary<BuildingState, BuildingActivityTimer> buildingConstructionTimers = new Dictionary<BuildingState, BuildingActivityTimer>();
	private static Dictionary<BuildingState, BuildingActivityTimer> agentTrainingTimers = new Dictionary<BuildingState, BuildingActivityTimer>();
	private static BuildingActivityTimer agentUpgradeTimer = null;
	#endregion

	#region Instance Properties
	public static int ActiveTimerCount
	{
		get
		{
			return activeTimers.Count;
		}
	}

	public bool IsCounting
	{
		get
		{
			// int.MinValue is set only by TickCallback on expiry; the -1 written by FinishTimer
			// still counts as counting.
			return remainingSeconds != int.MinValue;
		}
	}

	public int RemainingSeconds
	{
		get
		{
			return remainingSeconds;
		}
	}

	public BuildingState Building
	{
		get
		{
			return buildingState;
		}
	}

	public AgentState Agent
	{
		get
		{
			return agentState;
		}
	}

	public AgentUpgrade Upgrade
	{
		get
		{
			return agentUpgrade;
		}
	}
	#endregion

	#region Static Methods
	public static BuildingActivityTimer StartBuildingConstructionTimer(BuildingState buildingState, int totalSeconds)
	{
		BuildingActivityTimer timer;

		if (!buildingConstructionTimers.ContainsKey(buildingState))
		{
			timer = new BuildingActivityTimer();
		}
		else
		{
			// A duplicate reuses the existing timer object and pauses the editor through
			// Debug.Break; Register then skips it because it is already listed.
			Debug.LogWarning("There is already a building construction timer for " + buildingState.Template.Name + " (" + buildingState.InstanceID + ")! Fixing.");
			Debug.Break();
			timer = buildingConstructionTimers[buildingState];
			buildingConstructionTimers.Remove (buildingState);
		}

		timer.buildingState = buildingState;
		// Remaining time comes from the state rather than the argument, so a timer halted by
		// StopTimer picks up its saved seconds.
		timer.remainingSeconds = timer.buildingState.WaitSeconds;
		timer.totalSeconds = totalSeconds;

		// Example: 120 seconds remaining against a total of 90 raises the total to 120, so
		// remaining never exceeds total.
		if (timer.remainingSeconds > totalSeconds)
		{
			Debug.LogWarning("Implausible timing: " + timer.remainingSeconds + " / " + totalSeconds + " seconds! Adjusting to remaining time.");
			timer.totalSeconds = timer.remainingSeconds;
		}

		buildingConstructionTimers.Add(buildingState, timer);
		timer.Show();
		Register(timer);

		return timer;
	}

	public static BuildingActivityTimer StartAgentTrainingTimer(AgentState agentState, int totalSeconds)
	{
		BuildingState buildingState = GameState.PlayerState.GetBuildingState(agentState.BuildingInstanceID);

		// Example: a total of 0 with WaitSeconds 45 becomes 45; if WaitSeconds is also 0 or less,
		// both are set to 1.
		if (totalSeconds <= 0)
		{
			Debug.LogWarning("The agent hiring timer for " + buildingState.Template.Name + " (" + buildingState.InstanceID + ") is implausible! Fixing.");

			if (agentState.WaitSeconds <= 0)
			{
				totalSeconds = 1;
				agentState.WaitSeconds = totalSeconds;
			}
			else
			{
				totalSeconds = agentState.WaitSeconds;
			}
		}

		if (buildingState == null)
		{
			Debug.LogError("The illegal building ID " + agentState.BuildingInstanceID + " has been encountered while trying to start the hire timer for agent " + BuildingFactory.GetDescriptiveAgentName(agentState) + "!");
			return null;
		}

		BuildingActivityTimer timer;

		if (!agentTrainingTimers.ContainsKey(buildingState))
		{
			timer = new BuildingActivityTimer();
		}
		else
		{
			Debug.LogWarning("There is already an agent hiring timer for " + buildingState.Template.Name + " (" + buildingState.InstanceID + ")! Fixing.");
			Debug.Break();
			timer = agentTrainingTimers[buildingState];
			agentTrainingTimers.Remove (buildingState);
		}

		timer.agentState = agentState;
		timer.remainingSeconds = timer.agentState.WaitSeconds;
		timer.totalSeconds = totalSeconds;

		if (timer.remainingSeconds > totalSeconds)
		{
			Debug.LogWarning("Implausible timing: " + timer.remainingSeconds + " / " + totalSeconds + " seconds! Adjusting to remaining time.");
			timer.totalSeconds = timer.remainingSeconds;
		}

		agentTrainingTimers.Add(buildingState, timer);
		timer.Show();
		Register(timer);

		return timer;
	}

	public static BuildingActivityTimer StartAgentUpgradeTimer(AgentUpgrade upgrade, int totalSeconds)
	{
		// Only one agent upgrade may run, so a second request is refused and returns null.
		if (agentUpgradeTimer != null)
		{
			Debug.LogError("The agent upgrade for " + agentUpgradeTimer.agentUpgrade.Template.Name + " is currently in progress, so the " + upgrade.Template.Name + " upgrade timer cannot be started!");
			return null;
		}

		BuildingActivityTimer timer;

		if (agentUpgradeTimer == null)
		{
			timer = new BuildingActivityTimer();
		}
		else
		{
			Debug.LogWarning("There is already an agent upgrade timer running for " + agentUpgradeTimer.agentUpgrade.Template.Name + "! Fixing.");
			Debug.Break();
			return null;
		}

		timer.agentUpgrade = upgrade;
		timer.remainingSeconds = upgrade.WaitSeconds;
		timer.totalSeconds = totalSeconds;

		if (timer.remainingSeconds > totalSeconds)
		{
			Debug.LogWarning("Implausible timing: " + timer.remainingSeconds + " / " + totalSeconds + " seconds! Adjusting to remaining time.");
			timer.totalSeconds = timer.remainingSeconds;
		}

		agentUpgradeTimer = timer;
		timer.Show();
		Register(timer);

		return timer;
	}

	public static BuildingActivityTimer GetBuildingConstructionTimer(BuildingState buildingState)
	{
		if (buildingState == null)
		{
			Debug.LogWarning("Cannot get a timer for an invalid building state! Returning null.");
			return null;
		}

		if (!buildingConstructionTimers.ContainsKey(buildingState))
		{
			return null;
		}

		return buildingConstructionTimers[buildingState];
	}

	public static BuildingActivityTimer GetAgentTrainingTimer(BuildingState buildingState)
	{
		if (buildingState == null)
		{
			Debug.LogWarning("Cannot get a timer for an invalid building state! Returning null.");
			return null;
		}

		if (!agentTrainingTimers.ContainsKey(buildingState))
		{
			return null;
		}

		return agentTrainingTimers[buildingState];
	}

	public static BuildingActivityTimer GetAgentUpgradeTimer()
	{
		return agentUpgradeTimer;
	}

	public static List<BuildingActivityTimer> GetAllTimers(BuildingState buildingState)
	{
		if (buildingState == null)
		{
			Debug.LogWarning("Cannot get timers for invalid building state! Returning null.");
			return null;
		}

		List<BuildingActivityTimer> timers = new List<BuildingActivityTimer>();

		if (buildingConstructionTimers.ContainsKey(buildingState))
		{
			timers.Add(buildingConstructionTimers[buildingState]);
		}

		if (agentTrainingTimers.ContainsKey(buildingState))
		{
			timers.Add(agentTrainingTimers[buildingState]);
		}

		// The upgrade timer belongs to no single building; it is listed only for the camp, which
		// is also where Show anchors it.
		if (buildingState == GameState.PlayerState.CampState && agentUpgradeTimer != null)
		{
			timers.Add(agentUpgradeTimer);
		}

		return timers;
	}

	public static void StopTimer(BuildingActivityTimer timer)
	{
		// Expired timers hold int.MinValue, so this clamp makes the value saved below 0 and not a
		// huge negative number.
		if (timer.remainingSeconds < 0)
		{
			// This can happen when forcibly stopping a timer that has gone past its last interval...
			timer.remainingSeconds = 0;
		}

		if (timer.buildingState != null)
		{
			buildingConstructionTimers.Remove(timer.buildingState);
			// Saving the remaining seconds lets StartBuildingConstructionTimer resume from them.
			timer.buildingState.WaitSeconds = timer.remainingSeconds;
		}
		else if (timer.agentState != null)
		{
			// Training timers are keyed by the agent's building, so it has to be looked up by ID;
			// if it is missing, the dictionary entry is left alone.
			BuildingState buildingState = GameState.PlayerState.GetBuildingState(timer.agentState.BuildingInstanceID);
			if (buildingState != null) agentTrainingTimers.Remove(buildingState);
			timer.agentState.WaitSeconds = timer.remainingSeconds;
		}
		else if (timer.agentUpgrade != null)
		{
			if (agentUpgradeTimer == timer)
			{
				agentUpgradeTimer = null;
			}
			else if (agentUpgradeTimer != null)
			{
				Debug.LogWarning("Stopping agent upgrade timer for " + timer.agentUpgrade.Template.Name + " while the agent upgrade for " + agentUpgradeTimer.agentUpgrade.Template.Name + " is active.");
				Debug.Break();
			}
			timer.agentUpgrade.WaitSeconds = timer.remainingSeconds;
		}

		Deregister(timer);

		if (timer.context != null)
		{
			UnityEngine.Object.Destroy(timer.context.gameObject);
			timer.context = null;
		}
	}

	/// <summary>
	/// Unlike StopTimer, this discards progress by zeroing WaitSeconds before it deregisters the
	/// timer and removes its widget.
	/// </summary>
	public static void CancelTimer(BuildingActivityTimer timer)
	{
		if (timer.buildingState != null)
		{
			buildingConstructionTimers.Remove(timer.buildingState);
			timer.buildingState.WaitSeconds = 0;
		}
		else if (timer.agentState != null)
		{
			BuildingState buildingState = GameState.PlayerState.GetBuildingState(timer.agentState.BuildingInstanceID);

			if (buildingState == null)
			{
				Debug.LogError("The illegal building ID " + timer.agentState.BuildingInstanceID + " has been encountered while trying to cancel the hire timer for agent " + BuildingFactory.GetDescriptiveAgentName(timer.agentState) + "!");
				return;
			}

			agentTrainingTimers.Remove(buildingState);
			timer.agentState.WaitSeconds = 0;
		}
		else if (timer.agentUpgrade != null)
		{
			if (agentUpgradeTimer == timer)
			{
				agentUpgradeTimer = null;
			}
			else
			{
				Debug.LogWarning("Cancelling agent upgrade timer for " + timer.agentUpgrade.Template.Name + " while the agent upgrade for " + agentUpgradeTimer.agentUpgrade.Template.Name + " is active.");
				Debug.Break();
			}

			timer.agentUpgrade.WaitSeconds = 0;
		}
		
		Deregister(timer);

		if (timer.context != null)
		{
			UnityEngine.Object.Destroy(timer.context.gameObject);
			timer.context = null;
		}
	}

	/// <summary>
	/// Clears the lookup entry and zeroes WaitSeconds but leaves the timer in allTimers; with
	/// remainingSeconds at -1, the next TickCallback drives it through the completion branch and
	/// StopTimer.
	/// </summary>
	public static void FinishTimer(BuildingActivityTimer timer)
	{
		timer.remainingSeconds = -1;

		if (timer.buildingState != null)
		{
			buildingConstructionTimers.Remove(timer.buildingState);
			timer.buildingState.WaitSeconds = 0;
		}
		else if (timer.agentState != null)
		{
			BuildingState buildingState = GameState.PlayerState.GetBuildingState(timer.agentState.BuildingInstanceID);

			if (buildingState == null)
			{
				Debug.LogError("The illegal building ID " + timer.agentState.BuildingInstanceID + " has been encountered while trying to finish the hire timer for agent " + BuildingFactory.GetDescriptiveAgentName(timer.agentState) + " at building ID " + timer.agentState.BuildingInstanceID + "!");
				return;
			}

			agentTrainingTimers.Remove(buildingState);
			timer.agentState.WaitSeconds = 0;
		}
		else if (timer.agentUpgrade != null)
		{
			if (agentUpgradeTimer == timer)
			{
				agentUpgradeTimer = null;
			}
			else
			{
				Debug.LogWarning("Finishing agent upgrade timer for " + timer.agentUpgrade.Template.Name + " while the agent upgrade for " + agentUpgradeTimer.agentUpgrade.Template.Name + " is active.");
				Debug.Break();
			}

			timer.agentUpgrade.WaitSeconds = 0;
		}
	}

	/// <summary>
	/// Rebuilds only the widgets that are visible, so a change in the building's state shows up
	/// without drawing hidden timers.
	/// </summary>
	public static void UpdateAnyTimers(BuildingState buildingState)
	{
		List<BuildingActivityTimer> timers = GetAllTimers(buildingState);

		foreach (BuildingActivityTimer timer in timers)
		{
			// If the building is not visible, don't try to update or show anything, either.

			if (timer.context == null) continue;

			UnityEngine.Object.Destroy(timer.context.gameObject);
			timer.context = null;
			timer.Show();
		}
	}

	/// <summary>
	/// Show itself skips timers whose anchor is missing, which have run out, or which are outside
	/// build mode.
	/// </summary>
	public static void ShowAll()
	{
		foreach (BuildingActivityTimer timer in allTimers)
		{
			timer.Show();
		}
	}

	public static void HideAll()
	{
		foreach (BuildingActivityTimer timer in allTimers)
		{
			if (timer.context != null)
			{
				UnityEngine.Object.Destroy(timer.context.gameObject);
				timer.context = null;
			}
		}
	}

	/// <summary>
	/// The widget type is chosen by kind: a building gives upgrade or raise depending on its
	/// status, and an agent or upgrade gives hire or agent upgrade.
	/// </summary>
	private void Show()
	{
		// Make sure it isn't already visible.

		if (context != null)
		{
			UnityEngine.Object.Destroy(context.gameObject);
			context = null;
		}

		int type;
		GameObject anchor;

		if (buildingState != null)
		{
			if (buildingState.Status == BuildingStatus.UPGRADING)
			{
				type = ContextTimer.BUILDINGUPGRADE;
			}
			else
			{
				type = ContextTimer.BUILDINGRAISE;
			}

			anchor = buildingState.BuildingObject;
		}
		else if (agentState != null)
		{
			type = ContextTimer.AGENTHIRE;
			// Hire timers are drawn over the building the agent belongs to.
			anchor = GameState.PlayerState.GetBuildingState(agentState.BuildingInstanceID).BuildingObject;
		}
		else if (agentUpgrade != null)
		{
			type = ContextTimer.AGENTUPGRADE;
			anchor = GameState.PlayerState.CampState.BuildingObject;
		}
		else
		{
			Debug.LogWarning("Invalid building activity timer encountered! Won't show.");
			return;
		}

		// Don't show if the building is not visible.

		if (anchor == null || remainingSeconds <= 0 || GameState.ActiveMode != GameState.BUILDMODE)
		{
			return;
		}

		// Show the timer when activated.

		context = ((GameObject)UnityEngine.Object.Instantiate(PrefabLibrary.ActiveInstance.ContextTimer)).GetComponent<ContextTimer>();

		// Parenting the context screen to the BuildingsParent is important so it doesn't appear above the disabled grid...
		context.transform.parent = PrefabLibrary.ActiveInstance.BuildingsParent;
		// SetUpContext attaches the widget to the building object, and the UpdateTimer call that
		// follows fills in its first value.
		context.SetUpContext(anchor, type);

		// And then it has to be updated right away for it to have any value.

		context.UpdateTimer(remainingSeconds, totalSeconds);
	}

	/// <summary>
	/// ClearAll runs first, so any timers left from earlier are stopped and their state saved
	/// before the tick is hooked up.
	/// </summary>
	public static void Initialize()
	{
		ClearAll();

		MasterTimer.RegisterCallback(TickCallback, intervalSeconds, MasterTimer.Mode.Realtime);
	}

	public static void ClearAll()
	{
		// Iterates over a copy because StopTimer deregisters, and so removes from, allTimers.
		foreach (BuildingActivityTimer timer in new List<BuildingActivityTimer>(allTimers))
		{
			StopTimer(timer);
		}

		allTimers.Clear();
		activeTimers.Clear();
		inactiveTimers.Clear();

		buildingConstructionTimers.Clear();
		agentTrainingTimers.Clear();
		agentUpgradeTimer = null;
	}

	/// <summary>
	/// Only timers with a building count, so hire and upgrade timers are ignored. The strict
	/// comparison keeps the first of equal values: remaining times 30, 10 and 10 return the first
	/// 10.
	/// </summary>
	public static BuildingActivityTimer GetShortestActiveConstructionTimer()
	{
		BuildingActivityTimer shortestTimer = null;
		int shortestTimerSeconds = int.MaxValue;

		foreach (BuildingActivityTimer activeTimer in activeTimers)
		{
			if (activeTimer == null || activeTimer.Building == null || !activeTimer.IsCounting || activeTimer.RemainingSeconds >= shortestTimerSeconds)
			{
				continue;
			}

			shortestTimer = activeTimer;
			shortestTimerSeconds = activeTimer.RemainingSeconds;
		}

		return shortestTimer;
	}

	/// <summary>
	/// Expired timers are collected into inactiveTimers and stopped after the loop, because
	/// stopping them inside it would change allTimers during enumeration.
	/// </summary>
	public static void TickCallback(int secondsSinceLastTick)
	{
		foreach (BuildingActivityTimer timer in allTimers)
		{
			// Example: 3 seconds left and a 1-second tick leaves 2, so the widget is updated; at 1
			// the value drops to 0, which is set to int.MinValue and completed.
			timer.remainingSeconds -= secondsSinceLastTick;

			if (timer.remainingSeconds <= 0)
			{
				timer.remainingSeconds = int.MinValue;

				if (timer.buildingState != null)
				{
					BuildModeUI.ActiveInstance.CompleteBuildingActivity(timer.buildingState);
				}
				else if (timer.agentState != null)
				{
					BuildModeUI.ActiveInstance.CompleteAgentConstruction(timer.agentState);
				}
				else if (timer.agentUpgrade != null)
				{
					BuildModeUI.ActiveInstance.CompleteUpgradeAgentType(timer.agentUpgrade);
				}
			}
			else if (timer.context != null)
			{
				timer.context.UpdateTimer(timer.remainingSeconds, timer.totalSeconds);
			}

			if (timer.IsCounting)
			{
				continue;
			}

			// A timer that is not counting is either one that expired just now or one that expired
			// earlier without being stopped.
			inactiveTimers.Add(timer);
		}
		foreach (BuildingActivityTimer timer in inactiveTimers)
		{
			StopTimer(timer);
		}
		inactiveTimers.Clear();
	}

	/// <summary>
	/// The Contains check keeps a timer reused by a Start method from being listed twice.
	/// </summary>
	private static void Register(BuildingActivityTimer timer)
	{
		if (allTimers.Contains(timer))
		{
			return;
		}

		allTimers.Add(timer);
		activeTimers.Add(timer);
	}

	private static void Deregister(BuildingActivityTimer timer)
	{
		// Returns quietly if the timer is not registered, so stopping a timer twice does no harm
		// here.
		int timerIndex = allTimers.IndexOf(timer);

		if (timerIndex < 0)
		{
			return;
		}

		allTimers.RemoveAt(timerIndex);
		activeTimers.Remove(timer);
	}
	#endregion
}
