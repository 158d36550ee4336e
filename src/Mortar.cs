/*
 * Flies a shell along an arc from start to stop, then applies an area effect where it lands and
 * destroys itself. Launch fixes the arc and records a building or an agent as the shooter. The
 * splash radius stored at launch picks the landing branch. A radius of zero or less is treated as
 * building fire, which damages agents near the landing point. Otherwise a positive agent damage
 * hurts buildings and agents, and a negative one heals agents. Damage and healing are skipped in
 * replay mode, but the effects and sounds still play.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mortar : MonoBehaviour
{
	/// <summary>
	/// Absolute world height of the arc's control point; Projectile always uses it, while
	/// Mortar.Launch takes its height as an argument.
	/// </summary>
	public const float DefaultControlPointHeight = 20;

	float factor;
	Vector3 stopPosition = Vector3.zero;
	Vector3 startPosition = Vector3.zero;
	Vector3 controlPoint = Vector3.zero;
	bool isLaunched;
	/// <summary>
	/// Copied from the agent template at launch and left at 0 when no agent is given, which sends
	/// Update into the building branch.
	/// </summary>
	float radius = 0;
	
	public float Speed = 1.5f;
	public TrailRenderer Trail;
	
	AgentState agentState = null;
	BuildingState buildingState = null;

	/// <summary>
	/// Only the building branch reads this value; the agent branches take their amounts from the
	/// agent template.
	/// </summary>
	float damageAmount = 5;
	
	public void SetUp(float damageAmount)
	{
		this.damageAmount = damageAmount;
	}

	// Update is called once per frame
	void Update () 
	{
		if(!isLaunched)
			return;
		
		// The position uses the factor from before this frame's step, so origin below is the last
		// drawn point and can fall short of stopPosition. With Speed 1.5 at 60 fps each step is
		// 0.025. Damage is centred on origin, while the effects play at stopPosition.
		transform.position = GeneralHelper.DoBezier(startPosition, controlPoint, stopPosition, Mathf.Clamp01(factor));
		
		factor += Time.deltaTime * Speed;
		
		if(factor < 1f)
			return;

		// Read before Destroy, which takes effect at the end of the frame, so the rest of this
		// method still runs.
		Vector3 origin = transform.position;
		
		Destroy(this.gameObject);

		if(radius <= 0)
		{
			// damage to buildings
			// no damage sent in replay mode
			if( GameState.ActiveMode != GameState.REPLAYMODE)
			{
				float splashRadius = buildingState.Template.AttackSplashRadius;
				
				List<AgentState> allAgents = new List<AgentState>();
				List<AgentState> hitAgents = new List<AgentState>();
				
				// Only the third list argument is supplied, so only agents are gathered for a
				// building's splash.
				BattleManager.ActiveInstance.GatherTargets(null, null, allAgents, null);
				
				BattleManager.GetAgentsInRange(origin, splashRadius, allAgents, hitAgents);
				
				// Passes a fixed defensive flag of true, a multiplier of 1 and the default
				// any-target priority, with no building list.
				BattleManager.ApplyDamage(true, damageAmount, 1.0f, PriorityTarget.DefaultPriorityTargetAny, null, hitAgents);
			}
			
			Vector3 fxPosition = stopPosition;
			fxPosition.y += 2;

			Camera.main.SendMessage("ShakeMedium");
			
			GameObject spell = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.CannonImpactFx1, fxPosition, Quaternion.identity);
			
			spell.transform.parent = PrefabLibrary.ActiveInstance.FXParent;
			
			Destroy(spell, 2);
			SoundHelper.play3DSound(string.Empty, stopPosition, "building_collapse");

		}
		else if(agentState.Template.DamageAmount > 0)
		{
			if( GameState.ActiveMode != GameState.REPLAYMODE)
			{
				float splashRadius = agentState.Template.AttackSplashRadius;
				
				List<BuildingState> allBuildings = new List<BuildingState>();
				List<BuildingState> hitBuildings = new List<BuildingState>();
				
				List<AgentState> allAgents = new List<AgentState>();
				List<AgentState> hitAgents = new List<AgentState>();
				
				// The same building list fills both building arguments, and the agent list goes in
				// the fourth position rather than the third.
				BattleManager.ActiveInstance.GatherTargets(allBuildings, allBuildings, null, allAgents);
				
				BattleManager.GetBuildingsInRange(origin, splashRadius, allBuildings, hitBuildings);
				BattleManager.GetAgentsInRange(origin, splashRadius, allAgents, hitAgents);
				
				BattleManager.ApplyDamage(agentState.IsDefensive, 
				                          agentState.Template.DamageAmount, 
				                          agentState.Template.PriorityDamageMultiplier, 
				                          agentState.Template.Priority, 
				                          hitBuildings, 
				                          hitAgents);
			}
			
			FxHelper.CreateVoodooExplosion(stopPosition);
		}
		else if(agentState.Template.DamageAmount < 0)
		{
			// no damage sent in replay mode
			if( GameState.ActiveMode != GameState.REPLAYMODE)
			{
				float splashRadius = agentState.Template.AttackSplashRadius;
				
				List<AgentState> allAgents = new List<AgentState>();
				List<AgentState> hitAgents = new List<AgentState>();
				
				BattleManager.ActiveInstance.GatherTargets(null, null, allAgents, null);
				
				BattleManager.GetAgentsInRange(origin, splashRadius, allAgents, hitAgents);

				// The negative template damage is passed unchanged as the healing amount.
				BattleManager.ApplyHealing(agentState.Template.DamageAmount, hitAgents);
			}
			
			GameObject spell = (GameObject)Instantiate(FxLibrary.ActiveInstance.healerExplosionFx, stopPosition, Quaternion.identity);
			
			spell.transform.parent = PrefabLibrary.ActiveInstance.FXParent;
			
			Destroy(spell, 3);

			SoundHelper.playProjectileImpactSound (stopPosition);
		}
	}

	public void Launch (Vector3 start, Vector3 stop, BuildingState buildingState, AgentState agentState, float controlPointHeight)
	{
		if(Trail!= null)
		{
			Trail.sortingLayerName = "Particles";
		}
		this.startPosition = start;
		this.stopPosition = stop;
		
		// X and z come from the midpoint of start and stop, but y is replaced by an absolute
		// height rather than added to the midpoint's height.
		controlPoint = (this.stopPosition + this.startPosition) * 0.5f;
		controlPoint.y = controlPointHeight;
		
		factor = 0;
		
		isLaunched = true;
		
		this.agentState = agentState;
		this.buildingState = buildingState;

		// With no agent, radius keeps its field value (0 on a new shell), which selects the
		// building branch.
		if(this.agentState != null)
		{
			radius = this.agentState.Template.AttackSplashRadius;
		}
	}
}
