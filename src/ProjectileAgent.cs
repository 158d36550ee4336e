/*
 * Moves a projectile along a curved arc from its launch point to a target and, on arrival, applies
 * splash damage to the buildings and agents BattleManager finds within the template's radius.
 * Spawn must run before SetUpAgent, since SetUpAgent records a replay move through the stored
 * agent state. LateUpdate advances the arc each frame; in battle mode arrival also records the end
 * position and calls MessageDespawn, which unregisters with BattleManager, records the despawn,
 * plays explosion effects and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * ProjectileAgent class.
 */
public class ProjectileAgent : MonoBehaviour
{
    public GameObject ExplosionFx;
    public TrailRenderer Trail;
    public float Height = 15;
    public float Speed = 1.0f;

    private AgentState agentState;

    private Vector3 startPosition = Vector3.zero;
    private Vector3 endPosition = Vector3.zero;
    private Vector3 controlPoint = Vector3.zero;
    private float interpolationFactor = 0;
    private bool isLaunched = false;

    //========================================================================
    // Registration
    //========================================================================
    public static readonly int KIND = typeof(ProjectileAgent).GetHashCode();

    //========================================================================
    // Initialization
    //========================================================================
    public void SetUpAgent(Vector3 targetPosition, Vector3 initialPosition)
    {
        if (this.Trail != null)
        {
            this.Trail.sortingLayerName = "Overlay";
        }

        this.transform.position = initialPosition;

        this.startPosition = this.transform.position;
        this.endPosition = targetPosition;
        // The control point sits Height units above the midpoint, which lifts the arc.
        this.controlPoint = (this.endPosition + this.startPosition) * 0.5f;
        this.controlPoint.y += this.Height;
        this.interpolationFactor = 0;
        this.isLaunched = true;

        // Logs the launch point for replay, quantized to a world index.
        ReplayManager.RecordEvent(this.agentState.ReplayIndex, ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(this.startPosition));

        // The sound plays at the opponent's ship, with the player's ship type choosing it.
        SoundHelper.playBuildingAttackSound(GameState.OpponentState.ShipState.BuildingObject, GameState.PlayerState.ShipState.Template.TypeID);
    }

    //========================================================================
    // Update Loop
    //========================================================================
    private void LateUpdate()
    {
        if (!this.isLaunched)
        {
            return;
        }
 
        // Position is evaluated before the factor advances, so the frame that reaches 1 explodes
        // at the last drawn point of the arc; e.g. at Speed 1 and 60 frames a second the factor
        // steps by about 0.0167 and the flight lasts about a second.
        this.interpolationFactor = Mathf.Clamp01(this.interpolationFactor);
        this.transform.position = GeneralHelper.DoBezier(this.startPosition, this.controlPoint, this.endPosition, this.interpolationFactor);

        this.interpolationFactor += Time.deltaTime * this.Speed;
        if (this.interpolationFactor < 1.0f)
        {
            return;
        }
        
        // Cleared first so later frames return early and Explode runs once per launch.
        this.isLaunched = false;
        this.Explode();

        // Only in battle mode will missiles be despawned via messages... and in replay.
        if (GameState.ActiveMode == GameState.BATTLEMODE)
        {
            // Erase the main body.
            ReplayManager.RecordEvent(this.agentState.ReplayIndex, ReplayEventTypes.Move, GeneralHelper.ComputeQuantizedWorldIndex(this.endPosition));
            // The end position is recorded before the despawn, so the replay sees the move first.
            this.MessageDespawn();
            
        }
    }

    //========================================================================
    // Combat Logic
    //========================================================================
    private void Explode()
    {
        var targetBuildings = new List<BuildingState>();
        var targetAgents = new List<AgentState>();

        // Compute affected objects.
        var position = this.transform.position; // Use current position as projectiles will be overshooting targets.
        var radius = this.agentState.Template.AttackSplashRadius;

        var buildings = new List<BuildingState>();
        var agents = new List<AgentState>();
        // The same list is passed for both building arguments and for both agent arguments, so
        // every gathered group lands in one list per type.
        BattleManager.ActiveInstance.GatherTargets(buildings, buildings, agents, agents);

        // Narrows the gathered targets to those within the splash radius around the current
        // position.
        BattleManager.GetBuildingsInRange(position, radius, buildings, targetBuildings);
        BattleManager.GetAgentsInRange(position, radius, agents, targetAgents);

        // Applied as non-defensive damage with the template's amount, priority and priority
        // multiplier.
        BattleManager.ApplyDamage(isDefensive: false, damageAmount: this.agentState.Template.DamageAmount, priorityDamageMultiplier: this.agentState.Template.PriorityDamageMultiplier, priority: this.agentState.Template.Priority, targetBuildings: targetBuildings, targetAgents: targetAgents);
    }

    /**
    * Create the agent.
    **/
    public void Spawn(AgentState agentState)
    {
        this.agentState = agentState;
        // KIND is the hash code of this class's Type, stored as the agent's kind tag.
        this.agentState.Kind = KIND;
    }

    //========================================================================
    // Message Handlers
    //========================================================================

    public void MessageDespawn()
    {
        // If BattleManager refuses the despawn, the object is logged and left alive with no
        // effects.
        if (!BattleManager.ActiveInstance.AgentDespawn(this.agentState))
        {
            Debug.LogError(BuildingFactory.GetDescriptiveAgentName(this.agentState) + " cannot die!");
            return;
        
        }

        if (GameState.ActiveMode == GameState.BATTLEMODE)
        {
            ReplayManager.RecordEvent(this.agentState.ReplayIndex, ReplayEventTypes.Despawn, GeneralHelper.ComputeQuantizedWorldIndex(this.agentState.AgentObject.transform.position));
        }

        Vector3 targetCoords = this.endPosition;
        // The explosion appears 2 units above the target rather than at the projectile, sits under
        // the shared effects parent and is removed after 2 seconds.
        targetCoords.y += 2;
        var explosionFx = (GameObject)Instantiate(this.ExplosionFx, targetCoords, Quaternion.identity);
        explosionFx.transform.parent = PrefabLibrary.ActiveInstance.FXParent;
        Destroy(explosionFx.gameObject, 2.0f);

        Camera.main.SendMessage("ShakeMedium");
        SoundHelper.play3DSound(string.Empty, this.endPosition, "building_collapse");

        Destroy(this.gameObject);
    }

    //========================================================================
    // Static Registration
    //========================================================================
    public static void RegisterCallbacks()
    {
    }

    public static void IdleCallback(AgentState agentState, GameObject target, Vector3 destination)
    {
    }

    public static void ActCallback(AgentState agentState, GameObject target, Vector3 destination)
    {
    }

    public static void MoveCallback(AgentState agentState, GameObject target, Vector3 destination)
    {
    }
}
