/*
 * Holds one building's queue of agents being hired or waiting, with occupation as the sum of their
 * template sizes, checked against the building's Slots. At most one agent is current, paired with
 * a training timer; Update and RenewItem choose the next current agent through SelectItem and
 * start its timer. Queues are made only through CreateQueueFor, which stores them on the building
 * state, and SetUpQueues fills them from saved agent states. Time and cost totals cover only the
 * leading agents that fit in the player's free ship space.
 */
using UnityEngine;
using System.Collections.Generic;

public class HireQueue
{
	private int occupation;
	private BuildingState buildingState;
	private AgentState currentAgentState;
	private BuildingActivityTimer timer;
	private List<AgentState> agentStates = new List<AgentState>();
	
	private HireQueue(BuildingState buildingState)
	{
		this.buildingState = buildingState;
	}
	
	public int Occupantion
	{
		get { return occupation; }
	}
	
	public int Capacity
	{
		get { return buildingState.Template.Slots; }
	}
	
	public AgentState CurrentAgentState
	{
		get { return currentAgentState; }
	}
	
	public BuildingActivityTimer Timer
	{
		get { return timer; }
	}
	
	public List<AgentState> AgentStates
	{
		get { return agentStates; }
	}
	
	/// <summary>
	/// With occupation 8 and Slots 10, size 2 fits and size 3 does not.
	/// </summary>
	public bool Fits(int size)
	{
		return (occupation + size <= Capacity);
	}
	
	/// <summary>
	/// Duplicates are ignored; capacity is not checked here, so callers use Fits first.
	/// </summary>
	public void AddItem(AgentState agentState)
	{
		if (agentStates.Contains(agentState))
		{
			Debug.LogWarning(BuildingFactory.GetDescriptiveAgentName(agentState) + " is already in the hiring queue for building instance ID " + agentState.BuildingInstanceID + "! Ignoring.");
			return;
		}
		
		occupation += agentState.Template.Size;
		agentStates.Add(agentState);
		Update();
	}
	
	public void RemoveItem(AgentState agentState)
	{
		int index = agentStates.IndexOf(agentState);
		
		if (index < 0)
		{
			Debug.LogWarning(BuildingFactory.GetDescriptiveAgentName(agentState) + " is not in the training queue for building instance ID " + agentState.BuildingInstanceID + "! Ignoring.");
			return;
		}
		
		agentStates.RemoveAt(index);
		occupation -= agentState.Template.Size;
		
		if (occupation < 0)
		{
			// Error correction
			occupation = 0;
			Debug.LogWarning("Freed too many hires!");
		}
		
		// Removing the current agent stops its timer so Update can pick and start the next one.
		if (agentState == currentAgentState)
		{
			currentAgentState = null;
			
			if (timer != null)
			{
				BuildingActivityTimer.StopTimer(timer);
				timer = null;
			}
		}
		
		Update();
	}
	
	/// <summary>
	/// Restarts the current selection: the running timer is stopped, the agent's WaitSeconds is
	/// kept, and a newly chosen current agent gets a fresh timer, but only in build mode.
	/// </summary>
	public void RenewItem(AgentState agentState)
	{
		int index = agentStates.IndexOf(agentState);
		
		if (index < 0)
		{
			Debug.LogWarning(BuildingFactory.GetDescriptiveAgentName(agentState) + " is not in the training queue for building instance ID " + agentState.BuildingInstanceID + "! Ignoring.");
			return;
		}
		
		currentAgentState = null;
		
		if (HireScreen.ActiveInstance != null)
		{
			HireScreen.ActiveInstance.UpdateQueueCards(this);
		}
		
		// Read before StopTimer and written back after, so the agent keeps the value it had before
		// the timer was stopped.
		int waitSeconds = agentState.WaitSeconds;
		
		if (timer != null)
		{
			BuildingActivityTimer.StopTimer(timer);
			timer = null;
		}
		
		agentState.WaitSeconds = waitSeconds;
		
		if (agentStates.Count > 0)
		{
			currentAgentState = SelectItem();
		}
		
		if (currentAgentState != null && GameState.ActiveMode == GameState.BUILDMODE)
		{
			timer = BuildingActivityTimer.StartAgentTrainingTimer(currentAgentState, currentAgentState.WaitSeconds);
		}
	}
	
	/// <summary>
	/// The current agent counts its timer's remaining seconds, so it needs a live timer; the others
	/// count their full TrainingDuration.
	/// </summary>
	public int ComputeTotalDuration()
	{
		int totalDuration = 0;
		
		for (int index = 0, count = ComputeMaxHireCount(); index < count; index++)
		{
			AgentState agentState = agentStates[index];
			
			if (agentState == currentAgentState)
			{
				totalDuration += timer.RemainingSeconds;
			}
			else
			{
				totalDuration += agentState.Template.TrainingDuration;
			}
		}
		
		return totalDuration;
	}
	
	/// <summary>
	/// Counts leading agents until one no longer fits the free ship space; smaller agents after it
	/// are not considered. With free space 5 and sizes 2, 2, 3, the result is 2.
	/// </summary>
	public int ComputeMaxHireCount()
	{
		int maxTrainingCapacity = GameState.PlayerState.ShipCapacity - GameState.PlayerState.OccupiedShipSpace;
		int count = agentStates.Count;
		int maxCount = 0;
		
		for (; maxCount < count; maxCount++)
		{
			AgentState agentState = agentStates[maxCount];
			int size = agentState.Template.Size;
			
			if (size > maxTrainingCapacity)
			{
				break;
			}
			
			maxTrainingCapacity -= size;
		}
		
		return maxCount;
	}
	
	public int ComputeInstantHireCost()
	{
		int jewelCost = 0;
		int seconds = 0;
		
		for (int index = 0, count = ComputeMaxHireCount(); index < count; index++)
		{
			AgentState agentState = agentStates[index];
			
			// Agents with an InstanceID of 0 or less add nothing.
			if (agentState.InstanceID <= 0)
			{
				continue;
			}
			
			if (agentState == currentAgentState)
			{
				seconds += timer.RemainingSeconds;
			}
			else
			{
				AgentTemplate agentTemplate = agentState.Template;
				seconds += agentTemplate.TrainingDuration;
				
				if (agentTemplate.TrainingResource == GameResource.Jewels)
				{
					Debug.LogWarning("Jewel agent hiring costs should not used to calculate instant hiring costs any more, only the duration should be taken into account!");
					Debug.Break();
					
					jewelCost += agentTemplate.TrainingCost;
				}
			}
		}
		
		// Seconds are scaled by UnitForceCostMultiplicator before conversion to jewels.
		return jewelCost + Currencies.ConvertSecondsToJewels(seconds * GameConfiguration.UnitForceCostMultiplicator);
	}
	
	public void Update()
	{
		bool refreshUI = HireScreen.ActiveInstance != null;
		
		if (refreshUI)
		{
			HireScreen.ActiveInstance.UpdateQueueCards(this);
		}
		
		// A current agent is left alone, and an empty queue does nothing.
		if (agentStates.Count <= 0 || currentAgentState != null)
		{
			return;
		}
		
		if (agentStates.Count > 0 && currentAgentState == null)
		{
			// A leftover timer is stopped before the next agent's timer starts.
			if (timer != null)
			{
				BuildingActivityTimer.StopTimer(timer);
				timer = null;
			}
			
			currentAgentState = SelectItem();
			
			if (currentAgentState != null) 
			{
				// Unlike RenewItem, this starts the timer in any game mode.
				timer = BuildingActivityTimer.StartAgentTrainingTimer(currentAgentState, currentAgentState.WaitSeconds);
			}
			
			return;
		}
	}
	
	/// <summary>
	/// Agents with Hire status win, in list order. Only if none exists is the first Build agent
	/// returned, and it is also completed onto the ship when free space allows.
	/// </summary>
	private AgentState SelectItem()
	{
		foreach (AgentState agentState in agentStates)
		{
			if (agentState.Status != AgentStatus.Hire)
			{
				continue;
			}
			
			return agentState;
		}
		
		foreach (AgentState agentState in agentStates)
		{
			if (agentState.Status != AgentStatus.Build)
			{
				continue;
			}
			
			if (GameState.PlayerState.OccupiedShipSpace + agentState.Template.Size <= GameState.PlayerState.ShipCapacity)
			{
				Debug.Log("A waiting trained agent can be put on the ship.");
				BuildModeUI.ActiveInstance.CompleteAgentConstruction(agentState);
			}
			
			return agentState;
		}
		
		return null;
	}
	
	/// <summary>
	/// While a timer runs, any agent with Hire status reports that timer's remaining seconds;
	/// otherwise its stored WaitSeconds.
	/// </summary>
	public int GetRemainingTimeFor(AgentState agentState)
	{
		if (agentState.Status == AgentStatus.Hire && timer != null)
		{
			return timer.RemainingSeconds;
		}
		
		return agentState.WaitSeconds;
	}
	
	/// <summary>
	/// Ready agents are skipped; each other agent is appended to its building's queue directly,
	/// without AddItem's duplicate check. Only queues created here get Update, which picks a
	/// current agent and starts its timer.
	/// </summary>
	public static void SetUpQueues(List<AgentState> agentStates)
	{
		List<HireQueue> createdQueues = new List<HireQueue>();
		UserState state = GameState.PlayerState;
		BuildingState buildingState;
		HireQueue hireQueue = null;
		int lastBuildingInstanceID = -1;
		
		foreach (AgentState agentState in agentStates)
		{
			if (agentState.Status == AgentStatus.Ready)
			{
				continue;
			}
			
			if (agentState.BuildingInstanceID != lastBuildingInstanceID)
			{
				buildingState = state.GetBuildingState(agentState.BuildingInstanceID);
				
				if (buildingState.HireQueue == null)
				{
					CreateQueueFor(buildingState);
					createdQueues.Add(buildingState.HireQueue);
				}
				
				hireQueue = buildingState.HireQueue;
			}
			
			hireQueue.occupation += agentState.Template.Size;
			hireQueue.agentStates.Add(agentState);
		}
		
		foreach (HireQueue queue in createdQueues)
		{
			queue.Update();
		}
	}
	
	public static void CreateQueueFor(BuildingState buildingState)
	{
		if (buildingState == null)
		{
			Debug.LogError("An invalid building state has been passed!");
			return;
		}
		
		// An existing queue is kept, so its agents stay in place.
		if (buildingState.HireQueue != null)
		{
			Debug.LogWarning("A hire queue is already present for building ID " + buildingState.InstanceID + "! Returning existing one.");
			return;
		}
		
		buildingState.HireQueue = new HireQueue(buildingState);
	}
}
