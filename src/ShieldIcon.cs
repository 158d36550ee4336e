/*
 * Shows the player's Bonus_Diebstahlversicherung count with an active or inactive shield and
 * matching text color. The latest instance to wake becomes ActiveInstance; other code calls the
 * static updateStatus to refresh it, which does nothing without an instance. The object hides
 * itself on wake unless PaymentMethod is above zero.
 */
using UnityEngine;

public class ShieldIcon : MonoBehaviour {

	public tk2dTextMesh bonusamount;
	public GameObject activeShield;
	public GameObject inactiveShield;
	public Color fullCol;
	public Color emptyCol;

	private static ShieldIcon activeInstance;
	public static ShieldIcon ActiveInstance
	{ 
		get {return activeInstance;} 
	}

	private void Awake()
	{ 
		activeInstance = this;
		// When hidden here, OnEnable does not run until the object is activated.
		gameObject.SetActive(GameState.PaymentMethod > 0);
	}

	private void OnEnable()
	{
		// Refreshes each time the icon is shown so it never displays a stale count.
		updateLocalStatus();
	}

	public static void updateStatus()
	{
		if(ActiveInstance != null)
			ActiveInstance.updateLocalStatus();
	}

	public void updateLocalStatus()
	{ 
		bonusamount.text = GameState.PlayerState.Bonus_Diebstahlversicherung.ToString();
		// Any count above zero shows the active shield; zero or less shows the inactive one.
		if(GameState.PlayerState.Bonus_Diebstahlversicherung > 0)
		{ 
			activeShield.SetActive(true);
			inactiveShield.SetActive(false);
			bonusamount.color = fullCol;
		}
		else
		{ 
			activeShield.SetActive(false);
			inactiveShield.SetActive(true);
			bonusamount.color = emptyCol;
		}
	}
}
