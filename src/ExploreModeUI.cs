/*
 * Turns mouse or touch input on the world map into camera panning and island actions through a
 * small state machine. Three static arrays, indexed by the State value, hold each state's enter,
 * update and exit handler. Update runs the current state's update every frame; SwitchToState runs
 * the old exit, stores the new state, then runs its enter. A press goes to Pick, which raycasts
 * for an island. From there, Select handles a tap or long press on an island, Hold and Drag pan
 * the DistanceCamera and hand it a fling on release, and Target acts on the chosen island. Public
 * methods send island commands to the server, and callbacks registered in Awake apply the replies.
 */
using UnityEngine;
using UnityBSONClient;

[RequireComponent(typeof(DistanceCamera))]
public class ExploreModeUI : MonoBehaviour
{
	private enum State
	{
		Idle,
		Hold,
		Drag,
		Pick,
		Select,
		Target,
		Scout
	}

	private delegate void StateDelegate(ExploreModeUI mode);

	private static ExploreModeUI activeInstance = null;
	/// <summary>
	/// Starts true, so PickUpdate never hits an island until BlockSelection(false) is called.
	/// </summary>
	private static bool blockSelection = true;
	/// <summary>
	/// Entries must stay in State order, seven per array, and null means the state has no handler.
	/// A new state needs a slot at the same index in all three arrays.
	/// </summary>
	private static StateDelegate[] stateEnters =
	{
		null,
		HoldEnter,
		null,
		PickEnter,
		null,
		null,
		null
	};

	/// <summary>
	/// Every state has an update handler, so Update calls the entry without a null check.
	/// </summary>
	private static StateDelegate[] stateUpdates =
	{
		IdleUpdate,
		HoldUpdate,
		DragUpdate,
		PickUpdate,
		SelectUpdate,
		TargetUpdate,
		ScoutUpdate
	};

	private static StateDelegate[] stateExits =
	{
		IdleExit,
		null,
		null,
		null,
		null,
		null,
		null
	};

	public static bool selectionBlocked
	{
		get { return blockSelection; }
	}
	
	public static ExploreModeUI ActiveInstance
	{
		get { return activeInstance; }
	}

	public static void BlockSelection(bool value)
	{
		blockSelection = value;
	}

	public void Scout(IslandWorldMap islandState)
	{
		// Fills the shared opponent state from the island's owner fields, sets the opponent
		// snapshot and sends a visit request. The Scout state's update does nothing, so the map
		// ignores input until OnEnable returns it to Idle.
		UserState opponentState = GameState.OpponentState;
		opponentState.Clear();
		opponentState.UserID = islandState.OwnerID;
		opponentState.Name = islandState.OwnerName;
		opponentState.ExperiencePoints = islandState.OwnerExperience;
		opponentState.Skulls = islandState.OwnerSkulls;
		
		Debug.Log("Scouting opponent with ID " + islandState.OwnerID + " on island " + islandState.Template.InstanceID + " via snapshot " + islandState.SnapshotID + ".");
		GameState.SetOpponentSnapshotID(islandState.SnapshotID, islandState.Template.Ring);
		CommandQueue.PushToServer(new ServerCmdIslandVisit(true, islandState.SnapshotID, islandState.OwnerID, -1, -1, islandState.Template.InstanceID));
		
		selection = null;
		SwitchToState(State.Scout);
	}
	
	public void ChangeEnemy(IslandWorldMap islandState)
	{
		// Collects every island owner ID above zero, skipping the -1 of unowned islands, and sends
		// them as the exclude list.
		System.Collections.ObjectModel.Collection<int> excludeList = new System.Collections.ObjectModel.Collection<int>();
		foreach (IslandWorldMap island in WorldMap.ActiveInstance.Islands)
		{
			if (island.OwnerID > 0)
			{
				excludeList.Add(island.OwnerID);
			}
		}
		
		CommandQueue.PushToServer(new ServerCmdIslandNewEnemy(islandState.Template.InstanceID, islandState.SnapshotID, excludeList, islandState.Template.Ring));
	}
	
	public void CollectResources(IslandWorldMap islandState)
	{
		int playerResourceAmount = GameState.PlayerState.ComputeResourceStorageAmount(islandState.Template.ResourceType);
		int playerResourceCapacity = GameState.PlayerState.ComputeResourceStorageCapacity(islandState.Template.ResourceType);

		// Returns when this resource's storage is full or the island holds nothing. A capacity of
		// 0 skips the full check: amount 100 with capacity 100 returns, but amount 100 with
		// capacity 0 continues.
		if ((playerResourceAmount >= playerResourceCapacity && playerResourceCapacity > 0) || islandState.ResourceAmount < 1)
		{
			return;
		}
		
		if (islandState.ResourceCollectionCooldown > 0)
		{
			return;
		}

		// Setting the cooldown before the request makes further taps return at the check above, so
		// no second grab is sent while it stays positive.
		islandState.ResourceCollectionCooldown = 5;

		FxHelper.CreateCollectFx(islandState.gameObject.transform.localPosition, islandState.Template.ResourceType);

		ResourceCollectTweener.ActiveInstance.CollectResource(islandState.Template.ResourceType, playerResourceAmount + 1, islandState.gameObject.transform.localPosition);
		
		SoundHelper.play3DSound(islandState.Template.ResourceType + "_collect_resource", islandState.gameObject.transform.position);
		
		WorldText.Create(islandState.gameObject, HumanReadable.StringOfInt(islandState.ResourceAmount), islandState.Template.ResourceType);
		CommandQueue.PushToServer(new ServerCmdIslandGrab(islandState.Template.InstanceID));
	}

	[Range(0.0f, 0.9f)]
	public float PointerThreshold = 0.01f;
	public float HoldSelectionDelay = 0.5f;
	
	private const string ButtonName = "Left Click";
	private DistanceCamera distanceCamera = null;

	private Vector3 lastMousePosition = new Vector3();

	private GameObject selection = null;
	private float selectionTime = 0.0f;
	
	private State state = State.Idle;

	void Awake()
	{
		activeInstance = this;
		distanceCamera = gameObject.GetComponent<DistanceCamera>();

		NetworkSetup();
	}

	void OnEnable()
	{
		// Re-enabling drops any interaction in progress and runs the old state's exit.
		if (state != State.Idle)
		{
			SwitchToState(State.Idle);
		}
	}

	void Update()
	{
		stateUpdates[(int)state](this);
	}

	private void NetworkSetup()
	{
		CommandProcessor.RegisterCallback(typeof(ClientCmdIslandGrabResp), ResourceCollectCallback);
		CommandProcessor.RegisterCallback(typeof(ClientCmdIslandNewEnemyResp), ChangeEnemyCallback);
	}
	
	private static void ResourceCollectCallback(IClientCmd command, Object parameter)
	{
		ClientCmdIslandGrabResp cmd = (ClientCmdIslandGrabResp)command;
		
		GameState.PlayerState.Jewels = cmd.credit.jewels;
		BuildModeUI.UpdatePlayerStorages(cmd.storageBuildings);
		IngameUi.ActiveInstance.UpdateValues();
		
		// The server's islandRef counts from 1, while Islands is indexed from 0.
		IslandWorldMap opponentIsland = WorldMap.ActiveInstance.Islands[cmd.island.islandRef - 1];
		opponentIsland.ResourceAmount = cmd.island.storage;
		
		IslandResourceTimer.UpdateAll();
	}
	
	private static void ChangeEnemyCallback(IClientCmd command, Object parameter)
	{
		ClientCmdIslandNewEnemyResp cmd = (ClientCmdIslandNewEnemyResp)command;
		
		GameState.PlayerState.Jewels = cmd.credit.jewels;
		BuildModeUI.UpdatePlayerStorages(cmd.storageBuildings);
		IngameUi.ActiveInstance.UpdateValues();
		
		WorldMapIslandDAO newIsland = cmd.island;
		// errorCode -1 means accepted; only then are the owner, storage and cooldown replaced.
		if (cmd.errorCode == -1)
		{
			IslandWorldMap islandState = WorldMap.ActiveInstance.Islands[newIsland.islandRef - 1];
			Debug.Log("Server has accepted the change of the enemy on island " + islandState.Template.InstanceID + " from " + islandState.OwnerName + " to " + newIsland.userName + ".");

			islandState.SetOpponent(newIsland.userName, newIsland.userXp, newIsland.userSkulls, newIsland.userRef, newIsland.snapshotRef);

			islandState.ResourceAmount = newIsland.storage;
			islandState.ResourceCollectionCooldown = 0;
			
			IslandResourceTimer.UpdateAll();
		} else if (cmd.errorCode == 0)
		{
			Debug.Log("Server has denied the change of the enemy on an island with an invalid ring.");
		} else if (cmd.errorCode == 1)
		{
			Debug.Log("Server has denied the change of the enemy on an island due to insufficient resources.");
		} else
		{
			Debug.Log("Server has denied the change of the enemy on an island with an invalid ring: Unexpected error code " + cmd.errorCode + ".");
		}
	}

	private void SwitchToState(State nextState)
	{
		// Exit and enter handlers must not switch state themselves. A change is caught by
		// comparing the state before and after the call, and is only logged.
		if (stateExits[(int)state] != null)
		{
			State lastState = state;
			stateExits[(int)state](this);
			if (state != lastState)
			{
				Debug.LogError("State switches must not occur during state switches! Please fix exit of state " + lastState + ".");
			}
		}
		
		state = nextState;
		if (stateEnters[(int)state] != null)
		{
			State lastState = state;
			stateEnters[(int)state](this);
			if (state != lastState)
			{
				Debug.LogError("State switches must not occur during state switches! Please fix enter of state " + lastState + ".");
			}
		}
	}

	private static void IdleUpdate(ExploreModeUI mode)
	{
		// Presses over the in-game UI or the context building panel are left to those panels.
		bool buttonIsInsideInterface = IngameUi.ActiveInstance.IsPointerInside() || PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().IsPointerInside();
		
		if (buttonIsInsideInterface)
		{
			return;
		}
		
		if (Input.GetButtonDown(ButtonName))
		{
			mode.SwitchToState(State.Pick);
		}
	}
	
	private static void IdleExit(ExploreModeUI mode)
	{
		// Any press leaves Idle, so it also stops a running fling.
		mode.distanceCamera.GlideToStop(Vector3.zero);
	}

	private static void PickEnter(ExploreModeUI mode)
	{
		// The press position and time anchor the later tap, hold and drag checks.
		mode.lastMousePosition = Input.mousePosition;
		mode.selectionTime = Time.timeSinceLevelLoad;
	}
	
	private static void PickUpdate(ExploreModeUI mode)
	{
		RaycastHit hitInfo = new RaycastHit();
		// Casts from the press position, not the current one, and hits only colliders on layer 8
		// within twice DistanceMax.
		Ray selectionRay = Camera.main.ScreenPointToRay(mode.lastMousePosition);
		bool hasSelectedIsland = (!blockSelection && Physics.Raycast(selectionRay, out hitInfo, mode.distanceCamera.DistanceMax * 2, 1 << 8));
		
		if (!hasSelectedIsland)
		{
			mode.selection = null;
			WorldMap.ActiveInstance.DeselectAllIslands();

			// With no island hit, a release in the same frame ends the press; otherwise the press
			// becomes a possible pan in Hold.
			if (Input.GetButtonUp(ButtonName))
			{
				mode.SwitchToState(State.Idle);
			}
			else
			{
				mode.SwitchToState(State.Hold);
			}
		}
		else
		{
			GameObject islandObject = hitInfo.collider.gameObject;
			
			mode.selection = islandObject;
			
			if (Input.GetButtonUp(ButtonName))
			{
				mode.SwitchToState(State.Idle);
			}
			else
			{
				mode.SwitchToState(State.Select);
			}
		}
	}

	private static void SelectUpdate(ExploreModeUI mode)
	{
		if (mode.selection == null)
		{
			mode.SwitchToState(State.Idle);
			return;
		}
		
		if (Input.GetButtonUp(ButtonName))
		{
			mode.SwitchToState(State.Target);
			return;
		}
		
		Vector3 currentPosition = Input.mousePosition;
		
		float currentTime = Time.timeSinceLevelLoad;
		// Holding within PointerThreshold of the press point for HoldSelectionDelay selects
		// without a release. With 0.5 seconds, a press held still for 0.6 seconds goes to Target
		// while still down.
		bool isInHoldProgress = currentTime - mode.selectionTime < mode.HoldSelectionDelay;

		bool isInPickRange = GeneralHelper.PointerBelowScreenThreshold(currentPosition, mode.lastMousePosition, mode.PointerThreshold);
		if (isInPickRange)
		{
			if (!isInHoldProgress || Input.GetButtonUp(ButtonName))
			{
				mode.SwitchToState(State.Target);
			}
		}
		else
		{
			// Moving past the threshold turns the press into a pan. The anchor moves to the
			// current pointer, so the pan starts without a jump.
			mode.selection = null;
			mode.lastMousePosition = currentPosition;
			mode.SwitchToState(State.Drag);
		}
	}
	
	/// <summary>
	/// Re-anchors to the pointer and stops any glide when a press starts on empty map.
	/// </summary>
	private static void HoldEnter(ExploreModeUI mode)
	{
		mode.lastMousePosition = Input.mousePosition;
		mode.distanceCamera.GlideToStop(Vector3.zero);
	}
	
	private static void HoldUpdate(ExploreModeUI mode)
	{
		// A pinch or an open window (either makes CanMove false) or a release ends the hold.
		if (!mode.distanceCamera.CanMove() || Input.GetButtonUp(ButtonName))
		{
			mode.SwitchToState(State.Idle);
			return;
		}

		Vector3 currentPosition = Input.mousePosition;
		Vector3 currentPlanePosition;

		bool isInPickRange = GeneralHelper.PointerBelowScreenThreshold(currentPosition, mode.lastMousePosition, mode.PointerThreshold);
		// Passing the threshold starts a drag only if CalculateHitPosition also finds a position
		// for the pointer.
		bool isMoving = !isInPickRange && GeneralHelper.CalculateHitPosition(currentPosition, out currentPlanePosition);
		if (isMoving)
		{
			mode.lastMousePosition = currentPosition;
			mode.SwitchToState(State.Drag);
		}
	}

	private static void DragUpdate(ExploreModeUI mode)
	{
		Vector3 currentPlanePosition = new Vector3();
		
		// When movement is not allowed or there is no hit, the frame does nothing and
		// lastMousePosition stays put. The next valid frame then moves by the whole gap.
		bool isInPickRange = mode.distanceCamera.CanMove() && GeneralHelper.CalculateHitPosition(Input.mousePosition, out currentPlanePosition);
		if (Input.GetButtonUp(ButtonName))
		{
			if (isInPickRange)
			{
				Vector3 currentPosition = currentPlanePosition;
				GeneralHelper.CalculateHitPosition(mode.lastMousePosition, out currentPlanePosition);
				Vector3 lastPosition = currentPlanePosition;
				
				// The last frame's plane movement divided by smoothDeltaTime becomes the fling.
				// For example, 0.5 units over 0.02 seconds gives 25 units per second, which
				// GlideToStop caps at MaxGlideSpeed.
				mode.distanceCamera.GlideToStop((lastPosition - currentPosition) / Time.smoothDeltaTime);
			}
			
			mode.SwitchToState(State.Idle);
		}
		else
		{
			if (isInPickRange)
			{
				Vector3 currentPosition = currentPlanePosition;
				GeneralHelper.CalculateHitPosition(mode.lastMousePosition, out currentPlanePosition);
				Vector3 lastPosition = currentPlanePosition;
				// Moving the target by last minus current shifts it opposite to the pointer's
				// plane movement, so the map appears to follow the pointer.
				mode.distanceCamera.MoveBy(lastPosition - currentPosition);
				mode.lastMousePosition = Input.mousePosition;
			}
		}
	}

	private static void TargetUpdate(ExploreModeUI mode)
	{
		if (mode.selection == null)
		{
			Debug.LogWarning("Trying to scout without a valid selection! Ignoring.");
			mode.SwitchToState(State.Idle);
			return;
		}
		
		// Clears any earlier opponent snapshot before handling the tap.
		GameState.SetOpponentSnapshotID(-1, -1);
		
		// The player's home island switches the game to build mode instead of being selected.
		if (mode.selection.CompareTag("HomeIsland"))
		{
			mode.selection = null;
			mode.SwitchToState(State.Idle);
			GameState.SwitchMode(GameState.BUILDMODE);
		}
		else
		{
			IslandWorldMap island = mode.selection.GetComponent<IslandWorldMap>();
			
			WorldMap.ActiveInstance.DeselectAllIslands();
			island.SetSelected(true);
			// A negative OwnerID marks an unowned island, which is not visited.
			if (island.OwnerID < 0)
			{
				Debug.LogWarning("Intercepted visiting unoccupied island #" + island.Template.InstanceID + "!");
				mode.selection = null;
				mode.SwitchToState(State.Idle);
				return;
			}
			if (island.OwnerID == GameState.PlayerState.UserID)
			{
				// A tap on the island's interaction hint is left to the hint; a tap anywhere else
				// on an own island collects its resource.
				if (!InteractionHint.IsPointerInsideIslandHint(mode.lastMousePosition, island))
				{
					mode.CollectResources(island);
				}
				mode.selection = null;
				mode.SwitchToState(State.Idle);
			}
			else
			{
				// Another player's island stays selected, and the selection field is kept.
				WorldMap.ActiveInstance.DeselectAllIslands();
				island.SetSelected(true);

				mode.SwitchToState(State.Idle);
			}
		}
	}

	private static void ScoutUpdate(ExploreModeUI mode)
	{
	}
}
