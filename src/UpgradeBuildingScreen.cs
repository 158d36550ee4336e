/*
 * Shows the upgrade dialog for a building. SetUpWindow receives the building's state and its
 * next-level template, fills in the title, cost, timer and stat rows, lays out the unlock cards,
 * and decides whether the regular and instant buttons can be used. It stores the resource type,
 * cost, jewel price and target building in fields that the click handlers read later, so
 * SetUpWindow must run before any button is pressed. OnEnable registers the window with
 * WindowManager, and the closing paths call WindowManager.closeWin before destroying the object,
 * except Close, which only destroys it. The regular button asks BuildModeUI to upgrade, and the
 * instant button hands over to a ForceConfirmScreen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;


public class UpgradeBuildingScreen : MonoBehaviour {
	public tk2dUILayout cardPrefab;
	public tk2dUIScrollableArea scrollableArea;
	public tk2dTextMesh unlockText;

	public tk2dUIItem closeBtn;
	public tk2dUIItem regularBtn;
	public tk2dUIItem instantBtn;
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh levelText;
	public tk2dTextMesh statloca1Text;
	public tk2dTextMesh statloca2Text;
	public tk2dTextMesh statloca3Text;
	public tk2dTextMesh statloca4Text;
	public tk2dTextMesh statvalue1Text;
	public tk2dTextMesh statvalue2Text;
	public tk2dTextMesh statvalue3Text;
	public tk2dTextMesh statvalue4Text;
	public tk2dTextMesh statDiff1Text;
	public tk2dTextMesh statDiff2Text;
	public tk2dTextMesh statDiff3Text;
	public tk2dTextMesh statDiff4Text;
	public tk2dTextMesh timerTextMesh;
	public tk2dTextMesh buttRegularTextMesh;
	public tk2dTextMesh buttForceTextMesh;
	public tk2dTextMesh regularCurrencyAmount;
	public tk2dTextMesh forceCurrencyAmount;
	public tk2dSprite Currency1IconSprite;
	public tk2dSprite Currency2IconSprite;
	public tk2dSprite Currency3IconSprite;
	public tk2dUIItem backGround;
	public GameObject unavailableBox;
	public GameObject actionButtons;
	public GameObject bonusIcon;
	public tk2dTextMesh bonusAmount;
	public tk2dTextMesh nonBonusDuration;
	public Color bonusColor;
	public tk2dTextMesh unavailableText;
	public tk2dSprite iconSprite;

	/// <summary>
	/// Unlock cards cloned from cardPrefab; CleanCards destroys them before a new set is built.
	/// </summary>
	private List<GameObject> cards = new List<GameObject>();

	private GameObject ownerObject;
	private BuildingState targetBuildingState;

	/// <summary>
	/// Resource type and amount of the regular cost, checked against the player's funds in
	/// OnRegularBtnClicked.
	/// </summary>
	int buildResource;
	int buildResourceAmount;
	/// <summary>
	/// Discounted jewel price for an instant upgrade, passed on to ForceConfirmScreen.
	/// </summary>
	int forceAmount;

	tk2dSprite nextLevelSprite;
	BuildingTemplate nextLevelTemplate;

	public GameObject OwnerObject {
		get { return ownerObject; }
		set { ownerObject = value; }
	}



	void Start() {

	}




	/// <summary>
	/// Each enable subscribes the handlers and counts one more open window in WindowManager;
	/// OnDisable removes the same handlers.
	/// </summary>
	void OnEnable() {
		closeBtn.OnClick += OnCloseBtnClicked;
		backGround.OnClick += OnCloseBtnClicked;
		regularBtn.OnClick += OnRegularBtnClicked;
		instantBtn.OnClick += OnInstantBtnClicked;

		WindowManager.openWin(gameObject);
	}


	void OnDisable() {
		closeBtn.OnClick -= OnCloseBtnClicked;
		backGround.OnClick -= OnCloseBtnClicked;
		regularBtn.OnClick -= OnRegularBtnClicked;
		instantBtn.OnClick -= OnInstantBtnClicked;
	}



	/// <summary>
	/// Builds up to four stat rows from six candidate stats. A stat is shown only when its current
	/// value is above zero, so empty stats take no row and later stats move up. The diff column
	/// gets "+diff" only when the next level is higher; a lower, equal or missing next level (a
	/// null template leaves the targets at zero) gives an empty diff. Example: Health 400 now and
	/// 500 next gives the label, "400" and "+100".
	/// </summary>
	public void PopulateStats(BuildingTemplate currentLevelTemplate, BuildingTemplate nextLevelTemplate) {

		string[] labelStrings = new string[6];
		labelStrings[0] = LocalizationDB.GetStringForID(3);
		if (currentLevelTemplate.TypeID == 20) {
			labelStrings[1] = LocalizationDB.GetStringForID(14);
		} else {
			labelStrings[1] = LocalizationDB.GetStringForID(13);
		}
		labelStrings[2] = LocalizationDB.GetStringForID(9);
		labelStrings[3] = LocalizationDB.GetStringForID(10);
		labelStrings[4] = LocalizationDB.GetStringForID(11);
		labelStrings[5] = LocalizationDB.GetStringForID(12);

		float[] currValues = new float[6];
		currValues[0] = currentLevelTemplate.Health;
		currValues[1] = currentLevelTemplate.Slots;
		currValues[2] = currentLevelTemplate.ResourceGenerationPerHour;
		currValues[3] = currentLevelTemplate.ResourceCapacity;
		// Index 4 is damage divided by attack interval, scaled by 1000 and rounded up:
		// DamageAmount 25 with AttackInterval 1500 gives ceil(16.67) = 17. A zero or negative
		// interval yields 0, which avoids dividing by zero and hides the row.
		if (currentLevelTemplate.AttackInterval > 0) {
			currValues[4] = Mathf.Ceil(1000f * currentLevelTemplate.DamageAmount / currentLevelTemplate.AttackInterval) ;
		} else {
			currValues[4] = 0f ;
		}
		currValues[5] = Mathf.Floor(currentLevelTemplate.AttackRangeMax);

		float[] targetValues = new float[6];
		if (nextLevelTemplate != null) {
			targetValues[0] = (float)nextLevelTemplate.Health;
			targetValues[1] = (float)nextLevelTemplate.Slots;
			targetValues[2] = (float)nextLevelTemplate.ResourceGenerationPerHour;
			targetValues[3] = (float)nextLevelTemplate.ResourceCapacity;
			if (nextLevelTemplate.AttackInterval > 0) {
				targetValues[4] = Mathf.Ceil(1000f * nextLevelTemplate.DamageAmount / nextLevelTemplate.AttackInterval) ;
			} else {
				targetValues[4] = 0f ;
			}
			targetValues[5] = (float)Mathf.Floor(nextLevelTemplate.AttackRangeMax);
		}

		string[] displayStrings = new string[12];

		// hiding values that don't exist with empty strings

		int j = 0;
		// j advances by 3 per shown stat (label, value, diff), so at most four of the six stats
		// can fit in the 12 slots. Once all four rows are filled, further stats are not shown.
		for (int i = 0; i < 6 && j < displayStrings.Length; i++) {
			float val = currValues[i];
			if (val > 0f) {
				float val2 = targetValues[i];

				displayStrings[j] = labelStrings[i];
				displayStrings[j + 1] = val.ToString();

				float diff = val2 - val;
				if (diff > 0) {
					displayStrings[j + 2] = "+" + diff;
				} else {
					displayStrings[j + 2] = string.Empty;
				}

				j += 3;
			}
		}

		// Slots past the last filled row are still null, so each row is either filled from its
		// three slots or cleared. Example: two shown stats fill slots 0 to 5, and rows three and
		// four are blanked.
		if (displayStrings[0] != null) {
			statloca1Text.text = displayStrings[ 0 ];
			statvalue1Text.text = displayStrings[ 1 ];
			statDiff1Text.text = displayStrings[ 2 ];
		} else {
			statloca1Text.text = string.Empty;
			statvalue1Text.text = string.Empty;
			statDiff1Text.text = string.Empty;
		}

		if (displayStrings[3] != null) {
			statloca2Text.text = displayStrings[ 3 ];
			statvalue2Text.text = displayStrings[ 4 ];
			statDiff2Text.text = displayStrings[ 5 ];
		} else {
			statloca2Text.text = string.Empty;
			statvalue2Text.text = string.Empty;
			statDiff2Text.text = string.Empty;
		}

		if (displayStrings[6] != null) {
			statloca3Text.text = displayStrings[ 6 ];
			statvalue3Text.text = displayStrings[ 7 ];
			statDiff3Text.text = displayStrings[ 8 ];
		} else {
			statloca3Text.text = string.Empty;
			statvalue3Text.text = string.Empty;
			statDiff3Text.text = string.Empty;
		}

		if (displayStrings[9] != null) {
			statloca4Text.text = displayStrings[ 9 ];
			statvalue4Text.text = displayStrings[ 10 ];
			statDiff4Text.text = displayStrings[ 11 ];
		} else {
			statloca4Text.text = string.Empty;
			statvalue4Text.text = string.Empty;
			statDiff4Text.text = string.Empty;
		}
	}

	/// <summary>
	/// nextLevelTemplate is dereferenced throughout, so it must not be null here. The method fills
	/// text, cost and timer first, then the stats, bonus, unlock cards and button visibility, and
	/// last runs the requirement checks, which can replace the action buttons with the unavailable
	/// box.
	/// </summary>
	public void SetUpWindow(BuildingState state, BuildingTemplate nextLevelTemplate, tk2dSprite nextLevelSprite, List<int> unlocks = null) {

		BuildingTemplate currentLevelTemplate = state.Template;

		this.nextLevelTemplate = nextLevelTemplate;
		this.targetBuildingState = state;
		this.nextLevelSprite = nextLevelSprite;

		buttRegularTextMesh.text = LocalizationDB.GetStringForID(18);
		buttForceTextMesh.text = LocalizationDB.GetStringForID(15);

		// set data

		string titleLanguageString = LocalizationDB.GetStringForID(1);
		titleLanguageString = titleLanguageString.Replace("[BUILDING]", nextLevelTemplate.Name);

		levelText.text = LocalizationDB.GetStringForID(2) + " " + nextLevelTemplate.Level;
		titleText.text = titleLanguageString;
		if (descriptionText != null) {
			descriptionText.text = nextLevelTemplate.Description;
		}


		// Costs

		regularCurrencyAmount.text = HumanReadable.StringOfInt(nextLevelTemplate.BuildCost);


		// calculate the force amount of jewels

		int jewelCost = Currencies.ConvertSecondsToJewels(nextLevelTemplate.BuildDuration);
		// The jewel price is the price of the build time plus the build cost converted to jewels,
		// then discounted. Types 2 and 3 convert the cost, while type 1 uses the cost as it is and
		// hides the regular button. An unknown type logs an error and leaves sourceCost at 0, so
		// only the time is priced.
		int sourceCost = 0;
		buildResource = nextLevelTemplate.BuildResource;
		buildResourceAmount = nextLevelTemplate.BuildCost;

		// show the cost according to resource type and set jewel convert variables accordingly
		switch (nextLevelTemplate.BuildResource) {
		case 1 :
                
			Currency1IconSprite.gameObject.SetActive(true);
			sourceCost = buildResourceAmount;
			regularBtn.gameObject.SetActive(false);
			break;
		case 2 :

			Currency2IconSprite.gameObject.SetActive(true);
			sourceCost = Currencies.ConvertChickenToJewels(buildResourceAmount);
                
			break;
		case 3 :

			Currency3IconSprite.gameObject.SetActive(true);
			sourceCost = Currencies.ConvertGoldToJewels(buildResourceAmount);

			break;

		default:
			Debug.LogError("Cannot handle unknown resource type!");
			break;
		}
		forceAmount = Currencies.GetDiscountedJewels(sourceCost + jewelCost);

		forceCurrencyAmount.text = HumanReadable.StringOfInt(forceAmount);


		// This shows the unscaled duration; the bonus branch below overwrites it when the bonus
		// applies.
		timerTextMesh.text = MasterTimer.GetDescriptiveTimeString(nextLevelTemplate.BuildDuration);

		// icon

		iconSprite.SetSprite(nextLevelSprite.Collection, nextLevelSprite.GetCurrentSpriteDef().name);

		PopulateStats(currentLevelTemplate, nextLevelTemplate);



		// bonus

		if ( GameState.PlayerState.Bonus_Baumeister > 0 && nextLevelTemplate.BuildDuration > 1) {
			// With Bonus_Baumeister above zero and a duration over 1, nonBonusDuration shows the
			// old duration and the timer shows the duration times BonusBaumeisterTimefactor,
			// rounded to an integer; with a factor of 0.8, for instance, 600 becomes 480.
			nonBonusDuration.text = MasterTimer.GetDescriptiveTimeString (nextLevelTemplate.BuildDuration);
			timerTextMesh.text = MasterTimer.GetDescriptiveTimeString (Mathf.RoundToInt (nextLevelTemplate.BuildDuration * GameConfiguration.BonusBaumeisterTimefactor));

			bonusAmount.text = GameState.PlayerState.Bonus_Baumeister.ToString();

			bonusIcon.SetActive(true);

		} else {
			bonusIcon.SetActive(false);
		}



		// Unlock text and cards are set only when unlocks has entries; otherwise unlockText keeps
		// what it already holds.
		if (unlocks != null && unlocks.Count > 0) {
			unlockText.text = LocalizationDB.GetStringForID(16);
			SetupUnlocks(unlocks);
		}

		// diable fast upgrade if there is no wait time like for walls
		if (nextLevelTemplate.BuildResource != 1) {
			// For resource type 1 the instant button's visibility is left as it is, and the
			// regular button was already hidden in the switch; other types show the instant button
			// only when the duration exceeds 1.
			instantBtn.gameObject.SetActive(nextLevelTemplate.BuildDuration > 1);
		}

		// If the unlocking building's level is above the highest level of that type on the active
		// grid, the handlers are detached, the requirement message replaces the action buttons,
		// and the method returns early, so neither the player-level check nor the pop animation
		// runs.
		if (nextLevelTemplate.UnlockedByID > 0) {
			BuildingTemplate unlockBuildingTemplate = TemplateDB.GetBuildingTemplateByID(nextLevelTemplate.UnlockedByID);
			int maxBuildingLevel = Grid.ActiveInstance.GetMaxLevelForTypeID(unlockBuildingTemplate.TypeID);

			if (unlockBuildingTemplate.Level > maxBuildingLevel) {
				regularBtn.OnClick -= OnRegularBtnClicked;
				instantBtn.OnClick -= OnInstantBtnClicked;
				string upgradeRequirementText = LocalizationDB.GetStringForID(32);
				upgradeRequirementText = upgradeRequirementText.Replace("[BUILDING]", unlockBuildingTemplate.Name);
				upgradeRequirementText = upgradeRequirementText.Replace("[LEVEL]", unlockBuildingTemplate.Level.ToString());

				unavailableBox.gameObject.SetActive(true);
				actionButtons.gameObject.SetActive(false);
				unavailableText.text = upgradeRequirementText;
				return;
			}
		}
		// The player-level check does not return, so the pop animation below still plays when this
		// message is shown.
		int buildingMinLevelRequirement = TemplateDB.GetMinUserLevelForBuilding(nextLevelTemplate.ID);
		if (GameState.PlayerState.Level < buildingMinLevelRequirement) {
			regularBtn.OnClick -= OnRegularBtnClicked;
			instantBtn.OnClick -= OnInstantBtnClicked;
			string upgradeRequirementText = LocalizationDB.GetStringForID(41);
			upgradeRequirementText = upgradeRequirementText.Replace("[LEVEL]", buildingMinLevelRequirement.ToString());
			
			unavailableBox.gameObject.SetActive(true);
			actionButtons.gameObject.SetActive(false);
			unavailableText.text = upgradeRequirementText;
		}




		WindowPopper popper = gameObject.GetComponent<WindowPopper>();
		if (popper != null ) {
			popper.PopWindow(gameObject);
		}


	}


	/// <summary>
	/// Destroys every card created by AddCardFor and empties the list, so the next SetupUnlocks
	/// starts from zero cards.
	/// </summary>
	void CleanCards() {
		foreach (GameObject go in cards) {
			Destroy(go);
		}
		cards.Clear();
	}


	/// <summary>
	/// unlocks holds pairs: each even index is a building template ID and the following odd index
	/// is its amount. Pairs whose template or prefab cannot be found are logged and skipped, which
	/// keeps candidates, prefabCandidates and amounts aligned by index. Cards are placed left to
	/// right, one card width apart, and the scroll length is their total width: three cards 2 units
	/// wide sit at 0, 2 and 4 with ContentLength 6.
	/// </summary>
	void SetupUnlocks(List<int> unlocks) {
		CleanCards();
		// The prefab stays inactive as a template; each clone inherits that state and is activated
		// in AddCardFor.
		cardPrefab.gameObject.SetActive(false);

		List<BuildingTemplate> candidates = new List<BuildingTemplate>();
		List<GameObject> prefabCandidates = new List<GameObject>();
		List<int> amounts = new List<int>();

		for (int i = 0; i < unlocks.Count; i += 2) {
			BuildingTemplate template = TemplateDB.GetBuildingTemplateByID(unlocks[i]);
			GameObject prefab = template != null ? PrefabDB.ActiveInstance.GetBuildingPrefab(template.TypeID, template.Level) : null;
			if (template != null && prefab != null) {
				candidates.Add(template);
				prefabCandidates.Add(prefab);
				amounts.Add(unlocks[i + 1]);
			} else {
				Debug.LogError("Either the template is null or prefab is null");
			}
		}

		// The card width comes from the prefab layout's bounds, so every card gets the same
		// spacing.
		float cardWidth = cardPrefab.GetMaxBounds().x - cardPrefab.GetMinBounds().x;
		float offset = 0;

		int index = 0;
		foreach (BuildingTemplate candidate in candidates) {
			AddCardFor(candidate,prefabCandidates[index],amounts[index],offset);

			offset += cardWidth;
			index++;
		}
		scrollableArea.ContentLength = offset;

	}



	/// <summary>
	/// Clones the card prefab into the scroll container at the given x offset, keeps the prefab's
	/// y, activates the clone and fills in its UnlockCard.
	/// </summary>
	void AddCardFor(BuildingTemplate template, GameObject prefab, int amount, float offset) {
		tk2dUILayout newCard = Instantiate(cardPrefab) as tk2dUILayout;
		newCard.transform.parent = scrollableArea.contentContainer.transform;
		newCard.transform.localPosition = new Vector3(offset, cardPrefab.transform.localPosition.y , 0);

		newCard.gameObject.SetActive(true);

		UnlockCard card = newCard.GetComponent<UnlockCard>();
		card.SetUp(template, prefab, amount);
		cards.Add(newCard.gameObject);
	}


	void OnCloseBtnClicked() {
		WindowManager.closeWin(gameObject);
		Destroy(gameObject);
	}

	/// <summary>
	/// Destroys the window without calling WindowManager.closeWin; WindowManager.closeAllWindows
	/// reaches this through its Close broadcast and resets the list and count itself.
	/// </summary>
	public void Close() {
		Destroy(gameObject);
	}

	/// <summary>
	/// Nothing happens if the player cannot afford the cost. closeWin runs before UpgradeBuilding,
	/// so if this was the only open window, BuildModeUI is re-enabled first.
	/// </summary>
	void OnRegularBtnClicked() {
		if (GameState.PlayerCanAfford(buildResource, buildResourceAmount, true)) {
			WindowManager.closeWin(gameObject);
			BuildModeUI.ActiveInstance.UpgradeBuilding(targetBuildingState, false);
			Destroy(gameObject);

		}
	}


	/// <summary>
	/// Opens the confirm window under the GUI parent, copies its world position into localPosition
	/// after reparenting, and hands it the building, icon, jewel price and unscaled build time;
	/// this dialog then closes itself.
	/// </summary>
	void OnInstantBtnClicked() {

		ForceConfirmScreen forceConfirmScreen = ((GameObject)Instantiate(PrefabLibrary.ActiveInstance.ForceConfirmWindowPrefab)).GetComponent<ForceConfirmScreen>();
		forceConfirmScreen.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		forceConfirmScreen.transform.localPosition = forceConfirmScreen.transform.position;

		forceConfirmScreen.SetUpBuildingUpgradeWindow(targetBuildingState, nextLevelSprite, forceAmount, MasterTimer.GetDescriptiveTimeString(nextLevelTemplate.BuildDuration));
		OnCloseBtnClicked();
	}

}
