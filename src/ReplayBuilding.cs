/*
 * Replays a recorded building from a ReplayTrackPlayer's events. Move events become aiming:
 * AimHandler turns the start and stop points into angles, and Update turns an archer or turret
 * between them over the recorded duration. Act fires bullets, mortars or trap splashes according
 * to filter bits, health events feed the building's Health component, and despawn asks
 * BattleManager before leaving debris and deactivating. SetUp supplies the state, an optional
 * archer and turret, the projectile prefab and the muzzle transform; when both an archer and a
 * turret are given, the archer is the one used.
 */
using UnityEngine;

public class ReplayBuilding : MonoBehaviour
{
    private BuildingState buildingState;
    private Archer archer;
    private Turret turret;
    private ReplayTrackPlayer player;

    // Aiming.
    private float aimDuration = 0.0f;
    private float lookAngle = 0.0f;
    private float lookInterpolationAngle = 0.0f;
    private float lookInterpolationDuration = 0.0f;
    private bool aiming = false;

    /// <summary>
    /// Cloned for each shot; fxPosition is where bullets start and where shot effects play.
    /// </summary>
    private GameObject projectilePrefab = null;
    private Transform fxPosition = null;

    public void SetUp(BuildingState buildingState, Archer archer, Turret turret, GameObject projectilePrefab, Transform fxPosition)
    {
        this.buildingState = buildingState;
        this.archer = archer;
        this.turret = turret;
        this.projectilePrefab = projectilePrefab;
        this.fxPosition = fxPosition;
    }
    public void SetupEventHandlers(ReplayTrackPlayer player)
    {
        this.player = player;

        // Setup event handlers.
        this.player.OnSpawn += this.SpawnHandler;
        this.player.OnDespawn += this.DespawnHandler;
        this.player.OnIdle += this.IdleHandler;
        this.player.OnAct += this.ActHandler;
        this.player.OnHealth += this.HealthHandler;
        // Recorded move events drive aiming here, since nothing in this class moves the building
        // on them.
        this.player.OnMove += this.AimHandler;
    }
    public void ResetEventHandlers()
    {
        // Remove everything.
        player.OnSpawn -= this.SpawnHandler;
        player.OnDespawn -= this.DespawnHandler;
        player.OnIdle -= this.IdleHandler;
        player.OnAct -= this.ActHandler;
        player.OnHealth -= this.HealthHandler;
        player.OnMove -= this.AimHandler;
        player = null;
    }

    public void ReactToDamage()
    {
        // Lets any child that handles PlayAttackedAnim react; children without that handler are
        // skipped silently.
        BroadcastMessage("PlayAttackedAnim", SendMessageOptions.DontRequireReceiver);
    }

    //****************************************************************************
    // Aiming
    //****************************************************************************
    
    void Update()
    {
        if(!this.aiming)
        {
            return;
        }

        // Progress rises from 0 to 1 as the remaining time runs down; e.g. aimDuration 2 with 1.5
        // left gives 0.25, a quarter of the turn from the start angle, and Mathf.Lerp clamps it
        // once the time is used up.
        var progress = 1.0f - (this.lookInterpolationDuration / this.aimDuration);
        var angle = Mathf.Lerp(this.lookInterpolationAngle, this.lookAngle, progress);
        // Rotates world forward by the angle, in degrees, about the vertical axis.
        var direction = Quaternion.Euler(0.0f, angle, 0.0f) * Vector3.forward;
        direction.Normalize();

		if (this.archer != null)
        {
            //Archers always look towards the direction is also facing
            archer.SetDirection(direction);
        }
		else if(this.turret != null)
		{
			//Turret look in all directions
            this.turret.SetDirection(direction);
		}

        lookInterpolationDuration -= Time.deltaTime;
        // When time runs out both angles are set to the angle reached, so later frames keep
        // pointing the same way while aiming stays true.
        if(lookInterpolationDuration <= 0.0f)
        {
            lookAngle = angle;
            lookInterpolationAngle = angle;
        }
    }

    //****************************************************************************
    // Event Handlers
    //****************************************************************************

    private void SpawnHandler(Vector3 position)
    {
        // Ships are not moved on spawn.
        if (this.buildingState.Template.Filter.Contains(BuildingFilter.SHIP_BIT))
        {
            return;
        }

        // Ships return early above, so they never reach the home base check either.
        this.transform.position = position;

        // Fleeing villagers should be sent on their way.
        if (this.buildingState.Template.Filter.Equals((int)BuildingFilter.HOME_BASE))
        {
            // Only a filter equal to the home base value, not one merely containing its bits,
            // sends villagers fleeing.
            BattleManager.ActiveInstance.FleeVillagers();
        }
    }
    
    private void DespawnHandler(Vector3 position)
    {
        // Nothing happens, not even hiding, unless BattleManager accepts the despawn.
        if (BattleManager.ActiveInstance.BuildingDespawn(this.buildingState))
        {
            // Create the debris.
            if (this.buildingState.DestroyedPrefab)
            {
                GameObject debris;
                bool isObstacle = this.buildingState.Template.Filter.Contains(BuildingFilter.OBSTACLE_BIT);
                if (!isObstacle)
                {
                    debris = (GameObject)Instantiate(this.buildingState.DestroyedPrefab, this.transform.position, Quaternion.identity);
                    debris.transform.parent = PrefabLibrary.ActiveInstance.BuildingsParent;
                }
                else
                {
                    // Hack to prevent z-fighting.
                    var oldPosition = this.transform.position;
                    // Obstacles use the shared obstacle debris rather than the state's destroyed
                    // prefab, which only has to be non-null to reach this point.
                    oldPosition.y -= 0.01f;
                    this.transform.position = oldPosition;

                    debris = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.ObstacleDestructPrefab, this.transform.position, Quaternion.identity);
                    debris.transform.parent = PrefabLibrary.ActiveInstance.BuildingsParent;
                }
                	// The destruction effect receives the debris position and the template's size.
                	FxHelper.BuildingDestructionFx(debris.transform.position, this.buildingState.Template.Size);
            }

            // Make itself disappear.
            this.gameObject.SetActive(false);
        }
    }
    
    private void IdleHandler()
    {
    }
    
    /// <summary>
    /// The shooter, trap and spawner tests run in that order and only the first match acts, so a
    /// building with both shooter and trap bits only shoots.
    /// </summary>
    private void ActHandler(Vector3 targetPosition)
    {
        // Bullets are fired if there is a battle target around.
        if (this.buildingState.Template.Filter.Contains(BuildingFilter.SHOOTER_BIT))
        {
            // Use target position to fire towards.
            var direction = targetPosition - this.transform.position;
            direction.Normalize();

            var bullet = (GameObject)Instantiate(this.projectilePrefab, fxPosition.position, Quaternion.identity);
            bullet.transform.parent = PrefabLibrary.ActiveInstance.WeaponsParent;
            if (this.archer != null)
            {
                this.archer.SetDirection(direction);
                this.archer.PlayShootAnimation(true);

                // Bullets launch toward a transform, so a temporary empty object marks the
                // recorded target point and is destroyed after one second.
                GameObject dummyTarget = new GameObject();
                dummyTarget.transform.position = targetPosition;
                Destroy(dummyTarget, 1);

                var arrow = bullet.GetComponent<Bullet>();
                arrow.SetUp(this.buildingState.Template.DamageAmount);
                arrow.Launch(fxPosition.position, dummyTarget.transform);
            }
            else if (this.turret != null)
            {
                this.turret.SetDirection(direction);

                GameObject dummyTarget = new GameObject();
                dummyTarget.transform.position = targetPosition;
                Destroy(dummyTarget, 1);

                var energyBall = bullet.GetComponent<Bullet>();
                energyBall.SetUp(this.buildingState.Template.DamageAmount);
                energyBall.Launch(fxPosition.position, dummyTarget.transform);

            }
            else // Catapault and Mortar are building shooters (not turret or archer)
            {
                var cannonBall = bullet.GetComponent<Mortar>();
                cannonBall.SetUp(this.buildingState.Template.DamageAmount);
                // Mortars take the point directly, with this building's state in place of an agent
                // and 20.0 as the last argument.
                cannonBall.Launch(fxPosition.position, targetPosition, this.buildingState, null, 20.0f);
            }
            // The attack sound plays on the parent object, so this building needs a parent
            // transform.
            SoundHelper.playBuildingAttackSound(this.transform.parent.gameObject, buildingState.Template.TypeID);
            FxHelper.PlayPistolShotFx(fxPosition.position);
        }
        else if(this.buildingState.Template.Filter.Contains(BuildingFilter.TRAP_BIT))
        {
            GameObject mortarSplash = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.mortarSplash, this.transform.position, Quaternion.identity);
            mortarSplash.transform.parent = PrefabLibrary.ActiveInstance.WeaponsParent;
            var damage = mortarSplash.GetComponent<RangeDamage>();
            damage.SetUp(this.buildingState.Template.DamageAmount);
            damage.Duration = 1;
            // The splash lasts one second with a radius multiplier of 15, both set after SetUp.
            damage.RadiusMultiplier = 15.0f;
            SoundHelper.playBuildingAttackSound(this.transform.parent.gameObject, buildingState.Template.TypeID);
        }
        else if ((this.buildingState.Template.Filter.Contains(BuildingFilter.SPAWNER_BIT)))
        {
            
            SoundHelper.playBuildingAttackSound(this.transform.parent.gameObject, buildingState.Template.TypeID);
        }
    }

    //depends on UpdateHealthTo
    private void HealthHandler(ushort healthValue)
    {
        // Unlike ReplayAgent there is no sentinel check, so ushort.MaxValue is passed on as
        // health, which UpdateHealthTo clamps to the maximum.
        if (this.buildingState == null || this.buildingState.BuildingHealth == null)
        {
            return;
        }
        else
        {
            var health = this.buildingState.BuildingHealth;
            // Example: at 400 health a recorded 250 gives a difference of 150, which DisplayDamage
            // then shows as damage.
            var difference = health.UpdateHealthTo(healthValue);
            health.DisplayDamage(difference);
        }
    }

    private void AimHandler(Vector3 startPosition, Vector3 stopPosition, float duration)
    {
        var fixedY = Vector3.up * 4.0f;

        // Bug out if no movement is possible.
        var destination = (stopPosition - this.transform.position);
        // Both directions run from the building to the recorded points and are flattened to the
        // ground plane, so only the heading counts.
        destination.y = 0.0f;
        destination.Normalize();

        // With no duration the building faces the stop point at once and any running turn stops.
        if (duration <= 0.0f)
        {
            this.aiming = false;
		        if (this.archer != null)
		        {
		            archer.SetDirection(destination);
		        }
		        else if (this.turret != null)
		        {
		            turret.SetDirection(destination);
		        }

			

            Debug.DrawRay(stopPosition, fixedY, Color.cyan, 10.0f);
            return;
        }

        var source = (startPosition - this.transform.position);
        source.y = 0.0f;
        source.Normalize();

                if (this.archer != null)
                {
                    // Faces the start direction at once; Update then turns toward the stop
                    // direction from here.
                    archer.SetDirection(source);
                }
                else if (this.turret != null)
                {
                    turret.SetDirection(source);
                }


        var initialAngle = GeneralHelper.GetAngleFromDirection(source);
        var finalAngle = GeneralHelper.GetAngleFromDirection(destination);

        this.lookAngle = finalAngle;
        this.lookInterpolationAngle = initialAngle;
        this.aimDuration = duration;
        this.lookInterpolationDuration = duration;
        this.aiming = true;

        Debug.DrawLine(this.transform.position + fixedY, startPosition + fixedY, Color.green, 10.0f);
        Debug.DrawLine(this.transform.position + fixedY, stopPosition + fixedY, Color.green, 10.0f);
    }
}
