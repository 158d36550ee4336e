/*
 * Shows this label only in build mode, for a building not under construction, when no agent
 * upgrade timer is running and at least one of the player's agents has a next level whose required
 * building the player has already built to the needed level.
 */
using UnityEngine;

public class TrainHint : MonoBehaviour {

	public tk2dTextMesh textLabel;
	// Use this for initialization
	void Awake () {
		
	}
	
	public void updateState(BuildingState state){
		
				
		if(GameState.ActiveMode != GameState.BUILDMODE || state.Status == BuildingStatus.CONSTRUCTION)
		{
			gameObject.SetActive (false);			
			return;
		}
			
			
		BuildingActivityTimer timer = BuildingActivityTimer.GetAgentUpgradeTimer();
		if(timer != null)
		{
			gameObject.SetActive(false);
			return;
		}
	
			
		bool hintShouldBeShown = false;

		foreach (AgentUpgrade upgrade in GameState.PlayerState.AgentUpgrades)
		{

			AgentTemplate curAgent = upgrade.Template;
			AgentTemplate nextAgent = TemplateDB.GetNextLevelAgentTemplate(curAgent);
			// The next-level template is the same object as the current one when the agent is at
			// max level, so it is skipped.
			if (ReferenceEquals(curAgent, nextAgent)) continue;

			BuildingTemplate agentBuilding = TemplateDB.GetBuildingTemplateByID(nextAgent.BuildingTemplateID);

			// The requirement is met when the highest level the player has built of that building
			// type is at least the level the next agent needs.
			bool meetsBuildingReq = !ReferenceEquals(curAgent, nextAgent) && Grid.ActiveInstance.GetMaxLevelForTypeID(agentBuilding.TypeID) >= agentBuilding.Level;
			if (meetsBuildingReq)
			{
				hintShouldBeShown = true;
				break;
			}

		}
		// An empty upgrade list leaves the flag false and hides the label.
		gameObject.SetActive(hintShouldBeShown);
	}
}
