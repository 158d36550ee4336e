using UnityEngine;

/// <summary>
/// The state of one building on an island: what the server reports for it (BuildingDAO) plus the
/// scene objects and battle data the client attaches to it. Status holds a BuildingStatus value.
/// </summary>
public class BuildingState
{
	/// <summary>
	/// The server's id of the building; -1 until the server has confirmed a new building.
	/// </summary>
	public int InstanceID;

	/// <summary>
	/// The row-major index of the grid cell the building stands on.
	/// </summary>
	public int CellIndex;

	/// <summary>
	/// The KIND of the behaviour component BuildingFactory added (ShooterBuilding, SpawnerBuilding,
	/// TrapBuilding or UnarmedBuilding); BattleManager picks the building callbacks by it.
	/// </summary>
	public int Kind;

	/// <summary>
	/// One of the BuildingStatus values: idle, first construction or upgrade.
	/// </summary>
	public int Status;

	/// <summary>
	/// Seconds left of the running construction or upgrade.
	/// </summary>
	public int WaitSeconds;

	public int Workers;

	public int ResourceAmount;

	/// <summary>
	/// Seconds until the stored resources may be collected again.
	/// </summary>
	public int ResourceCollectionCooldown;

	/// <summary>
	/// Whether the builder bonus applies to the running activity.
	/// </summary>
	public bool HasUpgradeBonus;

	/// <summary>
	/// The 1-based entity index of the building in a replay recording; 0 while none is allocated.
	/// </summary>
	public ushort ReplayIndex;

	public BuildingTemplate Template;

	public GameObject BuildingObject;

	/// <summary>
	/// The debris left behind when the building is destroyed.
	/// </summary>
	public GameObject DestroyedPrefab;

	public Health BuildingHealth;

	/// <summary>
	/// The hire queue of a building that trains agents; null for other buildings.
	/// </summary>
	public HireQueue HireQueue;

	/// <summary>
	/// A building as the server reports it: no collection cooldown yet, and no scene objects.
	/// </summary>
	public static BuildingState FromDAO(UnityBSONClient.BuildingDAO buildingDAO)
	{
		BuildingState buildingState = new BuildingState();
		buildingState.InstanceID = buildingDAO.id;
		buildingState.CellIndex = buildingDAO.position;
		buildingState.Status = buildingDAO.status;
		buildingState.Workers = buildingDAO.workers;
		buildingState.ResourceAmount = buildingDAO.storage;
		buildingState.ResourceCollectionCooldown = 0;
		buildingState.WaitSeconds = buildingDAO.upgradeTimer;
		buildingState.Template = TemplateDB.GetBuildingTemplateByID(buildingDAO.buildingRef);
		return buildingState;
	}
}
