using UnityEngine;

/// <summary>
/// The state of one agent (unit): what the server reports for it (UnitDAO) plus the scene object
/// and battle data the client attaches to it. Status holds an AgentStatus value.
/// </summary>
public class AgentState
{
	/// <summary>
	/// The server's id of the agent; -1 for agents the server has not confirmed or does not know.
	/// </summary>
	public int InstanceID;

	/// <summary>
	/// The id of the building that hired or spawned the agent.
	/// </summary>
	public int BuildingInstanceID;

	/// <summary>
	/// The KIND of the agent's behaviour (GroundAgent, FlyingAgent or ProjectileAgent), set when
	/// the agent is spawned.
	/// </summary>
	public int Kind;

	/// <summary>
	/// One of the AgentStatus values.
	/// </summary>
	public int Status;

	/// <summary>
	/// Seconds left of the agent's training.
	/// </summary>
	public int WaitSeconds;

	/// <summary>
	/// Whether the agent defends the island rather than attacks it.
	/// </summary>
	public bool IsDefensive;

	/// <summary>
	/// The 1-based entity index of the agent in a replay recording; 0 while none is allocated.
	/// </summary>
	public ushort ReplayIndex;

	public AgentTemplate Template;

	public GameObject AgentObject;

	public Health AgentHealth;
}
