using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Component of the buildings.
/// </summary>
public class Building : MonoBehaviour {

    #region [Fields/Properties implementation]
    /// <summary>
    /// BuildingState bound in Initialize; the marker methods assume it is set.
    /// </summary>
    private BuildingState _state;
    public BuildingState State
    {
        get { return this._state; }
    }

	private tk2dSprite upgrademarker;
	private GameObject scaffolding;
	private TrainHint trainMarker;
	
	private bool upgradeAffordable;
	#endregion

	/// <summary>
	/// Must run before UpdateUpgradeMarker or updateTrainMarker; the marker children are looked up
	/// once here and cached.
	/// </summary>
	public void Initialize(BuildingState buildingState)
    {
        this._state = buildingState;

		// tries to figure out if the current building object has an upgrade marker child element
		GameObject temp = ObjectFinders.FindDeepChildWithTag(this._state.BuildingObject, "UpgradeMarker");
		if (temp != null) {
			this.upgrademarker = temp.GetComponent<tk2dSprite>();
		}
		
		GameObject scaf = ObjectFinders.FindDeepChildWithTag(this._state.BuildingObject, "Scaffolding");
		if(scaf != null) {
			this.scaffolding = scaf;
		}
		
		GameObject trainHint = ObjectFinders.FindChildWithTag(this._state.BuildingObject, "TrainHint");
		if(trainHint != null) {
			this.trainMarker = trainHint.GetComponent<TrainHint>();
		}

		
		this.UpdateUpgradeMarker();
    }

	/// <summary>
	/// Updates the scaffolding, the train marker and the upgrade marker.
	/// </summary>
	public void UpdateUpgradeMarker() {
		
		if (this._state.BuildingObject == null) {
			return;
		}
		
		// scaffolding
		if(this.scaffolding != null) {
			// Status values 1 and 2 show the scaffolding.
			this.scaffolding.SetActive(this._state.Status == BuildingStatus.UPGRADING || this._state.Status == BuildingStatus.CONSTRUCTION);
		}
		this.updateTrainMarker();
		
		// upgrade marker
		if (this.upgrademarker != null) {
	        // isUpgradeable also refreshes upgradeAffordable, so it must run before that flag is
	        // read below.
	        this.upgrademarker.gameObject.SetActive(this.isUpgradeable());

	        if (this.upgradeAffordable) {
				// The beginner hint text is only handled below player level 4 and is hidden when
				// the upgrade is unaffordable.
				if(GameState.PlayerState.Level < 4) {
					GameObject hintText = ObjectFinders.FindChildWithTag(this.upgrademarker.gameObject, "BeginnerHint");
					if(hintText != null) {
						tk2dTextMesh text = hintText.GetComponent<tk2dTextMesh>();
						text.color = PrefabLibrary.ActiveInstance.ColorHealthbarAllies;
					}
				}
	        	SpriteHelper.CopySpriteFrom(this.upgrademarker, PrefabLibrary.ActiveInstance.upgradeSpriteResource);
	        } else {
				if(GameState.PlayerState.Level < 4) {
					GameObject hintText = ObjectFinders.FindChildWithTag(this.upgrademarker.gameObject, "BeginnerHint");
					if(hintText != null) {
						tk2dTextMesh text = hintText.GetComponent<tk2dTextMesh>();
						text.color = Color.clear;
					}
				}
	        	SpriteHelper.CopySpriteFrom(this.upgrademarker, PrefabLibrary.ActiveInstance.upgradeSpriteJewels);				
	        }
		}
	}
	
	public void updateTrainMarker() {
		if(this.trainMarker != null) {
			this.trainMarker.updateState(this.State);
		}
	}

    /// <summary>
    /// Checks if the building is upgradeable and whether the upgrade is affordable.
    /// </summary>
    public bool isUpgradeable()
    {
        BuildingTemplate nextLevel = TemplateDB.GetNextLevelBuildingTemplate(this._state.Template);
		// Affordability is computed before any early return, so the flag is fresh even when no
		// marker is shown; jewel-priced upgrades never count as affordable.
		this.upgradeAffordable = GameState.PlayerCanAfford(nextLevel.BuildResource, nextLevel.BuildCost, false) && !(nextLevel.BuildResource == (int)GameResource.Jewels);

		// The last requirement is only needed for the tutorial.
		if (GameState.ActiveMode != GameState.BUILDMODE || this._state.Status != BuildingStatus.IDLE) {
			return false;
		}
		
		// A next template at or below the current level means the building is already at its top
		// level.
		if (nextLevel.Level <= _state.Template.Level) {
			return false;
		}
		else {
			// If the building gets unlocked by another building, check that other building completion
			// before showing the marker.
			if (TemplateDB.GetMinUserLevelForBuilding(nextLevel.ID) > GameState.PlayerState.Level) {
				return false;
			}
			
			if (nextLevel.UnlockedByID > 0) {
				BuildingTemplate unlockingBuilding = TemplateDB.GetBuildingTemplateByID(nextLevel.UnlockedByID);
				int maxLevelForUnlockingTypeID = Grid.ActiveInstance.GetMaxLevelForTypeID(unlockingBuilding.TypeID);
				
				// The building that unlocks the next level must exist on the grid at its required
				// level.
				if (unlockingBuilding.Level > maxLevelForUnlockingTypeID) {
					return false;
				}
			}

			
			return true;
		}
    }

    /// <summary>
    /// Plays the react to attack animation for all buildings
    /// is only called when in home mode.
    /// </summary>
    public void ReactToDamage()
    {
        // DontRequireReceiver keeps children without a PlayAttackedAnim method from logging
        // errors.
        base.gameObject.BroadcastMessage("PlayAttackedAnim", SendMessageOptions.DontRequireReceiver);
    }

    public void Destruct()
    {
        // Obstacle-filtered buildings are walls; they use the shared obstacle wreck prefab and
        // force a perimeter update.
        bool isWall = _state.Template.Filter.Contains(BuildingFilter.OBSTACLE_BIT);

        // Spawn the destroyed version prefab, if it exists
        if (_state.DestroyedPrefab)
        {
            GameObject obj;

            // just instantiate like normal when it's not an obstacle
            if (!isWall)
            {
                // Add to the buildings parent
                obj = (GameObject)Instantiate(_state.DestroyedPrefab, transform.position, Quaternion.identity);
                obj.transform.parent = PrefabLibrary.ActiveInstance.BuildingsParent;
            }
            else
            {
                // when it's an obstacle, lower it slightly and use the obstacle destruct prefab

                Vector3 position = transform.position;
                // The wall is lowered slightly so it and the wreck spawned at the same spot do not
                // z-fight.
                position.y -= 0.01f;
                transform.position = position;

                obj = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.ObstacleDestructPrefab, transform.position, Quaternion.identity);
                obj.transform.parent = PrefabLibrary.ActiveInstance.BuildingsParent;
            }

            // Play the destruction fx
            FxHelper.BuildingDestructionFx(obj.transform.position, _state.Template.Size);
            
            // If the building contains storable resource amount put that in a worldText
            if (this._state.ResourceAmount > 0) {
                // The stored resource label is tied to the wreck object and only appears when a
                // destroyed prefab exists.
                WorldText.Create(obj, HumanReadable.StringOfInt(this._state.ResourceAmount), this._state.Template.ResourceType);
            }
        }
		
		// we also need the collectable resource by it's own collect ( aka. any other statue )
        if (this._state.ResourceAmount > 0 && GameState.ActiveMode == GameState.BATTLEMODE && this._state.ResourceAmount > 0 && _state.Status != BuildingStatus.CONSTRUCTION && _state.Template.ResourceGenerationPerHour > 0 && _state.Template.Filter.Contains(BuildingFilter.RESOURCE_BIT)) {
			FxHelper.CreateCollectFx(this._state.BuildingObject.transform.localPosition, this._state.Template.ResourceType);

			ResourceCollectTweener.ActiveInstance.CollectResource(this._state.Template.ResourceType, 5, this._state.BuildingObject.transform.localPosition);
			SoundHelper.play3DSound(this._state.Template.ResourceType + "_collect_resource", this._state.BuildingObject.transform.position);
		}
        // After removal from the grid, walls must rebuild the perimeter so the pathing and
        // obstacle list lose the destroyed segment.
        Grid.ActiveInstance.DestroyBuilding(_state);

        // Update obstacle list when an obstacle has been destroyed
        if (isWall)
            Grid.ActiveInstance.UpdatePerimeter();
    }
}
