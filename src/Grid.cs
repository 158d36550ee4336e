/*
 * Keeps a row-major occupancy map of the building area, one BuildingFilter per unit cell, sized
 * from the object's collider and anchored at its minimum corner. Buildings are created through
 * BuildingFactory and snapped with TilePosition. FillCells then writes each building's cells from
 * the bounds that GetBounds derives from its collider and position, and ClearCells undoes this.
 * Alongside the cells it keeps per-filter building lists, per-type counts, the list of placed
 * buildings and each building's range indicator, which CreateBuilding and DestroyBuilding update
 * together. The cell map feeds the Perimeter object, which is rebuilt after bulk changes and
 * answers spawn checks.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grid : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awoken grid is the one returned.
	/// </summary>
	private static Grid activeInstance = null;
	public static Grid ActiveInstance
	{
		get { return activeInstance; }
	}
	
	public Material PerimeterMaterial;
	/// <summary>
	/// Passed to the perimeter once, in InitializePerimeter; later changes are not forwarded by
	/// this class.
	/// </summary>
	[Range(1.0f / 128.0f, 0.25f)]
	public float PerimeterThickness = 0.125f;
	
	/// <summary>
	/// World-space x and z of the grid's minimum corner, which is the outer edge of cell 0, not its
	/// centre.
	/// </summary>
	private float firstCellX;
	private float firstCellZ;
	/// <summary>
	/// Whole-cell counts held as floats; integer indexing casts them with (int).
	/// </summary>
	private float cellCountX;
	private float cellCountZ;
	private BuildingFilter[] cells; // Cells are stored in row-major order, i.e. x-vector oriented
	
	private UserState userState = null;
	private BuildingState shipState = null;
	private Perimeter perimeter;
	
	private bool showingRangeIndicators = true;
	/// <summary>
	/// Maps each building that has a child tagged RangeIndicator to that child.
	/// </summary>
	private Dictionary<BuildingState, GameObject> rangedBuildings = new Dictionary<BuildingState, GameObject>();
	/// <summary>
	/// One list per known filter mask, created in Awake; a building whose mask is not a key is
	/// never listed.
	/// </summary>
	private Dictionary<int, List<BuildingState>> filteredBuildings = new Dictionary<int, List<BuildingState>>();
	/// <summary>
	/// Buildings whose cells are currently written into the map; membership lets FillCells and
	/// ClearCells act at most once per building.
	/// </summary>
	private List<BuildingState> placedBuildings = new List<BuildingState>();
	/// <summary>
	/// Live count per template TypeID, raised in CreateBuilding and lowered in DestroyBuilding.
	/// </summary>
	private Dictionary<int, int> typeCount = new Dictionary<int, int>();
	
	public BuildingState ShipState
	{
		get { return shipState; }
	}
	
	public Perimeter Perimeter
	{
		get { return perimeter; }
	}
	
	public float CellCountX
	{
		get { return cellCountX; }
	}
	
	public float CellCountZ
	{
		get { return cellCountZ; }
	}
	
	void Awake()
	{
		activeInstance = this;
		
		// Initial setup
		cellCountX = Mathf.Round(gameObject.collider.bounds.size.x);
		cellCountZ = Mathf.Round(gameObject.collider.bounds.size.z);
		// The corner is the centre minus half the size: a 40 x 30 collider centred at the origin
		// gives corner (-20, -15) and, below, 1200 cells.
		firstCellX = transform.position.x - cellCountX * 0.5f;
		firstCellZ = transform.position.z - cellCountZ * 0.5f;
		cells = new BuildingFilter[(int)(cellCountX * cellCountZ)];
		
		// The array must exist before clearing, and the perimeter reads the corner and the counts,
		// so these steps keep this order.
		ClearAllCells();
		InitializePerimeter(transform.parent);
		
		// Keys come from every entry in BuildingFilter.Filters; AddToFilters ignores buildings
		// whose mask is missing here.
		foreach (BuildingFilter filter in BuildingFilter.Filters)
		{
			filteredBuildings.Add(filter.Mask, new List<BuildingState>());
		}
	}
	
	public void MakeVisible(bool value)
	{
		this.gameObject.SetActive(value);
	}
	
	public void CreateBuilding(BuildingState state, GameObject buildingPrefab, GameObject destroyedPrefab)
	{
		// SaveRangeIndicator below reads state.BuildingObject, so it relies on this call having
		// set it. Cells are not filled here; callers position the object and then call FillCells.
		BuildingFactory.CreateBuilding(state, buildingPrefab, destroyedPrefab);
		AddToFilters(state);
		IncrementTypeCount(state);
		SaveRangeIndicator(state);
	}
	
	public void UpgradeBuilding(BuildingState buildingState)
	{
		// The prefab is picked from the template's current TypeID and Level.
		GameObject prefab = PrefabDB.ActiveInstance.GetBuildingPrefab(buildingState.Template.TypeID, buildingState.Template.Level);
		// Saved before DestroyBuilding, which destroys the object and nulls BuildingObject.
		Vector3 originalPosition = buildingState.BuildingObject.transform.position;
		
		// Removing first also drops the old range indicator entry, so CreateBuilding can add a new
		// one without a duplicate-key exception from Dictionary.Add.
		DestroyBuilding(buildingState);
		CreateBuilding(buildingState, prefab, buildingState.DestroyedPrefab);
		HideRangeIndicators();
		// The position must be restored before FillCells, because the cells it writes come from
		// GetBounds on the new object's transform.
		buildingState.BuildingObject.transform.position = originalPosition;
		FillCells(buildingState);
		BuildingActivityTimer.UpdateAnyTimers(buildingState);
		
		if (buildingState.Template.ResourceCapacity > 0)
		{
			BuildingFactory.UpdateFillState(buildingState);
		}
	}
	
	/// <summary>
	/// Undoes CreateBuilding. The hint, range indicator, type count and filter entry are dropped,
	/// and cells are cleared while the object still exists, because ClearCells needs its bounds.
	/// </summary>
	public void DestroyBuilding(BuildingState buildingState)
	{
		// First things first, clean up hooks
		if (buildingState.Workers >= 1)
		{
			InteractionHint.UnsetHireWorkerForBuilding(buildingState);
		}
		
		DeleteRangeIndicator(buildingState);
		DecrementTypeCount(buildingState);
		RemoveFromFilters(buildingState);
		
		// In battle mode only obstacles free their cells; other destroyed buildings keep their
		// cells and stay in placedBuildings until ClearBuildings.
		if (GameState.ActiveMode == GameState.BATTLEMODE)
		{
			if (buildingState.Template.Filter.Contains(BuildingFilter.OBSTACLE_BIT))
			{
				ClearCells(buildingState);
			}
		}
		else
		{
			ClearCells(buildingState);
		}
		
		Destroy(buildingState.BuildingObject);
		// Nulling lets later checks such as the null test in ClearBuildings skip this state.
		buildingState.BuildingObject = null;
		buildingState.BuildingHealth = null;
	}
	
	/// <summary>
	/// Builds the scene from userState.BuildingStates. The ship is not created as a regular
	/// building; it is remembered and set up after the loop, optionally from shipStateOverride.
	/// Perimeter, range indicators and hints are refreshed once at the end.
	/// </summary>
	public void SetUpBuildings(UserState userState, BuildingState shipStateOverride = null)
	{
		this.userState = userState;
		List<BuildingState> buildingStates = this.userState.BuildingStates;
		
		// A ship from an earlier call is torn down before a new one is chosen.
		if (shipState != null)
		{
			BuildingFactory.DeinitializeShip(shipState);
			shipState = null;
		}
		
		GameObject buildingObject;
		int[] bounds = null;
		float tileX, tileZ, cellCountCurrentX, cellCountCurrentZ;
		
		foreach (BuildingState state in buildingStates)
		{
			// Buildings still under construction appear only in build mode.
			if (GameState.ActiveMode != GameState.BUILDMODE && state.Status == BuildingStatus.CONSTRUCTION)
			{
				continue;
			}
			
			// Only the last ship-filtered state in the list is kept.
			if (state.Template.Filter.Equals(BuildingFilter.SHIP))
			{
				shipState = state;
				continue;
			}
			
			CreateBuilding(state, PrefabDB.ActiveInstance.GetBuildingPrefab(state.Template.TypeID, state.Template.Level), PrefabDB.ActiveInstance.GetDebrisPrefab(state.Template.Size));
			
			buildingObject = state.BuildingObject;
			// CellIndex is the row-major index of the building's minimum corner: with cellCountX
			// 40, index 85 gives tileZ 2 and tileX 5.
			tileZ = Mathf.Floor(state.CellIndex / cellCountX);
			tileX = state.CellIndex - tileZ * cellCountX;
			bounds = GetBounds(buildingObject);
			// max - min + 1 equals the ceiled collider size, so this is half the footprint; a 3 x
			// 3 building at index 85 is centred at firstCellX + 6.5, firstCellZ + 3.5.
			cellCountCurrentX = 0.5f * (bounds[2] - bounds[0] + 1);
			cellCountCurrentZ = 0.5f * (bounds[3] - bounds[1] + 1);
			buildingObject.transform.position = new Vector3(firstCellX + tileX + cellCountCurrentX, 0.0f, firstCellZ + tileZ + cellCountCurrentZ);
			
			// Snapping keeps the object inside the grid, and FillCells then writes its cells at
			// the final position.
			TileObjectPosition(buildingObject);
			FillCells(state);
			
			// The hire hint shows only for partly staffed buildings: at least one worker but fewer
			// than Slots.
			if (GameState.ActiveMode == GameState.BUILDMODE && state.Workers >= 1 && state.Workers < state.Template.Slots)
			{
				InteractionHint.SetHireWorkerForBuilding(state);
			}
			
			if (state.Workers >= 1)
			{
				state.BuildingObject.GetComponent<WorkersHandler>().SetUpWorkers();
			}
			
			// A pending wait gets a construction timer unless one already exists; an upgrade uses
			// the next level's BuildDuration.
			if (GameState.ActiveMode == GameState.BUILDMODE && state.WaitSeconds > 0)
			{
				BuildingTemplate template = state.Template;
				
				if (state.Status == BuildingStatus.UPGRADING)
				{
					template = TemplateDB.GetNextLevelBuildingTemplate(state.Template);
				}
				
				if (BuildingActivityTimer.GetBuildingConstructionTimer(state) == null)
				{
					BuildingActivityTimer.StartBuildingConstructionTimer(state, template.BuildDuration);
				}				
			}
			
			if (state.Template.ResourceCapacity > 0)
			{
				BuildingFactory.UpdateFillState(state);
			}
		}
		
		// An override only changes which state is initialised; shipState still refers to the state
		// found in the list.
		BuildingState usedShipState = (shipStateOverride != null ? shipStateOverride : shipState);
		
		if (usedShipState != null)
		{
			BuildingFactory.InitializeShip(usedShipState);
			
			// The wait check reads the stored ship, not the override, so it is skipped when no
			// stored ship exists.
			if (GameState.ActiveMode == GameState.BUILDMODE && shipState != null && shipState.WaitSeconds > 0)
			{
				BuildingTemplate template = usedShipState.Template;
				
				if (usedShipState.Status == BuildingStatus.UPGRADING)
				{
					template = TemplateDB.GetNextLevelBuildingTemplate(usedShipState.Template);
				}
				
				if (BuildingActivityTimer.GetBuildingConstructionTimer(usedShipState) == null)
				{
					BuildingActivityTimer.StartBuildingConstructionTimer(usedShipState, template.BuildDuration);
				}
			}
			
			// Only the stored ship state keeps the scene object; the override is left without one
			// when a stored ship exists.
			if (usedShipState != shipState && shipState != null)
			{
				// Sanitize state before saving
				shipState.BuildingObject = usedShipState.BuildingObject;
				usedShipState.BuildingObject = null;
			}
		}
		
		// Runs after every building's cells are filled, so the perimeter reflects the full layout.
		UpdatePerimeter();
		HideRangeIndicators();
		
		InteractionHint.UpdateAll();
	}
	
	/// <summary>
	/// Arms or disarms the first matching behaviour found under each shooter, spawner and trap
	/// building; BuildingObject is dereferenced, so every listed building needs its object.
	/// </summary>
	public void ArmDefenses(bool armed)
	{
		List<List<BuildingState>> buildingStatesList;
		
		buildingStatesList = GetBuildingsByFilter(BuildingFilter.SHOOTER);
		
		foreach (List<BuildingState> statesList in buildingStatesList)
		{
			foreach (BuildingState state in statesList)
			{
				state.BuildingObject.GetComponentInChildren<ShooterBuilding>().Arm(armed);
			}
		}
		
		buildingStatesList = GetBuildingsByFilter(BuildingFilter.SPAWNER);
		
		foreach (List<BuildingState> statesList in buildingStatesList)
		{
			foreach (BuildingState state in statesList)
			{
				state.BuildingObject.GetComponentInChildren<SpawnerBuilding>().Arm(armed);
			}
		}
		
		buildingStatesList = GetBuildingsByFilter(BuildingFilter.TRAP);
		
		foreach (List<BuildingState> statesList in buildingStatesList)
		{
			foreach (BuildingState state in statesList)
			{
				state.BuildingObject.GetComponentInChildren<TrapBuilding>().Arm(armed);
			}
		}
	}
	
	/// <summary>
	/// Destroys every object tagged Debris or Agent; cells, lists and counts are left as they are.
	/// </summary>
	public void CleanUpAfterBattle()
	{
		GameObject[] tagAssigned;
		
		tagAssigned = GameObject.FindGameObjectsWithTag("Debris");
		
		foreach (GameObject debris in tagAssigned)
		{
			Destroy(debris);
		}
		
		tagAssigned = GameObject.FindGameObjectsWithTag("Agent");
		
		foreach (GameObject agent in tagAssigned)
		{
			Destroy(agent);
		}
	}
	
	public void ClearBuildings()
	{
		// Iterates a copy because DestroyBuilding removes entries from placedBuildings through
		// ClearCells.
		BuildingState[] cachedArray = new List<BuildingState>(placedBuildings).ToArray();
		
		foreach (BuildingState state in cachedArray)
		{
			// States already destroyed, for example in battle mode, have no object and are
			// skipped.
			if (state.BuildingObject != null)
			{
				DestroyBuilding(state);
			}
		}
		
		// Clearing the whole map also frees the cells that battle-mode destruction left occupied.
		ClearAllCells();
		UpdatePerimeter();
		placedBuildings.Clear();
		typeCount.Clear();
	}
	
	/// <summary>
	/// Returns {minX, minZ, maxX, maxZ} as inclusive cell indices: the collider's minimum corner
	/// floored to a cell, plus its ceiled size. With corner (-20, -15), a 2.6 x 3 object at x 1.3,
	/// z 0.5 has its edge at (0, -1), giving min (20, 14) and max (22, 16).
	/// </summary>
	private int[] GetBounds(GameObject target)
	{
		// A null object yields four zeros instead of an exception.
		if (target == null)
		{
			Debug.LogWarning("Invalid target, cannot compute bounds! Please show this to Dana K. immediately.");
			return new int[4];
		}
		
		Vector3 objectSize = target.collider.bounds.size;
		Vector3 overallExtents = target.transform.position - objectSize * 0.5f;
		int sizeX = Mathf.CeilToInt(objectSize.x);
		int sizeZ = Mathf.CeilToInt(objectSize.z);
		int minX = Mathf.FloorToInt(overallExtents.x - firstCellX);
		int minZ = Mathf.FloorToInt(overallExtents.z - firstCellZ);
		int maxX = minX + sizeX - 1;
		int maxZ = minZ + sizeZ - 1;
		
		return new int[] {minX, minZ, maxX, maxZ};
	}
	
	/// <summary>
	/// True when the footprint lies inside the grid and every covered cell is NONE.
	/// </summary>
	public bool IsValid(BuildingState target)
	{
		if (target == null)
		{
			Debug.LogWarning("Cannot validate an invalid building state!");
			return false;
		}
		
		int[] bounds = GetBounds(target.BuildingObject);
		int minX = bounds[0];
		int minZ = bounds[1];
		int maxX = bounds[2];
		int maxZ = bounds[3];
		
		if (minX < 0 || minX >= cellCountX)
		{
			return false;
		}
		
		if (maxX < 0 || maxX >= cellCountX)
		{
			return false;			
		}
		
		if (minZ < 0 || minZ >= cellCountZ)
		{
			return false;			
		}
		
		if (maxZ < 0 || maxZ >= cellCountZ)
		{
			return false;
		}
		
		// interval is the row stride; row walks the start offsets of rows minZ through maxZ.
		int interval = (int)cellCountX;
		int row = minZ * (int)cellCountX;
		int maxRow = maxZ * (int)cellCountX;
		
		while (row <= maxRow)
		{
			for (int index = minX; index <= maxX; index++)
			{
				if (cells[row + index] != BuildingFilter.NONE)
				{
					return false;
				}
			}
			
			row += interval;
		}
		
		return true;
	}
	
	/// <summary>
	/// Encodes the footprint's minimum corner as z * cellCountX + x, the same row-major index that
	/// SetUpBuildings decodes from CellIndex; -1 when there is no state or object.
	/// </summary>
	public int GetCellID(BuildingState target)
	{
		if (target == null || target.BuildingObject == null)
		{
			return -1;
		}
		
		int[] bounds = GetBounds(target.BuildingObject);
		int cellID = bounds[1] * (int)cellCountX + bounds[0];
		
		return cellID;
	}
	
	/// <summary>
	/// Moves the object so its footprint starts at cellID. The move happens before the checks, so
	/// after an out-of-range or overlapping result the object stays at the new spot and only an
	/// error is logged.
	/// </summary>
	public void SetOnCellID(BuildingState target, int cellID)
	{
		if (target == null || target.BuildingObject == null)
		{
			return;
		}
		
		Vector3 position = new Vector3();
		Vector3 objectSize = target.BuildingObject.collider.bounds.size;
		float cellOffsetX = 0.5f * Mathf.Ceil(objectSize.x);
		float cellOffsetZ = 0.5f * Mathf.Ceil(objectSize.z);
		
		// Float modulo splits the index: with cellCountX 40, cellID 85 gives x 5 and z 2. Half the
		// ceiled size is then added to centre the object.
		position.x = cellID % cellCountX;
		position.z = (cellID - position.x) / cellCountX;
		position.x += firstCellX + cellOffsetX;
		position.z += firstCellZ + cellOffsetZ;
		
		target.BuildingObject.transform.position = position;
		
		int[] bounds = GetBounds(target.BuildingObject);
		int minX = bounds[0];
		int minZ = bounds[1];
		int maxX = bounds[2];
		int maxZ = bounds[3];
		
		if (minX < 0 || minX >= cellCountX || maxX < 0 || maxX >= cellCountX || minZ < 0 || minZ >= cellCountZ || maxZ < 0 || maxZ >= cellCountZ)
		{
			Debug.LogError("The cell ID " + cellID + " invalidates the building's position, because its bounds are exceeding the building grid!");
			return;
		}
		
		if (!IsValid(target))
		{
			Debug.LogError("The cell ID " + cellID + " invalidates the building's position, because it is overlapping something else on the building grid!");
			return;
		}
	}
	
	private void ClearAllCells()
	{
		for (int i = 0, l = cells.Length; i < l; i++)
		{
			cells[i] = BuildingFilter.NONE;
		}
	}
	
	/// <summary>
	/// Writes type into every cell of the inclusive rectangle; bounds are not checked, so callers
	/// pass in-range values.
	/// </summary>
	private void SetCells(int[] bounds, BuildingFilter type)
	{
		int minX = bounds[0];
		int minZ = bounds[1];
		int maxX = bounds[2];
		int maxZ = bounds[3];
		int interval = (int)cellCountX;
		int maxRow = maxZ * interval;
		int row = minZ * interval;
		
		while (row <= maxRow)
		{
			for (int index = minX; index <= maxX; index++)
			{
				cells[row + index] = type;
			}
			
			row += interval;
		}
	}
	
	/// <summary>
	/// Out-of-range coordinates are clamped with a warning rather than rejected, so x -3 reads
	/// column 0.
	/// </summary>
	public BuildingFilter GetCell(int x, int z)
	{
		if (x < 0 || x >= cellCountX)
		{
			Debug.LogWarning("Grid cell x " + x + " is invalid! Clamping.");
			x = (int)Mathf.Clamp(x, 0.0f, cellCountX - 1);
		}
		
		if (z < 0 || z >= cellCountZ)
		{
			Debug.LogWarning("Grid cell z " + z + " is invalid! Clamping.");
			z = (int)Mathf.Clamp(z, 0.0f, cellCountZ - 1);
		}
		
		return cells[z * (int)cellCountX + x];
	}
	
	/// <summary>
	/// Does nothing for a building not in placedBuildings, so repeated calls clear only once. It
	/// must run while the object is still at its placed position.
	/// </summary>
	public void ClearCells(BuildingState target)
	{
		int index = placedBuildings.IndexOf(target);
		
		if (index < 0)
		{
			return;
		}
		
		placedBuildings.RemoveAt(index);
		
		int[] bounds = GetBounds(target.BuildingObject);
		SetCells(bounds, BuildingFilter.NONE);
	}
	
	/// <summary>
	/// Ignores a building already placed; otherwise records it and stamps its template's filter
	/// into its footprint.
	/// </summary>
	public void FillCells(BuildingState target)
	{
		int index = placedBuildings.IndexOf(target);
		
		if (index >= 0)
		{
			return;
		}
		
		placedBuildings.Add(target);
		int[] bounds = GetBounds(target.BuildingObject);
		SetCells(bounds, target.Template.Filter);
	}
	
	/// <summary>
	/// Clamps the centre so a footprint of sizeCellsX x sizeCellsZ stays inside the grid, then
	/// rounds its offset from the first valid centre to whole cells. With corner -20, 40 cells and
	/// size 3, baseX is -18.5, so x 0.2 becomes 18.7, rounds to 19 and returns 0.5. Odd sizes
	/// therefore land on half-unit centres, and y is forced to 0.
	/// </summary>
	public Vector3 TilePosition(Vector3 position, float sizeCellsX, float sizeCellsZ)
	{
		float cellOffsetX = 0.5f * sizeCellsX;
		float cellOffsetZ = 0.5f * sizeCellsZ;
		float baseX = firstCellX + cellOffsetX;
		float baseZ = firstCellZ + cellOffsetZ;
		
		// Clamp
		float fixedX = Mathf.Clamp(position.x, baseX, baseX + (cellCountX - sizeCellsX));
		float fixedZ = Mathf.Clamp(position.z, baseZ, baseZ + (cellCountZ - sizeCellsZ));
		
		// Normalize
		fixedX -= baseX;
		fixedZ -= baseZ;
		
		// Round
		fixedX = Mathf.Round(fixedX);
		fixedZ = Mathf.Round(fixedZ);
		
		// Denormalize
		fixedX += baseX;
		fixedZ += baseZ;
		
		// Assign
		position.x = fixedX;
		position.y = 0.0f;
		position.z = fixedZ;
		return position;
	}
	
	public void TileObjectPosition(GameObject target)
	{
		// Uses ceiled collider sizes, matching the footprint GetBounds computes.
		target.transform.position = TilePosition(target.transform.position, Mathf.Ceil(target.collider.bounds.size.x), Mathf.Ceil(target.collider.bounds.size.z));
	}
	
	/// <summary>
	/// Returns the stored lists themselves, so changes to them show up in the grid's filter lists.
	/// ANY returns all of them; otherwise lists whose key BitMaskOps.AreNoneSet reports against
	/// filterMask are left out.
	/// </summary>
	public List<List<BuildingState>> GetBuildingsByFilter(BuildingFilter filterMask)
	{
		List<List<BuildingState>> matchedBuildingStates = new List<List<BuildingState>>();
		
		if (filterMask == BuildingFilter.ANY)
		{
			matchedBuildingStates.AddRange(filteredBuildings.Values);
			return matchedBuildingStates;
		}
		
		foreach (int mask in filteredBuildings.Keys)
		{
			if (BitMaskOps.AreNoneSet(mask, filterMask))
			{
				continue;
			}
			
			matchedBuildingStates.Add(filteredBuildings[mask]);
		}
		
		return matchedBuildingStates;
	}
	
	private void AddToFilters(BuildingState target)
	{
		// The warnings read BuildingObject.name, so the object must exist when this runs.
		BuildingFilter filter = target.Template.Filter;
		
		if (!filter.IsValidRange())
		{
			Debug.LogWarning("'" + target.BuildingObject.name + "' (" + target.Template.ID + ") has an invalid building filter (" + filter.Mask + ")! Skipping addition to filtered buildings.");
			return;
		}
		
		if (!filteredBuildings.ContainsKey(filter))
		{
			Debug.LogWarning("'" + target.BuildingObject.name + "' (" + target.Template.ID + ") has an unknown building filter (" + filter.Mask + ")! Skipping addition to filtered buildings.");
			return;
		}
		
		filteredBuildings[filter].Add(target);
	}
	
	private void RemoveFromFilters(BuildingState target)
	{
		BuildingFilter filter = target.Template.Filter;
		
		if (!filter.IsValidRange())
		{
			Debug.LogWarning("An invalid building filter has been encountered! Skipping removal from filtered buildings.");
			return;
		}
		
		filteredBuildings[filter].Remove(target);
	}
	
	/// <summary>
	/// Only direct children are searched; the first tagged one is hidden and stored.
	/// </summary>
	private void SaveRangeIndicator(BuildingState target)
	{
		Transform buildingTransform = target.BuildingObject.transform;
		Transform rangeTransform = null;
		GameObject rangeObject = null;
		
		// Children of the building object are searched for the range indicator
		for (int index = 0; index < buildingTransform.childCount; index++)
		{
			rangeTransform = buildingTransform.GetChild(index);
			
			if (rangeTransform.gameObject.CompareTag("RangeIndicator"))
			{
				rangeObject = rangeTransform.gameObject;
				rangeObject.SetActive(false);
				break;
			}
		}
		
		// If a range indicator is present, it is stored so that it can be accessed later
		if (rangeObject)
		{
			// Dictionary.Add throws if target is already present, so a building goes through
			// DestroyBuilding before it is created again.
			rangedBuildings.Add(target, rangeObject);
		}
	}
	
	/// <summary>
	/// Drops only the map entry; the indicator is a child of the building object and goes with it.
	/// </summary>
	private void DeleteRangeIndicator(BuildingState target)
	{
		GameObject rangeObject = null;
		
		if (!rangedBuildings.TryGetValue(target, out rangeObject))
		{
			return;
		}
		
		rangedBuildings.Remove(target);
	}
	
	/// <summary>
	/// At most one indicator is shown at a time; the flag is set only when target has one.
	/// </summary>
	public void ShowRangeIndicators(BuildingState target)
	{
		// Hide all, then...
		HideRangeIndicators();
		
		if (!rangedBuildings.ContainsKey(target))
		{
			return;
		}
		
		showingRangeIndicators = true;
		rangedBuildings[target].SetActive(true);
	}
	
	/// <summary>
	/// The flag skips the loop when nothing is shown; it starts true, so the first call hides
	/// everything.
	/// </summary>
	public void HideRangeIndicators()
	{
		if (!showingRangeIndicators)
		{
			return;
		}
		
		showingRangeIndicators = false;
		
		foreach(GameObject rangeObject in rangedBuildings.Values)
		{
			rangeObject.SetActive(false);
		}
	}
	
	public int GetTypeCountForTypeID(int typeID)
	{
		if (!typeCount.ContainsKey(typeID))
		{
			return 0;
		}
		
		return typeCount[typeID];
	}
	
	private void IncrementTypeCount(BuildingState state)
	{
		int typeID = state.Template.TypeID;
		
		if (!typeCount.ContainsKey(typeID))
		{
			typeCount.Add(typeID, 0);
		}
		
		typeCount[typeID]++;
	}
	
	/// <summary>
	/// Never lets a count go below zero; unknown type IDs are ignored with a warning.
	/// </summary>
	private void DecrementTypeCount(BuildingState state)
	{
		int typeID = state.Template.TypeID;
		
		if (!typeCount.ContainsKey(typeID))
		{
			Debug.LogWarning("Trying to decrement count for unknown type ID " + typeID + "! Ignoring.");
			return;
		}
		
		typeCount[typeID]--;
		
		if (typeCount[typeID] < 0)
		{
			Debug.LogWarning("The count for type ID " + typeID + " is less than 0!");
			typeCount[typeID] = 0;
		}
	}
	
	/// <summary>
	/// GetMaxLevelForTypeID returns 0 when none is placed, so a minLevel of 0 or less is always
	/// met.
	/// </summary>
	public bool DoesInstanceExist(int typeID, int minLevel)
	{
		return (GetMaxLevelForTypeID(typeID) >= minLevel);
	}
	
	/// <summary>
	/// Scans placedBuildings, so only buildings whose cells are in the map count.
	/// </summary>
	public int GetMaxLevelForTypeID(int typeID)
	{
		BuildingTemplate template;
		int maxLevel = 0;
		
		foreach (BuildingState state in placedBuildings)
		{
			template = state.Template;
			
			if (template.TypeID != typeID || template.Level <= maxLevel)
			{
				continue;
			}
			
			maxLevel = template.Level;
		}
		
		return maxLevel;
	}
	
	/// <summary>
	/// Rebuilt from the whole cell array and shown only in build mode.
	/// </summary>
	public void UpdatePerimeter()
	{
		perimeter.ConstructFrom(cells);
		perimeter.MakeVisible(GameState.ActiveMode == GameState.BUILDMODE);
	}
	
	public bool CanSpawnAt(Vector3 position)
	{
		return perimeter.CanSpawnAt(position);
	}
	
	/// <summary>
	/// Must run after the corner and counts are set, since they are passed to Perimeter.Initialize.
	/// </summary>
	private void InitializePerimeter(Transform parent = null)
	{
		GameObject perimeterObject = new GameObject("Perimeter");
		perimeterObject.transform.parent = parent;
		perimeter = perimeterObject.AddComponent<Perimeter>();
		perimeter.Initialize(firstCellX, firstCellZ, (int)cellCountX, (int)cellCountZ, PerimeterThickness, PerimeterMaterial);
	}
}
