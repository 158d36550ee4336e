using UnityEngine;

/// <summary>
/// Flying unit, an attacker only. In battle it asks the battle manager for its next action, flies
/// in a straight line to the place the manager picks, attacks the manager's target with its
/// template's damage, range and interval, and records what it does for the replay. Defenders on
/// foot and traps leave it alone. A bomber dives into its target; a shot-down flyer falls.
/// Outside battle it flies to the ship or sits on it as a decoration.
/// </summary>
[RequireComponent(typeof(Health))]
public class FlyingAgent : BattleAgent
{
	/// <summary>
	/// Key this class registers its idle, act and move callbacks under with the battle manager.
	/// </summary>
	public static readonly int KIND = typeof(FlyingAgent).GetHashCode();

	protected override int AgentKind
	{
		get { return KIND; }
	}

	//========================================================================
	// Setup
	//========================================================================

	/// <summary>
	/// Places the agent, takes speed and attack interval from its template and fills its health.
	/// The position is the point on the ground below it; the figure flies above it in the prefab.
	/// </summary>
	public void SetUpAgent(Vector3 position)
	{
		Color healthbarColor = agentState.IsDefensive ? PrefabLibrary.ActiveInstance.ColorHealthbarEnemies : PrefabLibrary.ActiveInstance.ColorHealthbarAllies;
		SetUpAgent(position, healthbarColor);
	}

	/// <summary>
	/// Health does not tell a flyer whether it was healed, so every change sounds as a hit.
	/// </summary>
	public void ReactToDamage()
	{
		SoundHelper.playAgentSound(gameObject, agentState.Template.TypeID, "pain");
	}

	//========================================================================
	// Kind Specifics
	//========================================================================

	/// <summary>
	/// The bomber's load drops as debris and the bird itself flies off, as the replay shows it.
	/// </summary>
	protected override void ShowExplosion(Vector3 targetPosition)
	{
		// The animator's first child is the visual body, as ReplayAgent assumes.
		if (animator != null && animator.gameObject != gameObject && animator.transform.childCount > 0)
		{
			GameObject bodyObject = animator.transform.GetChild(0).gameObject;
			GameObject debris = (GameObject)Instantiate(bodyObject, animator.transform.position, animator.transform.rotation);
			debris.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
			debris.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
			DecoParrot debrisDeco = debris.AddComponent<DecoParrot>();
			debrisDeco.Fall(2.0f);
			Destroy(debris, 0.5f);

			GameObject parrot = (GameObject)Instantiate(animator.gameObject, animator.transform.position, animator.transform.rotation);
			parrot.transform.parent = PrefabLibrary.ActiveInstance.AgentsParent;
			DecoParrot deco = parrot.AddComponent<DecoParrot>();
			deco.FlyAway();
			parrot.transform.GetChild(0).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The shot-down figure falls to the ground.
	/// </summary>
	protected override void SetUpCorpse(GameObject corpse)
	{
		DecoParrot deco = corpse.AddComponent<DecoParrot>();
		deco.Fall(1.0f);
	}

	//========================================================================
	// Static Registration
	//========================================================================

	public static void RegisterCallbacks()
	{
		RegisterCallbacks<FlyingAgent>(KIND);
	}
}
