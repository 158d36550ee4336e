/// <summary>
/// The values of AgentState.Status (UnitDAO.status) and AgentUpgrade.Status (UnitUpgradeDAO.status).
/// </summary>
public static class AgentStatus
{
	/// <summary>
	/// The agent is trained and battle-ready; for an agent type, no upgrade is running.
	/// </summary>
	public const int Ready = 0;

	/// <summary>
	/// The agent is being trained.
	/// </summary>
	public const int Hire = 1;

	/// <summary>
	/// The agent is trained but waits in the hire queue until the ship has space for it.
	/// </summary>
	public const int Build = 2;

	/// <summary>
	/// The agent type is being upgraded; BuildModeUI sets it when the upgrade is requested.
	/// </summary>
	public const int UPGRADE_QUEUED = 4;
}
