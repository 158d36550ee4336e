/// <summary>
/// The values of BuildingState.Status, as the server sends them in BuildingDAO.status and
/// BuildModeUI sets them locally.
/// </summary>
public static class BuildingStatus
{
	/// <summary>
	/// Nothing is running on the building.
	/// </summary>
	public const int IDLE = 0;

	/// <summary>
	/// The building is being built for the first time.
	/// </summary>
	public const int CONSTRUCTION = 1;

	/// <summary>
	/// The building is being upgraded to its next level.
	/// </summary>
	public const int UPGRADING = 2;
}
