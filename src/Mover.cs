/// <summary>
/// Lets the player pick up a building and drag it across the grid in tile steps. Select tints the
/// building with the valid color and sizes the marker and four arrows. Begin records the start
/// position, optionally clears the building's cells and raises it to SelectionElevation. Each
/// Update snaps the building under the pointer, tints it valid or invalid and shows the grid once
/// it is a tile away from the start. End puts it back at the start when the spot is invalid.
/// Deselect restores the saved color and, if still moving, ends the move the same way.
/// </summary>
public class Mover : UnityEngine.MonoBehaviour {
    public tk2dSlicedSprite selectMarker;

    public UnityEngine.Color ColorValid = UnityEngine.Color.green;

    public UnityEngine.Color ColorInvalid = UnityEngine.Color.red;

    public float SelectionElevation = 0.125f;

    public float ArrowsDistance = 0.5f;

    /// <summary>
    /// Null while nothing is selected; Update then does nothing, and Begin and End only log.
    /// </summary>
    private BuildingState selection;

    /// <summary>
    /// Color of the first layer-10 sprite of the current selection, or white if it has none; Unmark
    /// writes it back.
    /// </summary>
    private UnityEngine.Color savedColor = UnityEngine.Color.white;

    private UnityEngine.Transform[] arrows = new UnityEngine.Transform[4];

    private UnityEngine.Vector3 dragOffset;

    /// <summary>
    /// Ground position taken in Begin before the building is raised, so restoring it also lowers
    /// the building.
    /// </summary>
    private UnityEngine.Vector3 startPosition;

    /// <summary>
    /// modifyCells keeps Begin's clearCells so that Deselect during a move refills the cells only
    /// if they were cleared.
    /// </summary>
    private bool moving, modifyCells;

    private void Awake() {
        Grid.ActiveInstance.MakeVisible(false);

        // Unity includes this object's own transform in the result, so index 0 is skipped and
        // children 1 to 4 become the arrows; this needs at least four child transforms in that
        // order.
        UnityEngine.Transform[] transforms = gameObject.GetComponentsInChildren<UnityEngine.Transform>();

        for (int index = 1, arrow = 0; index < 5; ++index, ++arrow) {
            arrows[arrow] = transforms[index];
        }
    }

    public void Update() {
        if (selection == null || !moving) {
            return;
        }

        UnityEngine.Vector3 refPosition = selection.BuildingObject.transform.position;
        UnityEngine.Vector3 newPosition;
        bool onGround = GeneralHelper.CalculateHitPosition(UnityEngine.Input.mousePosition, out newPosition);

        if (!onGround) {
            return;
        }

        // The offset from Begin keeps the building at the same spot relative to the pointer
        // instead of jumping its origin to it.
        newPosition += dragOffset;

        // The footprint is rounded up to whole tiles, e.g. a collider 2.4 wide snaps as 3 tiles.
        newPosition = Grid.ActiveInstance.TilePosition(newPosition,
            UnityEngine.Mathf.Ceil(selection.BuildingObject.collider.bounds.size.x),
            UnityEngine.Mathf.Ceil(selection.BuildingObject.collider.bounds.size.z));

        transform.position = newPosition;

        // The mover stays at the snapped height while only the building is lifted.
        newPosition.y = SelectionElevation;

        selection.BuildingObject.transform.position = newPosition;

        Validate(selection);

        // Example: start x 4, new x 5 gives a gap of 1, so the grid is shown; it stays visible
        // until End hides it.
        bool farFromStart = UnityEngine.Mathf.Abs(newPosition.x - startPosition.x) >= 1.0f ||
            UnityEngine.Mathf.Abs(newPosition.z - startPosition.z) >= 1.0f;

        if (farFromStart) {
            Grid.ActiveInstance.MakeVisible(true);
        }

        // refPosition was read before the move, so the sound and log run only when the snapped
        // tile changed.
        if (refPosition.x != newPosition.x || refPosition.z != newPosition.z) {
            SoundHelper.play3DSound("gridsnap", gameObject.transform.position);
            UnityEngine.Debug.Log("Cell ID: " + Grid.ActiveInstance.GetCellID(selection));
        }
    }

    public void Select(BuildingState selection) {
        if (selection == null) {
            UnityEngine.Debug.LogError("A valid selection game object must be passed!");
            return;
        }

        // The old selection is untinted before SaveColor, and SaveColor is skipped when the same
        // building is selected again, so savedColor is never overwritten with the valid tint.
        if (this.selection != null) {
            Unmark(this.selection);
        }

        if (this.selection != selection) {
            SaveColor(selection);

            this.selection = selection;
            this.selection.BuildingObject.BroadcastMessage("PlaySelectionAnim", UnityEngine.SendMessageOptions.DontRequireReceiver);
        }

        MarkAsValid(this.selection);

        transform.position = this.selection.BuildingObject.transform.position;

        AdjustArrows(this.selection);

        gameObject.SetActive(true);

        Grid.ActiveInstance.ShowRangeIndicators(this.selection);
    }

    public void Deselect() {
        Grid.ActiveInstance.HideRangeIndicators();

        if (selection == null) {
            return;
        }

        if (moving) {
            UnityEngine.Debug.LogWarning("Mover deselection without ending movement first! Fixing.");

            // An unfinished move is undone as a failed drop: the building returns to its start and
            // its cells are refilled.
            selection.BuildingObject.transform.position = startPosition;
            transform.position = startPosition;

            SoundHelper.play3DSound("place_building", selection.BuildingObject.transform.position);
            FxHelper.BuildingPlaceFx(selection.BuildingObject.transform.position, selection.Template.Size);

            MarkAsValid(selection);

            Grid.ActiveInstance.TileObjectPosition(selection.BuildingObject);

            if (modifyCells) {
                Grid.ActiveInstance.FillCells(selection);
            }

            Grid.ActiveInstance.UpdatePerimeter();

            moving = false;
            modifyCells = false;
        }

        gameObject.SetActive(false);

        Unmark(selection);
        selection = null;
    }

    public void Begin(UnityEngine.Vector3 dragOffset, bool clearCells) {
        if (selection == null) {
            UnityEngine.Debug.LogError("Beginning without valid selection game object!");
            return;
        }

        startPosition = selection.BuildingObject.transform.position;

        // Cells cleared here are filled again only by End(true) or by Deselect during a move.
        if (clearCells) {
            Grid.ActiveInstance.ClearCells(selection);
        }

        Grid.ActiveInstance.UpdatePerimeter();

        this.dragOffset = dragOffset;

        moving = true;
        modifyCells = clearCells;

        UnityEngine.Vector3 elevatedPosition = selection.BuildingObject.transform.position;
        elevatedPosition.y = SelectionElevation;
        selection.BuildingObject.transform.position = elevatedPosition;
    }

    public void End(bool fillCells) {
        // The grid is hidden even when there is no selection.
        Grid.ActiveInstance.MakeVisible(false);

        if (selection == null) {
            UnityEngine.Debug.LogWarning("Ending without a valid selection game object!");
            return;
        }

        bool gridValid = Grid.ActiveInstance.IsValid(selection);

        if (!gridValid) {
            // An invalid drop returns the building to its start position; a valid one keeps the
            // dragged position.
            selection.BuildingObject.transform.position = startPosition;
            transform.position = startPosition;
            FxHelper.BuildingPlaceFx(selection.BuildingObject.transform.position, selection.Template.Size);
            SoundHelper.play3DSound("place_building", selection.BuildingObject.transform.position);
            MarkAsValid(selection);
        }

        // Snapping again also brings the building back down from SelectionElevation.
        Grid.ActiveInstance.TileObjectPosition(selection.BuildingObject);

        if (fillCells) {
            Grid.ActiveInstance.FillCells(selection);
        }

        Grid.ActiveInstance.UpdatePerimeter();

        moving = false;
        modifyCells = false;
    }

    public bool IsSelection(BuildingState query) {
        return selection == query;
    }

    private void SaveColor(BuildingState target) {
        UnityEngine.Renderer[] renderers = target.BuildingObject.GetComponentsInChildren<UnityEngine.Renderer>();
        foreach (UnityEngine.Renderer renderer in renderers) {
            // Only renderers on layer 10 are read, and only the first one's tk2dSprite color is
            // kept.
            if (renderer.gameObject.layer != 10) {
                continue;
            }

            savedColor = renderer.gameObject.GetComponent<tk2dSprite>().color;

            return;
        }

        savedColor = UnityEngine.Color.white;
    }

    private void ApplyColor(BuildingState target, UnityEngine.Color color) {
        UnityEngine.Renderer[] renderers = target.BuildingObject.GetComponentsInChildren<UnityEngine.Renderer>();

        foreach (UnityEngine.Renderer renderer in renderers) {
            if (renderer.gameObject.layer != 10) {
                continue;
            }

            // Every layer-10 renderer is tinted, unlike SaveColor which reads only the first.
            renderer.gameObject.GetComponent<tk2dSprite>().color = color;
        }

        selectMarker.color = color;
    }

    private void MarkAsValid(BuildingState target) {
        ApplyColor(target, ColorValid);
    }

    private void MarkAsInvalid(BuildingState target) {
        ApplyColor(target, ColorInvalid);
    }

    private void Unmark(BuildingState target) {
        ApplyColor(target, savedColor);
    }

    private void Validate(BuildingState target) {
        if (Grid.ActiveInstance.IsValid(target)) {
            MarkAsValid(target);
        }
        else {
            MarkAsInvalid(target);
        }
    }

    private void AdjustArrows(BuildingState target) {
        float distanceX = ArrowsDistance + 0.5f * target.BuildingObject.collider.bounds.size.x;
        float distanceZ = ArrowsDistance + 0.5f * target.BuildingObject.collider.bounds.size.z;

        // Example: Template.Size 2 gives a 136 by 136 marker.
        selectMarker.dimensions = new UnityEngine.Vector2(target.Template.Size * 68, target.Template.Size * 68);

        foreach (UnityEngine.Transform transform in arrows) {
            // Normalizing first undoes the previous scaling, so calling this again does not
            // multiply the distances.
            UnityEngine.Vector3 localPosition = transform.localPosition.normalized;
            localPosition.y = 0.03f;
            transform.localPosition = localPosition;
        }

        // Arrows 0 and 2 are scaled by half the collider width plus ArrowsDistance, and arrows 1
        // and 3 by half the depth; e.g. width 2 and ArrowsDistance 0.5 give 1.5, which also scales
        // the 0.03 height to 0.045.
        arrows[0].localPosition *= distanceX;
        arrows[1].localPosition *= distanceZ;
        arrows[2].localPosition *= distanceX;
        arrows[3].localPosition *= distanceZ;
    }
}
