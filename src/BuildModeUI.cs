/*
 * Handles input and server traffic for the island's build mode. A state machine driven by three
 * delegate tables turns left-click presses, holds and drags into camera panning, building
 * selection, building moves and the placement of new buildings. Public methods called by UI
 * elements check local conditions, sometimes update local state ahead of time, and push server
 * commands for buildings, agents, upgrades, workers and resources. Static callbacks registered in
 * NetworkSetup apply each server response to GameState.PlayerState, timers, the grid and the UI.
 * They reach the instance's selection, pending lists and ship-agent queues through the static
 * activeInstance that Awake sets. Start creates the mover, registers the callbacks and enters
 * Idle, and InitializeIsland then waits for the other singletons before finishing setup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityBSONClient;
using UnityEngine;

/// <summary>
/// RequireComponent keeps a DistanceCamera on the same GameObject. Start fetches it, and Idle,
/// Hold, Drag and Pick as well as ResetCamera all use it.
/// </summary>
[RequireComponent(typeof(DistanceCamera))]
public class BuildModeUI : MonoBehaviour
{
    /// <summary>
    /// Every state update polls this one virtual button for presses, holds and releases, so
    /// renaming it changes all input handling at once.
    /// </summary>
    private const string ButtonName = "Left Click";
    /// <summary>
    ///     The prefab of our Mover script in the construction mode.
    /// </summary>
    public GameObject MoverPrefab;
    /// <summary>
    /// Screen distance passed to GeneralHelper.PointerBelowScreenThreshold. The pointer must move
    /// at least this far before Hold or Select turns into Drag. The attribute limits inspector
    /// values to 0–0.9.
    /// </summary>
    [RangeAttribute(0.0f, 0.9f)] public float PointerThreshold = 0.01f;
    /// <summary>
    ///     If no existing building has been selected yet, the mover script will start if the hold persists for this amount of
    ///     seconds.
    /// </summary>
    public float HoldSelectionDelay = 0.5f;

    /// <summary>
    /// Shortest delay, in seconds, between two ship agents emitted from the same building queue in
    /// EmitHiredShipAgents.
    /// </summary>
    public float AgentCreationDelayBase = 0.5f;
    /// <summary>
    /// Random extra on top of the base delay. With base 0.5 and span 0.5, each delay is drawn from
    /// Random.Range(0.5, 1.0).
    /// </summary>
    public float AgentCreationDelaySpan = 0.5f;

    /// <summary>
    /// When true, ShowSelectionContextMenu logs and returns before setting up the menu, so tapped
    /// buildings get no selection menu. ShowRaiseContextMenu does not read it.
    /// </summary>
    public bool SelectBuildingsDisabled = false;
    /// <summary>
    /// Set in Awake. The static state functions and server callbacks have no instance of their own
    /// and reach the selection, pending lists and ship queues through it.
    /// </summary>
    private static BuildModeUI activeInstance = null;

    /// <summary>
    /// Enter functions indexed by (int)State, so their order and count of 11 must match the State
    /// enum. A null slot means the state has no enter step, and SwitchToState skips it.
    /// </summary>
    private static readonly StateDelegate[] stateEnters =
        {
            null, // 0 - Idle
            HoldEnter,
            null, // 2 - Drag
            PickEnter,
            null, // 4 - Select
            MoveEnter,
            RaiseConstructEnter,
            null, // 7 - RaisePlace
            null, // 8 - RaiseConfirm
            null, // 9 - RaiseAccept
            null // 10 - RaiseCancel
        };

    /// <summary>
    /// Per-frame functions indexed by (int)State. Every slot must be filled, because Update calls
    /// Invoke on the entry for the current state without a null check.
    /// </summary>
    private static readonly StateDelegate[] stateUpdates =
        {
            IdleUpdate, // 0 - Idle
            HoldUpdate,
            DragUpdate,
            PickUpdate,
            SelectUpdate,
            MoveUpdate,
            RaiseConstructUpdate,
            RaisePlaceUpdate,
            RaiseConfirmUpdate,
            RaiseAcceptUpdate,
            RaiseCancelUpdate
        };

    /// <summary>
    /// Exit functions that SwitchToState runs before it assigns the new state. Only Idle, Select
    /// and Move have one.
    /// </summary>
    private static readonly StateDelegate[] stateExits =
        {
            IdleExit, // 0 - Idle
            null,
            null, // 2 - Drag
            null,
            SelectExit, // 4 - Select
            MoveExit,
            null, // 6 - RaiseConstruct
            null, // 7 - RaisePlace
            null, // 8 - RaiseConfirm
            null, // 9 - RaiseAccept
            null // 10 - RaiseCancel
        };

    /// <summary>
    /// Fetched in Start from the required component. A failed Start leaves it unset, so the camera
    /// calls in the states depend on Start having finished.
    /// </summary>
    private DistanceCamera distanceCamera;
    public Mover Mover { get { return mover; } }
    /// <summary>
    /// Instantiated from MoverPrefab in Start. Its Select/Deselect and Begin/End calls are paired
    /// with the Select, Move and Raise states to drag the selected building.
    /// </summary>
    private Mover mover;

    /// <summary>
    /// The selected building, or the new building being raised. Null means nothing is selected, and
    /// Update then hides the grid perimeter.
    /// </summary>
    private BuildingState selection;

    public BuildingState Selection { get { return selection; } set { selection = value; } }
    /// <summary>
    /// Written by PickEnter from Time.timeSinceLevelLoad. SelectUpdate measures the hold against
    /// HoldSelectionDelay from this moment.
    /// </summary>
    private float selectionTime; // Time since level load
    /// <summary>
    /// Only SwitchToState assigns this field. Its integer value indexes the three delegate tables.
    /// </summary>
    private State state;
    /// <summary>
    /// Set from RaiseConstructEnter, or by ConstructBuilding on the tutorial path, until
    /// RaiseAcceptUpdate or RaiseCancelUpdate clears it. While it is set, releases return to
    /// RaiseConfirm instead of Idle, and picks do not change the selection.
    /// </summary>
    private bool raising;
    /// <summary>
    /// Reference pointer position. Hold compares movement against it, Drag measures ground movement
    /// from it, and Pick raycasts from it, so each state refreshes it at its own moments.
    /// </summary>
    private Vector3 lastMousePosition = new Vector3();
    /// <summary>
    /// Buildings sent with ServerCmdBuildingBuy but not yet confirmed. The server assigns the
    /// instance ID, so BuildingConstructionCallback and DiscardPendingBuilding find entries by cell
    /// index instead.
    /// </summary>
    private List<BuildingState> pendingBuildingStates = new List<BuildingState>();
    /// <summary>
    /// Agents requested by ConstructAgent that have no response yet. They are matched by template
    /// ID, so two pending agents of the same template are resolved in list order.
    /// </summary>
    private List<AgentState> pendingAgentStates = new List<AgentState>();
    /// <summary>
    /// A negative value means no tutorial placement. A cell ID makes ConstructBuilding pin the next
    /// building to that cell and makes PickUpdate refuse to enter Move.
    /// </summary>
    private int tutorialConstructionCellID = -1;

    public static BuildModeUI ActiveInstance { get { return activeInstance; } }

    /// <summary>
    /// One emission queue per building instance ID. AgentConstructionCompleteCallback creates them
    /// on demand, and EmitHiredShipAgents drains them.
    /// </summary>
    private Dictionary<int, ShipAgentQueue> enqueuedShipAgents = new Dictionary<int, ShipAgentQueue>();
    /// <summary>
    /// Maps a server command ID to the expected objects and any buffered responses. A repeated ID
    /// reuses and overwrites the existing entry.
    /// </summary>
    private Dictionary<int, PendingResponse> pendingResponses = new Dictionary<int, PendingResponse>();

    /// <summary>
    ///     Kind of a tutorial step, forcing the future construction of a house for a tutorial island to construct a shop
    /// </summary>
    public void TutorialSetConstructionCellID(int cellID)
    {
        // Only stored here. ConstructBuilding and PickUpdate read it later.
        tutorialConstructionCellID = cellID;
    }

    /// <summary>
    ///     Construct a building with the given template and prefab.
    /// </summary>
    /// <param name="template">The template of the new building.</param>
    /// <param name="buildingPrefab">The prefab of the new building.</param>
    public void ConstructBuilding(BuildingTemplate template, GameObject buildingPrefab)
    {
        // Switching to Idle first runs the exit of the active state, so a running move is
        // finished, and possibly reported, before the new building exists.
        SwitchToState(State.Idle);

        if (selection != null)
        {
            // Hides the old menu and releases the mover, because the new building takes over the
            // selection below.
            Deselect();
        }

        // Only timed builds (BuildDuration above 1) need a builder. When all are busy,
        // HandleAllBuildersBusy opens the force-confirm window and nothing is created.
        if (template.BuildDuration > 1 && HandleAllBuildersBusy())
        {
            return;
        }

        // Client-side placeholder. InstanceID -1 marks a building the server does not know yet,
        // and BuildingConstructionCallback later fills in the server's values.
        BuildingState buildingState = new BuildingState();
        buildingState.InstanceID = -1;
        buildingState.CellIndex = 0;
        buildingState.Status = BuildingStatus.CONSTRUCTION; // Is acquired as soon as the server processes it
        buildingState.Workers = 0;
        buildingState.ResourceAmount = 0;
        buildingState.ResourceCollectionCooldown = 0;
        buildingState.WaitSeconds = 0; // Server knows how to start the timer
        buildingState.HasUpgradeBonus = false;
        buildingState.Template = template;

        if (template.BuildDuration > 1)
        {
            // Reserves a builder immediately. RaiseCancelUpdate, DiscardPendingBuilding and the
            // construction callbacks free it again under the same BuildDuration test.
            GameState.PlayerState.AllocateBuilder(buildingState);
        }

        // Spawns the building object on the grid together with debris sized for the template, so
        // the mover has an object to drag.
        Grid.ActiveInstance.CreateBuilding(buildingState, buildingPrefab,
            PrefabDB.ActiveInstance.GetDebrisPrefab(template.Size));

        // Selection must be set before ShowRaiseContextMenu, which logs an error and returns when
        // selection is null.
        selection = buildingState;
        ShowRaiseContextMenu();

        // Normally the player drags the building through RaiseConstruct. The tutorial path places
        // it on the given cell and sets raising itself, because RaiseConstructEnter is skipped
        // when jumping straight to RaiseConfirm.
        if (tutorialConstructionCellID < 0)
        {
            SwitchToState(State.RaiseConstruct);
        }
        else
        {
            raising = true;
            Grid.ActiveInstance.SetOnCellID(selection, tutorialConstructionCellID);
            SwitchToState(State.RaiseConfirm);
        }
    }

    /// <summary>
    ///     Upgrades a building. The required resources are consumed.
    /// </summary>
    /// <param name="buildingState">The building to be leveled up.</param>
    /// <param name="instant">Whether the upgrade is instant or normal.</param>
    public void UpgradeBuilding(BuildingState buildingState, bool instant)
    {
        // Resets to Idle and clears the selection, as ConstructBuilding does.
        SwitchToState(State.Idle);

        if (selection != null)
        {
            Deselect();
        }

        // The builder requirement depends on the next level's BuildDuration, not on the current
        // template.
        BuildingTemplate upgradedTemplate = TemplateDB.GetNextLevelBuildingTemplate(buildingState.Template);

        // Instant upgrades skip both the busy check and the builder reservation. Timed upgrades
        // abort here when the force-confirm window was shown.
        if (!instant && upgradedTemplate.BuildDuration > 1)
        {
            if (HandleAllBuildersBusy())
            {
                return;
            }

            GameState.PlayerState.AllocateBuilder(buildingState);
        }

        // Status changes before the response arrives. BuildingUpgradeCallback sets it back to IDLE
        // if the server denies the upgrade.
        buildingState.Status = BuildingStatus.UPGRADING; // Signals the server to start the process
        CommandQueue.PushToServer(new ServerCmdBuildingUpgrade(buildingState.InstanceID, instant));
    }

    /// <summary>
    /// Sends the removal request only. The building state and object are removed later in
    /// BuildingRemoveObstacleCallback, and only when the server accepts.
    /// </summary>
    public void RemoveObstacle(BuildingState buildingState)
    {
        CommandQueue.PushToServer(new ServerCmdBuildingObstacleRemove(buildingState.InstanceID));
    }
    /// <summary>
    ///     Finishes the the current activity of a building instantly. The activity is completed, and the required resources are
    ///     consumed.
    /// </summary>
    /// <param name="buildingState">The building to finish its activity.</param>
    public void InstantCompleteBuildingActivity(BuildingState buildingState)
    {
        // An IDLE building has no running activity, so no command is sent.
        if (buildingState.Status == BuildingStatus.IDLE)
        {
            Debug.LogWarning(
                "Trying to instantly complete an activity on building " + buildingState.InstanceID
                + " at position " + buildingState.CellIndex + ", but there is nothing to do! Ignoring.");
            return;
        }

        SwitchToState(State.Idle);
        // BuildingInstantFinishActivityCallback handles the response and finishes the local timer.
        CommandQueue.PushToServer(
            new ServerCmdBuildingForce(buildingState.InstanceID, buildingState.CellIndex));
    }
    /// <summary>
    ///     Finishes the the current activity of a building if the timer is over. The activity is finished, and the required
    ///     resources are consumed.
    /// </summary>
    /// <param name="buildingState">The building to finish its activity.</param>
    public void CompleteBuildingActivity(BuildingState buildingState)
    {
        // No local change here. BuildingFinishActivityCallback restarts the timer with the
        // remaining time if the server reports that time is left.
        CommandQueue.PushToServer(
            new ServerCmdBuildingDone(buildingState.InstanceID, buildingState.CellIndex));
    }

    /// <summary>
    ///     Cancels the ongoing progress of a building. This also frees borrowed builders, should the building be in an upgrade
    ///     process.
    /// </summary>
    /// <param name="buildingState">The building to be cancelled.</param>
    public void CancelBuildingActivity(BuildingState buildingState)
    {
        SwitchToState(State.Idle);

        // Deselects only if the cancelled building is the selection. The server response decides
        // whether the building is destroyed or returns to IDLE.
        if (selection == buildingState)
        {
            Deselect();
        }

        CommandQueue.PushToServer(new ServerCmdBuildingUpgradeCancel(buildingState.InstanceID));
    }

    /// <summary>
    ///     Accepts the raising of a building, confirming its position and completing the building process. This function is
    ///     invoked by a UI element.
    /// </summary>
    public void AcceptRaise()
    {
        // Extra clicks after a cancel are ignored silently. Any state other than RaiseConfirm is
        // logged as an error.
        if (state == State.RaiseCancel)
        {
            return;
        }

        if (state != State.RaiseConfirm)
        {
            Debug.LogError("Invalid state " + state + "!");
            return;
        }

        BuildingTemplate template = selection.Template;

        // Affordability is checked on the client. On success RaiseAccept is entered, and
        // RaiseAcceptUpdate sends the purchase on the next Update.
        if (GameState.PlayerCanAfford(template.BuildResource, template.BuildCost))
        {
            SwitchToState(State.RaiseAccept);
            SoundHelper.play3DSound("place_building", selection.BuildingObject.transform.position, null, null, false, 1);
            FxHelper.BuildingPlaceFx(selection.BuildingObject.transform.position, template.Size);
        }
        else
        {
            // CancelRaise enters RaiseCancel, and the direct Update call runs RaiseCancelUpdate at
            // once, removing the placeholder building. Only then is PlayerCanAfford called again,
            // with true as its third argument.
            CancelRaise();
            Update();
            GameState.PlayerCanAfford(template.BuildResource, template.BuildCost, true);
        }
    }

    /// <summary>
    ///     Cancels the raising of a building during its placement phase. This function is invoked by a UI element.
    /// </summary>
    public void CancelRaise()
    {
        // Valid from RaiseConfirm or from an already pending RaiseCancel. The teardown itself
        // happens in RaiseCancelUpdate.
        if (state != State.RaiseConfirm && state != State.RaiseCancel)
        {
            Debug.LogError("Invalid state " + state + "!");
            return;
        }

        SwitchToState(State.RaiseCancel);
    }

    /// <summary>
    ///     Collects the resources yielded by a building.
    /// </summary>
    /// <param name="buildingState">The generator building providing the resources.</param>
    public void CollectResources(BuildingState buildingState)
    {
        // Both storage figures refer to the resource type this building generates.
        int storageAmount = GameState.PlayerState.ComputeResourceStorageAmount(buildingState.Template.ResourceType);
        int storageCapacity = GameState.PlayerState.ComputeResourceStorageCapacity(buildingState.Template.ResourceType);

        // Full storage blocks collection, while a capacity of 0 skips the check. Example: 500 of
        // 500 returns here; 499 of 500 continues.
        if (storageAmount >= storageCapacity && storageCapacity > 0)
        {
            return;
        }

        // This method sets the cooldown to 5 before sending, so another tap while it is still
        // positive does nothing.
        if (buildingState.ResourceCollectionCooldown > 0)
        {
            return;
        }

        buildingState.ResourceCollectionCooldown = 5;

        SoundHelper.play3DSound(buildingState.Template.ResourceType + "_collect_resource", buildingState.BuildingObject.transform.position, null, null, false, 1);
        // The tweener receives storageAmount + 1 and the building's local position. The floating
        // text below shows the building's own ResourceAmount instead.
        ResourceCollectTweener.ActiveInstance.CollectResource(buildingState.Template.ResourceType,
            storageAmount + 1, buildingState.BuildingObject.transform.localPosition);
        FxHelper.CreateCollectFx(buildingState.BuildingObject.transform.position, buildingState.Template.ResourceType);
        WorldText.Create(buildingState.BuildingObject, HumanReadable.StringOfInt(buildingState.ResourceAmount), buildingState.Template.ResourceType,
            0);
        // ResourceCollectCallback later writes the server's new storage into ResourceAmount and
        // refreshes the fill state.
        CommandQueue.PushToServer(new ServerCmdBuildingGrab(buildingState.InstanceID, buildingState.CellIndex));
    }

    /// <summary>
    ///     Exchanges a given resource based on the coinage and the given exchange amount.
    /// </summary>
    /// <param name="resourceTypeID">The type of the resource to be sold.</param>
    /// <param name="exchangeAmount">The amount of resources.</param>
    public void ExchangeResources(int resourceTypeID, int exchangeAmount)
    {
        int storageAmount = GameState.PlayerState.ComputeResourceStorageAmount(resourceTypeID);
        int storageCapacity = GameState.PlayerState.ComputeResourceStorageCapacity(resourceTypeID);

        // Refuses an exchange that would overflow a positive capacity. Example: 900 + 200 > 1000
        // logs and returns; 800 + 200 is sent.
        if (storageAmount + exchangeAmount > storageCapacity && storageCapacity > 0)
        {
            Debug.LogWarning("have: " + storageAmount + " want: " +
                             exchangeAmount + " capac: " + storageCapacity);
            return;
        }

        CommandQueue.PushToServer(new ServerCmdResourceBuy(resourceTypeID, exchangeAmount));
    }

    /// <summary>
    ///     Constructs an agent in the given building state.
    /// </summary>
    /// <param name="buildingState">The building providing the construction site.</param>
    /// <param name="template">The template of the agent to be constructed.</param>
    /// <param name="agentPrefab">The prefab of the agent to be constructed.</param>
    public void ConstructAgent(BuildingState buildingState, AgentTemplate template, GameObject agentPrefab)
    {
        SwitchToState(State.Idle);

        // A hero request is refused while the player already has a hero state.
        bool isHero = template.Filter.Contains(AgentFilter.HERO_BIT);

        if (isHero && GameState.PlayerState.HeroState != null)
        {
            Debug.LogWarning("Trying to construct an hero, but one exists already! Ignoring.");
            return;
        }

        bool isProjectile = template.Filter.Contains(AgentFilter.PROJECTILE_BIT);

        // Projectile agents are capped at GameConfiguration.ProjectileCapacity, counted through
        // ProjecileWeaponCount.
        if (isProjectile && GameState.PlayerState.ProjecileWeaponCount >= GameConfiguration.ProjectileCapacity)
        {
            Debug.LogWarning("Trying to construct a cannonball, but the limit has been met already! Ignoring.");
            return;
        }

        // The worker template is routed to HireWorker for one worker on this building.
        if (template.ID == SpecialIDsTable.ActiveInstance.WorkerTemplateID)
        {
            Debug.LogWarning("Use BuildModeUI.HireWorker(...) instead of .ConstructAgent(...)! Delegating.");
            HireWorker(buildingState.InstanceID, 1);
            return;
        }

        HireQueue hireQueue = buildingState.HireQueue;

        // A hire queue that cannot fit the template's size shows localized string 213, with [X]
        // replaced by the agent name, and nothing is queued.
        if (hireQueue != null && !hireQueue.Fits(template.Size))
        {
            OnscreenMessages.ActiveInstance.Enqueue(
                LocalizationDB.GetStringForID(213).Replace("[X]", template.Name),
                OnscreenMessages.ActiveInstance.alertColor, false);
            return;
        }

        // Placeholder with InstanceID -1. AgentConstructionCallback assigns the server's ID,
        // status and timer.
        AgentState agentState = new AgentState();
        agentState.InstanceID = -1;
        agentState.BuildingInstanceID = buildingState.InstanceID;
        agentState.WaitSeconds = 0; // Server knows how to start the timer
        agentState.Template = template;

        // Recorded in three places: the pending list for response matching, the player's queued
        // agents, and the building's hire queue. DiscardPendingAgent undoes all three on denial.
        activeInstance.pendingAgentStates.Add(agentState);
        GameState.PlayerState.AddQueuedAgentState(agentState);
        hireQueue.AddItem(agentState);

        CommandQueue.PushToServer(new ServerCmdUnitBuy(buildingState.InstanceID, template.ID, false));
    }

    /// <summary>
    ///     Finishes the agent construction instantly, skipping the construction site phase.
    /// </summary>
    /// <param name="agentState">The agent state of the agent to be created instantly.</param>
    public void InstantCompleteConstructAgent(AgentState agentState)
    {
        // A Ready agent has nothing left to finish.
        if (agentState.Status == AgentStatus.Ready)
        {
            Debug.LogWarning("Trying to instantly complete construction on agent "
                             + BuildingFactory.GetDescriptiveAgentName(agentState)
                             + ", but there is nothing to do! Ignoring.");
            return;
        }

        SwitchToState(State.Idle);
        // AgentInstantFinishConstructionCallback handles the response.
        CommandQueue.PushToServer(new ServerCmdUnitBuyForce(agentState.InstanceID));
    }

    /// <summary>
    /// Same as InstantCompleteConstructAgent but with a batch of agents.
    /// </summary>
    /// <param name="states">The agent states to be completed instantly.</param>
    public void InstantCompleteConstructAgentBatch(List<AgentState> states)
    {
        // IDs are collected for a single batched command instead of one command per agent.
        Collection<int> agentIDs = new Collection<int>();

        foreach (AgentState state in states)
        {
            // Agents without a positive instance ID are not yet confirmed by the server and cannot
            // be referenced in the command.
            if (state.InstanceID <= 0)
            {
                Debug.LogWarning("Trying to instantly complete construction of agent "
                                 + BuildingFactory.GetDescriptiveAgentName(state)
                                 + ", but it has no valid instance ID! Ignoring.");
                continue;
            }

            if (state.Status == AgentStatus.Ready)
            {
                Debug.LogWarning("Trying to instantly complete construction of agent "
                                 + BuildingFactory.GetDescriptiveAgentName(state)
                                 + ", but there is nothing to do! Ignoring.");
                continue;
            }

            agentIDs.Add(state.InstanceID);
        }

        // Idle is entered even when every agent was filtered out and nothing is sent.
        SwitchToState(State.Idle);

        if (agentIDs.Count <= 0)
        {
            return;
        }
        Debug.Log("Trying to instantly complete hiring of " + agentIDs.Count + " agents.");
        // AgentInstantBatchFinishConstructionCallback finishes the local timers for the units the
        // server returns.
        CommandQueue.PushToServer(new ServerCmdUnitBuyListForce(agentIDs));
    }

    /// <summary>
    ///     Finishes the current agent construction, making the agent battle-ready. This function usually occurs when the
    ///     timer has ended.
    /// </summary>
    /// <param name="agentState">The agent state of the agent to be completed.</param>
    public void CompleteAgentConstruction(AgentState agentState)
    {
        // Sent when the local timer ends. AgentFinishConstructionCallback applies the server's
        // status and remaining time.
        CommandQueue.PushToServer(new ServerCmdUnitBuyDone(agentState.InstanceID));
    }

    /// <summary>
    ///     Cancels the construction of the agent, removing it from the building's queue.
    /// </summary>
    /// <param name="agentState">The agent being constructed.</param>
    public void CancelAgentConstruction(AgentState agentState)
    {
        SwitchToState(State.Idle);
        // The hire queue and queued list change only in AgentCancelConstructionCallback, once the
        // server accepts.
        CommandQueue.PushToServer(new ServerCmdUnitBuyCancel(agentState.InstanceID));
    }

    /// <summary>
    ///     Upgrades an agent type, initiating the upgrade timer.
    /// </summary>
    /// <param name="upgrade">The agent type upgrade state to be set.</param>
    /// <param name="instant">Whether the upgrade is instant or normal.</param>
    public void UpgradeAgentType(AgentUpgrade upgrade, bool instant)
    {
        SwitchToState(State.Idle);

        // Agent-type upgrades are addressed to the camp building. Without a camp, no command is
        // sent.
        BuildingState campState = GameState.PlayerState.CampState;
        if (campState == null)
        {
            Debug.LogWarning("Trying to upgrade agent type " + upgrade.Template.Name + " ("
                             + upgrade.Template.TypeID + ") without the camp! Ignoring.");
            return;
        }

        // Marked as queued before the response arrives. The server receives the next-level
        // template ID, not the current one.
        upgrade.Status = AgentStatus.UPGRADE_QUEUED;
        AgentTemplate upgradedTemplate = TemplateDB.GetNextLevelAgentTemplate(upgrade.Template);
        CommandQueue.PushToServer(new ServerCmdUnitUpgrade(
            upgradedTemplate.ID, campState.InstanceID, instant));
    }

    /// <summary>
    ///     Finishes the upgrade of the agent type instantly, removing the requirement for the timer.
    /// </summary>
    /// <param name="upgrade">The upgrade to be finished instantly.</param>
    public void InstantCompleteUpgradeAgentType(AgentUpgrade upgrade)
    {
        // A Ready upgrade has nothing left to finish.
        if (upgrade.Status == AgentStatus.Ready)
        {
            Debug.LogWarning("Trying to instantly complete an upgrade of agent type " + upgrade.Template.Name + " ("
                             + upgrade.Template.TypeID + "), but there is nothing to do! Ignoring.");
            return;
        }

        SwitchToState(State.Idle);
        // Uses the same next-level ID convention as UpgradeAgentType.
        AgentTemplate upgradedTemplate = TemplateDB.GetNextLevelAgentTemplate(upgrade.Template);
        CommandQueue.PushToServer(new ServerCmdUnitUpgradeForce(upgradedTemplate.ID));
    }

    /// <summary>
    ///     Complete the agent type's upgrade. This function is invoked by a timer.
    /// </summary>
    /// <param name="upgrade">The agent type upgrade to be finished.</param>
    public void CompleteUpgradeAgentType(AgentUpgrade upgrade)
    {
        BuildingState campState = GameState.PlayerState.CampState;
        if (campState == null)
        {
            Debug.LogWarning("Trying to complete the upgrade of agent type " + upgrade.Template.Name + " ("
                             + upgrade.Template.TypeID + ") without the camp! Ignoring.");
            return;
        }

        // The next-level template ID and the camp instance ID identify the upgrade for the server.
        AgentTemplate upgradedTemplate = TemplateDB.GetNextLevelAgentTemplate(upgrade.Template);
        CommandQueue.PushToServer(new ServerCmdUnitUpgradeDone(upgradedTemplate.ID, campState.InstanceID));
    }

    /// <summary>
    ///     Cancels the agent type's upgrade.
    /// </summary>
    /// <param name="upgrade">The agent type upgrade to be cancelled.</param>
    public void CancelUpgradeAgentType(AgentUpgrade upgrade)
    {
        SwitchToState(State.Idle);

        BuildingState campState = GameState.PlayerState.CampState;
        if (campState == null)
        {
            Debug.LogWarning("Trying to cancel the upgrade of agent type " + upgrade.Template.Name + " ("
                             + upgrade.Template.TypeID + ") without the camp! Ignoring.");
            return;
        }

        AgentTemplate upgradedTemplate = TemplateDB.GetNextLevelAgentTemplate(upgrade.Template);
        // Cancels by the next-level ID. AgentCancelUpgradeCallback resets the upgrade status and
        // timer.
        CommandQueue.PushToServer(new ServerCmdUnitUpgradeCancel(upgradedTemplate.ID, campState.InstanceID));
    }

    /// <summary>
    ///     Hires a worker for a given building.
    /// </summary>
    /// <param name="buildingInstanceID">The building instance ID where the worker shall be hired.</param>
    /// <param name="amount">The amount of workers to hire.</param>
    public void HireWorker(int buildingInstanceID, int amount)
    {
        SwitchToState(State.Idle);
        // HireWorkerCallback increments worker counts per returned unit.
        CommandQueue.PushToServer(new ServerCmdUnitBuyWorker(buildingInstanceID, amount, false));
    }

    /// <summary>
    /// Reports the component's enabled flag, which SetEnabled writes.
    /// </summary>
    public bool IsEnabled()
    {
        return enabled;
    }

    /// <summary>
    /// Ends any placement before toggling. Because a disabled component receives no Update, a
    /// confirmation in progress is switched to RaiseCancel, and its teardown runs here directly.
    /// </summary>
    public void SetEnabled(bool value)
    {
        if (state == State.RaiseConfirm)
        {
            SwitchToState(State.RaiseCancel);
            RaiseCancelUpdate(this);
        }
        else if (state == State.RaiseCancel)
        {
            RaiseCancelUpdate(this);
        }

        // Outside build mode, agents still waiting to be emitted are dropped and their delays
        // reset.
        if (GameState.ActiveMode != GameState.BUILDMODE)
        {
            foreach (ShipAgentQueue queue in enqueuedShipAgents.Values)
            {
                queue.QueuedAgents.Clear();
                queue.Delay = 0.0f;
            }
        }

        // Whatever value is set, the result is Idle, with the menu hidden and nothing selected.
        SwitchToState(State.Idle);
        HideActiveContextMenu();

        if (selection != null)
        {
            Deselect();
        }

        enabled = value;
    }

    /// <summary>
    /// Delegates to the DistanceCamera fetched in Start.
    /// </summary>
    public void ResetCamera()
    {
        distanceCamera.Reset();
    }

    private void Awake()
    {
        // Awake runs before Start, so the static callbacks and ConstructAgent can use the instance
        // from this point on.
        activeInstance = this;
        GameState.PlayerState.SetUpBuildings();
    }

    private void Start()
    {
        // Without the prefab, Start stops before fetching the camera, registering callbacks or
        // entering Idle.
        if (!MoverPrefab)
        {
            Debug.LogError("There is no mover prefab set! Initialization failed.");
            return;
        }

        distanceCamera = gameObject.GetComponent<DistanceCamera>();
        // The mover is parented under the buildings root and kept inactive until it is used.
        GameObject mover = (GameObject)Instantiate(MoverPrefab);
        mover.transform.parent = PrefabLibrary.ActiveInstance.BuildingsParent;
        this.mover = mover.GetComponent<Mover>();
        if (!this.mover)
        {
            Debug.LogError("The mover is invalid, a required component is missing! Initialization failed.");
            return;
        }

        mover.SetActive(false);
        // Callbacks are registered before Idle is entered and before the island coroutine starts.
        NetworkSetup();
        SwitchToState(State.Idle);
        StartCoroutine(InitializeIsland());
    }

    private void Update()
    {
        // The grid perimeter is visible exactly while something is selected.
        Grid.ActiveInstance.Perimeter.MakeVisible(selection != null);
        stateUpdates[(int)state].Invoke(this);
    }

    /// <summary>
    /// Returns true only when it has opened the force-confirm window, which tells the caller to
    /// abort. Example: capacity 2 with 2 busy returns true; capacity 0 with 0 busy returns false,
    /// so a zero capacity alone does not block.
    /// </summary>
    public bool HandleAllBuildersBusy()
    {
        int builderCap = GameState.PlayerState.BuilderCapacity;
        int busyCount = GameState.PlayerState.BusyBuilderCount;

        if (busyCount >= builderCap && busyCount > 0)
        {
            // Cannot start another upgrade since all builders are busy, so show a message
            BuildingActivityTimer timer = BuildingActivityTimer.GetShortestActiveConstructionTimer();
            // Without a timer to show, false is returned, and the caller proceeds as if a builder
            // were free.
            if (timer == null)
            {
                Debug.LogError("A requested shortest active timer was not available!");
                return false;
            }

            BuildingState buildingState = timer.Building;
            BuildingTemplate template;
            // An upgrading building shows the next level's template, since that level is what is
            // being built.
            if (buildingState.Status == BuildingStatus.UPGRADING)
            {
                template = TemplateDB.GetNextLevelBuildingTemplate(buildingState.Template);
            }
            else
            {
                template = buildingState.Template;
            }
            ForceConfirmScreen screen =
                ((GameObject)
                    Instantiate(PrefabLibrary.ActiveInstance
                        .ForceConfirmWindowPrefab)).GetComponent
                    <ForceConfirmScreen>();
            screen.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
            // After reparenting under GuiParent, the world position is copied into localPosition.
            screen.transform.localPosition = screen.transform.position;
            tk2dSprite sprite = SpriteHelper.GetBuildingSpriteFrom(
                PrefabDB.ActiveInstance.GetBuildingPrefab(template.TypeID, template.Level),
                template);
            // The window gets the busy building, its sprite and the displayed template's
            // BuildDuration.
            screen.SetUpBuildingConstructionWindow(buildingState, sprite, template.BuildDuration, true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each response type is mapped to one static callback. A response type without a registration
    /// here is not handled by this class.
    /// </summary>
    private void NetworkSetup()
    {
        CommandProcessor.RegisterCallback(typeof(ClientCmdBuildingBuyResp), BuildingConstructionCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdBuildingUpgradeResp), BuildingUpgradeCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdBuildingUpgradeCancelResp), BuildingCancelActivityCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdBuildingDoneResp), BuildingFinishActivityCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdBuildingForceResp), BuildingInstantFinishActivityCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdBuildingComplete), BuildingCompleteCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdBuildingMoveResp), BuildingMovedCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitBuyResp), AgentConstructionCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitBuyCancelResp), AgentCancelConstructionCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitBuyDoneResp), AgentFinishConstructionCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitBuyForceResp), AgentInstantFinishConstructionCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitBuyListForceResp), AgentInstantBatchFinishConstructionCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitBuyComplete), AgentConstructionCompleteCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitStatusUpdate), AgentStatusUpdateCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitUpgradeResp), AgentUpgradeCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitUpgradeCancelResp), AgentCancelUpgradeCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitUpgradeDoneResp), AgentFinishUpgradeCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitUpgradeForceResp), AgentInstantFinishUpgradeCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitUpgradeComplete), AgentUpgradeCompleteCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdUnitBuyWorkerResp), HireWorkerCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdBuildingGrabResp), ResourceCollectCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdResourceBuyResp), ResourceExchangeCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdBuildingObstacleRemoveResp), BuildingRemoveObstacleCallback);

        // The command queue is resumed and executed only after every handler is registered.
        CommandQueue.Resume();
        CommandQueue.Execute();
    }

    private IEnumerator InitializeIsland()
    {
        // Polls once per frame until all five singletons exist, because the setup below uses them.
        while (PrefabDB.ActiveInstance == null || PrefabLibrary.ActiveInstance == null || Grid.ActiveInstance == null ||
               IngameUi.ActiveInstance == null || BattleManager.ActiveInstance == null)
        {
            yield return new WaitForEndOfFrame();
        }

        // Switches to mode 1, then seeds Chicken and Gold from the storage totals of resource
        // types 2 and 3.
        GameState.SwitchMode(1);
        GameState.PlayerState.Chicken = GameState.PlayerState.ComputeResourceStorageAmount(2);
        GameState.PlayerState.Gold = GameState.PlayerState.ComputeResourceStorageAmount(3);

        UpdateBuildingUpgradeMarkers();
        IngameUi.ActiveInstance.UpdateValues();

        // The emitter coroutine is started on a new GameObject of its own, not on this component.
        var hiredShipAgentEmitter = new GameObject("HiredShipAgentEmitter",
            new[]
			{
				typeof (MonoBehaviour)
			});
        hiredShipAgentEmitter.GetComponent<MonoBehaviour>().StartCoroutine(EmitHiredShipAgents());
    }

    /// <summary>
    /// Runs until activeInstance is null. Each frame in build mode it emits at most one agent per
    /// building queue, and outside build mode it polls once a second.
    /// </summary>
    private IEnumerator EmitHiredShipAgents()
    {
        while (activeInstance != null)
        {
            if (GameState.ActiveMode == GameState.BUILDMODE)
            {
                foreach (ShipAgentQueue queue in enqueuedShipAgents.Values)
                {
                    // Delays count down every frame, even for empty queues. A queue that refills
                    // after a pause therefore emits on the first frame.
                    if (queue.Delay > 0.0f)
                    {
                        queue.Delay -= Time.smoothDeltaTime;
                    }

                    if (queue.QueuedAgents.Count <= 0)
                    {
                        continue;
                    }

                    // Dequeues one agent when the delay has run out. The others wait for later
                    // frames.
                    if (queue.Delay <= 0.0f)
                    {
                        AgentState agentState = queue.QueuedAgents.Dequeue();
                        // Agents whose filter equals HERO become patrolling agents without a
                        // position. All others spawn as ship agents at their building's position.
                        if (!agentState.Template.Filter.Equals((int)AgentFilter.HERO))
                        {
                            BattleManager.ActiveInstance.CreateShipAgent(agentState,
                                PrefabDB.ActiveInstance.GetAgentPrefab(agentState.Template.TypeID,
                                    agentState.Template.Level),
                                GameState.PlayerState.GetBuildingState(
                                    agentState.BuildingInstanceID).BuildingObject.transform.position);
                        }
                        else
                        {
                            BattleManager.ActiveInstance.CreatePatrollingAgent(agentState,
                                PrefabDB.ActiveInstance.GetAgentPrefab(agentState.Template.TypeID,
                                    agentState.Template.Level));
                        }
                        // The next emission from this queue waits a random time in [base, base +
                        // span].
                        queue.Delay = UnityEngine.Random.Range(AgentCreationDelayBase,
                            AgentCreationDelayBase + AgentCreationDelaySpan);
                    }
                }

                yield return new WaitForEndOfFrame();
            }
            else
            {
                // Outside build mode, delays are left as they are.
                yield return new WaitForSeconds(1.0f);
            }
        }
    }

    /// <summary>
    /// Hides the menu, releases the mover and clears the selection. The building object itself
    /// stays.
    /// </summary>
    private void Deselect()
    {
        HideActiveContextMenu();
        mover.Deselect();
        selection = null;
    }

    /// <summary>
    /// Deactivates the shared context-menu object, whichever menu it currently shows.
    /// </summary>
    private void HideActiveContextMenu()
    {
        PrefabLibrary.ActiveInstance.ContextBuilding.SetActive(false);
    }

    /// <summary>
    /// Raise and selection menus share this object, so the check covers both.
    /// </summary>
    private bool IsPointerInsideContextMenu()
    {
        return PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().IsPointerInside();
    }

    private void ShowRaiseContextMenu()
    {
        HideActiveContextMenu();
        if (selection == null)
        {
            Debug.LogError("There is no selection to open a context menu for!");
            return;
        }

        // The raise menu uses a fixed button mask built from BitMaskOps.Set(128, 64), independent
        // of the building's status.
        int buttonFlags = BitMaskOps.Set(128, 64);

        PrefabLibrary.ActiveInstance.ContextBuilding.SetActive(true);
        PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().SetUp(
            selection, buttonFlags);
    }

    /// <summary>
    /// Builds the button mask from the selection's status, filter and level, then sets up the
    /// shared menu with it.
    /// </summary>
    public void ShowSelectionContextMenu()
    {
        HideActiveContextMenu();
        if (selection == null)
        {
            Debug.LogError("There is no selection to open a context menu for!");
            return;
        }

        if (SelectBuildingsDisabled)
        {
            Debug.Log("buildmodeui SelectBuildingsDisabled!");
            return;
        }

        BuildingState buildingState = selection;
        int state = buildingState.Status;
        int typeID = buildingState.Template.TypeID;
        BuildingFilter filter = buildingState.Template.Filter;
        // Every building except an obstacle keeps bit 1.
        int buttonFlags = 1;

        // Buildings under construction or upgrade get bits 2 and 4.
        if (state == BuildingStatus.CONSTRUCTION || state == BuildingStatus.UPGRADING)
        {
            buttonFlags = BitMaskOps.Set(buttonFlags, BitMaskOps.Set(2, 4));
        }
        else if (state == BuildingStatus.IDLE)
        {
            // Idle buildings below their type's maximum level get bit 32.
            if (TemplateDB.GetMaxLevelForBuildingType(typeID) > buildingState.Template.Level)
            {
                // This building is upgradeable
                buttonFlags = BitMaskOps.Set(buttonFlags, 32);
            }
        }

        // Buildings with status 1 get none of bits 8, 16 or 256. The production test uses one
        // combined filter and takes precedence over the camp test.
        if (state != 1
            && filter.Contains(BuildingFilter.TAVERN_BIT.With(BuildingFilter.SHRINE_BIT).With(BuildingFilter.VOODOO_HUT_BIT).With(BuildingFilter.FOUNDRY_BIT)))
        {
            // This building is capable of producing or training something
            buttonFlags = BitMaskOps.Set(buttonFlags, 8);
        }
        else if (state != 1
                 && filter.Contains(BuildingFilter.CAMP_BIT))
        {
            // This building is capable of upgrading agents
            buttonFlags = BitMaskOps.Set(buttonFlags, 16);
        }

        if (state != 1
            && filter.Contains(BuildingFilter.RESOURCE_BIT) && buildingState.Template.ResourceGenerationPerHour > 0)
        {
            // Has someone to work, and is a resource generating building
            buttonFlags = BitMaskOps.Set(buttonFlags, 256);
        }

		// Uses exact equality with ALLIANCE_CAVE, unlike the Contains tests above.
		if (filter.Equals((int)BuildingFilter.ALLIANCE_CAVE))
		{
			buttonFlags = BitMaskOps.Set(buttonFlags, 512);
		}
		
        // Obstacles get 1024 on its own. The assignment discards every bit set before it.
        if (filter.Contains(BuildingFilter.OBSTACLE_BIT))
        {
            buttonFlags = 1024;
        }
		                                  
        PrefabLibrary.ActiveInstance.ContextBuilding.gameObject.SetActive(true);
        PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().SetUp(
            selection, buttonFlags);
    }

    /// <summary>
    /// Builds parallel ID and storage arrays in response order. Null or empty input leaves the
    /// player state untouched.
    /// </summary>
    public static void UpdatePlayerStorages(Collection<BuildingDAO> storageBuildings)
    {
        if (storageBuildings == null || storageBuildings.Count <= 0)
        {
            return;
        }

        int[] buildingIDs = new int[storageBuildings.Count];
        int[] storage = new int[storageBuildings.Count];
        for (int i = 0; i < storageBuildings.Count; ++i)
        {
            buildingIDs[i] = storageBuildings[i].id;
            storage[i] = storageBuildings[i].storage;
        }

        GameState.PlayerState.UpdateStorages(buildingIDs, storage);
    }

    /// <summary>
    /// Same pattern as UpdatePlayerStorages, with worker counts instead of storage.
    /// </summary>
    public static void UpdatePlayerWorkers(Collection<BuildingDAO> generatorBuildings)
    {
        if (generatorBuildings == null || generatorBuildings.Count <= 0)
        {
            return;
        }

        int[] buildingIDs = new int[generatorBuildings.Count];
        int[] workers = new int[generatorBuildings.Count];
        for (int i = 0; i < generatorBuildings.Count; ++i)
        {
            buildingIDs[i] = generatorBuildings[i].id;
            workers[i] = generatorBuildings[i].workers;
        }

        GameState.PlayerState.UpdateWorkers(buildingIDs, workers);
    }

    /// <summary>
    ///     Update the building upgrade markers regarding to their worker amounts.
    ///     This function can be invoked periodically.
    /// </summary>
    public static void UpdateBuildingUpgradeMarkers()
    {
        // Buildings without an object are skipped.
        foreach (BuildingState buildingState in GameState.PlayerState.BuildingStates)
        {
            if (buildingState.BuildingObject)
            {
                buildingState.BuildingObject.GetComponent<Building>().UpdateUpgradeMarker();
            }
        }
    }

    /// <summary>
    /// Runs the old state's exit, assigns the new state, then runs its enter. Exit and enter
    /// functions must not switch state themselves; a change is detected by comparing state before
    /// and after, and logged. Switching to the current state still runs its exit and enter.
    /// Example: Idle to Idle runs IdleExit and no enter.
    /// </summary>
    private void SwitchToState(State nextState)
    {
        State currentState;
        if (stateExits[(int)state] != null)
        {
            currentState = state;
            stateExits[(int)state](this);
            if (state != currentState)
            {
                Debug.LogError("State switches must not occur during state switches! Please fix exit of state "
                               + currentState + ".");
            }
        }
        state = nextState;
        if (stateEnters[(int)state] != null)
        {
            currentState = state;
            stateEnters[(int)state](this);
            if (state != currentState)
            {
                Debug.LogError("State switches must not occur during state switches! Please fix enter of state "
                               + currentState + ".");
            }
        }
    }

    private static void IdleUpdate(BuildModeUI mode)
    {
        // Presses over the in-game UI or the context menu are left to those elements.
        bool isNoPointerInUi = !IngameUi.ActiveInstance.IsPointerInside() && !mode.IsPointerInsideContextMenu();
        if (!isNoPointerInUi)
        {
            return;
        }

        // Only a fresh press starts Pick. A button held from earlier does not.
        if (Input.GetButtonDown(ButtonName))
        {
            mode.SwitchToState(State.Pick);
        }
    }

    private static void IdleExit(BuildModeUI mode)
    {
        // Leaving Idle stops any glide left over from a previous drag.
        mode.distanceCamera.GlideToStop(Vector3.zero);
    }

    private static void HoldEnter(BuildModeUI mode)
    {
        // The press position becomes the reference for the movement threshold.
        mode.lastMousePosition = Input.mousePosition;
        mode.distanceCamera.GlideToStop(Vector3.zero);
    }

    private static void HoldUpdate(BuildModeUI mode)
    {
        // A camera lock or a release ends the hold. A placement in progress returns to
        // RaiseConfirm.
        if (!mode.distanceCamera.CanMove() || Input.GetButtonUp(ButtonName))
        {
            if (mode.raising)
            {
                mode.SwitchToState(State.RaiseConfirm);
            }
            else
            {
                mode.SwitchToState(State.Idle);
            }
            return;
        }

        Vector3 mousePosition = Input.mousePosition;
        Vector3 hit;
        // Movement under the threshold, or a pointer that misses the ground, keeps Hold.
        bool isTooSmall = GeneralHelper.PointerBelowScreenThreshold(mousePosition,
            mode.lastMousePosition, mode.PointerThreshold);
        bool isHit = !isTooSmall && GeneralHelper.CalculateHitPosition(mousePosition, out hit);

        // Check if mouse was moved
        if (isHit)
        {
            mode.lastMousePosition = mousePosition;
            mode.SwitchToState(State.Drag);
        }
    }

    private static void DragUpdate(BuildModeUI mode)
    {
        Vector3 endHitPosition = Vector3.zero;
        // endHit is false when the camera is locked or the pointer misses the ground.
        bool endHit = mode.distanceCamera.CanMove() && GeneralHelper.CalculateHitPosition(Input.mousePosition,
            out endHitPosition);

        if (Input.GetButtonUp(ButtonName))
        {
            if (endHit)
            {
                // The release velocity is the ground point under the previous pointer minus the
                // one under the current pointer, divided by smoothDeltaTime, so the camera keeps
                // gliding in the direction of the last pan step.
                Vector3 endHitStart = endHitPosition;
                GeneralHelper.CalculateHitPosition(mode.lastMousePosition, out endHitPosition);
                Vector3 endHitEnd = endHitPosition;
                mode.distanceCamera.GlideToStop((endHitEnd - endHitStart) / Time.smoothDeltaTime);
            }
            if (mode.raising)
            {
                mode.SwitchToState(State.RaiseConfirm);
            }
            else
            {
                mode.SwitchToState(State.Idle);
            }
        }
        else if (endHit)
        {
            // Pans by the ground point under the previous pointer minus the one under the current
            // pointer. The current position then becomes the previous one for the next frame.
            Vector3 beginHitPosition = endHitPosition;
            GeneralHelper.CalculateHitPosition(mode.lastMousePosition, out endHitPosition);
            Vector3 differenceHit = endHitPosition - beginHitPosition;
            mode.distanceCamera.MoveBy(differenceHit);
            mode.lastMousePosition = Input.mousePosition;
        }
    }

    private static void PickEnter(BuildModeUI mode)
    {
        // Pick raycasts from the press position, and SelectUpdate measures the hold from this
        // time.
        mode.lastMousePosition = Input.mousePosition;
        mode.selectionTime = Time.timeSinceLevelLoad;
    }

    private static void PickUpdate(BuildModeUI mode)
    {
        RaycastHit hit;
        // The ray starts at the press position and reaches twice the camera's maximum distance.
        Ray ray = Camera.main.ScreenPointToRay(mode.lastMousePosition);

        bool isHit = Physics.Raycast(
            ray,
            out hit,
            mode.distanceCamera.DistanceMax * 2.0f, // max distance of raycast inspection
            256 // building layer mask
            );

        // Missing every building clears the selection, unless a new building is being raised.
        if (!isHit) // Nothing was hit, deselect the selection
        {
            if (!mode.raising)
            {
                mode.Deselect();
            }

            // A release in the same frame ends at Idle. A continuing press becomes Hold, so the
            // player can pan.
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
            // Assumes that the hit collider carries a Building component.
            BuildingState buildingState = hit.collider.gameObject.GetComponent<Building>().State;

            // Tapping a resource building with stored resources collects them, except during
            // construction or when the pointer is over the building's hint.
            if (buildingState.ResourceAmount > 0 &&
                buildingState.Status != BuildingStatus.CONSTRUCTION
                && buildingState.Template.ResourceGenerationPerHour > 0
                && buildingState.Template.Filter.Contains(BuildingFilter.RESOURCE_BIT)
                && !InteractionHint.IsPointerInsideBuildingHint(mode.lastMousePosition, buildingState))
            {
                mode.CollectResources(buildingState);
            }

            // A tap selects the building and shows its menu, except during a placement, where it
            // only returns to Idle.
            if (Input.GetButtonUp(ButtonName))
            {
                if (!mode.raising)
                {
                    mode.Deselect();
                    mode.selection = buildingState;
                    mode.mover.Select(mode.selection);
                    mode.ShowSelectionContextMenu();
                }

                mode.SwitchToState(State.Idle);
            }
            else
            {
                // Pressing the already selected building starts Move, except for ships and during
                // a tutorial placement.
                if (buildingState == mode.selection && !buildingState.Template.Filter.Contains(BuildingFilter.SHIP_BIT) && mode.tutorialConstructionCellID < 0)
                {
                    mode.SwitchToState(State.Move);
                }
                else if (mode.raising)
                {
                    // During a placement, pressing another building only pans.
                    mode.SwitchToState(State.Hold);
                }
                else
                {
                    // Any other building becomes the selection, and SelectUpdate then chooses
                    // between Move and Drag.
                    mode.selection = buildingState;
                    mode.SwitchToState(State.Select);
                }
            }
        }
    }

    private static void SelectUpdate(BuildModeUI mode)
    {
        // A release or a lost selection ends Select. SelectExit then shows or hides the menu.
        if (Input.GetButtonUp(ButtonName) || mode.selection == null)
        {
            mode.SwitchToState(State.Idle);
            return;
        }

        Vector3 mousePosition = Input.mousePosition;
        float time = Time.timeSinceLevelLoad;

        // isTimedOut is true while fewer than HoldSelectionDelay seconds have passed since the
        // press. Example: press at 10.0 with delay 0.5; at 10.3 it is true and nothing happens; at
        // 10.6 it is false, and a still pointer starts Move.
        bool isTimedOut = time - mode.selectionTime < mode.HoldSelectionDelay;
        bool isTooSmall = GeneralHelper.PointerBelowScreenThreshold(mousePosition,
            mode.lastMousePosition, mode.PointerThreshold);
        // Ships cannot be moved, so Hold follows. SelectExit reselects the mover during the
        // switch, and the Deselect after it undoes that while the menu stays shown.
        if (mode.selection.Template.Filter.Contains(BuildingFilter.SHIP_BIT))
        {
            mode.SwitchToState(State.Hold);
            mode.mover.Deselect();
        }
        else if (isTooSmall && !isTimedOut)
        {
            // The pointer stayed still for the whole delay, so the building is dragged.
            mode.SwitchToState(State.Move);
        }
        else if (!isTooSmall)
        {
            // A pointer that moved before the delay ran out abandons the selection and pans. With
            // selection null, SelectExit hides the menu.
            mode.selection = null;
            mode.lastMousePosition = mousePosition;
            mode.SwitchToState(State.Drag);
        }
    }

    /// <summary>
    /// Resets the mover, then reselects it for the current selection and shows that selection's
    /// menu. Without a selection, the menu is hidden.
    /// </summary>
    private static void SelectExit(BuildModeUI mode)
    {
        mode.mover.Deselect();
        if (mode.selection != null)
        {
            mode.mover.Select(mode.selection);
            mode.ShowSelectionContextMenu();
        }
        else
        {
            mode.HideActiveContextMenu();
        }
    }

    private static void MoveEnter(BuildModeUI mode)
    {
        // Existing buildings hide their menu while dragged. The raise menu stays visible during a
        // placement.
        if (!mode.raising)
        {
            mode.HideActiveContextMenu();
        }

        mode.lastMousePosition = Input.mousePosition;
        Vector3 dragOffset;
        // The offset is the building position minus the ground hit under the pointer, which keeps
        // the grab point under the pointer. Without a ground hit, the offset becomes zero.
        if (!GeneralHelper.CalculateHitPosition(mode.lastMousePosition, out dragOffset))
        {
            dragOffset = mode.selection.BuildingObject.transform.position;
        }
        dragOffset = mode.selection.BuildingObject.transform.position - dragOffset;
        mode.mover.Begin(dragOffset, true);
    }

    private static void MoveUpdate(BuildModeUI mode)
    {
        // Only the release ends Move. The mover drags the building in the meantime.
        if (Input.GetButtonUp(ButtonName))
        {
            if (mode.raising)
            {
                mode.SwitchToState(State.RaiseConfirm);
            }
            else
            {
                mode.SwitchToState(State.Idle);
            }
        }
    }

    private static void MoveExit(BuildModeUI mode)
    {
        // Without a selection there is nothing to finish, and no command is sent.
        if (mode.selection == null)
        {
            return;
        }

        mode.mover.End(true);
        BuildingState buildingState = mode.selection;
        int instanceID = Grid.ActiveInstance.GetCellID(buildingState);
        // A negative cell logs a warning and returns without a command or a menu.
        if (instanceID < 0)
        {
            Debug.LogWarning("A building has been moved to an invalid grid cell!");
            return;
        }

        // Only server-known buildings (InstanceID 0 or more) whose cell changed play effects and,
        // outside placement, send ServerCmdBuildingMove. New buildings keep InstanceID -1 and skip
        // this block. CellIndex is updated later in BuildingMovedCallback.
        if (buildingState.InstanceID >= 0 && buildingState.CellIndex != instanceID)
        {
            Debug.Log("Moving building ID " + buildingState.InstanceID + " to cell " + instanceID);
            SoundHelper.play3DSound("place_building", mode.selection.BuildingObject.transform.position, null, null, false, 1);
            FxHelper.BuildingPlaceFx(mode.selection.BuildingObject.transform.position,
                mode.selection.Template.Size);
            if (!mode.raising)
            {
                CommandQueue.PushToServer(
                    new ServerCmdBuildingMove(buildingState.InstanceID, instanceID));
            }
        }

        // During a placement the raise menu stays in place instead of the selection menu.
        if (!mode.raising)
        {
            mode.ShowSelectionContextMenu();
        }
    }

    /// <summary>
    /// Starts a placement by marking raising, attaching the mover to the new building with zero
    /// offset and showing the grid. Mover.Update is called once here, ahead of its own frame
    /// update.
    /// </summary>
    private static void RaiseConstructEnter(BuildModeUI mode)
    {
        mode.raising = true;
        mode.mover.Select(mode.selection);
        mode.mover.Begin(Vector3.zero, false);
        mode.mover.Update();
        Grid.ActiveInstance.MakeVisible(true);
    }

    private static void RaiseConstructUpdate(BuildModeUI mode)
    {
        // Waits while the button is still held, for example from the press that started the
        // construction.
        if (Input.GetButton(ButtonName))
        {
            return;
        }

        mode.SwitchToState(State.RaisePlace);
    }

    private static void RaisePlaceUpdate(BuildModeUI mode)
    {
        // The first dragged placement ends on release.
        if (!Input.GetButtonUp(ButtonName))
        {
            return;
        }

        mode.mover.End(false);
        // An invalid grid position cancels the whole placement.
        if (!Grid.ActiveInstance.IsValid(mode.selection))
        {
            mode.SwitchToState(State.RaiseCancel);
            return;
        }

        mode.SwitchToState(State.RaiseConfirm);
    }

    private static void RaiseConfirmUpdate(BuildModeUI mode)
    {
        // Only presses matter here. A press over the in-game UI cancels. A press elsewhere outside
        // the context menu goes to Pick, so the player can drag the building again or pan. Presses
        // on the menu are left to its accept and cancel buttons.
        if (!Input.GetButtonDown(ButtonName))
        {
            return;
        }

        if (IngameUi.ActiveInstance.IsPointerInside())
        {
            mode.SwitchToState(State.RaiseCancel);
        }
        else if (!mode.IsPointerInsideContextMenu())
        {
            mode.SwitchToState(State.Pick);
        }
    }

    private static void RaiseAcceptUpdate(BuildModeUI mode)
    {
        // The cell is stored on the state, because the pending list is later matched by it.
        BuildingState buildingState = mode.selection;
        buildingState.CellIndex = Grid.ActiveInstance.GetCellID(buildingState);
        if (buildingState.CellIndex < 0)
        {
            Debug.LogError(
                "The building has been raised to an invalid grid cell! This should not be possible, so please report this to Sam.");
            return;
        }
        Debug.Log("Raising building ID " + buildingState.InstanceID + " (" + buildingState.Template.ID + ") at cell " +
                  buildingState.CellIndex);
        // Calls mover Begin with zero offset, then End(true) immediately after.
        mode.mover.Begin(Vector3.zero, false);
        mode.mover.End(true);
        mode.HideActiveContextMenu();
        // Added to the pending list before the command is pushed, so the response can find it.
        mode.pendingBuildingStates.Add(buildingState);
        CommandQueue.PushToServer(new ServerCmdBuildingBuy(buildingState.Template.ID, buildingState.CellIndex));
        // raising is cleared before the switch, so Idle and later picks treat the still-selected
        // building normally.
        mode.raising = false;
        mode.SwitchToState(State.Idle);
    }

    private static void RaiseCancelUpdate(BuildModeUI mode)
    {
        // The selection is captured first because Deselect clears it.
        BuildingState buildingState = mode.selection;
        mode.Deselect();

        // The builder is freed under the same BuildDuration test ConstructBuilding used to
        // allocate it.
        if (buildingState.Template.BuildDuration > 1)
        {
            GameState.PlayerState.FreeBuilder(buildingState);
        }

        SoundHelper.playAgentSound(Camera.main.gameObject, 3, "die");
        Grid.ActiveInstance.DestroyBuilding(buildingState);
        Grid.ActiveInstance.UpdatePerimeter();
        mode.raising = false;
        mode.SwitchToState(State.Idle);
    }

    /// <summary>
    ///     Processes the response of a building construction.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void BuildingConstructionCallback(IClientCmd command, Object parameter)
    {
        // Jewels and storages are refreshed for every outcome, before the error code is examined.
        ClientCmdBuildingBuyResp response = (ClientCmdBuildingBuyResp)command;
        GameState.PlayerState.Jewels = response.credit.jewels;
        UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();
        BuildingDAO building = response.building;

        if (response.errorCode == -1)
        {
            Debug.Log("Server has accepted the acquisition of building " + building.id +
                      " at position " + building.position + " with duration " + building.upgradeTimer);

            // Finds the pending entry by cell. Example: pending cells 12 and 40 with response
            // position 40 give removeIndex 1, and the second entry is removed.
            List<BuildingState> expectedBuildingStates = activeInstance.pendingBuildingStates;
            BuildingState buildingState = null;
            int removeIndex = 0;

            foreach (BuildingState state in expectedBuildingStates)
            {
                if (state.CellIndex != building.position)
                {
                    removeIndex++;
                    continue;
                }
                buildingState = state;
                break;
            }

            // Server values overwrite the placeholder, and the state is then registered with the
            // player.
            buildingState.InstanceID = building.id;
            buildingState.Workers = building.workers;
            buildingState.ResourceAmount = building.storage;
            buildingState.ResourceCollectionCooldown = 0;
            buildingState.WaitSeconds = building.upgradeTimer;
            buildingState.HasUpgradeBonus = building.bonus;
            GameState.PlayerState.AddBuildingState(buildingState);
            IngameUi.ActiveInstance.UpdateValues();
            expectedBuildingStates.RemoveAt(removeIndex);

            // A reported wait starts the construction timer. With no wait, the building is idle at
            // once and its builder is freed.
            if (buildingState.WaitSeconds > 0)
            {
                BuildingActivityTimer.StartBuildingConstructionTimer(buildingState, buildingState.Template.BuildDuration);
            }
            else
            {
                if (buildingState.Template.BuildDuration > 1)
                {
                    GameState.PlayerState.FreeBuilder(buildingState);
                }

                buildingState.Status = BuildingStatus.IDLE;
            }

            // A building that is still selected gets its menu rebuilt with the new status.
            if (activeInstance.selection == buildingState)
            {
                activeInstance.ShowSelectionContextMenu();
            }

            SoundHelper.playUiSound("building_complete");
            UpdateBuildingUpgradeMarkers();
            IngameUi.ActiveInstance.updateShopItemCount();
        BuildingTemplate bTemplate = buildingState.Template;
        // Walls chain: after a wall is accepted, another wall placement starts automatically while
        // the grid holds fewer of that type than the home base level allows. Example: limit 50
        // with 10 placed calls ConstructBuilding again.
        bool isWall = bTemplate.Filter.Contains(BuildingFilter.WALL_BIT);

        if (!isWall)
        {
            // Non-walls return here. This skips only the denial cleanup below, which does not
            // apply to an accepted building.
            return;
        }

        int homeBaseLevel = GameState.PlayerState.HomeBaseState.Template.Level;
        int maxAmountForLevel = TemplateDB.GetMaxAmountForBuildingType(bTemplate.TypeID, homeBaseLevel);
        int itemAmount = Grid.ActiveInstance.GetTypeCountForTypeID(bTemplate.TypeID);

        if (itemAmount < maxAmountForLevel)
        {
            activeInstance.ConstructBuilding(buildingState.Template,
                PrefabDB.ActiveInstance.GetBuildingPrefab(buildingState.Template.TypeID,
                                                          buildingState.Template.Level));
        }
        }
        else if (response.errorCode == 0)
        {
            Debug.Log("Server has denied the acquisition of building " + building.id +
                      " due to insufficient resources.");
        }
        else if (response.errorCode == 1)
        {
            Debug.Log("Server has denied the acquisition of building " + building.id +
                      " due to a missing dependency.");
        }
        else if (response.errorCode == 2)
        {
            Debug.Log("Server has denied the acquisition of building " + building.id +
                      " due to insufficient builders.");
        }
        else
        {
            Debug.Log("Server has denied the acquisition of building " + building.id +
                      ": Unexpected error code " + response.errorCode + ".");
        }

        // Any denial removes the placeholder at the response's position.
        if (response.errorCode != -1)
        {
            DiscardPendingBuilding(building.position);
        }
    }

    /// <summary>
    /// Removes a denied pending building from the grid and frees the builder reserved for it.
    /// </summary>
    private static void DiscardPendingBuilding(int cellIndex)
    {
        BuildingState buildingState = activeInstance.pendingBuildingStates.Find(s => s.CellIndex == cellIndex);
        if (buildingState == null)
        {
            return;
        }

        activeInstance.pendingBuildingStates.Remove(buildingState);
        if (activeInstance.selection == buildingState)
        {
            activeInstance.Deselect();
        }

        if (buildingState.Template.BuildDuration > 1)
        {
            GameState.PlayerState.FreeBuilder(buildingState);
        }

        Grid.ActiveInstance.DestroyBuilding(buildingState);
        Grid.ActiveInstance.UpdatePerimeter();
    }

    /// <summary>
    ///     Processes the response of the call to upgrade a building.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter</param>
    private static void BuildingUpgradeCallback(IClientCmd command, Object parameter)
    {
        // Jewels and storages are refreshed before the error code is examined.
        ClientCmdBuildingUpgradeResp response = (ClientCmdBuildingUpgradeResp)command;
        GameState.PlayerState.Jewels = response.credit.jewels;
        UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();
        BuildingDAO building = response.building;
        // The building is looked up by the ID the response reports.
        BuildingState buildingState = GameState.PlayerState.GetBuildingState(building.id);

        if (response.errorCode == -1)
        {
            buildingState.Workers = building.workers;
            buildingState.ResourceAmount = building.storage;
            buildingState.WaitSeconds = building.upgradeTimer;
            buildingState.HasUpgradeBonus = building.bonus;

            // The timer duration comes from the next level's template. A zero wait sends
            // CompleteBuildingActivity right away, so completion goes through the server.
            if (buildingState.WaitSeconds > 0)
            {
                BuildingTemplate upgradedBuildingTemplate =
                    TemplateDB.GetNextLevelBuildingTemplate(buildingState.Template);
                BuildingActivityTimer.StartBuildingConstructionTimer(buildingState,
                    upgradedBuildingTemplate.BuildDuration);
            }
            else
            {
                activeInstance.CompleteBuildingActivity(buildingState);
            }

            // Workers are set up again only in build mode.
            if (buildingState.Workers >= 1 && GameState.ActiveMode == GameState.BUILDMODE)
            {
                buildingState.BuildingObject.GetComponent<WorkersHandler>().SetUpWorkers();
            }

            UpdateBuildingUpgradeMarkers();
            IngameUi.ActiveInstance.updateShopItemCount();
            Debug.Log("Server has accepted the upgrade of building " + building.id +
                      " at position " + building.position);
        }
        else if (response.errorCode == 0)
        {
            // A denial resets the status set in UpgradeBuilding so the building is no longer shown
            // as upgrading. The builder reserved there is released after these branches.
            buildingState.Status = BuildingStatus.IDLE;
            Debug.Log("Server has denied the upgrade of building " + building.id +
                      " due to insufficient resources.");
        }
        else if (response.errorCode == 1)
        {
            buildingState.Status = BuildingStatus.IDLE;
            Debug.Log("Server has denied the upgrade of building " + building.id +
                      " due to a missing dependency.");
        }
        else if (response.errorCode == 2)
        {
            buildingState.Status = BuildingStatus.IDLE;
            Debug.Log("Server has denied the upgrade of building " + building.id +
                      " due to insufficient builders.");
        }
        else
        {
            if (buildingState != null)
            {
                buildingState.Status = BuildingStatus.IDLE;
            }
            Debug.Log("Server has denied the upgrade of building " + building.id +
                      ": Unexpected error code " + response.errorCode + ".");
        }

        // After a denial, the builder is released under the next-level BuildDuration test that
        // UpgradeBuilding used.
        if (response.errorCode != -1 && buildingState != null
            && TemplateDB.GetNextLevelBuildingTemplate(buildingState.Template).BuildDuration > 1)
        {
            GameState.PlayerState.FreeBuilder(buildingState);
        }
    }

    /// <summary>
    ///     Processes the response of the call to cancel the building activity of a building.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter</param>
    private static void BuildingCancelActivityCallback(IClientCmd command, Object parameter)
    {
        ClientCmdBuildingUpgradeCancelResp response = (ClientCmdBuildingUpgradeCancelResp)command;
        GameState.PlayerState.Jewels = response.credit.jewels;
        UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();
        BuildingDAO building = response.building;

        // A null building means the server denied the cancellation. Jewels and storages are
        // updated anyway.
        if (building == null)
        {
            Debug.Log("Server has denied the activity cancellation of a building.");
            return;
        }

        Debug.Log("Server has accepted the activity cancellation of building " + building.id +
                  " at position " + building.position);
        BuildingState buildingState = GameState.PlayerState.GetBuildingState(building.id);
        buildingState.HasUpgradeBonus = building.bonus;

        // WaitSeconds is zeroed and the running timer cancelled. A missing timer logs a warning
        // and pauses the editor via Debug.Break.
        if (buildingState.WaitSeconds > 0)
        {
            buildingState.WaitSeconds = 0; // For synchronization issues, we do this even before getting the timer
            BuildingActivityTimer buildingAcquisitionTimer =
                BuildingActivityTimer.GetBuildingConstructionTimer(buildingState);

            if (buildingAcquisitionTimer == null)
            {
                Debug.LogWarning("There is no building construction timer for " + buildingState.Template.Name +
                                 " (" + buildingState.InstanceID + ")!");
                Debug.Break();
            }
            else
            {
                BuildingActivityTimer.CancelTimer(buildingAcquisitionTimer);
            }
        }

        // The builder is freed when the current template's BuildDuration exceeds 1.
        if (buildingState.Template.BuildDuration > 1)
        {
            GameState.PlayerState.FreeBuilder(buildingState);
        }

        // A cancelled construction removes the building entirely. A cancelled upgrade returns it
        // to IDLE and sets up its workers again.
        if (buildingState.Status == BuildingStatus.CONSTRUCTION)
        {
            Grid.ActiveInstance.DestroyBuilding(buildingState);
            Grid.ActiveInstance.UpdatePerimeter();
            GameState.PlayerState.RemoveBuildingState(buildingState);
        }
        else
        {
            buildingState.Status = BuildingStatus.IDLE;
            if (buildingState.Workers >= 1 && GameState.ActiveMode == GameState.BUILDMODE)
            {
                buildingState.BuildingObject.GetComponent<WorkersHandler>().SetUpWorkers();
            }
        }

        IngameUi.ActiveInstance.updateShopItemCount();
        IngameUi.ActiveInstance.UpdateValues();
    }

    /// <summary>
    ///     Processes the completion message of the timer of a building activity.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter</param>
    private static void BuildingFinishActivityCallback(IClientCmd command, Object parameter)
    {
        // Handles the server's answer to CompleteBuildingActivity. The reply either extends the
        // timer or completes an upgrade or a construction.
        ClientCmdBuildingDoneResp response = (ClientCmdBuildingDoneResp)command;
        BuildingDAO building = response.building;
        int leftTime = response.leftTime;
        BuildingState buildingState = GameState.PlayerState.GetBuildingState(building.id);
        buildingState.HasUpgradeBonus = building.bonus;

        // A positive leftTime means the server does not consider the activity done. Example: 30
        // seconds left sets WaitSeconds to 30 and starts a new timer.
        if (leftTime > 0)
        {
            Debug.Log("Server has denied the completion of building " + building.id +
                      " at position " + building.position);

            buildingState.WaitSeconds = leftTime;
            BuildingTemplate template = buildingState.Template;

            // An upgrade's timer uses the next level's BuildDuration.
            if (buildingState.Status == BuildingStatus.UPGRADING)
            {
                template = TemplateDB.GetNextLevelBuildingTemplate(template);
            }
            BuildingActivityTimer.StartBuildingConstructionTimer(buildingState, template.BuildDuration);
        }
        else if (buildingState.Status == BuildingStatus.UPGRADING)
        {
            Debug.Log("Server has accepted the upgrade completion of building " + building.id +
                      " at position " + building.position);

            buildingState.Status = BuildingStatus.IDLE;
            // The new template comes from the server's buildingRef, not from a local next-level
            // lookup.
            buildingState.Template = TemplateDB.GetBuildingTemplateByID(building.buildingRef);
            buildingState.HasUpgradeBonus = building.bonus;

            if (GameState.ActiveMode == GameState.BUILDMODE)
            {
                // In build mode, ships are torn down and rebuilt with their deco agents, and other
                // buildings are upgraded on the grid.
                if (buildingState.Template.Filter.Equals((int)BuildingFilter.SHIP))
                {
                    BattleManager.ActiveInstance.ClearDecoAgentsShip();
                    BuildingFactory.DeinitializeShip(buildingState);
                    BuildingFactory.InitializeShip(buildingState);
                    BattleManager.ActiveInstance.CreateShipAgentBatch(GameState.PlayerState);
                }
                else
                {
                    Grid.ActiveInstance.UpgradeBuilding(buildingState);
                }
            }

            // The builder release is checked against the new template's BuildDuration.
            if (buildingState.Template.BuildDuration > 1)
            {
                GameState.PlayerState.FreeBuilder(buildingState);
            }

            // Only buildings that already had workers take the server's worker count. A hire hint
            // appears while they are below the template's slots.
            if (buildingState.Workers >= 1)
            {
                buildingState.Workers = building.workers;
                if (GameState.ActiveMode == GameState.BUILDMODE)
                {
                    buildingState.BuildingObject.GetComponent<WorkersHandler>().SetUpWorkers();
                }

                if (buildingState.Workers < buildingState.Template.Slots)
                {
                    InteractionHint.SetHireWorkerForBuilding(buildingState);
                }
            }

            IngameUi.ActiveInstance.UpdateValues();
        }
        else
        {
            Debug.Log("Server has accepted the acquisition completion of building " + building.id +
                      " at position " + building.position);
            
            // A completed construction becomes IDLE and frees its builder under the same test.
            buildingState.Status = BuildingStatus.IDLE;

            if (buildingState.Template.BuildDuration > 1)
            {
                GameState.PlayerState.FreeBuilder(buildingState);
            }

            if (buildingState.Workers >= 1)
            {
                if (GameState.ActiveMode == GameState.BUILDMODE)
                {
                    buildingState.BuildingObject.GetComponent<WorkersHandler>().SetUpWorkers();
                }

                if (buildingState.Workers < buildingState.Template.Slots)
                {
                    InteractionHint.SetHireWorkerForBuilding(buildingState);
                }
            }

            IngameUi.ActiveInstance.UpdateValues();

        }
        IngameUi.ActiveInstance.updateShopItemCount();
        UpdateBuildingUpgradeMarkers();

        // A selected building that became idle gets its menu rebuilt, so its buttons match the new
        // status.
        if (buildingState == activeInstance.selection && buildingState.Status == BuildingStatus.IDLE)
        {
            activeInstance.HideActiveContextMenu();
            activeInstance.ShowSelectionContextMenu();
        }
    }

    /// <summary>
    /// Finishes the local timer after the server accepts an instant completion. The jewels are
    /// updated for every outcome.
    /// </summary>
    private static void BuildingInstantFinishActivityCallback(IClientCmd command, Object parameter)
    {
        ClientCmdBuildingForceResp response = (ClientCmdBuildingForceResp)command;
        GameState.PlayerState.Jewels = response.credit.jewels;
        IngameUi.ActiveInstance.UpdateValues();
        BuildingDAO building = response.building;

        if (response.errorCode == -1)
        {
            Debug.Log("Server has accepted the instant completion of building " + building.id +
                      " at position " + building.position);

            BuildingState buildingState = GameState.PlayerState.GetBuildingState(building.id);
            buildingState.HasUpgradeBonus = building.bonus;

            if (buildingState.WaitSeconds > 0)
            {
                // WaitSeconds is zeroed before the timer is finished. A building without a timer
                // only gets the zeroed wait.
                buildingState.WaitSeconds = 0; // This must be done asap before the server responds
                BuildingActivityTimer buildingActivityTimer =
                    BuildingActivityTimer.GetBuildingConstructionTimer(buildingState);
                if (buildingActivityTimer != null)
                {
                    BuildingActivityTimer.FinishTimer(buildingActivityTimer);
                }
            }
            UpdateBuildingUpgradeMarkers();
            IngameUi.ActiveInstance.updateShopItemCount();
        }
        else if (response.errorCode == 0)
        {
            Debug.Log("Server has denied the instant completion of building " + building.id +
                      " at position " + building.position + " due to insufficient resources.");
        }
        else
        {
            Debug.Log("Server has denied the instant completion of building " + building.id +
                      " at position " + building.position + ": Unexpected error code " + response.errorCode + ".");
        }
    }

    /// <summary>
    ///     Processes the completion message of a building acquisition.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void BuildingCompleteCallback(IClientCmd command, Object parameter)
    {
        // Adds the awarded experience and shows localized string 100 with building, level and xp
        // filled in. The xp is also tweened as resource 4.
        ClientCmdBuildingComplete @event = (ClientCmdBuildingComplete)command;
        GameState.PlayerState.ExperiencePoints += @event.xp;
        BuildingTemplate template = TemplateDB.GetBuildingTemplateByID(@event.building.buildingRef);
        OnscreenMessages.ActiveInstance.Enqueue(
            LocalizationDB.GetStringForID(100).Replace("[BUILDING]", template.Name)
                .Replace("[LEVEL]", template.Level.ToString())
                .Replace("[XP]", @event.xp.ToString()),
            OnscreenMessages.ActiveInstance.defaultColor, false);
        ResourceCollectTweener.ActiveInstance.CollectResource(4, @event.xp, Vector3.zero);
        SoundHelper.playUiSound("building_complete");
        UpdateBuildingUpgradeMarkers();
    }

    /// <summary>
    /// Applies the server-confirmed cell, which MoveExit did not write itself.
    /// </summary>
    private static void BuildingMovedCallback(IClientCmd command, Object parameter)
    {
        BuildingDAO building = ((ClientCmdBuildingMoveResp)command).building;
        Debug.Log("Server has accepted the movement of building " + building.id +
                  " at position " + building.position);
        BuildingState state = GameState.PlayerState.GetBuildingState(building.id);
        state.CellIndex = building.position;
    }

    /// <summary>
    /// Updates jewels and storages for every outcome. On acceptance it removes the obstacle state
    /// at once and leaves the object to a delayed effect coroutine.
    /// </summary>
    private static void BuildingRemoveObstacleCallback(IClientCmd command, UnityEngine.Object parameter)
    {
        ClientCmdBuildingObstacleRemoveResp response = (ClientCmdBuildingObstacleRemoveResp)command;
        // The difference is computed before the jewels are overwritten. Example: 120 before and
        // 150 after gives 30.
        int jewelDifference = response.credit.jewels - GameState.PlayerState.Jewels;
        GameState.PlayerState.Jewels = response.credit.jewels;
        UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();

        if (response.errorCode == -1)
        {
            BuildingState buildingState = GameState.PlayerState.GetBuildingState(response.userBuildingId);
            // The collider is disabled so the obstacle cannot be picked during the one-second
            // effect.
            buildingState.BuildingObject.collider.enabled = false;
            activeInstance.StartCoroutine(activeInstance.DelayeObstacleDestruction(buildingState, jewelDifference));
            GameState.PlayerState.RemoveBuildingState(buildingState);
            Debug.Log("Server has accepted the removal of an obstacle.");
        }
        else if (response.errorCode == 0)
        {
            Debug.Log("Server has denied the removal of the obstacle ID " + response.userBuildingId + " due to invalid category.");
        }
        else if (response.errorCode == 1)
        {
            Debug.Log("Server has denied the removal of the obstacle ID " + response.userBuildingId + " due to insufficient resources.");
        }
        else if (response.errorCode == 2)
        {
            Debug.Log("Server has denied the removal of the obstacle ID " + response.userBuildingId + " because it is missing.");
        }
        else 
        {
            Debug.Log("Server has denied the removal of the obstacle ID " + response.userBuildingId
                + ": Unexpected error code " + response.errorCode + ".");
        }
    }

    /// <summary>
    /// Plays the shot effect, waits one second, then shows the jewel difference and destroys the
    /// object. The collider is re-enabled just before the object is destroyed.
    /// </summary>
    private IEnumerator DelayeObstacleDestruction(BuildingState obstacleState, int jewelDiff)
    {
        SoundHelper.playBuildingAttackSound(GameState.PlayerState.ShipState.BuildingObject, 20);
        Instantiate(FxLibrary.ActiveInstance.CannonBallFakeObstaclesFX, obstacleState.BuildingObject.transform.position, Quaternion.identity);
        yield return new WaitForSeconds(1.0f);
        Vector3 obstaclePosition = obstacleState.BuildingObject.transform.position;
        FxHelper.CreateCollectFx(obstacleState.BuildingObject.transform.position, 1);
        ResourceCollectTweener.ActiveInstance.CollectResource(1, jewelDiff, obstaclePosition);
        SoundHelper.play3DSound("1_collect_resource", Camera.main.transform.position, null, null, false, 1);
        WorldText.CreateAtOrigin(obstaclePosition, jewelDiff.ToString(), 1);
        FxHelper.BuildingDestructionFx(obstacleState.BuildingObject.transform.position, 5);
        obstacleState.BuildingObject.collider.enabled = true;
        Grid.ActiveInstance.DestroyBuilding(obstacleState);
        Grid.ActiveInstance.UpdatePerimeter();
    }

    /// <summary>
    ///     Processes the response of a resource collection operation from a building.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void ResourceCollectCallback(IClientCmd command, Object parameter)
    {
        // Applies the server's storage to the building that was collected from and refreshes its
        // fill state and every resource timer.
        ClientCmdBuildingGrabResp response = (ClientCmdBuildingGrabResp)command;
        GameState.PlayerState.Jewels = response.credit.jewels;
        UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();
        BuildingState buildingState = GameState.PlayerState.GetBuildingState(response.productionBuilding.id);
        buildingState.ResourceAmount = response.productionBuilding.storage;
        BuildingFactory.UpdateFillState(buildingState);
        BuildingResourceTimer.UpdateAll();
    }

    /// <summary>
    ///     Processes the response of a resource exchange operation.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void ResourceExchangeCallback(IClientCmd command, Object parameter)
    {
        // Jewels and storages are updated only when the exchange is accepted.
        ClientCmdResourceBuyResp response = (ClientCmdResourceBuyResp)command;

        if (response.errorCode == -1)
        {
            GameState.PlayerState.Jewels = response.credit.jewels;
            UpdatePlayerStorages(response.storageBuildings);
            IngameUi.ActiveInstance.UpdateValues();
            Debug.Log("Server has accepted the exchange of resources.");
        }
        else if (response.errorCode == 0)
        {
            Debug.Log("Server has denied the exchange of resources due to insufficient storage.");
        }
        else if (response.errorCode == 1)
        {
            Debug.Log("Server has denied the exchange of resources due to insufficient resources.");
        }
        else
        {
            Debug.Log("Server has denied the exchange of resources: Unexpected error code " + response.errorCode + ".");
        }
    }

    /// <summary>
    ///     Processes the response of a agent construction call on a construction site.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void AgentConstructionCallback(IClientCmd command, Object parameter)
    {
        ClientCmdUnitBuyResp response = (ClientCmdUnitBuyResp)command;
        UnitDAO unitDAO = response.unit;

        // A response without unit data is ignored entirely, including its jewels and storages.
        if (unitDAO == null)
        {
            Debug.LogWarning("No agent data! Ignoring.");
            return;
        }

        Debug.Log("Server has sent agent acquisition data id: " + unitDAO.id + ", building: "
                  + unitDAO.userBuildingRef + ", type: " + unitDAO.unitRef + ", timer: "
                  + unitDAO.createTimer + ", status: " + unitDAO.status);

        GameState.PlayerState.Jewels = response.credit.jewels;
        UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();
        BuildingState buildingState = GameState.PlayerState.GetBuildingState(unitDAO.userBuildingRef);

        // A worker bought through this command still increments the worker count and updates the
        // hire hint, and then an error is logged.
        if (unitDAO.unitRef == SpecialIDsTable.ActiveInstance.WorkerTemplateID)
        {
            Debug.Log("Server has accepted the acquisition of a worker for "
                      + buildingState.Template.Name + " (" + unitDAO.userBuildingRef + ").");
            if (buildingState != null)
            {
                buildingState.Workers++;
                if (buildingState.Workers < 1)
                {
                    Debug.LogWarning("Implausible worker amount after addition of a new worker for " +
                                     buildingState.Template.Name + " Level " + buildingState.Template.Level + ": "
                                     + buildingState.Workers + "!");
                    return;
                }

                if (buildingState.Workers < buildingState.Template.Slots)
                {
                    InteractionHint.SetHireWorkerForBuilding(buildingState);
                }
                else
                {
                    InteractionHint.UnsetHireWorkerForBuilding(buildingState);
                }
            }
            Debug.LogError("Use ServerCmdUnitBuyWorker instead of ServerCmdUnitBuy to hire workers!");
        }
        else if (response.errorCode == -1)
        {
            // Finds the first pending agent with the response's template ID.
            List<AgentState> expectedAgentStates = activeInstance.pendingAgentStates;
            AgentState agentState = null;
            int removeIndex = 0;

            foreach (AgentState state in expectedAgentStates)
            {
                if (state.Template.ID != unitDAO.unitRef)
                {
                    removeIndex++;
                    continue;
                }
                agentState = state;
                break;
            }

            agentState.InstanceID = unitDAO.id;
            agentState.Status = unitDAO.status;
            agentState.WaitSeconds = unitDAO.createTimer;
            expectedAgentStates.RemoveAt(removeIndex);

            // A non-ready agent has its hire-queue entry renewed with the server timer. A ready
            // one leaves the queue.
            if (agentState.Status != AgentStatus.Ready)
            {
                buildingState.HireQueue.RenewItem(agentState);
            }
            else
            {
                buildingState.HireQueue.RemoveItem(agentState);
            }

            Debug.Log("Server has accepted the acquisition of " + BuildingFactory.GetDescriptiveAgentName(agentState)
                      + " with duration " + agentState.WaitSeconds + " and status " + agentState.Status);
        }
        else if (response.errorCode == 0)
        {
            Debug.Log("Server has denied the acquisition of the agent with ID " + unitDAO.id +
                      " due to the building being missing.");
        }
        else if (response.errorCode == 1)
        {
            Debug.Log("Server has denied the acquisition of the agent with ID " + unitDAO.id +
                      " due to insufficient resources.");
        }
        else if (response.errorCode == 2)
        {
            Debug.Log("Server has denied the acquisition of the agent with ID " + unitDAO.id +
                      " due to insufficient slots.");
        }
        else if (response.errorCode == 3)
        {
            Debug.Log("Server has denied the acquisition of the agent with ID " + unitDAO.id +
                      " because the building doesn't support the agent type.");
        }
        else
        {
            Debug.Log("Server has denied the acquisition of the agent with ID " + unitDAO.id +
                      ": Unexpected error code " + response.errorCode + ".");
        }

        // A denied non-worker request discards its pending agent. Workers were never added to the
        // pending list.
        if (response.errorCode != -1 && unitDAO.unitRef != SpecialIDsTable.ActiveInstance.WorkerTemplateID)
        {
            DiscardPendingAgent(unitDAO.unitRef);
        }
    }

    /// <summary>
    /// Removes a denied pending agent from the pending, queued and hire queue lists.
    /// </summary>
    private static void DiscardPendingAgent(int templateID)
    {
        AgentState agentState = activeInstance.pendingAgentStates.Find(s => s.Template.ID == templateID);
        if (agentState == null)
        {
            return;
        }

        activeInstance.pendingAgentStates.Remove(agentState);
        GameState.PlayerState.RemoveQueuedAgentState(agentState);
        BuildingState buildingState = GameState.PlayerState.GetBuildingState(agentState.BuildingInstanceID);
        if (buildingState != null && buildingState.HireQueue != null)
        {
            buildingState.HireQueue.RemoveItem(agentState);
        }
    }

    /// <summary>
    ///     Processes the response of an agent construction cancellation call.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void AgentCancelConstructionCallback(IClientCmd command, Object parameter)
    {
        ClientCmdUnitBuyCancelResp response = (ClientCmdUnitBuyCancelResp)command;
        UserState userState = GameState.PlayerState;
        userState.Jewels = response.credit.jewels;
        UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();

        // A negative unit ID means the server denied the cancellation.
        if (response.userUnitId < 0)
        {
            Debug.Log("Server has denied the cancellation of an agent acquisition.");
            return;
        }

        Debug.Log("Server has accepted the cancellation of the acquisition of agent " + response.userUnitId);
        // The agent is found among the queued agents and removed from its building's hire queue
        // and from the queued list.
        AgentState agentState = userState.GetQueuedAgentState(response.userUnitId);
        BuildingState buildingState = userState.GetBuildingState(agentState.BuildingInstanceID);
        buildingState.HireQueue.RemoveItem(agentState);
        GameState.PlayerState.RemoveQueuedAgentState(agentState);

        // The hire screen refreshes only when it is open.
        if (HireScreen.ActiveInstance != null)
        {
            HireScreen.ActiveInstance.UpdateTroops();
        }
    }

    /// <summary>
    ///     Processes the completion message of the timer in a construction site.
    ///     This means finishing the agent construction process.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void AgentFinishConstructionCallback(IClientCmd command, Object parameter)
    {
        // Applies the server's status and remaining time. Agents back in Hire status get their
        // queue entry renewed, and the building's queue is updated in every case.
        ClientCmdUnitBuyDoneResp response = (ClientCmdUnitBuyDoneResp)command;
        UnitDAO unitDAO = response.unit;

        AgentState agentState = GameState.PlayerState.GetAgentState(unitDAO.id);
        agentState.Status = unitDAO.status;
        agentState.WaitSeconds = response.leftTime;

        BuildingState buildingState = GameState.PlayerState.GetBuildingState(agentState.BuildingInstanceID);

        if (agentState.Status != AgentStatus.Ready)
        {
            Debug.Log("Server has denied the acquisition completion of agent "
                      + BuildingFactory.GetDescriptiveAgentName(agentState)
                      + " with duration " + unitDAO.createTimer + " and status " + unitDAO.status);

            if (agentState.Status == AgentStatus.Hire)
            {
                buildingState.HireQueue.RenewItem(agentState);
            }
        }
        else
        {
            Debug.Log("Server has accepted the acquisition completion of agent "
                      + BuildingFactory.GetDescriptiveAgentName(agentState)
                      + " with duration " + unitDAO.createTimer + " and status " + unitDAO.status);
        }

        buildingState.HireQueue.Update();
    }

    private static void AgentInstantFinishConstructionCallback(IClientCmd command, Object parameter)
    {
        // Jewels are updated for every outcome, before the error code is examined.
        ClientCmdUnitBuyForceResp response = (ClientCmdUnitBuyForceResp)command;
        GameState.PlayerState.Jewels = response.credit.jewels;
        IngameUi.ActiveInstance.UpdateValues();
        UnitDAO unitDAO = response.unit;

        if (response.errorCode == -1)
        {
            // Looks among queued agents. An agent that is no longer queued only logs a warning.
            AgentState agentState = GameState.PlayerState.GetQueuedAgentState(unitDAO.id);

            if (agentState == null)
            {
                Debug.LogWarning("AgentInstantFinishConstructionCallback agentstate was null, ignoring further process...");
                return;
            }


            Debug.Log("Server has accepted the instant completion of "
                      + BuildingFactory.GetDescriptiveAgentName(agentState) + " with duration " + unitDAO.createTimer
                      + " and status " + unitDAO.status);

            // Zeroes the wait and finishes the building's training timer. An unknown building logs
            // a warning and stops.
            if (agentState.WaitSeconds > 0)
            {
                agentState.WaitSeconds = 0;
                BuildingState buildingState = GameState.PlayerState.GetBuildingState(agentState.BuildingInstanceID);

                if (buildingState == null)
                {
                    Debug.LogWarning("Trying to instant finish agent " + BuildingFactory.GetDescriptiveAgentName(agentState)
                                     + " at an unknown hire site! Ignoring.");
                    return;
                }

                BuildingActivityTimer buildingActivityTimer = BuildingActivityTimer.GetAgentTrainingTimer(buildingState);

                if (buildingActivityTimer != null)
                {
                    BuildingActivityTimer.FinishTimer(buildingActivityTimer);
                }
            }
        }
        else if (response.errorCode == 0)
        {
            Debug.Log("Server has denied the instant completion of agent " + unitDAO.id
                      + " due to insufficient resources.");
        }
        else
        {
            Debug.Log("Server has denied the instant completion of agent " + unitDAO.id
                      + ": Unexpected error code " + response.errorCode + ".");
        }
    }

    private static void AgentInstantBatchFinishConstructionCallback(IClientCmd command, Object parameter)
    {
        ClientCmdUnitBuyListForceResp response = (ClientCmdUnitBuyListForceResp)command;

        // Any non-negative error code ends processing without updating jewels. Code 0 also logs a
        // warning.
        if (response.errorCode > -1)
        {
            if (response.errorCode == 0)
            {
                Debug.LogWarning("Server has denied the instant completion because not enough jewels (see mantis #8121)");
            }
            return;
        }

        GameState.PlayerState.Jewels = response.credit.jewels;
        IngameUi.ActiveInstance.UpdateValues();

        // Each returned unit with a remaining wait gets it zeroed and its building's training
        // timer finished. Units without a building are skipped.
        foreach (UnitDAO unitDAO in response.units)
        {
            AgentState agentState = GameState.PlayerState.GetAgentState(unitDAO.id);
            if (agentState.WaitSeconds <= 0)
            {
                continue;
            }

            agentState.WaitSeconds = 0;
            BuildingState buildingState = GameState.PlayerState.GetBuildingState(agentState.BuildingInstanceID);

            if (buildingState == null)
            {
                Debug.LogWarning("Trying to instant finish agent " + BuildingFactory.GetDescriptiveAgentName(agentState)
                                 + " at an unknown hire site! Ignoring.");
                continue;
            }

            BuildingActivityTimer buildingActivityTimer = BuildingActivityTimer.GetAgentTrainingTimer(buildingState);

            if (buildingActivityTimer != null)
            {
                BuildingActivityTimer.FinishTimer(buildingActivityTimer);
            }
        }
    }

    /// <summary>
    ///     Processes the completion message indicating that an agent is battle-ready.
    ///     This means the completion of the agent.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void AgentConstructionCompleteCallback(IClientCmd command, Object parameter)
    {
        // Experience is added before the worker check, so workers award it too.
        ClientCmdUnitBuyComplete response = (ClientCmdUnitBuyComplete)command;
        GameState.PlayerState.ExperiencePoints += response.xp;

        if (response.unit.unitRef == SpecialIDsTable.ActiveInstance.WorkerTemplateID)
        {
            Debug.Log("Server has accepted the completition of a worker for building ID "
                      + response.unit.userBuildingRef + ".");
            return;
        }

        // Only agents the player state already lists as battle-ready are spawned.
        AgentState agentState = GameState.PlayerState.GetBattleReadyAgentState(response.unit.id);

        if (agentState != null)
        {
            // In build mode the agent is queued for delayed emission per building. Elsewhere it is
            // spawned at once at the origin.
            if (GameState.ActiveMode == GameState.BUILDMODE)
            {
                ShipAgentQueue queue;
                if (activeInstance.enqueuedShipAgents.ContainsKey(agentState.BuildingInstanceID))
                {
                    queue = activeInstance.enqueuedShipAgents[agentState.BuildingInstanceID];
                }
                else
                {
                    queue = new ShipAgentQueue();
                    activeInstance.enqueuedShipAgents.Add(agentState.BuildingInstanceID, queue);
                }
                queue.QueuedAgents.Enqueue(agentState);
            }
            else
            {
                BattleManager.ActiveInstance.CreateShipAgent(agentState,
                    PrefabDB.ActiveInstance.GetAgentPrefab(agentState.Template.TypeID, agentState.Template.Level),
                    Vector3.zero);
            }

            // The building's hire queue is refreshed if it has one.
            HireQueue queue2 = GameState.PlayerState.GetBuildingState(agentState.BuildingInstanceID).HireQueue;
            if (queue2 != null)
            {
                queue2.Update();
            }
        }
    }

    /// <summary>
    ///     Combined status update message for multiple agent constructions.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void AgentStatusUpdateCallback(IClientCmd command, Object parameter)
    {
        ClientCmdUnitStatusUpdate response = (ClientCmdUnitStatusUpdate)command;
        UserState userState = GameState.PlayerState;

        // Units that are not queued are logged and skipped.
        foreach (UnitDAO unitDAO in response.units)
        {
            AgentState agentState = GameState.PlayerState.GetQueuedAgentState(unitDAO.id);

            if (agentState == null)
            {
                Debug.Log("(Skipped) Server has signaled a status " + unitDAO.status
                    + " update of the agent " + TemplateDB.GetAgentTemplateByID(unitDAO.unitRef).Name + " (ID " + unitDAO.id
                    + ") with a timer of " + unitDAO.createTimer);
                continue;
            }

            Debug.Log("Server has signaled a status " + unitDAO.status
                      + " update of the agent " + BuildingFactory.GetDescriptiveAgentName(agentState)
                      + " with a timer of " + unitDAO.createTimer);
            agentState.Status = unitDAO.status;
            BuildingState buildingState = userState.GetBuildingState(agentState.BuildingInstanceID);

            // Status 0 moves the agent from the hire queue and queued list to the battle list in
            // build mode, or to the ready list elsewhere. Any other status only refreshes the
            // queue.
            if (unitDAO.status == 0)
            {
                buildingState.HireQueue.RemoveItem(agentState);
                userState.RemoveQueuedAgentState(agentState);
                if (GameState.ActiveMode == GameState.BUILDMODE)
                {
                    userState.AddBattleAgentState(agentState);
                }
                else
                {
                    userState.AddReadyAgentState(agentState);
                }
            }
            else
            {
                buildingState.HireQueue.Update();
            }
        }
    }

    /// <summary>
    ///     Processes the initial response of the upgrading of an AgentType:
    ///     Upgrading may take time or may be instant, so we receive an upgrade time in seconds.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void AgentUpgradeCallback(IClientCmd command, Object parameter)
    {
        ClientCmdUnitUpgradeResp response = (ClientCmdUnitUpgradeResp)command;
        GameState.PlayerState.Jewels = response.credit.jewels;
        UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();
        UnitUpgradeDAO unitUpgradeDAO = response.unitUpgrade;

        if (response.errorCode == -1)
        {
            // The response carries the upgraded template ID, which is mapped to its TypeID to find
            // the AgentUpgrade.
            AgentTemplate upgradedAgentTemplate = TemplateDB.GetAgentTemplateByID(unitUpgradeDAO.unitId);
            AgentUpgrade agentUpgrade = GameState.PlayerState.GetAgentUpgrade(upgradedAgentTemplate.TypeID);
            BuildingState campState = GameState.PlayerState.CampState;
            if (campState == null)
            {
                Debug.LogWarning("Trying to upgrade agent " + agentUpgrade.Template.Name + " ("
                                 + agentUpgrade.Template.TypeID + ") without the camp! Ignoring.");
                return;
            }
            agentUpgrade.WaitSeconds = unitUpgradeDAO.upgradeTimer;

            // A positive wait starts the upgrade timer with the next level's UpgradeDuration. Zero
            // completes the upgrade through CompleteUpgradeAgentType.
            if (agentUpgrade.WaitSeconds > 0)
            {
                AgentTemplate upgradedTemplate = TemplateDB.GetNextLevelAgentTemplate(agentUpgrade.Template);
                BuildingActivityTimer.StartAgentUpgradeTimer(agentUpgrade, upgradedTemplate.UpgradeDuration);
            }
            else
            {
                activeInstance.CompleteUpgradeAgentType(agentUpgrade);
            }

            // The camp's training marker is refreshed while its object exists.
            if (campState.BuildingObject != null)
            {
                campState.BuildingObject.GetComponent<Building>().updateTrainMarker();
            }

            Debug.Log("Server has accepted the upgrade of agent type "
                      + unitUpgradeDAO.unitId + " (time: " + unitUpgradeDAO.upgradeTimer
                      + ", status: " + unitUpgradeDAO.status + ").");
        }
        else if (response.errorCode == 0)
        {
            Debug.Log("Server has denied the upgrade of agent type " + unitUpgradeDAO.unitId
                      + " due to insufficient resources.");
        }
        else if (response.errorCode == 1)
        {
            Debug.Log("Server has denied the upgrade of agent type " + unitUpgradeDAO.unitId
                      + " due to insufficient slots.");
        }
        else
        {
            Debug.Log("Server has denied the upgrade of agent type " + unitUpgradeDAO.unitId
                      + ": Unexpected error code " + response.errorCode + ".");
        }
    }

    /// <summary>
    ///     Processes the cancellation of an ongoing agent type upgrade.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void AgentCancelUpgradeCallback(IClientCmd command, Object parameter)
    {
        ClientCmdUnitUpgradeCancelResp response = (ClientCmdUnitUpgradeCancelResp)command;
        GameState.PlayerState.Jewels = response.credit.jewels;
        UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();

        // A negative type ID means the server denied the cancellation.
        if (response.unitTypeId < 0)
        {
            Debug.Log("Server has denied the cancellation of an agent upgrade.");
            return;
        }

        Debug.Log("Server has accepted the cancellation of upgrade of agent type " + response.unitTypeId);
        AgentTemplate agentTemplate = TemplateDB.GetAgentTemplateByID(response.unitTypeId);
        AgentUpgrade agentUpgrade = GameState.PlayerState.GetAgentUpgrade(agentTemplate.TypeID);

        // The running upgrade timer is cancelled only if it belongs to this upgrade. A missing or
        // foreign timer logs a warning and pauses the editor.
        if (agentUpgrade.WaitSeconds > 0)
        {
            agentUpgrade.WaitSeconds = 0; // For synchronization issues, we do this even before getting the timer
            BuildingActivityTimer buildingAcquisitionTimer = BuildingActivityTimer.GetAgentUpgradeTimer();

            if (buildingAcquisitionTimer == null)
            {
                Debug.LogWarning("There is no agent upgrade timer!");
                Debug.Break();
            }
            else if (buildingAcquisitionTimer.Upgrade != agentUpgrade)
            {
                Debug.LogWarning("An invalid agent upgrade timer has been encountered!");
                Debug.Break();
            }
            else
            {
                BuildingActivityTimer.CancelTimer(buildingAcquisitionTimer);
            }
        }

        // The status returns to Ready whatever happened to the timer.
        agentUpgrade.Status = AgentStatus.Ready;

        BuildingState campState = GameState.PlayerState.CampState;
        if (campState != null && campState.BuildingObject != null)
        {
            campState.BuildingObject.GetComponent<Building>().updateTrainMarker();
        }
    }

    /// <summary>
    ///     Processes the completion message of the acquisition timer of an agent type upgrade.
    ///     This usually means the upgrade has been completed.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void AgentFinishUpgradeCallback(IClientCmd command, Object parameter)
    {
        // Experience, tween and sound are applied before the camp check, so they happen even when
        // that check returns.
        ClientCmdUnitUpgradeDoneResp response = (ClientCmdUnitUpgradeDoneResp)command;
        GameState.PlayerState.ExperiencePoints += response.xp;
        ResourceCollectTweener.ActiveInstance.CollectResource(4, response.xp, Vector3.zero);
        SoundHelper.playUiSound("building_complete");
        UnitUpgradeDAO unitUpgradeDAO = response.upgradeUnit;
        int leftTime = response.leftTime;
        AgentTemplate upgradedAgentTemplate = TemplateDB.GetAgentTemplateByID(unitUpgradeDAO.unitId);
        AgentUpgrade agentUpgrade = GameState.PlayerState.GetAgentUpgrade(upgradedAgentTemplate.TypeID);
        BuildingState campState = GameState.PlayerState.CampState;

        if (campState == null)
        {
            Debug.LogWarning("Trying to finish to upgrade agent " + agentUpgrade.Template.Name + " ("
                             + agentUpgrade.Template.TypeID + ") without the camp! Ignoring.");
            return;
        }

        // A positive leftTime restarts the timer with the remaining seconds. Otherwise the upgrade
        // becomes Ready with the template the server names, and localized string 101 is shown.
        if (leftTime > 0)
        {
            Debug.Log("Server has denied the upgrade completion of agent type " + agentUpgrade.Template.Name
                      + " (time: " + unitUpgradeDAO.upgradeTimer + ", status: " + unitUpgradeDAO.status + ").");
            agentUpgrade.WaitSeconds = leftTime;
            BuildingActivityTimer.StartAgentUpgradeTimer(agentUpgrade, agentUpgrade.Template.UpgradeDuration);
        }
        else
        {
            agentUpgrade.Status = AgentStatus.Ready;
            agentUpgrade.Template = TemplateDB.GetAgentTemplateByID(unitUpgradeDAO.unitId);
            OnscreenMessages.ActiveInstance.Enqueue(
                LocalizationDB.GetStringForID(101).Replace("[AGENT]", agentUpgrade.Template.Name)
                    .Replace("[LEVEL]", agentUpgrade.Template.Level.ToString()),
                OnscreenMessages.ActiveInstance.defaultColor, false);
        }
        // The training marker is refreshed after either outcome.
        if (campState.BuildingObject != null)
        {
            campState.BuildingObject.GetComponent<Building>().updateTrainMarker();
        }
    }

    /// <summary>
    /// Jewels, experience, tween and sound are applied before the error code is checked, so a
    /// denial triggers them too. On acceptance the upgrade's local timer is finished.
    /// </summary>
    private static void AgentInstantFinishUpgradeCallback(IClientCmd command, Object parameter)
    {
        ClientCmdUnitUpgradeForceResp response = (ClientCmdUnitUpgradeForceResp)command;
        GameState.PlayerState.Jewels = response.credit.jewels;
        GameState.PlayerState.ExperiencePoints += response.xp;
        ResourceCollectTweener.ActiveInstance.CollectResource(4, response.xp, Vector3.zero);
        SoundHelper.playUiSound("building_complete");
        IngameUi.ActiveInstance.UpdateValues();
        UnitUpgradeDAO unitUpgradeDAO = response.unitUpgrade;

        if (response.errorCode == -1)
        {
            Debug.Log("Server has accepted the instant completion of agent type upgrade " + unitUpgradeDAO.unitId
                      + " (time: " + unitUpgradeDAO.upgradeTimer + ", status: " + unitUpgradeDAO.status + ").");
            AgentTemplate upgradedAgentTemplate = TemplateDB.GetAgentTemplateByID(unitUpgradeDAO.unitId);
            AgentUpgrade agentUpgrade = GameState.PlayerState.GetAgentUpgrade(upgradedAgentTemplate.TypeID);
            OnscreenMessages.ActiveInstance.Enqueue(
                LocalizationDB.GetStringForID(101).Replace("[AGENT]", upgradedAgentTemplate.Name)
                    .Replace("[LEVEL]", upgradedAgentTemplate.Level.ToString()),
                OnscreenMessages.ActiveInstance.defaultColor, false);
            BuildingState campState = GameState.PlayerState.CampState;
            if (campState == null)
            {
                Debug.LogWarning("Trying to instantly finish to upgrade agent " + agentUpgrade.Template.Name
                                 + " (" + agentUpgrade.Template.TypeID + ") without the camp! Ignoring.");
                return;
            }

            // Zeroes the wait and finishes the single agent-upgrade timer if one exists.
            if (agentUpgrade.WaitSeconds > 0)
            {
                agentUpgrade.WaitSeconds = 0;
                BuildingActivityTimer buildingActivityTimer = BuildingActivityTimer.GetAgentUpgradeTimer();

                if (buildingActivityTimer != null)
                {
                    BuildingActivityTimer.FinishTimer(buildingActivityTimer);
                }
            }

            if (campState.BuildingObject != null)
            {
                campState.BuildingObject.GetComponent<Building>().updateTrainMarker();
            }
        }
        else if (response.errorCode == 0)
        {
            Debug.Log("Server has denied the instant completion of agent type upgrade " + unitUpgradeDAO.unitId
                      + " due to insufficient resources.");
        }
        else
        {
            Debug.Log("Server has denied the instant completion of agent type upgrade " + unitUpgradeDAO.unitId
                      + ": Unexpected error code " + response.errorCode + ".");
        }
    }

    /// <summary>
    /// Adds experience and plays feedback. The completion message appears only when the template ID
    /// resolves.
    /// </summary>
    private static void AgentUpgradeCompleteCallback(IClientCmd command, Object parameter)
    {
        ClientCmdUnitUpgradeComplete response = (ClientCmdUnitUpgradeComplete)command;
        GameState.PlayerState.ExperiencePoints += response.xp;
        ResourceCollectTweener.ActiveInstance.CollectResource(4, response.xp, Vector3.zero);
        SoundHelper.playUiSound("building_complete");
        AgentTemplate agentTemplate = TemplateDB.GetAgentTemplateByID(response.unitUprade.unitId);
        if (agentTemplate != null)
        {
            OnscreenMessages.ActiveInstance.Enqueue(
                LocalizationDB.GetStringForID(101).Replace("[AGENT]", agentTemplate.Name)
                    .Replace("[LEVEL]", agentTemplate.Level.ToString()),
                OnscreenMessages.ActiveInstance.defaultColor, false);
        }
    }

    /// <summary>
    ///     Processes the response of the hire worker call.
    /// </summary>
    /// <param name="command">The command response.</param>
    /// <param name="parameter">Unused callback parameter.</param>
    private static void HireWorkerCallback(IClientCmd command, Object parameter)
    {
        ClientCmdUnitBuyWorkerResp response = (ClientCmdUnitBuyWorkerResp)command;
        Collection<UnitDAO> units = response.units;

        // A response without units is ignored entirely, including its jewels and storages.
        if (units == null || units.Count <= 0)
        {
            Debug.LogWarning("No worker data! Ignoring.");
            return;
        }

        GameState.PlayerState.Jewels = response.credit.jewels;
        UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();

        if (response.errorCode == -1)
        {
            BuildingState buildingState = null;

            foreach (UnitDAO worker in units)
            {
                if (worker.unitRef != SpecialIDsTable.ActiveInstance.WorkerTemplateID)
                {
                    Debug.LogWarning("A worker has the invalid template ID " + worker.unitRef + "! Skipping.");
                    continue;
                }

                // The building lookup is cached across consecutive workers for the same building,
                // and a new lookup happens only when the ID changes.
                if (buildingState == null || buildingState.InstanceID != worker.userBuildingRef)
                {
                    buildingState = GameState.PlayerState.GetBuildingState(worker.userBuildingRef);
                    if (buildingState == null)
                    {
                        Debug.LogWarning("A building with instance ID " + worker.userBuildingRef
                                         + " does not exist on the player's island! Skipping.");
                        continue;
                    }
                }

                Debug.Log("Server has accepted the acquisition of a worker for " + buildingState.Template.Name
                          + " (" + buildingState.InstanceID + ").");
                buildingState.Workers++;

                // A count still below 1 after the increment logs a warning and skips worker setup.
                if (buildingState.Workers < 1)
                {
                    Debug.LogWarning("Implausible worker amount after addition of a new worker for " +
                                     buildingState.Template.Name + " Level " + buildingState.Template.Level + ": "
                                     + buildingState.Workers + "!");
                    continue;
                }

                // Sets up the worker objects, then sets or clears the hire hint depending on
                // whether slots remain.
                buildingState.BuildingObject.GetComponent<WorkersHandler>().SetUpWorkers();

                if (buildingState.Workers < buildingState.Template.Slots)
                {
                    InteractionHint.SetHireWorkerForBuilding(buildingState);
                }
                else
                {
                    InteractionHint.UnsetHireWorkerForBuilding(buildingState);
                }
            }

            Debug.Log("Server has accepted the acquisition of a worker.");
        }
        else if (response.errorCode == 0)
        {
            Debug.Log("Server has denied the acquisition of a worker due to the building being missing.");
        }
        else if (response.errorCode == 1)
        {
            Debug.Log("Server has denied the acquisition of a worker due to insufficient resources.");
        }
        else if (response.errorCode == 2)
        {
            Debug.Log("Server has denied the acquisition of a worker due to insufficient slots.");
        }
        else
        {
            Debug.Log("Server has denied the acquisition of a worker: Unexpected error code " + response.errorCode
                      + ".");
        }
    }

    /// <summary>
    /// Emission state for one building. EmitHiredShipAgents counts Delay down each build-mode frame
    /// and dequeues an agent when it reaches zero or less.
    /// </summary>
    private class ShipAgentQueue
    {
        /// <summary>
        /// Seconds until the next emission. Zero or less means the next queued agent goes out on
        /// the next build-mode frame.
        /// </summary>
        public float Delay;
        /// <summary>
        /// Agents that are battle-ready but not yet spawned, in completion order.
        /// </summary>
        public System.Collections.Generic.Queue<AgentState> QueuedAgents = new System.Collections.Generic.Queue<AgentState>();
    }

    /// <summary>
    ///     Creates a new pending response list for a given server command ID and a construction that has been started
    ///     client-side
    ///     but server confirmation is missing.
    /// </summary>
    /// <param name="serverCommandID">The server command ID to create id under.</param>
    /// <param name="buildingState">The building state to expect of the response.</param>
    /// <param name="agentState">The agent state to expect of the response.</param>
    /// <param name="agentUpgrade">The agent upgrade to expect of the response.</param>
    private void OpenPendingResponse(int serverCommandID, BuildingState buildingState,
                                           AgentState agentState, AgentUpgrade agentUpgrade)
    {
        // A duplicate ID logs a warning and reuses the entry, keeping its buffered commands while
        // its expected objects are overwritten.
        PendingResponse pendingResponse;
        if (pendingResponses.ContainsKey(serverCommandID))
        {
            Debug.LogWarning("Overwriting a pending response with server command ID " + serverCommandID + "!");
            pendingResponse = pendingResponses[serverCommandID];
        }
        else
        {
            pendingResponse = new PendingResponse();
            pendingResponse.ServerCommandID = serverCommandID;
            pendingResponses.Add(serverCommandID, pendingResponse);
        }
        pendingResponse.BuildingState = buildingState;
        pendingResponse.AgentState = agentState;
        pendingResponse.AgentUpgrade = agentUpgrade;
    }

    /// <summary>
    ///     Buffers a response command for an open pending response.
    /// </summary>
    /// <param name="serverCommandID">The server command ID.</param>
    /// <param name="command">The response command to be buffered.</param>
    private void BufferCommand(int serverCommandID, IClientCmd command)
    {
        // Commands for unknown IDs are logged and dropped. Known ones are appended in arrival
        // order.
        if (!pendingResponses.ContainsKey(serverCommandID))
        {
            Debug.LogWarning("Trying to buffer a command for an unknown pending response with server command ID "
                + serverCommandID + "! Ignoring.");
            return;
        }

        pendingResponses[serverCommandID].CommandBuffer.Enqueue(command);
    }

    /// <summary>
    /// Gets a pending response.
    /// </summary>
    /// <param name="serverCommandID">The server command ID.</param>
    /// <returns>The pending response, or null if it is unknown.</returns>
    private PendingResponse GetPendingResponse(int serverCommandID)
    {
        // Unknown IDs log a warning and return null, so callers must check.
        if (!pendingResponses.ContainsKey(serverCommandID))
        {
            Debug.LogWarning("Trying to get an unknown pending response with server command ID "
                + serverCommandID + "! Returning null.");
            return null;
        }

        return pendingResponses[serverCommandID];
    }

    /// <summary>
    ///     Closes a pending response by removing all information related to a given server command ID.
    /// </summary>
    /// <param name="serverCommandID">The server command ID of the pending repsonse to be closed.</param>
    private void ClosePendingResponse(int serverCommandID)
    {
        // Removes the entry with its buffered commands. Unknown IDs only log a warning.
        if (!pendingResponses.ContainsKey(serverCommandID))
        {
            Debug.LogWarning("Trying to close an unknown pending response with server command ID "
                + serverCommandID + "! Ignoring.");
            return;
        }
        pendingResponses.Remove(serverCommandID);
    }

    /// <summary>
    ///     Data structure for expected responses from the server.
    /// </summary>
    private class PendingResponse
    {
        /// <summary>
        /// Duplicates the dictionary key the entry is stored under.
        /// </summary>
        public int ServerCommandID;
        public BuildingState BuildingState;
        public AgentState AgentState;
        public AgentUpgrade AgentUpgrade;

        /// <summary>
        ///     Pended response commands.
        /// </summary>
        public Queue<IClientCmd> CommandBuffer = new Queue<IClientCmd>();
    }

    /// <summary>
    ///     State values for the build mode.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// The enum's integer values index the stateEnters, stateUpdates and stateExits tables, so
        /// adding or reordering values requires the same change in all three tables.
        /// </summary>
        Idle,
        Hold,
        Drag,
        Pick,
        Select,
        Move,
        RaiseConstruct,
        RaisePlace,
        RaiseConfirm,
        RaiseAccept,
        RaiseCancel
    }

    /// <summary>
    ///     Callback for a generic state function.
    /// </summary>
    /// <param name="mode">The mode in which the callback change shall happen.</param>
    private delegate void StateDelegate(BuildModeUI mode);
}
