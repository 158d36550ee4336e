/*
 * A hiring window for a building that trains agents. SetUpTroops is the entry point. It stores the
 * building, picks the texts, makes sure a HireQueue exists, and builds two card rows: hire cards
 * for every agent type tied to this building, and small cards for the queue. Update runs every
 * frame to refresh ship and building occupancy, the warning indicators, the timer and the
 * instant-finish price, and it advances an idle queue. The instant button passes the queue to
 * ForceConfirmScreen, and the ship-upgrade button opens an UpgradeBuildingScreen. ActiveInstance
 * exposes the open window from Start until OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;

public class HireScreen : MonoBehaviour
{
	public tk2dUILayout cardPrefab;
	public tk2dUILayout smallCardPrefab;
	
	public tk2dUIScrollableArea scrollableArea;
	public tk2dUIScrollableArea scrollableAreaQueue;
	
	public tk2dUIItem exitButton;
	public tk2dUIItem instantButton;
		
	public tk2dSprite buildingSprite;
	
	public tk2dTextMesh unavailableText;
	public GameObject unavailableBox;
	public tk2dUIItem unavailableExitButton;
	
	public tk2dTextMesh title;
	public tk2dTextMesh occupiedShipSlots;
	public tk2dTextMesh occupiedTavernSlots;
	public tk2dTextMesh selectUnits;
	
	public tk2dTextMesh instantButtonDesc;
	public tk2dTextMesh instantButtonAmount;
	public GameObject timerObject;
	public tk2dTextMesh timerTextMesh;
	
	public GameObject shipFullIndicator;
	public tk2dTextMesh shipFullText;
	public tk2dTextMesh shipFullText2;
	public GameObject buildingFullIndicator;
	public tk2dTextMesh buildingFullText;
	public tk2dUIItem backGround;
	public GameObject UnitNotFitIndicator;
	public tk2dTextMesh UnitNotFitText;
	public tk2dUIItem upgradeShipButton;
	public tk2dTextMesh upgradeShipDesc;
	public tk2dSprite shipSprite;


	public float bigCardWidth = 1.0f;
	public float smallCardWidth = 0.8f;

	private List<GameObject> cards = new List<GameObject>();
	private List<GameObject> smallCards = new List<GameObject>();

	private BuildingState buildingState = null;

	private HireQueue visibleHireQueue = null;
	private int trainingOccupants = 0;

	private tk2dSprite spriteTemplate = null;


	private static HireScreen activeInstance = null;

	public List<GameObject> Cards {
		get { return cards; }
	}

	public static HireScreen ActiveInstance {
		get { return activeInstance; }
	}
	
	void Awake() {
		// card width
		bigCardWidth = cardPrefab.GetMaxBounds().x - cardPrefab.GetMinBounds().x;
		smallCardWidth = smallCardPrefab.GetMaxBounds().x - smallCardPrefab.GetMinBounds().x;
		UnitNotFitText.text = LocalizationDB.GetStringForID(329);
	}
	
	void Start() {
		// The prefabs serve only as templates for cloning. AddCardHire and AddCardQueue activate
		// each clone themselves.
		cardPrefab.gameObject.SetActive(false);
		smallCardPrefab.gameObject.SetActive(false);
		instantButtonDesc.text = LocalizationDB.GetStringForID(15);
		shipFullText2.text = shipFullText.text = LocalizationDB.GetStringForID(62);
		upgradeShipDesc.text = LocalizationDB.GetStringForID(203);
		activeInstance = this;
	}
	
	void OnEnable() {
		
		upgradeShipButton.gameObject.SetActive(CanUpgradeShip());
		instantButton.OnClick += OnInstantButtonClicked;
		exitButton.OnClick += OnExitButtonClicked;
		// Clicking the background closes the window only outside the tutorial. OnDisable removes
		// the handler in both cases, which is harmless for a C# event that never received it.
		if (!Tutorial.isActive) {
			backGround.OnClick += OnExitButtonClicked;
		}
		upgradeShipButton.OnClick += OnUpgradeShipClicked;

		unavailableBox.SetActive(false);
		
		WindowManager.openWin(this.gameObject, false);

	}
		
	void OnDisable() {
		instantButton.OnClick -= OnInstantButtonClicked;
		exitButton.OnClick -= OnExitButtonClicked;
		backGround.OnClick -= OnExitButtonClicked;
		unavailableExitButton.OnClick -= CloseUnavailable;
		upgradeShipButton.OnClick -= OnUpgradeShipClicked;
		
		activeInstance = null;
	}
	
		private void OnUpgradeShipClicked()
		{
			this.OnExitButtonClicked();
			BuildingTemplate template = TemplateDB.GetNextLevelBuildingTemplate(GameState.PlayerState.ShipState.Template);
			UpgradeBuildingScreen upWin = ((GameObject)Instantiate(PrefabLibrary.ActiveInstance.UpgradeWindowPrefab)).GetComponent<UpgradeBuildingScreen>();
			upWin.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
			upWin.transform.localPosition = upWin.transform.position;
			upWin.OwnerObject = this.gameObject;
			SpriteHelper.SetBuildingSpriteFrom(shipSprite, PrefabDB.ActiveInstance.GetBuildingPrefab(template.TypeID, template.Level), template);
			upWin.SetUpWindow(GameState.PlayerState.ShipState, template, shipSprite, null);
		}
		
	/// <summary>
	/// This requires SetUpTroops to have run already, because visibleHireQueue is dereferenced
	/// without a check. trainingOccupants is a field, so it keeps its last value if the building
	/// has no queue.
	/// </summary>
	void Update() {
		int maxShipSpace = GameState.PlayerState.ShipCapacity;
		int shipOccupantion = GameState.PlayerState.OccupiedShipSpace;
		int maxTavernOccupants = 0;
		int instantButtonCost = 0;
		int timeRemaing = 0;
		if (buildingState != null && buildingState.HireQueue != null) {
			maxTavernOccupants = buildingState.Template.Slots;
			trainingOccupants = buildingState.HireQueue.Occupantion;
		}
		// A counting timer supplies the remaining time and the instant price. If entries wait
		// without a timer and the current agent is not in Build status, the queue is told to
		// update so it can move on.
		if (visibleHireQueue.Timer != null && visibleHireQueue.Timer.IsCounting) {
			timeRemaing = visibleHireQueue.Timer.RemainingSeconds;
			instantButtonCost = visibleHireQueue.ComputeInstantHireCost();
		} else if (visibleHireQueue.AgentStates.Count > 0 && visibleHireQueue.Timer == null) {
			if (visibleHireQueue.CurrentAgentState == null || visibleHireQueue.CurrentAgentState.Status != AgentStatus.Build) {
				visibleHireQueue.Update();
			}
		}		
		occupiedShipSlots.text = shipOccupantion + "/" + maxShipSpace + " " + LocalizationDB.GetStringForID(49);
		
		occupiedTavernSlots.text = trainingOccupants + "/" + maxTavernOccupants + " " + LocalizationDB.GetStringForID(52);
		instantButtonAmount.text = instantButtonCost.ToString();
		
		
		// The ship counts as full as soon as its occupancy reaches capacity, not only when it goes
		// over.
		if (shipOccupantion >= maxShipSpace) {
			occupiedShipSlots.color = PrefabLibrary.ActiveInstance.ColorTextRed;
			shipFullIndicator.SetActive(true);
		} else {
			occupiedShipSlots.color = PrefabLibrary.ActiveInstance.ColorTextGreen;			
			shipFullIndicator.SetActive(false);
		}
		
		// The warning appears when the next queued agent would not fit on the ship. For example,
		// with capacity 20, 18 occupied and an agent of size 3, the total is 21, which is more
		// than 20.
		UnitNotFitIndicator.gameObject.SetActive(visibleHireQueue.CurrentAgentState != null && (visibleHireQueue.CurrentAgentState.Template.Size + shipOccupantion) > maxShipSpace);

		if (trainingOccupants >= maxTavernOccupants) {
			occupiedTavernSlots.color = PrefabLibrary.ActiveInstance.ColorTextRed;
			buildingFullIndicator.SetActive(true);
		} else {
			occupiedTavernSlots.color = PrefabLibrary.ActiveInstance.ColorTextGreen;
			buildingFullIndicator.SetActive(false);
		}
		
		// display timer
		bool isTiming = timeRemaing > 0;
		if (isTiming) {
			timerTextMesh.text = MasterTimer.GetDescriptiveTimeString(timeRemaing);
		}
		timerObject.SetActive(isTiming);
		// The instant button shows only while a timer runs and the price is above zero. When no
		// timer counts, instantButtonCost stays 0.
		instantButton.gameObject.SetActive(isTiming && instantButtonCost > 0);
		selectUnits.gameObject.SetActive(trainingOccupants == 0);
	}
	
	private bool CanUpgradeShip()  
	{
		// This requires the ship's BuildingObject to carry a Building component.
		bool result = (GameState.PlayerState.ShipState.BuildingObject.GetComponent<Building>().isUpgradeable());
		return result;
	}

	private void OnInstantButtonClicked() {
		
		// SetUpAgentTrainingWindow may spend jewels immediately and destroy the dialog. Either
		// way, this hire screen closes right afterwards.
		ForceConfirmScreen fcWindow = ((GameObject)Instantiate(PrefabLibrary.ActiveInstance.ForceConfirmWindowPrefab)).GetComponent<ForceConfirmScreen>();
		fcWindow.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		fcWindow.transform.localPosition = fcWindow.transform.position;
		fcWindow.SetUpAgentTrainingWindow(visibleHireQueue, buildingSprite, buildingState);
		OnExitButtonClicked();
	}

	public void Close() {
		Destroy(this.gameObject);
	}
	
	private void OnExitButtonClicked() {
		WindowManager.closeWin(this.gameObject, false);
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Removes its own handler, undoing the subscription that SayLocked adds each time the box
	/// opens.
	/// </summary>
	private void CloseUnavailable() {
		unavailableBox.SetActive(false);
		unavailableExitButton.OnClick -= CloseUnavailable;
	}
	
	/// <summary>
	/// Destroys only the hire cards. The queue's small cards are rebuilt separately by
	/// UpdateQueueCards.
	/// </summary>
	private void CleanCards() {
		foreach(GameObject go in cards) {
			Destroy(go);
		}
		cards.Clear();	
	}
	
	
		
	public void SetUpTroops(BuildingState buildingState, tk2dSprite spriteTemplate) {
		
		this.buildingState = buildingState;
		this.spriteTemplate = spriteTemplate;
		
		buildingSprite.SetSprite(spriteTemplate.Collection,spriteTemplate.GetCurrentSpriteDef().name);
		
		BuildingFilter filter = buildingState.Template.Filter;

		buildingFullText.text = LocalizationDB.GetStringForID(212).Replace("[X]", buildingState.Template.Name);
		if (filter.Contains(BuildingFilter.SHRINE_BIT)) {
			title.text = LocalizationDB.GetStringForID(53);
			selectUnits.text = LocalizationDB.GetStringForID(75);
		} else if (filter.Contains(BuildingFilter.VOODOO_HUT_BIT)) {
			title.text = LocalizationDB.GetStringForID(76);
			selectUnits.text = LocalizationDB.GetStringForID(50);
		} else if (filter.Contains(BuildingFilter.FOUNDRY_BIT)) {
			title.text = LocalizationDB.GetStringForID(73);
			selectUnits.text = LocalizationDB.GetStringForID(74);
		} else {
			title.text = LocalizationDB.GetStringForID(51);
			selectUnits.text = LocalizationDB.GetStringForID(50);
		}

		if (buildingState.HireQueue == null) {
			HireQueue.CreateQueueFor(buildingState);
		}
		visibleHireQueue = buildingState.HireQueue;
		visibleHireQueue.Update(); // update status...
		// Build mode is switched off while this screen is set up.
		if (BuildModeUI.ActiveInstance.IsEnabled()) 
		{
			BuildModeUI.ActiveInstance.SetEnabled(false);
		}

		UpdateQueueCards(visibleHireQueue);

		// clean
		CleanCards();
		
		// add cards
		UserState userState = GameState.PlayerState;

		List<AgentTemplate> unlockedTemplates = new List<AgentTemplate>();
		List<AgentTemplate> lockedTemplates = new List<AgentTemplate>();
		List<GameObject> unlockedPrefabs = new List<GameObject>();
		List<GameObject> lockedPrefabs = new List<GameObject>();
		List<GameObject> unlockedPort = new List<GameObject>();
		List<GameObject> lockedPort = new List<GameObject>();
		
		List<int> currentTemplates = new List<int>();
		List<int> nextTemplates = new List<int>();

		// currentTemplates holds the building template IDs for every level the player has on the
		// grid, and nextTemplates holds the levels above that. For example, with level 2 built and
		// a maximum of 4, levels 1–2 are current and 3–4 are next. An agent that needs a level-3
		// building is then listed as locked.
		int max = Grid.ActiveInstance.GetMaxLevelForTypeID(buildingState.Template.TypeID);
		for (int idx = 1; idx <= max; idx++) {
			currentTemplates.Add(TemplateDB.GetBuildingTemplateByType(buildingState.Template.TypeID, idx).ID);
		}

		int maxLevel = TemplateDB.GetMaxLevelForBuildingType(buildingState.Template.TypeID);
		for (int idx = max + 1; idx <= maxLevel; idx++) {
			nextTemplates.Add(TemplateDB.GetBuildingTemplateByType(buildingState.Template.TypeID, idx).ID);
		}

		
		foreach (AgentTypeData atd in PrefabDB.ActiveInstance.AgentTypes) {
			AgentTemplate template;
			
			// An agent type with an upgrade entry is shown at its upgraded template. Otherwise it
			// uses level 1.
			AgentUpgrade upgrade = userState.GetAgentUpgrade(atd.TypeID);
			bool upgraded = (upgrade != null);

			if (upgraded) {
				template = upgrade.Template;
			} else {
				template = TemplateDB.GetAgentTemplateByType(atd.TypeID, 1);
			}

			bool nextBuilding = nextTemplates.Contains(template.BuildingTemplateID);
			bool currentBuilding = currentTemplates.Contains(template.BuildingTemplateID);
			
			// Agent types tied to neither list belong to other buildings and are left out.
			if (!nextBuilding && !currentBuilding) {
				continue; // skip
			}

			// The hero limit and the projectile capacity only move a card into the locked group.
			// They never hide it.
			if (template.Filter.Contains(AgentFilter.HERO_BIT) && GameState.PlayerState.HeroState != null) {
				currentBuilding = false; // Hero cannot be trained if one already exist.
			} else if (template.Filter.Contains(AgentFilter.PROJECTILE_BIT) && GameState.PlayerState.ProjecileWeaponCount >= GameConfiguration.ProjectileCapacity) {
				currentBuilding = false; // Cannot be trained
			}
			
			GameObject agent = PrefabDB.ActiveInstance.GetAgentPrefab(template.TypeID, template.Level);
			GameObject portPrefab = PrefabDB.ActiveInstance.GetAgentPortraitPrefab(template.TypeID, template.Level);
			// A unit is shown unlocked when its building is present, with or without an upgrade entry.
			if (currentBuilding) {
				// The three unlocked lists, like the three locked ones, are parallel. Index i in
				// each refers to the same agent type.
				unlockedTemplates.Add(template);
				unlockedPrefabs.Add(agent);
				unlockedPort.Add(portPrefab);
			} else {
				lockedTemplates.Add(template);
				lockedPrefabs.Add(agent);
				lockedPort.Add(portPrefab);
			}
		}
		currentTemplates.Clear();
		nextTemplates.Clear();
		
		float offset = 0.0f;
		int idxCounter = 0;
		// Unlocked cards come first. Locked cards continue from the same offset, so with 3
		// unlocked and 2 locked the locked ones start at 3 widths and ContentLength is 5 widths.
		foreach (AgentTemplate template in unlockedTemplates) {
			AddCardHire(buildingState, template, unlockedPrefabs[idxCounter], unlockedPort[idxCounter], offset, false);
			offset += bigCardWidth;
			idxCounter ++;
		}
		idxCounter = 0;
		foreach (AgentTemplate template in lockedTemplates) {
			AddCardHire(buildingState, template, lockedPrefabs[idxCounter], lockedPort[idxCounter], offset, true);
			offset += bigCardWidth;
			idxCounter ++;
		}	
		
		scrollableArea.ContentLength = offset;
	}
	
	public void SayLocked(AgentTemplate template) {
		unavailableExitButton.OnClick += CloseUnavailable;
		unavailableBox.SetActive(true);
		// Cannon and hero types get their own messages. Any other type names the building and
		// level that its template requires.
		if (template.TypeID == SpecialIDsTable.ActiveInstance.CannonTypeID) {
			unavailableText.text = LocalizationDB.GetStringForID(98);
		} else if (template.TypeID == SpecialIDsTable.ActiveInstance.HeroTypeID) {
			unavailableText.text = LocalizationDB.GetStringForID(194);	
		} else {
			
			BuildingTemplate bTemplate = TemplateDB.GetBuildingTemplateByID(template.BuildingTemplateID);
			unavailableText.text = LocalizationDB.GetStringForID(32).Replace("[BUILDING]", bTemplate.Name).Replace("[LEVEL]",bTemplate.Level.ToString());
		}
	}


	/// <summary>
	/// Rebuilds both card rows from the stored building and sprite. This requires an earlier
	/// SetUpTroops call.
	/// </summary>
	public void UpdateTroops() {
		SetUpTroops(buildingState, spriteTemplate);
	}

	private void AddCardHire(BuildingState buildingState, AgentTemplate template, GameObject prefab, GameObject portPrefab, float offset, bool locked) {
		tk2dUILayout go = ((tk2dUILayout)Instantiate(cardPrefab));
		go.transform.parent = scrollableArea.contentContainer.transform;
		// Cards are placed along x by offset and keep the prefab's own y.
		go.transform.localPosition = new Vector3(offset, cardPrefab.transform.localPosition.y, 0.0f);
		// The clone is activated explicitly because Start keeps the prefab inactive.
		go.gameObject.SetActive(true);
		AgentCard au = go.GetComponent<AgentCard>();
		au.SetUp(buildingState, template, prefab, portPrefab, locked, this);
		cards.Add(go.gameObject);
	}

	private SmallAgentCard AddCardQueue(AgentState agentState, GameObject portPrefab, float offset) {
		tk2dUILayout go = ((tk2dUILayout)Instantiate(smallCardPrefab));
		go.transform.parent = scrollableAreaQueue.contentContainer.transform;
		go.transform.localPosition = new Vector3(offset, smallCardPrefab.transform.localPosition.y, 0.0f);
		go.gameObject.SetActive(true);
		SmallAgentCard sac = go.GetComponent<SmallAgentCard>();
		sac.SetUpForHire(portPrefab, agentState);
		smallCards.Add(go.gameObject);
		return sac;
	}

	public void UpdateQueueCards(HireQueue hireQueue) {
		// Changes reported for any queue other than the one on screen are ignored.
		if (hireQueue != visibleHireQueue) {
			return; // ignore stray change
		}
		foreach (GameObject go in smallCards) {
			Destroy(go);	
		}
		smallCards.Clear();
		if (hireQueue == null) {
			return;
		}
		float offset = 0.0f;
		GameObject portPrefab = null;
		SmallAgentCard lastCard = null;
		int lastType = -1;
		foreach(AgentState agentState in hireQueue.AgentStates) {
			// Only neighbouring entries of the same TypeID are merged into one card with a count.
			// For example, a queue of A, A, B, A gives three cards: A×2, B, A.
			if ((lastCard != null) && (lastType == agentState.Template.TypeID)) {
				lastCard.AddCount(agentState);
			} else {
				portPrefab = PrefabDB.ActiveInstance.GetAgentPortraitPrefab(agentState.Template.TypeID, agentState.Template.Level);
				lastCard = AddCardQueue(agentState, portPrefab, offset);
				lastType = agentState.Template.TypeID;
				offset += smallCardWidth;
			}
			
		}
		scrollableAreaQueue.ContentLength = offset;
	}
}
