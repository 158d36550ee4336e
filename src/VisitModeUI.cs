/// <summary>
/// Visit mode: panning works as in scout mode, and tapping a building opens its context menu.
/// </summary>
[UnityEngine.RequireComponent(typeof(DistanceCamera))]
public class VisitModeUI : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The name of the input button used to interact with ingame objects.
    /// </summary>
    private const string ButtonName = "Left Click";

    /// <summary>
    /// The state this UI mode is currently in.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Waits for user input.
        /// </summary>
        Idle = 0,

        /// <summary>
        /// Waits for either pointer movement (outside the threshold) or button release to trigger one of the other states.
        /// </summary>
        Hold,

        /// <summary>
        /// Shifts the camera focus depending on mouse movement.
        /// </summary>
        Drag,

        /// <summary>
        /// Waits for the build mode UI to display a target building.
        /// </summary>
        Pick,

        /// <summary>
        /// Focusses a target building which has been successfully picked.
        /// </summary>
        Select
    }

    /// <summary>
    /// Stores and handles the distance camera which serves as the scout camera in this mode.
    /// </summary>
    private DistanceCamera distanceCamera;

    /// <summary>
    /// Stores the building selected by the player.
    /// </summary>
    private BuildingState selection;

    /// <summary>
    /// Singleton instance.
    /// </summary>
    private static VisitModeUI activeInstance = null;

    /// <summary>
    /// The current state of this UI mode.
    /// </summary>
    private VisitModeUI.State state = State.Idle;

    /// <summary>
    /// The last known on-screen position of the pointer while the mouse button was pressed.
    /// </summary>
    private UnityEngine.Vector3 lastMousePosition = new UnityEngine.Vector3();

    /// <summary>
    /// The relative screen-space distance the pointer has to be away from its initial position for a drag action
    /// to be triggered.
    /// </summary>
    [UnityEngine.Range(0.0f, 0.9f)]
    public float PointerThreshold = 0.01f;

    /// <summary>
    /// Timer used to delay the picking process in order to wait for player input actually meant to start the priority mode.
    /// </summary>
    public float HoldSelectionDelay = 0.5f;

    public static VisitModeUI ActiveInstance
    {
        get
        {
            return activeInstance;
        }
    }

    /// <summary>
    /// Determines whether this UI mode is active; aka it responds to player input.
    /// </summary>
    /// <returns>Whether this UI mode is active.</returns>
    public bool IsEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool value)
    {
        this.enabled = value;

        // Reset to Idle and close the menu on both enable and disable, so nothing is left over
        // from a past visit.
        this.SwitchToState(State.Idle);
        this.HideActiveContextMenu();

        IngameUi.ActiveInstance.SetVisitUi(value);
    }

    public void ResetCamera()
    {
        this.distanceCamera.Reset();
    }

    /// <summary>
    /// Determines the singleton instance.
    /// </summary>
    private void Awake()
    {
        VisitModeUI.activeInstance = this;
    }

    /// <summary>
    /// Determines the expected components.
    /// </summary>
    private void Start()
    {
        this.distanceCamera = this.gameObject.GetComponent<DistanceCamera>();
    }

    /// <summary>
    /// Handles the depending state of this object.
    /// </summary>
    private void Update()
    {
        // The index comes from the enum value, so stateUpdates must list the states in enum order.
        VisitModeUI.stateUpdates[(int) this.state].Invoke(this);
    }

    /// <summary>
    /// The functions used for each state.
    /// </summary>
    private static VisitModeUI.StateDelegate[] stateUpdates = new VisitModeUI.StateDelegate[]
    {
        IdleUpdate, HoldUpdate, DragUpdate, PickUpdate, SelectUpdate
    };

    /// <summary>
    /// Delegate type for the functions driven by states.
    /// </summary>
    /// <param name="mode">Referemce to the main visit UI mode instance.</param>
    private delegate void StateDelegate(VisitModeUI mode);

    /// <summary>
    /// Switches to the given state if it differs from the currently held one.
    /// </summary>
    /// <param name="nextState">State to switch to.</param>
    private void SwitchToState(VisitModeUI.State nextState)
    {
        this.state = nextState;
    }

    /// <summary>
    /// Body of the idle state; waits for user input.
    /// </summary>
    /// <param name="mode">Instance of the visit mode UI.</param>
    private static void IdleUpdate(VisitModeUI mode)
    {
        bool inUi = IngameUi.ActiveInstance.IsPointerInside() ||
            mode.IsPointerInsideContextMenu();

        if (inUi) {
            return;
        }

        if (UnityEngine.Input.GetButtonDown(ButtonName)) {
            mode.lastMousePosition = UnityEngine.Input.mousePosition;

            mode.distanceCamera.GlideToStop(UnityEngine.Vector3.zero);

            // A press goes to Pick first, not Hold; Pick moves to Hold only when no building is
            // under the pointer.
            mode.SwitchToState(State.Pick);
        }
    }

    /// <summary>
    /// Body of the object hold state; waits for either pointer movement or button release to trigger one of the other states.
    /// </summary>
    /// <param name="mode">Instance of the visit mode UI.</param>
    private static void HoldUpdate(VisitModeUI mode)
    {
        if (!mode.distanceCamera.CanMove() || UnityEngine.Input.GetButtonUp(ButtonName))
        {
            mode.SwitchToState(State.Idle);

            return;
        }

        UnityEngine.Vector3 mousePosition = UnityEngine.Input.mousePosition;
        UnityEngine.Vector3 ground;

        bool belowThreshold = GeneralHelper.PointerBelowScreenThreshold(mousePosition, mode.lastMousePosition, mode.PointerThreshold);
        bool collided = !belowThreshold && GeneralHelper.CalculateHitPosition(mousePosition, out ground);

        if (collided) {
            mode.lastMousePosition = mousePosition;

            mode.SwitchToState(State.Drag);
        }
    }

    /// <summary>
    /// Body of the target drag state.
    /// </summary>
    /// <param name="mode">Instance of the visit mode UI.</param>
    private static void DragUpdate(VisitModeUI mode)
    {
        UnityEngine.Vector3 mousePosition = UnityEngine.Input.mousePosition;
        UnityEngine.Vector3 newWorldPosition = new UnityEngine.Vector3();

        bool onGround = mode.distanceCamera.CanMove() && GeneralHelper.CalculateHitPosition(mousePosition, out newWorldPosition);

        if (UnityEngine.Input.GetButtonUp(ButtonName)) {
            if (onGround) {
                UnityEngine.Vector3 oldWorldPosition = newWorldPosition;
                GeneralHelper.CalculateHitPosition(mode.lastMousePosition, out newWorldPosition);
                UnityEngine.Vector3 difference = newWorldPosition - oldWorldPosition;

                mode.distanceCamera.GlideToStop(difference / UnityEngine.Time.smoothDeltaTime);
            }

            mode.SwitchToState(State.Idle);

            return;
        }

        if (onGround) {
            UnityEngine.Vector3 oldWorldPosition = newWorldPosition;
            GeneralHelper.CalculateHitPosition(mode.lastMousePosition, out newWorldPosition);
            UnityEngine.Vector3 difference = newWorldPosition - oldWorldPosition;

            mode.distanceCamera.MoveBy(difference);

            mode.lastMousePosition = UnityEngine.Input.mousePosition;
        }
    }

    /// <summary>
    /// Body of the picking state.
    /// </summary>
    /// <param name="mode">Instance of the visit mode UI.</param>
    private static void PickUpdate(VisitModeUI mode)
    {
        UnityEngine.RaycastHit result;
        // Casts from the press position, not the current one, so the building under the first
        // touch is picked.
        UnityEngine.Ray screenTouchRay = UnityEngine.Camera.main.ScreenPointToRay(mode.lastMousePosition);

        // Only layer 8 is tested, within twice the largest camera distance.
        bool collided = UnityEngine.Physics.Raycast(screenTouchRay, out result, mode.distanceCamera.DistanceMax * 2.0f, (1 << 8));

        if (!collided) {
            mode.selection = null;
            mode.HideActiveContextMenu();

            // A miss that is released in the same frame returns to Idle; a held miss starts a pan.
            if (UnityEngine.Input.GetButtonUp(ButtonName)) {
                mode.SwitchToState(State.Idle);
            }
            else {
                mode.lastMousePosition = UnityEngine.Input.mousePosition;

                mode.distanceCamera.GlideToStop(UnityEngine.Vector3.zero);

                mode.SwitchToState(State.Hold);
            }

            return;
        }

        // Every collider on layer 8 needs a Building component, or this line fails.
        BuildingState target = result.collider.gameObject.GetComponent<Building>().State;

        mode.selection = target;

        if (mode.selection.BuildingObject != null) {
            mode.selection.BuildingObject.BroadcastMessage("PlaySelectionAnim", UnityEngine.SendMessageOptions.DontRequireReceiver);
        }

        // A release in the same frame as the pick opens the menu at once; a held button waits in
        // Select.
        if (UnityEngine.Input.GetButtonUp(ButtonName)) {
            mode.ShowSelectionContextMenu();

            mode.SwitchToState(State.Idle);
        }
        else {
            mode.SwitchToState(State.Select);
        }
    }

    /// <summary>
    /// Body of the sliding building state.
    /// </summary>
    /// <param name="mode">Instance of the visit mode UI.</param>
    private static void SelectUpdate(VisitModeUI mode)
    {
        UnityEngine.Vector3 mousePosition = UnityEngine.Input.mousePosition;

        if (UnityEngine.Input.GetButtonUp(ButtonName) || mode.selection == null) {
            mode.SwitchToState(State.Idle);

            if (mode.selection == null) {
                mode.HideActiveContextMenu();
            }
            else {
                mode.ShowSelectionContextMenu();
            }
        }
        else {
            bool belowThreshold = GeneralHelper.PointerBelowScreenThreshold(mousePosition, mode.lastMousePosition, mode.PointerThreshold);

            // Matching ships and obstacles are dropped while held and pan instead, so their menu
            // opens only on a quick tap.
            if (mode.selection.Template.Filter.Contains(BuildingFilter.SHIP_BIT.With(BuildingFilter.OBSTACLE_BIT))) {
                mode.selection = null;
                mode.HideActiveContextMenu();

                mode.lastMousePosition = mousePosition;

                mode.distanceCamera.GlideToStop(UnityEngine.Vector3.zero);

                mode.SwitchToState(State.Hold);
            }
            else if (!belowThreshold) {
                mode.selection = null;
                mode.HideActiveContextMenu();

                mode.lastMousePosition = mousePosition;

                mode.SwitchToState(State.Drag);
            }
        }
    }

    /// <summary>
    /// Opens the belonging context menu of the focussed selection.
    /// </summary>
    private void ShowSelectionContextMenu()
    {
        this.HideActiveContextMenu();

        if (this.selection == null) {
            UnityEngine.Debug.LogError("There is no selection to open a context menu for!");

            return;
        }

        PrefabLibrary.ActiveInstance.ContextBuilding.gameObject.SetActive(true);

        // The second argument to SetUp is passed as 1 here.
        PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().SetUp(this.selection, 1);
    }

    /// <summary>
    /// Closes the currently open context menu, if any.
    /// </summary>
    private void HideActiveContextMenu()
    {
        PrefabLibrary.ActiveInstance.ContextBuilding.SetActive(false);
    }

    /// <summary>
    /// Checks whether the pointer is currently located on any of the game objects associated to the opened context menu.
    /// </summary>
    /// <returns>Whether the pointer hovers over any of the current context menu objects.</returns>
    private bool IsPointerInsideContextMenu()
    {
        if (PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().IsPointerInside()) {
            return true;
        }

        return false;
    }
}
