/*
 * Keeps a clamped float health value for a game object and shows it on a world-space bar that
 * Awake creates above the object and parents to it. Initialize must run after Awake, because it
 * colors that bar, and it caches whichever sibling Building, GroundAgent, FlyingAgent,
 * ReplayBuilding or ReplayAgent exists; those references choose both the damage reaction and the
 * replay index. In battle mode MessageDamage runs UpdateHealthTo, then DisplayDamage, records the
 * new value for replay and broadcasts MessageDespawn at zero. Replay components call the first two
 * directly with recorded values.
 */
using UnityEngine;
using System.Collections;

/**
 *  Health class.  There is a health bar that is attached to this health component.
 **/
public class Health : MonoBehaviour
{
    /// <summary>
    /// Used both as the bar's height above the object and, through ShowBar, as the number of
    /// seconds the bar stays visible after a change.
    /// </summary>
    private const float HealthBarOffsetY = 3.5f;

    private Building building;
    private GroundAgent groundAgent;
    private FlyingAgent flyingAgent;
    private ReplayBuilding replayBuilding;
    private ReplayAgent replayAgent;
    private Transform healthBar;

    private float maxValue = 0.0f;
    private float value = 0.0f;

    private bool isDefensive = true;

    // Property.
    public bool IsAlive
    {
        get
        {
            return this.value > 0;
        }
    }
    public float Percentage
    {
        get
        {
            // Fraction of the maximum that is left, e.g. 25 of 100 gives 0.25; UpdateHealthTo uses
            // it as the fill's x scale.
            return this.value / (float)this.maxValue;
        }
    }
    public float Value
    {
        get
        {
            return this.value;
        }
    }

    //****************************************************************************
    // Basic Accessors
    //****************************************************************************1
    private void Awake()
    {
        // Setup the health bar.
        var healthBarPosition = transform.position;
        healthBarPosition.y += HealthBarOffsetY;
        var healthBarTransform = ((GameObject)Instantiate(PrefabLibrary.ActiveInstance.HealthBarPrefab, healthBarPosition, Quaternion.identity)).transform;
        healthBarTransform.parent = this.transform;
        // Turns the bar once, at creation, to face opposite the camera's view direction so it is
        // seen face-on.
        healthBarTransform.forward = -Camera.main.transform.forward;
        // The first child is the fill that is scaled and colored; the root is what gets shown and
        // hidden.
        this.healthBar = healthBarTransform.GetChild(0);
        healthBarTransform.gameObject.SetActive(false);
    }

    public void Initialize(float maxValue, Color color, bool isDefensive)
    {
        if (maxValue <= 0)
        {
            Debug.LogWarning("Invalid max health value of " + maxValue + " for " + this.gameObject.name + "! Setting to 1.");
            maxValue = 1;
        }
        // The cap keeps the value within ushort range because MessageDamage casts it to ushort for
        // the replay record.
        if (maxValue > ushort.MaxValue)
        {
            Debug.LogWarning("Invalid max health value of " + maxValue + " for " + this.gameObject.name + "! Setting to ushort.MaxValue.");
            maxValue = ushort.MaxValue;
        }

        this.maxValue = maxValue;
        this.value = maxValue;
        this.isDefensive = isDefensive;
        this.healthBar.renderer.material.color = color;

        var buildingObject = this.gameObject.GetComponent<Building>();
        var agentObject = this.gameObject.GetComponent<GroundAgent>();
        var flyingObject = this.gameObject.GetComponent<FlyingAgent>();
        // An explicit null for a missing component lets the later != null checks pick the matching
        // role.
        this.building = (buildingObject) ? buildingObject : null;
        this.groundAgent = (agentObject) ? agentObject : null;
        this.flyingAgent = (flyingObject) ? flyingObject : null;

        var replayBuildingObject = this.gameObject.GetComponent<ReplayBuilding>();
        var replayAgentObject = this.gameObject.GetComponent<ReplayAgent>();
        this.replayBuilding = (replayBuildingObject) ? replayBuildingObject : null;
        this.replayAgent = (replayAgentObject) ? replayAgentObject : null;
    }

    //****************************************************************************
    // Effects
    //****************************************************************************1
    // <summary>
    // Update the health to a new value and return the difference.
    // <summary>
    public float UpdateHealthTo(float value)
    {
        // Each change restarts the hide timer, so the bar stays up 3.5 seconds after the latest
        // change.
        this.ShowBar(HealthBarOffsetY);

        // Measured against the requested value before clamping, e.g. at 100 of 100 a request of
        // 130 returns -30 while the stored value stays 100; a positive result means health was
        // lost.
        float difference = this.value - value;
        this.value = Mathf.Clamp(value, 0, this.maxValue);

        if (this.healthBar != null)
        {
            var newScale = this.healthBar.localScale;
            newScale.x = this.Percentage;
            this.healthBar.localScale = newScale;
        }
        // Tests the requested value, not the clamped one, and hides the bar at once instead of
        // waiting for the timer.
        if (value <= 0.0f && this.healthBar != null)
        {
            this.healthBar.parent.gameObject.SetActive(false);
        }

        return difference;
    }

    /**
     * Display damage (even if negative, which means heal).
     **/
    public void DisplayDamage(float damage)
    {
        // React to the change.
        if (this.building != null)
        {
            // Only the first role found in this order reacts, so an object with several roles gets
            // one reaction.
            building.ReactToDamage();
        }
        else if (this.groundAgent != null)
        {
            // A negative value means health went up, which agents treat as a heal.
            groundAgent.ReactToDamage(damage < 0);
        }
        else if (this.flyingAgent != null)
        {
            flyingAgent.ReactToDamage();
        }
        else if (this.replayBuilding != null)
        {
            replayBuilding.ReactToDamage();
        }
        else if (this.replayAgent != null)
        {
            replayAgent.ReactToDamage(damage < 0);
        }

        // Effects are created even when no role component is present; the building flag covers
        // both live and replay buildings.
        FxHelper.CreateDamageFx(damage, this.gameObject, this.building != null || this.replayBuilding != null, this.isDefensive);
    }

    /**
     * MessageDamage
     * damage       a float amount of damage to apply to the health value
     *              negative values are allowed to add health (healing)
     **/
    public void MessageDamage(float damage)
    {
        // Do not do damage outside of battle mode.
        if (GameState.ActiveMode != GameState.BATTLEMODE)
        {
            Debug.LogWarning("Damage can only be dealt during battle! Ignoring.");
            return;
        }

        // Update the health value.
        float difference = this.UpdateHealthTo(this.value - damage);
        // Example with a maximum of 100: at 50 health a damage of 20 requests 30 and returns 20; a
        // damage of -10 requests 60 and returns -10, shown as a heal.
        this.DisplayDamage(difference);

        // React to the change.
        ushort replayIndex = ushort.MaxValue;
        if (this.building != null)
        {
            replayIndex = this.building.State.ReplayIndex;
        }
        else if (this.groundAgent != null)
        {
            replayIndex = this.groundAgent.AgentState.ReplayIndex;
        }
        else if (this.flyingAgent != null)
        {
            replayIndex = this.flyingAgent.AgentState.ReplayIndex;
        }
        // ushort.MaxValue stays in place for replay components and objects without a role, so
        // nothing is recorded for them.
        if (replayIndex < ushort.MaxValue)
        {
            // Records the clamped value after the change, truncated to a whole number by the cast.
            ReplayManager.RecordEvent(replayIndex, ReplayEventTypes.Health, (ushort)this.value);
        }

        // There was a death!
        if (this.value <= 0)
        {
            // Sends MessageDespawn to this object and all its children; having no receiver is not
            // an error.
            BroadcastMessage("MessageDespawn", SendMessageOptions.DontRequireReceiver);
        }
    }


    //****************************************************************************
    // Bar
    //****************************************************************************1
    private void ShowBar(float secondsVisible)
    {
        this.healthBar.parent.gameObject.SetActive(true);

        // Stopping by name cancels a pending hide from an earlier change; starting by name is what
        // makes that stop work.
        StopCoroutine("HideBar");
        StartCoroutine("HideBar", secondsVisible);
    }

    private IEnumerator HideBar(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        this.healthBar.parent.gameObject.SetActive(false);
    }
}
