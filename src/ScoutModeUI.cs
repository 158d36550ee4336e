/// <summary>
/// Scout mode: the player pans a distance camera over an opponent's island and sends one battle
/// request to the server.
/// </summary>
[UnityEngine.RequireComponent(typeof(DistanceCamera))]
public class ScoutModeUI : UnityEngine.MonoBehaviour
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
        /// Waits for the execution of the server's response to the initial battle request.
        /// </summary>
        BeginBattle
    }

    /// <summary>
    /// Stores and handles the distance camera which serves as the scout camera in this mode.
    /// </summary>
    private DistanceCamera distanceCamera;

    /// <summary>
    /// Singleton instance.
    /// </summary>
    private static ScoutModeUI activeInstance = null;

    /// <summary>
    /// The current state of this UI mode.
    /// </summary>
    private ScoutModeUI.State state = State.Idle;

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

    public static ScoutModeUI ActiveInstance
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

        // The grid perimeter is shown only while this mode takes input.
        Grid.ActiveInstance.Perimeter.MakeVisible(value);
    }

    public void ResetCamera()
    {
        this.distanceCamera.Reset();
    }

    public void BeginBattle()
    {
        // Switch state before pushing, so a fast response finds BeginBattle and resets it to Idle.
        SwitchToState(State.BeginBattle);

        CommandQueue.PushToServer(new UnityBSONClient.ServerCmdIslandAttack(GameState.OpponentSnapshotID, GameState.OpponentSnapshotRingID));
    }

    /// <summary>
    /// Determines the singleton instance.
    /// </summary>
    private void Awake()
    {
        ScoutModeUI.activeInstance = this;
    }

    /// <summary>
    /// Determines the expected components.
    /// </summary>
    private void Start()
    {
        this.distanceCamera = this.gameObject.GetComponent<DistanceCamera>();

        this.NetworkSetup();
    }

    /// <summary>
    /// Handles the depending state of this object.
    /// </summary>
    private void Update()
    {
        // The index comes from the enum value, so the order of stateUpdates must match State.
        ScoutModeUI.stateUpdates[(int) this.state].Invoke(this);
    }

    /// <summary>
    /// The functions used for each state.
    /// </summary>
    private static ScoutModeUI.StateDelegate[] stateUpdates = new ScoutModeUI.StateDelegate[]
    {
        IdleUpdate, HoldUpdate, DragUpdate, BeginBattleUpdate
    };

    /// <summary>
    /// Delegate type for the functions driven by states.
    /// </summary>
    /// <param name="mode">Referemce to the main scout UI mode instance.</param>
    private delegate void StateDelegate(ScoutModeUI mode);

    private void NetworkSetup()
    {
        // The callback is static and reaches the instance through activeInstance, so Awake must
        // run before any response comes in.
        CommandProcessor.RegisterCallback(typeof(UnityBSONClient.ClientCmdIslandAttackResp), BeginBattleCallback);
    }

    private static void BeginBattleCallback(UnityBSONClient.IClientCmd command, UnityEngine.Object parameter)
    {
        UnityBSONClient.ClientCmdIslandAttackResp response = (UnityBSONClient.ClientCmdIslandAttackResp) command;

        // Jewels and storages are taken from the response before the result is checked, so they
        // update on a refusal too.
        GameState.PlayerState.Jewels = response.credit.jewels;
        BuildModeUI.UpdatePlayerStorages(response.storageBuildings);
        IngameUi.ActiveInstance.UpdateValues();

        int battleReference = response.battleRef;
        int duration = response.duration;

        // Goes back to Idle before any result is handled; a refused battle leaves scouting usable.
        ScoutModeUI.activeInstance.SwitchToState(State.Idle);

        // The battle reference and duration are checked before errorCode; a negative reference or
        // a duration of zero or less is a refusal whatever the code.
        if (battleReference < 0) {
            UnityEngine.Debug.Log("Server has denied a battle on an island due to an invalid battle ID.");
        }
        else if (duration <= 0) {
            UnityEngine.Debug.Log("Server has denied the battle with ID " + battleReference + " due to invalid battle duration.");
        }
        else if (response.errorCode == -1) {
            BattleManager.ActiveInstance.InitalizeBattle(battleReference, response.seed);

            GameState.SwitchMode(GameState.BATTLEMODE);

            BattleTimer.ActiveInstance.DisplayCounter(duration);

            UnityEngine.Debug.Log("Server has accepted the battle with ID " + battleReference + " on the island with snapshot ID "
                + GameState.OpponentSnapshotID + " for a duration of " + MasterTimer.GetDescriptiveTimeString(duration)
                + " and the seed " + response.seed + ".");
        }
        else if (response.errorCode == 0) {
            UnityEngine.Debug.Log("Server has denied the battle with ID " + battleReference + " due to an invalid snapshot.");
        }
        else if (response.errorCode == 1) {
            UnityEngine.Debug.Log("Server has denied the battle with ID " + battleReference + " due to an invalid ring.");
        }
        else if (response.errorCode == 2) {
            UnityEngine.Debug.Log("Server has denied the battle with ID " + battleReference + " due to insufficient resources.");
        }
        else if (response.errorCode == 3) {
            UnityEngine.Debug.Log("Server has denied the battle with ID " + battleReference + " due to the player attacking their own island.");

            DebugOutput.ActiveInstance.Enqueue("Da ist etwas schiefgelaufen, du kannst dich nicht selbst angreifen!");
        }
        else {
            UnityEngine.Debug.Log("Server has denied the battle with ID " + battleReference + ": Unexpected error code " + response.errorCode + ".");
        }
    }

    /// <summary>
    /// Switches to the given state if it differs from the currently held one.
    /// </summary>
    /// <param name="nextState">State to switch to.</param>
    private void SwitchToState(ScoutModeUI.State nextState)
    {
        this.state = nextState;
    }

    /// <summary>
    /// Body of the idle state; waits for user input.
    /// </summary>
    /// <param name="mode">Instance of the scout mode UI.</param>
    private static void IdleUpdate(ScoutModeUI mode)
    {
        bool inUi = IngameUi.ActiveInstance.IsPointerInside();

        if (inUi) {
            return;
        }

        if (UnityEngine.Input.GetButtonDown(ButtonName)) {
            mode.lastMousePosition = UnityEngine.Input.mousePosition;

            // A zero velocity stops any leftover glide as soon as the button is pressed.
            mode.distanceCamera.GlideToStop(UnityEngine.Vector3.zero);

            mode.SwitchToState(State.Hold);

        }
    }

    /// <summary>
    /// Body of the object hold state; waits for either pointer movement or button release to trigger one of the other states.
    /// </summary>
    /// <param name="mode">Instance of the scout mode UI.</param>
    private static void HoldUpdate(ScoutModeUI mode)
    {
        // Releasing before the threshold is passed only returns to Idle; a tap does nothing in
        // this mode.
        if (!mode.distanceCamera.CanMove() || UnityEngine.Input.GetButtonUp(ButtonName)) {
            mode.SwitchToState(State.Idle);

            return;
        }

        UnityEngine.Vector3 mousePosition = UnityEngine.Input.mousePosition;
        UnityEngine.Vector3 ground;

        bool belowThreshold = GeneralHelper.PointerBelowScreenThreshold(mousePosition, mode.lastMousePosition, mode.PointerThreshold);
        // Drag starts only when the pointer passes the threshold while over ground; off the ground
        // it stays in Hold.
        bool collided = !belowThreshold && GeneralHelper.CalculateHitPosition(mousePosition, out ground);

        if (collided) {
            mode.lastMousePosition = mousePosition;

            mode.SwitchToState(State.Drag);
        }
    }

    /// <summary>
    /// Body of the target drag state.
    /// </summary>
    /// <param name="mode">Instance of the scout mode UI.</param>
    private static void DragUpdate(ScoutModeUI mode)
    {
        UnityEngine.Vector3 mousePosition = UnityEngine.Input.mousePosition;
        UnityEngine.Vector3 newWorldPosition = new UnityEngine.Vector3();

        bool onGround = mode.distanceCamera.CanMove() && GeneralHelper.CalculateHitPosition(mousePosition, out newWorldPosition);

        if (UnityEngine.Input.GetButtonUp(ButtonName)) {
            if (onGround) {
                UnityEngine.Vector3 oldWorldPosition = newWorldPosition;
                // Hit point of the previous pointer minus the current one, so the camera moves
                // against the pointer and the ground follows it.
                GeneralHelper.CalculateHitPosition(mode.lastMousePosition, out newWorldPosition);
                UnityEngine.Vector3 difference = newWorldPosition - oldWorldPosition;

                // Dividing by smoothDeltaTime turns the last frame's offset into a velocity to
                // glide out with.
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

            // Updated only when the ground is hit, so the next offset is still measured from the
            // last valid point.
            mode.lastMousePosition = UnityEngine.Input.mousePosition;
        }
    }

    /// <summary>
    /// Input is ignored until BeginBattleCallback switches back to Idle.
    /// </summary>
    private static void BeginBattleUpdate(ScoutModeUI mode)
    {
    }
}
