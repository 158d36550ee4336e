/*
 * Shows battle loot as counters that count upward. UpdateLoot gets skulls from BattleManager's
 * destruction flags and reads gold, chicken and jewels directly. Each rise starts a HOTween that
 * animates a Display property, and each setter writes "+" and the readable number to its label.
 * Current values only go up, so a lower reading never starts a tween.
 */
using UnityEngine;
using Holoville.HOTween;

public class BattleLootCounter : MonoBehaviour {
	public tk2dTextMesh skullsText;
	public tk2dTextMesh goldText;
	public tk2dTextMesh chickenText;
	public tk2dTextMesh jewelsText;

	/// <summary>
	/// The highest target seen for each resource, used to start a tween only when the value rises.
	/// </summary>
	private int currentLootSkulls = 0;
	private int currentLootGold = 0;
	private int currentLootChicken = 0;
	private int currentLootJewels = 0;
	/// <summary>
	/// Displayed values that the tweens animate; their setters also update the labels.
	/// </summary>
	private int displayLootSkulls = 0;
	private int displayLootGold = 0;
	private int displayLootChicken = 0;
	private int displayLootJewels = 0;

	public int DisplayLootSkulls {
		get { return displayLootSkulls; }
		set { skullsText.text = "+" + HumanReadable.StringOfInt (value); displayLootSkulls = value; }
	}
	public int DisplayLootGold {
		get { return displayLootGold; }
		set { goldText.text = "+" + HumanReadable.StringOfInt (value); displayLootGold = value; }
	}
	public int DisplayLootChicken {
		get { return displayLootChicken; }
		set { chickenText.text = "+" + HumanReadable.StringOfInt (value); displayLootChicken = value; }
	}
	public int DisplayLootJewels {
		get { return displayLootJewels; }
		set { jewelsText.text = "+" + HumanReadable.StringOfInt (value); displayLootJewels = value; }
	}

	void Awake()
	{

	}

	void OnEnable()
	{
		// Targets and labels are reset each time the counter is enabled.
		currentLootSkulls = 0;
		currentLootGold = 0;
		currentLootChicken = 0;
		currentLootJewels = 0;
		skullsText.text = string.Empty;
		goldText.text = string.Empty;
		chickenText.text = string.Empty;
		jewelsText.text = string.Empty;
	}

	void OnDisable()
	{

	}

	public void UpdateLoot()
	{
		// The counter turns itself on at the first update, which also runs the reset in OnEnable.
		if (!gameObject.activeSelf)
			gameObject.SetActive (true);
		
		int lootSkulls = 0;
		if (BattleManager.ActiveInstance.MajorityDestroyed)
			lootSkulls++;
		if (BattleManager.ActiveInstance.EverythingDestroyed) {
			lootSkulls ++;
		}
		if (BattleManager.ActiveInstance.HomeBaseDestroyed) {
			lootSkulls ++;
		}
		// Each of the three destruction flags is worth 6 skulls, so the total is 0, 6, 12 or 18.
		lootSkulls *= 6;
		if (currentLootSkulls < lootSkulls) {
			currentLootSkulls = lootSkulls;
			// The tween writes to DisplayLootSkulls by its property name, so renaming the property
			// breaks the animation without any error. That setter also updates skullsText.
			HOTween.To (this, 1.5f, "DisplayLootSkulls", lootSkulls);
		}
		int lootGold = BattleManager.ActiveInstance.BattleGold;
		if (currentLootGold < lootGold) {
			currentLootGold = lootGold;
			// Gold, chicken and jewels follow the same rule as skulls, each with its own 1.5
			// second tween to the new total.
			HOTween.To (this, 1.5f, "DisplayLootGold", lootGold);
		}
		int lootChicken = BattleManager.ActiveInstance.BattleChicken;
		if (currentLootChicken < lootChicken) {
			currentLootChicken = lootChicken;
			HOTween.To (this, 1.5f, "DisplayLootChicken", lootChicken);
		}
		int lootJewels = BattleManager.ActiveInstance.BattleJewels;
		if (currentLootJewels < lootJewels) {
			currentLootJewels = lootJewels;
			HOTween.To (this, 1.5f, "DisplayLootJewels", lootJewels);
		}
	}
}
