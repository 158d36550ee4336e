/*
 * Accrues resources for each registered building on a shared real-time tick and keeps an optional
 * interaction hint per building in step. A static dictionary holds at most one timer per
 * BuildingState; Start adds one, Stop removes it. Initialize clears old timers and registers
 * TickCallback with MasterTimer every IntervalSeconds, while UpdateAll reruns the tick with no
 * elapsed time.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingResourceTimer {
	private const int IntervalSeconds = 3;
	/// <summary>
	/// Seconds until the next interval is credited; after a tick it lies between 1 and
	/// IntervalSeconds.
	/// </summary>
	private int remainingSeconds;
	/// <summary>
	/// Fraction below one unit left after flooring, so slow producers still pay out across several
	/// ticks.
	/// </summary>
	private float resourceProgressTotal;
	private BuildingState buildingState;
	private InteractionHint hint;

	private static Dictionary<BuildingState, BuildingResourceTimer> allTimers = new Dictionary<BuildingState, BuildingResourceTimer>();
	public static void Start(BuildingState buildingState) {
		if (allTimers.ContainsKey(buildingState)) return;

		BuildingResourceTimer timer = new BuildingResourceTimer();
		timer.remainingSeconds = IntervalSeconds; 
		timer.resourceProgressTotal = 0f;
		timer.buildingState = buildingState;

		if (buildingState.BuildingObject != null) {
			timer.hint = InteractionHint.AddToBuilding(buildingState);
		}

		Register(timer);
	}
	public static void Stop(BuildingState buildingState) {
		if (!allTimers.ContainsKey(buildingState)) return;

		allTimers[buildingState].Destroy();
		allTimers.Remove(buildingState);
	}
	public static void UpdateAll() {
		// Passing 0 credits no interval, so this mainly refreshes hints and reapplies the capacity
		// cap.
		TickCallback(0);
	}
    public static void ShowAll() {
        foreach (BuildingResourceTimer timer in allTimers.Values) {
			if (timer.hint != null) {
				Debug.LogWarning("Trying to show a resource timer hint, while another hint is set! Removing old hint first.");

				InteractionHint.RemoveFromBuilding(timer.buildingState);
				timer.hint = null;
			}

            timer.hint = InteractionHint.AddToBuilding(timer.buildingState);
        }
	}
	public static void HideAll() {
		foreach (BuildingResourceTimer timer in allTimers.Values) {
		if (timer.hint != null) {
				InteractionHint.RemoveFromBuilding(timer.buildingState);
				timer.hint = null;
			}
        }
	}
    private void Destroy() {
		Deregister(this);

		if (hint != null) {
			InteractionHint.RemoveFromBuilding(buildingState);
			hint = null;
		}
	}
	public static void Initialize() {
		// Iterates a copy because Destroy removes entries from allTimers, which would break
		// enumeration of the dictionary itself.
		foreach (BuildingResourceTimer timer in new List<BuildingResourceTimer>(allTimers.Values)) {
			timer.Destroy();
		}
		allTimers.Clear();
		
		MasterTimer.RegisterCallback(TickCallback, IntervalSeconds, MasterTimer.Mode.Realtime);
	}
	public static void TickCallback(int secondsSinceLastTick) {
		foreach (BuildingResourceTimer timer in allTimers.Values) {
			BuildingState state = timer.buildingState;

			// Buildings under construction skip the countdown, so that time earns nothing and
			// their cooldown does not run.
			if (state.Status == BuildingStatus.CONSTRUCTION) continue;

			timer.remainingSeconds -= secondsSinceLastTick;
			int cap = state.Template.ResourceCapacity;
			float slotFraction = (float) state.Workers / (float) state.Template.Slots;
			// Scales hourly output by the share of filled slots; e.g. 2 of 4 workers at 1200 per
			// hour gives 0.5 * 1200 * 3/3600 = 0.5 per interval.
			float resourcePerInterval = slotFraction * state.Template.ResourceGenerationPerHour * (IntervalSeconds / 3600f);
			// Credits one interval per IntervalSeconds elapsed; a 10-second gap takes remaining
			// from 3 to -7, loops three times and carries 2 seconds over.
			while (timer.remainingSeconds <= 0) {
				timer.resourceProgressTotal += resourcePerInterval;
				timer.remainingSeconds += IntervalSeconds;
			}

			// Only whole units reach ResourceAmount; at 0.5 per interval the first tick adds 0 and
			// keeps 0.5, the second adds 1. Anything above ResourceCapacity is dropped.
			int achievedResource = Mathf.FloorToInt(timer.resourceProgressTotal);
			timer.resourceProgressTotal -= achievedResource;
			int newTotal = Mathf.Min(state.ResourceAmount + achievedResource, cap);
			state.ResourceAmount = newTotal;

            if (state.ResourceCollectionCooldown > 0) {
                state.ResourceCollectionCooldown -= secondsSinceLastTick;
            }

			if (timer.hint) {
				timer.hint.UpdateStatus();
			}
		}
	}
	private static void Register(BuildingResourceTimer timer) {
		if (allTimers.ContainsValue(timer)) {
			Debug.LogWarning("Trying to register an already registered timer! Ignoring.");
			return;
		}
		allTimers.Add(timer.buildingState, timer);
	}
	private static void Deregister(BuildingResourceTimer timer) {
		if (!allTimers.ContainsValue(timer)) {
			Debug.LogWarning("Trying to deregister an already unregistered timer! Ignoring.");
			return;
		}
		allTimers.Remove(timer.buildingState);
	}
}
