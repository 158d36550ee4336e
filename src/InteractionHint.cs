/*
 * Floating icons that hover over a building or island to show collectable resources and a
 * hire-worker prompt. Two static maps keyed by instance ID keep at most one hint per building and
 * per island; the Add and SetHireWorker calls reuse an entry or instantiate the prefab, bind it,
 * run SetUp and register it, while the Remove calls unregister and destroy it. SetUp picks the
 * currency icon once, UpdateStatus refreshes visibility and tint, and UpdateAll refreshes every
 * registered hint. Pressing the collect item forwards to the build-mode or explore-mode UI.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Follow3dObject))]
public class InteractionHint : MonoBehaviour
{
	/// <summary>
	/// Building hints are keyed by BuildingState.InstanceID and island hints by
	/// Template.InstanceID; the maps are separate, so equal IDs from the two sources never collide.
	/// </summary>
	private static Dictionary<int, InteractionHint> hintsByBuildingID = new Dictionary<int, InteractionHint>();
	private static Dictionary<int, InteractionHint> hintsByIslandID = new Dictionary<int, InteractionHint>();

	public tk2dSprite hintHireWorker;
	public tk2dSprite hintCollectResource;

	public tk2dSprite currency1Icon;
	public tk2dSprite currency2Icon;
	public tk2dSprite currency3Icon;
	public tk2dTextMesh addMonkeys;
	public tk2dTextMesh storagefullText;
	
	public tk2dUIItem objCollectResource;
	public Color alertColor = Color.red;
	
	/// <summary>
	/// At most one of these two is set; every branch checks buildingState first.
	/// </summary>
	private BuildingState buildingState;
	private IslandWorldMap islandState;
	private Follow3dObject follower;

	private void OnEnable()
	{
		// OnDown rather than a click, so collection fires as soon as the item is pressed.
		objCollectResource.OnDown += OnCollectResClicked;
	}

	private void OnDisable()
	{
		objCollectResource.OnDown -= OnCollectResClicked;
	}

	public void UpdateStatus()
	{
		if (buildingState == null && islandState == null)
		{
			Debug.LogWarning("Trying to update an unbound interaction hint! Ignoring.");
			return;
		}

		Color newColor = Color.white;

		int curAmount, curCap;
		if (buildingState != null)
		{
			curAmount = buildingState.ResourceAmount;
			curCap = buildingState.Template.ResourceCapacity;
		}
		else
		{
			curAmount = islandState.ResourceAmount;
			curCap = islandState.Template.ResourceCapacity;
		}
		
		bool collectIconEnabled = false;
		
		int resourceID;
		if (buildingState != null)
			resourceID = buildingState.Template.ResourceType;
		else
			resourceID = islandState.Template.ResourceType;

		// Resource type 0 or below never shows the collect icon and leaves the tint white.
		if (resourceID > 0)
		{
			// Shown when the amount reaches GatherIndicatorThreshold, or for small stores
			// (capacity under 20) as soon as anything is stored, so a capacity-10 building holding
			// 3 shows it even when 3 is below the threshold.
			collectIconEnabled = collectIconEnabled || curAmount >= GameConfiguration.GatherIndicatorThreshold || (curCap < 20 && curAmount > 0);

			// Only types above 1 check the player's total storage; when it is full the icon is
			// tinted alertColor and the storage-full label is shown.
			if (resourceID > 1)
			{
				bool allStorageFull = GameState.PlayerState.ComputeResourceStorageAmount(resourceID) >= GameState.PlayerState.ComputeResourceStorageCapacity(resourceID);
				if (allStorageFull)
					newColor = alertColor;
				storagefullText.gameObject.SetActive(allStorageFull);
			}
		}

		hintCollectResource.color = newColor;
		hintCollectResource.gameObject.SetActive(collectIconEnabled);
			
		if(follower != null)
		{
			GameObject resourceTrigger;
			if (buildingState != null)
			{
				resourceTrigger = buildingState.BuildingObject;
			}
			else
			{
				resourceTrigger = islandState.gameObject;

			}

			// Retargets only when the bound object has changed.
			if(follower.Target != resourceTrigger)
			{
				follower.Target = resourceTrigger;
			}
		}
	}

	private void SetUp()
	{
		if (buildingState == null && islandState == null)
		{
			Debug.LogWarning("Trying to set up an unbound interaction hint! Ignoring.");
			return;
		}

		// Every sub-icon is hidden first so that only the one chosen below ends up visible.
		storagefullText.text = LocalizationDB.GetStringForID(256);
		storagefullText.gameObject.SetActive(false);
		hintHireWorker.gameObject.SetActive(false);
		hintCollectResource.gameObject.SetActive(false);
		
		currency1Icon.gameObject.SetActive(false);
		currency2Icon.gameObject.SetActive(false);
		currency3Icon.gameObject.SetActive(false);
		
		hintCollectResource.color = Color.white;
		
		int type;
		if (buildingState != null)
			type = buildingState.Template.ResourceType;
		else
			type = islandState.Template.ResourceType;
		
		// Types 1, 2 and 3 each show their own currency icon; any other type logs an error and
		// leaves all three hidden, but setup still continues.
		switch (type)
		{
			case 1:
				currency1Icon.gameObject.SetActive(true);
				break;
			
			case 2:
				currency2Icon.gameObject.SetActive(true);
				break;
				
			case 3:
				currency3Icon.gameObject.SetActive(true);
				break;
			
			default:
				Debug.LogError("Interaction hint cannot handle unknown resource type ID " + type + "!");
				break;
		}
		
		// Applies the initial collect-icon state straight away.
		UpdateStatus();
	}

	/// <summary>
	/// Only empties the maps; hint objects already created are not destroyed here.
	/// </summary>
	public static void Initialize()
	{
		hintsByBuildingID.Clear();
		hintsByIslandID.Clear();
	}

	public static InteractionHint AddToBuilding(BuildingState buildingState)
	{
		int instanceID = buildingState.InstanceID;

		InteractionHint hint;
		// A reused hint keeps its original binding and skips SetUp; only its follower target is
		// refreshed.
		if (hintsByBuildingID.ContainsKey(instanceID))
		{
			hint = hintsByBuildingID[instanceID];
		}
		else
		{
			GameObject hintObject = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.InteractionHint);
			hintObject.transform.parent = PrefabLibrary.ActiveInstance.BuildingsParent;

			hint = hintObject.GetComponent<InteractionHint>();
			hint.buildingState = buildingState;
			hint.islandState = null;
			hint.SetUp();

			hintsByBuildingID.Add(instanceID, hint);
		}


		// The follower is fetched and retargeted on every call, for new and reused hints alike.
		hint.follower = hint.GetComponent<Follow3dObject>();
		hint.follower.Target = buildingState.BuildingObject;

		return hint;
	}

	public static void RemoveFromBuilding(BuildingState buildingState)
	{
		int instanceID = buildingState.InstanceID;

		if (!hintsByBuildingID.ContainsKey(instanceID))
		{
			return;
		}

		InteractionHint hint = hintsByBuildingID[instanceID];
		// Unregistered before destroying; the null check also catches a hint whose GameObject
		// Unity has already destroyed.
		hintsByBuildingID.Remove(instanceID);

		if (hint != null)
		{
			hint.buildingState = null;
			Destroy(hint.gameObject);
		}
	}
	
	public static InteractionHint SetHireWorkerForBuilding(BuildingState buildingState)
	{
		int instanceID = buildingState.InstanceID;

		InteractionHint hint;
		if (hintsByBuildingID.ContainsKey(instanceID))
		{
			hint = hintsByBuildingID[instanceID];
			// If the hire-worker icon is already showing, the hint is returned unchanged, without
			// retargeting or rescaling.
			if (hint.hintHireWorker.gameObject.activeSelf) return hint;
		}
		else
		{
			GameObject hintObject = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.InteractionHint);
			hintObject.transform.parent = PrefabLibrary.ActiveInstance.BuildingsParent;

			hint = hintObject.GetComponent<InteractionHint>();
			// Only hints created here get addMonkeys cleared.
			hint.addMonkeys.text = string.Empty;
			hint.buildingState = buildingState;
			hint.islandState = null;
			
			hint.SetUp();

			hintsByBuildingID.Add(instanceID, hint);
		}
		
		hint.hintHireWorker.gameObject.SetActive(true);

		hint.follower = hint.GetComponent<Follow3dObject>();
		hint.follower.Target = buildingState.BuildingObject;
		// This scale is set here only; AddToBuilding never resets it, so a hint later reused
		// through AddToBuilding keeps 0.1.
		hint.follower.scaleFactor = 0.1f;

		return hint;
	}

	public static void UnsetHireWorkerForBuilding(BuildingState buildingState)
	{
		int instanceID = buildingState.InstanceID;

		if (!hintsByBuildingID.ContainsKey(instanceID))
		{
			return;
		}

		InteractionHint hint = hintsByBuildingID[instanceID];

		// Only hides the hire-worker sprite; the hint stays registered and visible.
		if (!hint.hintHireWorker.gameObject.activeSelf) return;
		hint.hintHireWorker.gameObject.SetActive(false);

	}

	public static InteractionHint AddToIsland(IslandWorldMap islandState)
	{
		int instanceID = islandState.Template.InstanceID;
		
		InteractionHint hint;
		if (hintsByIslandID.ContainsKey(instanceID))
		{
			hint = hintsByIslandID[instanceID];
		}
		else
		{
			GameObject hintObject = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.InteractionHint);
			// Island hints are parented beside their island rather than under BuildingsParent.
			hintObject.transform.parent = islandState.transform.parent;

			hint = hintObject.GetComponent<InteractionHint>();
			hint.buildingState = null;
			hint.islandState = islandState;
			hint.SetUp();

			hintsByIslandID.Add(instanceID, hint);
		}

		hint.follower = hint.GetComponent<Follow3dObject>();
		hint.follower.Target = islandState.gameObject;
		hint.follower.scaleFactor = 0.045f;

		return hint;
	}

	public static void RemoveFromIsland(IslandWorldMap islandState)
	{
		int instanceID = islandState.Template.InstanceID;
		
		if (!hintsByIslandID.ContainsKey(instanceID))
		{
			return;
		}
		
		InteractionHint hint = hintsByIslandID[instanceID];
		hintsByIslandID.Remove(instanceID);

		hint.islandState = null;
		
		if (hint != null)
		{
			Destroy(hint.gameObject);
		}
	}
	
	/// <summary>
	/// Collection is routed by binding: buildings to BuildModeUI, islands to ExploreModeUI.
	/// </summary>
	private void OnCollectResClicked()
	{
		if (buildingState != null)
		{
			BuildModeUI.ActiveInstance.CollectResources(buildingState);
		}
		else if (islandState != null)
		{
			ExploreModeUI.ActiveInstance.CollectResources(islandState);
		}
		else
		{
			Debug.LogWarning("Cannot collect resources for unbound interaction hint! Ignoring.");
		}
	}
	
	/// <summary>
	/// Returns false when no hint is registered, when its object is inactive, or when the ray hits
	/// nothing; otherwise true only if the first collider hit by the ray cast from the tk2d camera
	/// belongs to the collect item.
	/// </summary>
	public static bool IsPointerInsideBuildingHint(Vector3 pointerPosition, BuildingState buildingState)
	{
		if (!hintsByBuildingID.ContainsKey(buildingState.InstanceID)) return false;
		InteractionHint hint = hintsByBuildingID[buildingState.InstanceID];
		if (!hint.gameObject.activeSelf) return false;

		Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(pointerPosition);
		RaycastHit hitInfo;
		if (!Physics.Raycast(ray, out hitInfo)) return false;
		
		bool hintHit = hitInfo.collider.gameObject == hint.objCollectResource.gameObject;
		return hintHit;
	}
	
	public static bool IsPointerInsideIslandHint(Vector3 pointerPosition, IslandWorldMap islandState)
	{
		if (!hintsByIslandID.ContainsKey(islandState.Template.InstanceID)) return false;
		InteractionHint hint = hintsByIslandID[islandState.Template.InstanceID];
		if (!hint.gameObject.activeSelf) return false;

		Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(pointerPosition);
		RaycastHit hitInfo;
		if (!Physics.Raycast(ray, out hitInfo)) return false;
		
		bool hintHit = hitInfo.collider.gameObject == hint.objCollectResource.gameObject;
		return hintHit;
	}

	/// <summary>
	/// Iterates the live map values, so UpdateStatus must not add or remove hints while this loop
	/// runs.
	/// </summary>
	public static void UpdateAll()
	{
		foreach (InteractionHint hint in hintsByBuildingID.Values)
		{
			hint.UpdateStatus();
		}
		foreach (InteractionHint hint in hintsByIslandID.Values)
		{
			hint.UpdateStatus();
		}
	}
}
