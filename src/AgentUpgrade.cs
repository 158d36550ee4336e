/// <summary>
/// The upgrade state of one agent type (UnitUpgradeDAO): the type's current level template and
/// its running upgrade. Status holds an AgentStatus value (UPGRADE_QUEUED while upgrading).
/// </summary>
public class AgentUpgrade
{
	public AgentTemplate Template;

	public int Status;

	/// <summary>
	/// Seconds left of the running upgrade.
	/// </summary>
	public int WaitSeconds;
}
