/*
 * Replays a recorded agent from a ReplayTrackPlayer's events: spawn activates the object and finds
 * its animator, move starts a timed lerp that Update advances, act sets the attack animation and
 * launches type-specific effects or projectiles, health feeds the shared Health component, and
 * despawn hides the agent and may leave a temporary corpse. SetUp must supply the agent state
 * before events arrive, and ResetEventHandlers removes what SetupEventHandlers added through the
 * player it stored. The noCorpse flag carries state across handlers: spawn, act and a sentinel
 * health value set it, and despawn reads it.
 */
using UnityEngine;

public class ReplayAgent : MonoBehaviour
{
    private AgentState agentState;
    private Animator animator;
    private ReplayTrackPlayer player;

    // Movement.
    private Vector3 startMovePosition = Vector3.zero;
    private Vector3 stopMovePosition = Vector3.zero;
    private float moveTimer = 0.0f;
    private float moveDuration = 0.0f;
    private bool moving = false;

    /// <summary>
    /// Nothing in this class clears it, so once a corpse is suppressed it stays suppressed for this
    /// object.
    /// </summary>
    private bool noCorpse = false;


    public void SetUp(AgentState agentState)
    {
        this.agentState = agentState;
    }


    public void SetupEventHandlers(ReplayTrackPlayer player)
    {
        this.player = player;

        // Setup event handlers.
        this.player.OnSpawn += this.SpawnHandler;
        // Each call adds the handlers again, so two calls without a reset make every event run
        // twice.
        this.player.OnDespawn += this.DespawnHandler;
        this.player.OnIdle += this.IdleHandler;
        this.player.OnAct += this.ActHandler;
        this.player.OnHealth += this.HealthHandler;
        this.player.OnMove += this.MoveHandler;
    }

    public void ResetEventHandlers()
    {
        // Remove everything.
        player.OnSpawn -= this.SpawnHandler;
        player.OnDespawn -= this.DespawnHandler;
        player.OnIdle -= this.IdleHandler;
        player.OnAct -= this.ActHandler;
        player.OnHealth -= this.HealthHandler;
        player.OnMove -= this.MoveHandler;
        player = null;
    }

    public void ReactToDamage(bool isHeal = false)
    {
        // Heals play the cheer vocalization and damage the pain one, matching the flag
        // Health.DisplayDamage passes.
        if (isHeal)
        {
            SoundHelper.playAgentSound(this.gameObject, this.agentState.Template.TypeID, VocalizationType.YEAH);
        }
        else
        {
            SoundHelper.playAgentSound(this.gameObject, this.agentState.Template.TypeID, VocalizationType.PAIN);
        }
    }

	public void StopAttackAnim()
	{
		if(animator == null)
		{
            Debug.LogWarning("There is no animator for " + gameObject.name + "! Ignoring.");
            return;
        }
		
		// The three flags are set together, so only idle is left on.
		animator.SetBool("fight", false);
		animator.SetBool("death", false);
		animator.SetBool("idle", true);
	}

    //****************************************************************************
    // Movement
    //****************************************************************************

    void Update()
    {
        if(!this.moving)
        {
            return;
        }

        this.moveTimer += Time.deltaTime;
        // Example: a 2 second move is a quarter done after 0.5 seconds; past the duration the
        // clamp holds the agent at the stop point while moving stays true.
        float progress = Mathf.Clamp01(this.moveTimer / this.moveDuration);
        
        this.transform.position = Vector3.Lerp(this.startMovePosition, this.stopMovePosition, progress);
    }

    private static void MatchAnimationDirection(Animator animator, Vector3 lookDirection)
    {
        // Flattened to the ground plane so height differences do not tilt the look values; a zero
        // vector stays zero after normalizing, which gives LookX and LookZ of 0.
        lookDirection.y = 0.0f;
        lookDirection.Normalize();

        animator.SetFloat("LookX", lookDirection.x);
        animator.SetFloat("LookZ", lookDirection.z);
    }

    //****************************************************************************
    // Event Handlers
    //****************************************************************************

    private void SpawnHandler(Vector3 position)
    {
        this.transform.position = position;
        this.agentState.AgentObject.SetActive(true);

        // Get the animator passively so we can work with the animations.
        this.animator = this.agentState.AgentObject.GetComponentInChildren<Animator>();
        // Looked up after activation; later handlers rely on this field and warn or skip when it
        // is null.
        if (this.animator == null)
        {
            Debug.LogWarning("Initialization issue: There is no animator for " + this.gameObject.name + "!");
        }

        // An exact filter match, not a bit test: only agents whose filter equals the ground
        // exploding value leave no corpse.
        if(agentState.Template.Filter.Equals((int)AgentFilter.GROUND_EXPLODING))
        {
            noCorpse = true;
        }
    }

    private void DespawnHandler(Vector3 position)
    {
        this.transform.position = position;
        // The object is hidden first; the corpse is a copy of the animator's object placed under
        // the agents parent, so it stays visible on its own.
        this.gameObject.SetActive(false);
        if (!noCorpse)
        {
            // Copy the Agent and let it be.
            GameObject corpse = (GameObject)Instantiate(animator.gameObject, animator.transform.position, animator.transform.rotation);
            corpse.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
            // Airborne corpses get a falling decoration; every corpse is removed after 5 seconds.
            if (agentState.Template.Filter.Contains(AgentFilter.AIRBORNE_BIT))
            {
                DecoParrot deco = corpse.AddComponent<DecoParrot>();
                deco.Fall(1.0f);
            }
            Animator corpseAnimator = corpse.GetComponent<Animator>();
            corpseAnimator.SetBool("death", true);
            MatchAnimationDirection(corpseAnimator, Vector3.zero);

            Destroy(corpse, 5.0f);
        }
        // We have a despawn, play the death sound!
        SoundHelper.playAgentSound(this.gameObject, this.agentState.Template.TypeID, VocalizationType.DIE);

        // Sound and death effects play whether or not a corpse was made.
        FxHelper.PlayDeathFx(this.transform.position, this.agentState.Template.TypeID);
    }

    private void IdleHandler()
    {
        // Warning as this should not happen in normal circumstances.
        if (this.animator == null)
        {
            Debug.LogWarning("There is no animator for " + this.gameObject.name + "! Ignoring.");
            return;
        }
        this.animator.SetBool("fight", false);
        this.animator.SetBool("death", false);
        this.animator.SetBool("idle", true);
    }

    private void ActHandler(Vector3 targetPosition)
    {
        // Warning as this should not happen in normal circumstances.
        if (this.animator == null)
        {
            Debug.LogWarning("There is no animator for " + this.gameObject.name + "! Ignoring.");
        }
        else
        {
            MatchAnimationDirection(this.animator, targetPosition - this.transform.position);

            this.animator.SetBool("fight", true);
            this.animator.SetBool("death", false);
            this.animator.SetBool("idle", false);
        }

        // Also a whole-filter comparison. The exploding flyer splits in two: the animator object's
        // first child is copied as double-size falling debris removed after half a second and then
        // hidden on the live agent, and a full copy with that child hidden flies away. Setting
        // noCorpse stops the later despawn from leaving another body.
        if (agentState.Template.Filter.Equals((int)AgentFilter.AIRBORNE_EXPLODING))
        {

            GameObject prefabObject = animator.transform.GetChild(0).gameObject;
            GameObject debris = (GameObject)Instantiate(prefabObject, animator.transform.position, animator.transform.rotation);
            debris.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
            debris.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);

            DecoParrot debrisDeco = debris.AddComponent<DecoParrot>();
            debrisDeco.Fall(2.0f);

            Destroy(debris, 0.5f);

            prefabObject.SetActive(false);

            GameObject parrot = (GameObject)Instantiate(animator.gameObject, animator.transform.position, animator.transform.rotation);
            parrot.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;

            DecoParrot deco = parrot.AddComponent<DecoParrot>();
            deco.FlyAway();
            parrot.transform.GetChild(0).gameObject.SetActive(false);
            Animator parrotAnimator = parrot.GetComponent<Animator>();
            MatchAnimationDirection(parrotAnimator, targetPosition - this.transform.position);

            noCorpse = true;

        }
        else if (agentState.Template.TypeID == SpecialIDsTable.ActiveInstance.PistoleraTypeID)
        {
            FxHelper.PlayPistolShotFx(this.transform.position);
        }
        else if (agentState.Template.DamageAmount < 0)
        {
            // Negative damage marks a healer; this test comes before the priestess check, so a
            // priestess type with negative damage would fire the healer projectile.
            GameObject healingBomb = (GameObject)Instantiate(FxLibrary.ActiveInstance.healerProjectile, this.transform.position, Quaternion.identity);
            healingBomb.transform.parent = PrefabLibrary.ActiveInstance.WeaponsParent;
            Mortar projectile = healingBomb.GetComponent<Mortar>();
            projectile.SetUp(this.agentState.Template.DamageAmount);
            // Launched with no building, this agent's state and a last argument of 9.0, the same
            // as the priestess shot.
            projectile.Launch(this.transform.position, targetPosition, null, this.agentState, 9.0f);
        }
        else if (agentState.Template.TypeID == SpecialIDsTable.ActiveInstance.PriestessTypeID)
        {
            GameObject voodooBomb = (GameObject)Instantiate(FxLibrary.ActiveInstance.VoodooProjectile, this.transform.position, Quaternion.identity);
            voodooBomb.transform.parent = PrefabLibrary.ActiveInstance.WeaponsParent;
            Mortar projectile = voodooBomb.GetComponent<Mortar>();
            projectile.SetUp(this.agentState.Template.DamageAmount);
            projectile.Launch(this.transform.position, targetPosition, null, this.agentState, 9.0f);
        }

        // We have an attack, play the attack sound!
        SoundHelper.playAgentSound(this.gameObject, this.agentState.Template.TypeID, VocalizationType.ATTACK);
    }

    private void HealthHandler(ushort healthValue)
    {
        // ushort.MaxValue is a sentinel, not a health value: it marks a kill without corpse and
        // leaves the Health component unchanged.
        if(healthValue == ushort.MaxValue)
        {
            //Kill with no corpse!
            noCorpse = true;
            return;
        }

        if (this.agentState == null || this.agentState.AgentHealth == null)
        {
            return;
        }
        else
        {
            var health = this.agentState.AgentHealth;
            // Example: at 80 health a recorded 50 returns a difference of 30 and plays as damage;
            // a recorded 90 returns -10 and plays as a heal.
            var difference = health.UpdateHealthTo(healthValue);
            health.DisplayDamage(difference);
        }
    }

    private void MoveHandler(Vector3 startPosition, Vector3 stopPosition, float duration)
    {
        // Bug out if no movement is possible.
        if (duration <= 0.0f)
        {
            // A zero or negative duration snaps to the stop point and ends any running move.
            this.transform.position = stopPosition;
            this.moving = false;
            return;
        }

        // Otherwise we're moving. Assume a starting position only if not already moving.
        if(!this.moving)
        {
            // A move that arrives during another move continues from the current position instead
            // of jumping to the recorded start.
            this.transform.position = startPosition;
        }

        // Warning as this should not happen in normal circumstances.
        if (this.animator == null)
        {
            Debug.LogWarning("There is no animator for " + this.gameObject.name + "! Ignoring.");
        }
        else
        {
            this.animator.SetBool("fight", false);
            this.animator.SetBool("death", false);
            this.animator.SetBool("idle", false);
            // Faces along the recorded start-to-stop direction even when the lerp starts from
            // elsewhere.
            MatchAnimationDirection(this.animator, stopPosition - startPosition);
        }

        // Start the animation.
        this.startMovePosition = this.transform.position;
        this.stopMovePosition = stopPosition;
        this.moveDuration = duration;
        this.moveTimer = 0.0f;
        this.moving = true;
    }
}
