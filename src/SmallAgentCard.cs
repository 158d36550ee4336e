/*
 * Shows one icon card with a count, either for queued agent hires or for a shipment amount. Hire
 * cards collect agent states through SetUpForHire and AddCount. Update polls the hire queues to
 * show or hide the cancel button. A click opens an abort confirmation for one agent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class SmallAgentCard : MonoBehaviour
{
	public tk2dSprite IconSprite;
	public tk2dTextMesh CountText;
	public tk2dUIItem CancelButton;
	
	private List<AgentState> agentStates = new List<AgentState> ();
	private float nextUpdateTime;
	/// <summary>
	/// Seconds between cancel-button checks, so the agent list is scanned at most twice per second.
	/// </summary>
	private float updateInterval = 0.5f;
	
	void Update()
	{
		// With no agents, such as on a shipment card, the button is left as it is.
		if (agentStates.Count <= 0) {
			return;
		}
		
		if (Time.time <= nextUpdateTime) {
			return;
		}
		
		bool isCancelable = false;
		int minimumRemainingTimeForCancel = GameConfiguration.MinimumCancelSeconds;
		
		UserState userState = GameState.PlayerState;
		// The loop runs from the newest agent backwards and stops at the first one that is not in
		// Build status and has more than the minimum cancel seconds left. For example, with a
		// minimum of 10, 30 seconds left enables the button and 10 does not.
		for (int i = agentStates.Count - 1; i >= 0; --i) {
			AgentState agentState = agentStates [i];
			BuildingState buildingState = userState.GetBuildingState (agentState.BuildingInstanceID);
			int remainingHireTime = buildingState.HireQueue.GetRemainingTimeFor (agentState);
			
			if (remainingHireTime > minimumRemainingTimeForCancel && agentState.Status != AgentStatus.Build) {
				isCancelable = true;
				break;
			}
		}
		CancelButton.gameObject.SetActive (isCancelable);
		nextUpdateTime = Time.time + updateInterval;
	}

	/// <summary>
	/// Appends without clearing, so the count shows every agent added since the last SetUpForHire.
	/// </summary>
	public void AddCount (AgentState agentState)
	{
        CountText.gameObject.SetActive(true);
        agentStates.Add (agentState);
		CountText.text = agentStates.Count.ToString ();
	}
	
	public void SetUpForHire (GameObject portrait, AgentState agentState)
	{
		SpriteHelper.SetSpriteFrom (IconSprite, portrait, "BuildingSprite");

		agentStates.Clear ();
		agentStates.Add (agentState);
		CountText.text = agentStates.Count.ToString ();
		
		CancelButton.OnDown += OnCancelButtonClicked;
		CancelButton.gameObject.SetActive (true);
	}
	
	public void SetUpForShip (GameObject portrait, int amount)
	{
		
		SpriteHelper.SetSpriteFrom (IconSprite, portrait, "BuildingSprite");
		
		// An empty list makes Update and cancel clicks return early.
		agentStates.Clear ();
		
		
		// A negative amount is shown as 1.
		if (amount >= 0) {
			CountText.text = amount.ToString ();
		} else {
			CountText.text = "1";
		}
	}

	void OnCancelButtonClicked ()
	{
		int numberOfAgents = agentStates.Count;
		if (numberOfAgents <= 0) {
			return;
		}
		
		AgentState agentState = null;
		int minimumRemainingTimeForCancel = GameConfiguration.MinimumCancelSeconds;
		
		UserState userState = GameState.PlayerState;
		// The loop picks the agent with the most time left, strictly above the minimum, ignoring
		// status. With a minimum of 10 and times 15, 40 and 20, it picks 40.
		for (int i = numberOfAgents - 1; i >= 0; --i) {
			var ags = agentStates [i];
			BuildingState buildingState = userState.GetBuildingState (ags.BuildingInstanceID);
			int remainingHireTime = buildingState.HireQueue.GetRemainingTimeFor (ags);
			if (remainingHireTime > minimumRemainingTimeForCancel) {
				minimumRemainingTimeForCancel = remainingHireTime;
				agentState = ags;
			}
		}
		
		// No agent is over the minimum, so no window opens.
		if (agentState == null) {
			return;
		}

        var confirmWindow = ((GameObject)Instantiate(PrefabLibrary.ActiveInstance.AbortConfirmWindowPrefab)).GetComponent<AbortConfirmScreen> ();
		confirmWindow.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		confirmWindow.transform.localPosition = confirmWindow.transform.position;
		confirmWindow.SetUpAgentTrainingWindow (agentState, IconSprite);
	}
}
