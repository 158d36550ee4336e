/*
 * Accrues resources on islands in whole units from a fractional per-interval step, with one timer
 * per island in a static registry. Initialize clears the registry and has MasterTimer call
 * TickCallback every three real seconds; Start and Stop add and remove an island's timer and its
 * interaction hint.
 */
using UnityEngine;
using System.Collections.Generic;

public class IslandResourceTimer
{
	private static Dictionary<IslandWorldMap, IslandResourceTimer> allTimers = new Dictionary<IslandWorldMap, IslandResourceTimer>();
	private const int intervalSeconds = 3;
	
	private int remainingSeconds;
	
	private float resourceProgressTotal;
	private float resourceProgressStep;
	
	private InteractionHint hint;
	private IslandWorldMap islandState;
	
	public static void Start(IslandWorldMap islandState)
	{
		if (allTimers.ContainsKey(islandState))
		{
			return;
		}
		
		IslandResourceTimer timer = new IslandResourceTimer();
		timer.remainingSeconds = intervalSeconds;
		timer.resourceProgressTotal = 0.0f;
		// The hourly rate is spread over 3-second steps: 120 per hour gives 0.1 per step.
		timer.resourceProgressStep = islandState.Template.ResourceGenerationPerHour / 3600.0f * intervalSeconds;
		timer.islandState = islandState;
		timer.hint = InteractionHint.AddToIsland(islandState);
		Register(timer);
	}
	
	public static void Stop(IslandWorldMap islandState)
	{
		if (!allTimers.ContainsKey(islandState))
		{
			return;
		}
		
		allTimers[islandState].Destroy();
	}
	
	/// <summary>
	/// With zero seconds no step is added and the carried fraction is below one, so this only
	/// re-applies the capacity cap and refreshes hints.
	/// </summary>
	public static void UpdateAll()
	{
		TickCallback(0);
	}
	
	private void Destroy()
	{
		Deregister(this);
		
		if (hint != null)
		{
			InteractionHint.RemoveFromIsland(islandState);
			hint = null;
		}
	}
	
	public static void Initialize()
	{
		// Iterates a copy because Destroy removes each timer from allTimers.
		foreach (IslandResourceTimer timer in new List<IslandResourceTimer>(allTimers.Values))
		{
			timer.Destroy();
		}
		
		allTimers.Clear();
		MasterTimer.RegisterCallback(TickCallback, intervalSeconds, MasterTimer.Mode.Realtime);
	}
	
	public static void TickCallback(int secondsSinceLastTick)
	{
		foreach (IslandResourceTimer timer in allTimers.Values)
		{
			IslandWorldMap islandState = timer.islandState;
			timer.remainingSeconds -= secondsSinceLastTick;
			int capacity = islandState.Template.ResourceCapacity;
			
			// One step is added per elapsed interval, with the overshoot carried: remaining 1 and
			// a 3-second tick add one step and leave 1.
			while (timer.remainingSeconds <= 0)
			{
				timer.resourceProgressTotal += timer.resourceProgressStep;
				timer.remainingSeconds += intervalSeconds;
			}
			
			// Only whole units are added and the fraction stays for later ticks, capped at the
			// template capacity; a total of 1.3 adds 1 and keeps 0.3.
			int addNow = Mathf.FloorToInt(timer.resourceProgressTotal);
			timer.resourceProgressTotal -= addNow;
			int resourceAmount = Mathf.Min(islandState.ResourceAmount + addNow, capacity);
			islandState.ResourceAmount = resourceAmount;
			
			if (islandState.ResourceCollectionCooldown > 0)
			{
				islandState.ResourceCollectionCooldown -= secondsSinceLastTick;
			}
			
			if (timer.hint)
			{
				timer.hint.UpdateStatus();
			}
		}
	}
	
	private static void Register(IslandResourceTimer timer)
	{
		if (allTimers.ContainsValue(timer))
		{
			Debug.LogWarning("Trying to register an already registered timer! Ignoring.");
			return;
		}
		
		allTimers.Add(timer.islandState, timer);
	}
	
	private static void Deregister(IslandResourceTimer timer)
	{
		if (!allTimers.ContainsValue(timer))
		{
			Debug.LogWarning("Trying to deregister an already unregistered timer! Ignoring.");
			return;
		}
		
		allTimers.Remove(timer.islandState);
	}
}
