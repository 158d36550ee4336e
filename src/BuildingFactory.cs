using UnityEngine;

public class BuildingFactory {

	/*
	 * 
	 * Main Prefab Setup Functions
	 * 
	 * */


	/** This sets up a building instance. It creates its prefab. **/
	public static void CreateBuilding (BuildingState buildingState, GameObject buildingPrefab, GameObject destroyedPrefab) {
		
		if(buildingState == null) {
			Debug.LogError("An invalid building state has been passed!");
			return;
		}

		if(buildingPrefab == null) {
			Debug.LogWarning("The building instance " +buildingState.InstanceID+ " has no valid prefab! Using default prefab.");
			buildingPrefab = PrefabLibrary.ActiveInstance.UnknownBuildingPrefab;
		}
		
		BuildingTemplate template = buildingState.Template;	
		
		if(template == null) {
			Debug.LogError("The building instance "+ buildingState.InstanceID +" has no valid template!");
			return;
		}

		// Both null checks must run before anything is instantiated, so an invalid state leaves no
		// object in the scene.
		GameObject buildingObject = (GameObject) Object.Instantiate(buildingPrefab);
		buildingObject.transform.parent = PrefabLibrary.ActiveInstance.BuildingsParent;
		buildingObject.tag = "Movable";
		buildingObject.layer = 8; // "Building layer"

		// Store the buildingObject in the buildingState.
		buildingState.BuildingObject = buildingObject;


		// A prefab without a child tagged "BuildingSprite" gives null here, and the next line
		// throws. Shooter, spawner, trap and range-ring setup all attach to this sprite, not to
		// buildingObject.
		GameObject buildingSprite = FindChildWithTag(buildingObject, "BuildingSprite");
		// Store the initial world position of buildingSprite, as it will be set
		Vector3 buildingSpritePosition = buildingSprite.transform.position;

		// make buildingSprite a child of buildingObject
		buildingSprite.transform.parent = buildingObject.transform; 
		// Since the position of buildingSprite is automatically recalculated relative to
		// its new parent, it must be set globally for the building to behave.
		buildingSprite.transform.localPosition = buildingSpritePosition;


		// Add a collider to the building.
		// Very important. Used for placement validation and for deciding whether a building has been clicked
		BoxCollider buildingCollider = buildingObject.AddComponent<BoxCollider>();
		buildingCollider.isTrigger = true;  // not colliding physically, only coverage checked
		buildingCollider.center = Vector3.zero;

		// The trigger box matches the square footprint and is only 0.5 high, flat on the ground.
		buildingCollider.size = new Vector3(template.Size, 0.5f, template.Size);

		// Add navmesh cut
		Pathfinding.NavmeshCut navmeshCut = buildingObject.AddComponent<Pathfinding.NavmeshCut>();		
		// The cut starts at 95% of the footprint. Walls then grow by 10% and other buildings
		// shrink by 10%. For Size 4 that gives 3.8, then 4.18 for a wall and 3.42 for the rest.
		navmeshCut.rectangleSize = new Vector2(template.Size*0.95f, template.Size*0.95f);
		navmeshCut.isDual = false;
		if (template.Filter.Contains(BuildingFilter.WALL)) {
			navmeshCut.rectangleSize += navmeshCut.rectangleSize*0.1f;
			navmeshCut.isDual = true;
			// In these modes the wall cut stays single rather than dual, so the navmesh is
			// actually cut down around the walls.
			if (GameState.ActiveMode == GameState.BUILDMODE || GameState.ActiveMode == GameState.SCOUTMODE 
				|| GameState.ActiveMode == GameState.VISITMODE) {
				navmeshCut.isDual = false;
			}
		} else {
			navmeshCut.rectangleSize -= navmeshCut.rectangleSize*0.1f;
		}





		buildingState.DestroyedPrefab = destroyedPrefab;

		// Add main Building script component
		Building buildingScript = buildingObject.AddComponent<Building>();
		// DestroyedPrefab is assigned before Initialize so the Building script can read it there.
		buildingScript.Initialize(buildingState);		


		// Add the healthbar
		buildingState.BuildingHealth = buildingObject.AddComponent<Health>();
		
		Color healthbarColor;
		if(GameState.ActiveMode == GameState.REPLAYMODE) {
			healthbarColor = PrefabLibrary.ActiveInstance.ColorHealthbarAllies;
		} else {
			healthbarColor = PrefabLibrary.ActiveInstance.ColorHealthbarEnemies;
		}
				
		// Only in build mode are the buildings the player's own, the defending side.
		buildingState.BuildingHealth.Initialize(template.Health, healthbarColor, GameState.ActiveMode == GameState.BUILDMODE);


		// Add further special components depending on the template filter bits
		if(template.Filter.Contains(BuildingFilter.SHOOTER_BIT)) {
			// Only one behaviour is attached, in priority order shooter, spawner, trap. A template
			// with several bits gets the first one only.
			SetUpShooter(buildingState, buildingSprite);
		} else if (template.Filter.Contains(BuildingFilter.SPAWNER_BIT)) {
			SetUpSpawner(buildingState, buildingSprite);
		} else if (template.Filter.Contains(BuildingFilter.TRAP_BIT)) {
			SetUpTrap(buildingState, buildingSprite);
		} else {
			// This is, if it is no attacking building, a passive building. 
			UnarmedBuilding unarmedBuilding = buildingObject.AddComponent<UnarmedBuilding>();
			unarmedBuilding.SetUp(buildingState);
			buildingState.Kind = UnarmedBuilding.KIND;
		}

		// Add a range indicator
		if(template.AttackRangeMax > 0f) {
			SetUpRangeIndicator(buildingSprite, template);
		}
		
		
		// Set the object name, to be shown in the hierarchy pane
		SetBuildingName(buildingState);	
		
	}


	/** This sets up a ship asset instance. "Ship" is my internal term for an asset that is a whole spaceship.
	 * In this case, it is the main building in the tutorial game mode.
	**/
	public static void InitializeShip(BuildingState buildingState) {
		if(buildingState == null) {
			Debug.LogError("An invalid building state has been passed!");
			return;
		}
		
		BuildingTemplate template = buildingState.Template;	
		
		if(template == null) {
			Debug.LogError("The building instance "+ buildingState.InstanceID +" has no valid template!");
			return;
		}
		
		// Instantiate the building object
		
		GameObject shipModelPrefab = PrefabDB.ActiveInstance.GetBuildingModelPrefab(template.TypeID, template.Level);
		
		if(shipModelPrefab == null) {
			Debug.LogWarning("The building instance " +buildingState.InstanceID+ " has no valid prefab! Using default prefab.");
			shipModelPrefab = PrefabLibrary.ActiveInstance.UnknownBuildingPrefab;
		}
		
		
		GameObject buildingObject = (GameObject) Object.Instantiate(shipModelPrefab);
		buildingObject.transform.parent = PrefabLibrary.ActiveInstance.BuildingsParent;
		// The ship is always placed at ShipBuildPosition, whatever position the state holds.
		buildingObject.transform.position = PrefabLibrary.ActiveInstance.ShipBuildPosition.position;
		buildingObject.transform.rotation = PrefabLibrary.ActiveInstance.ShipBuildPosition.rotation;	
		buildingObject.tag = "Movable";
		buildingObject.layer = 8; // "Building layer"
		
		// Add a collider to the ship.
		BoxCollider buildingCollider = buildingObject.AddComponent<BoxCollider>();
		buildingCollider.isTrigger = true;  // not colliding physically
		buildingCollider.center = Vector3.zero;
		
		// The ship box is 25 high, much taller than a building's box, and it has no navmesh cut.
		buildingCollider.size = new Vector3(template.Size,25f,template.Size);
		
		// Store the buildingObject in the buildingState.
		buildingState.BuildingObject = buildingObject;
		
		// Ship assets have no health bar in the game.
		buildingState.BuildingHealth = null;

		
		// Add main Building script component
		Building buildingScript = buildingObject.AddComponent<Building>();
		buildingScript.Initialize(buildingState);	
			
		// Set the object name, to be shown in the hierarchy pane
		SetBuildingName(buildingState);	
		
	}
	
	/**
	 * As the introduction of the highscore screen, I added the ship asset de-initialization.
	 * It does nothing more than deleting a ship asset from the game's scene.
	 * 
	 * @param buildingState The building state of to be deleted building (ship assets are created as buildings)
	**/
	public static void DeinitializeShip(BuildingState buildingState) {
		// buildingState must not be null. A ship that was never created is simply ignored.
		GameObject buildingObject = buildingState.BuildingObject;
		if(buildingObject == null) {
			return;
		}
		// Destroy runs at the end of the frame, so the object can still be found until then.
		Object.Destroy(buildingObject);
		buildingState.BuildingObject = null;
		buildingState.BuildingHealth = null;
	}
	
	
	public static void UpdateFillState(BuildingState buildingState) {
		// Only gold and chicken storages show fill levels.
		if(buildingState.Template.ResourceType != GameResource.Gold 
				&& buildingState.Template.ResourceType != GameResource.Chicken) {
			return;
		}
		
		GameObject buildingObject = buildingState.BuildingObject;
		if(buildingObject == null) {
			return;
		}
		string spriteName = null;
		
		float gm_sr = 1f;
		if(GameState.ActiveMode == GameState.VISITMODE) {
			gm_sr = 0.2f;
		}
		// The fill ratio uses only 20% of the capacity in visit mode. For example, 40 units
		// with capacity 100 gives 0.4 normally and 2.0 there. A zero capacity yields infinity or
		// NaN, not an exception.
		float percFilled = 1f * buildingState.ResourceAmount / (buildingState.Template.ResourceCapacity*gm_sr);
		
		// Below 0.25, or when the ratio is NaN, spriteName stays null, so all four fill sprites
		// end up hidden.
		if(percFilled >= 1f) {
			spriteName = "fill_100";
		} else if(percFilled >= 0.75f) {
			spriteName = "fill_75";
		} else if (percFilled >= 0.5f) {
			spriteName = "fill_50";
		} else if (percFilled >= 0.25f) {
			spriteName = "fill_25";
		}
		
		// All four levels are hidden first, so at most one fill sprite is left active after this
		// method.
		GameObject fillSprite = FindChildWithName(buildingObject, "fill_100");
		if(fillSprite != null) {
			fillSprite.SetActive(false);
		}
		
		fillSprite = FindChildWithName(buildingObject, "fill_75");
		if(fillSprite != null) {
			fillSprite.SetActive(false);
		}
		
		fillSprite = FindChildWithName(buildingObject, "fill_50");
		if(fillSprite != null) {
			fillSprite.SetActive(false);
		}
		
		fillSprite = FindChildWithName(buildingObject, "fill_25");
		if(fillSprite != null) {
			fillSprite.SetActive(false);
		}
		
		// With a null name, no child matches because child names are never null, so nothing is
		// shown.
		fillSprite = FindChildWithName(buildingObject, spriteName);
		if(fillSprite != null) {
			fillSprite.SetActive(true);
		}
		
	}

	
	public static bool setResourceFillSprite(GameObject buildingObject, float percFilled, tk2dSprite targetSprite ) {
		if(buildingObject == null) {
			return false;
		}
		
		string spriteName = null;
		
		// Same thresholds as UpdateFillState. The caller supplies the ratio, and below 0.25 no
		// sprite is set and false is returned.
		if(percFilled >= 1f) {
			spriteName = "fill_100";
		} else if(percFilled >= 0.75f) {
			spriteName = "fill_75";
		} else if (percFilled >= 0.5f) {
			spriteName = "fill_50";
		} else if (percFilled >= 0.25f) {
			spriteName = "fill_25";
		} else {
			return false;
		}
		
		GameObject fillSprite = BuildingFactory.FindChildWithName(buildingObject, spriteName);
		if(fillSprite != null) {
			Vector3 fill_localPosition = fillSprite.transform.localPosition;
			tk2dSprite ft_sprite = fillSprite.GetComponent<tk2dSprite>();
			// The stored fill offset is scaled by the target sprite's scale. Depth is taken from
			// the target sprite so it keeps its own draw order.
			fill_localPosition.x = fill_localPosition.x * targetSprite.scale.x;
			fill_localPosition.y = fill_localPosition.y * targetSprite.scale.y;
			fill_localPosition.z = targetSprite.transform.localPosition.z; 			// Handle z depth as in printing sprite
			targetSprite.SetSprite(ft_sprite.Collection, ft_sprite.GetCurrentSpriteDef().name);
			targetSprite.transform.localPosition = fill_localPosition; 
			return true;
		}
		return false;
	}

	public static string GetDescriptiveBuildingName(BuildingState buildingState) {
		return buildingState.Template.Name + " Level " + buildingState.Template.Level
				+ " (ID " + buildingState.InstanceID + ", replay " + buildingState.ReplayIndex + ")";
	}
	
	public static void SetBuildingName(BuildingState buildingState) {
		// BuildingObject must already be set, which is why both creators call this last.
		buildingState.BuildingObject.name = GetDescriptiveBuildingName(buildingState);		
	}

	public static string GetDescriptiveAgentName(AgentState agentState)
	{
		if (agentState != null)
		{
			return agentState.Template.Name + " Level " + agentState.Template.Level
					+ " (ID " + agentState.InstanceID + ", replay " + agentState.ReplayIndex + ")";
		}
		else
		{
			Debug.LogWarning("tried to GetDescriptiveAgentName of agentstate null!");
			// A placeholder name is returned rather than throwing. SetAgentName still needs a
			// non-null state.
			return "Captain Null";
		}
	}

	public static void SetAgentName(AgentState agentState)
	{
		agentState.AgentObject.name = GetDescriptiveAgentName(agentState);
	}

	/*
	 * 
	 *  Private Helper functions:
	 * 
	 * */
	
	/** Finds a child of the given parent object that has the given tag. */
	private static GameObject FindChildWithTag(GameObject parentObject, string tag) {
		GameObject childCandidate = null;
		Transform parentTransform = parentObject.transform;
		// Only direct children are searched, and the first match in child order is returned.
		for(int i = 0; i < parentTransform.childCount; i++) {
			childCandidate = parentTransform.GetChild(i).gameObject;
			if(!childCandidate.CompareTag(tag)) continue;
			
			return childCandidate;
		}
		return null;
	}
	
	/** Finds a child with the given name (recursive seek)*/
	private static GameObject FindChildWithName(GameObject parentObject, string name) {
		GameObject childCandidate = null;
		GameObject foundChild = null;
		Transform parentTransform = parentObject.transform;
		for(int i = 0; i < parentTransform.childCount; i++) {
			childCandidate = parentTransform.GetChild(i).gameObject;
			if(childCandidate.name == name) {
				return childCandidate; 
			}
			foundChild = FindChildWithName(childCandidate, name);
			if(foundChild != null) {
				return foundChild;
			}
		}
		return null;
	}
	
	/** Instantiates a range indicator */
	private static void SetUpRangeIndicator(GameObject buildingObject, BuildingTemplate template) {
		
		Vector3 indicatorPosition = buildingObject.transform.position;
		indicatorPosition.y = 0.2f; // a bit above the ground
		
		// the outer ring		
		GameObject rangeIndicator = (GameObject) Object.Instantiate(PrefabLibrary.ActiveInstance.RangeIndicator, indicatorPosition, Quaternion.identity);
		// The ring prefab is laid flat by pointing its forward axis up. Its x and y scale then
		// equal the range in world units before parenting.
		rangeIndicator.transform.forward = Vector3.up;
		rangeIndicator.transform.localScale = new Vector3(template.AttackRangeMax, template.AttackRangeMax, 1f);
		// The outer ring is parented to the sprite's parent, which is buildingObject, so it is
		// destroyed with the building. It does not take on the sprite's own transform.
		rangeIndicator.transform.parent = buildingObject.transform.parent;
		
		
		// and the inner ring
		if(template.AttackRangeMin > 0f) {
			Transform outerRing = rangeIndicator.transform;
			rangeIndicator = (GameObject) Object.Instantiate(PrefabLibrary.ActiveInstance.RangeIndicator, indicatorPosition, Quaternion.identity);
			rangeIndicator.transform.forward = Vector3.up;
			rangeIndicator.transform.localScale = new Vector3(template.AttackRangeMin, template.AttackRangeMin, 1f);	
			// The inner ring is parented to the outer ring after it has been scaled. Its world
			// scale therefore becomes the product of the two ranges, not AttackRangeMin alone.
			rangeIndicator.transform.parent = outerRing;
		}

	}
	
	/** Initializes the shooting mechanism of the building */
	private static void SetUpShooter(BuildingState buildingState, GameObject buildingObject) {
		
		GameObject fxPositionObject = FindChildWithTag(buildingObject, "FxPosition");
		GameObject turretObject = FindChildWithTag(buildingObject, "Turret");
		Transform fxPosition = null;
		if(fxPositionObject != null) {
			fxPosition = fxPositionObject.transform;
		}

		
		ShooterBuilding shooter = buildingObject.AddComponent<ShooterBuilding>();
		shooter.SetUp(buildingState, turretObject, fxPosition);
		buildingState.Kind = ShooterBuilding.KIND;
		// Shooter, spawner and trap behaviours stay disabled while the building is under
		// construction. Other code must enable them on completion.
		if(buildingState.Status == BuildingStatus.CONSTRUCTION) {
			shooter.enabled = false;
		}
	}
	
	/** Initializes a spawner building */
	private static void SetUpSpawner(BuildingState buildingState, GameObject buildingObject) {
		
		// The spawner is fetched, not added, so the sprite child must already carry a
		// SpawnerBuilding. Without one, the SetUp call throws.
		SpawnerBuilding spawner = buildingObject.GetComponent<SpawnerBuilding>();
		spawner.SetUp(buildingState);
		buildingState.Kind = SpawnerBuilding.KIND;
		if(buildingState.Status == BuildingStatus.CONSTRUCTION) {
			spawner.enabled = false;
		}
		
		// Add a sphere collider for tutorial spawn anomalies
		SphereCollider sphereCollider = buildingObject.AddComponent<SphereCollider>();
		sphereCollider.radius = buildingState.Template.AttackRangeMax;
		sphereCollider.isTrigger = true;
	}
	
	/** Initializes a trapping building */
	private static void SetUpTrap(BuildingState buildingState, GameObject buildingObject) {
		
		TrapBuilding trapper = buildingObject.AddComponent<TrapBuilding>();
		trapper.SetUp(buildingState);
		buildingState.Kind = TrapBuilding.KIND;
		if(buildingState.Status == BuildingStatus.CONSTRUCTION) {
			trapper.enabled = false;
		}
		
		// Add a sphere collider for tutorial spawn anomalies
		SphereCollider sphereCollider = buildingObject.AddComponent<SphereCollider>();
		sphereCollider.radius = buildingState.Template.AttackRangeMax;
		sphereCollider.isTrigger = true;
	}

	
}
