using UnityEngine;

/// <summary>
/// HUD icon of the player's builders: free out of total builders, and the builder bonus
/// (Bonus_Baumeister, build accelerations bought) when there is one.
/// </summary>
public class BuilderIcon : MonoBehaviour {

	public tk2dTextMesh builderAmount;
	public tk2dTextMesh bonusAmount;
	public GameObject activeBuilder;
	public GameObject inactiveBuilder;
	public GameObject bonusIcon;
	public Color fullCol;
	public Color emptyCol;

	private static BuilderIcon activeInstance;
	public static BuilderIcon ActiveInstance
	{ 
		get {return activeInstance;} 
	}

	private void Awake()
	{ 
		activeInstance = this;
	}

	private void OnEnable()
	{
		updateLocalStatus();
	}

	/// <summary>
	/// Safe to call when no icon exists; the call does nothing then.
	/// </summary>
	public static void updateStatus()
	{
		if(ActiveInstance != null)
			ActiveInstance.updateLocalStatus();
	}

	/// <summary>
	/// Shows "free/total"; without a builder building (capacity -1) that is 0/0. All builders busy
	/// shows the inactive icon and the empty colour.
	/// </summary>
	public void updateLocalStatus()
	{ 
		UserState playerState = GameState.PlayerState;
		int total = Mathf.Max(playerState.BuilderCapacity, 0);
		int free = Mathf.Max(total - playerState.BusyBuilderCount, 0);

		builderAmount.text = free + "/" + total;
		activeBuilder.SetActive(free > 0);
		inactiveBuilder.SetActive(free <= 0);
		builderAmount.color = (free > 0) ? fullCol : emptyCol;

		int bonus = playerState.Bonus_Baumeister;
		bonusAmount.text = bonus.ToString();
		bonusIcon.SetActive(bonus > 0);
	}
}
