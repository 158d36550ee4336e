/*
 * Shows the agent upgrade window. SetUpCards builds one card per agent type that has a different
 * next-level template, unlocked ones first, lays them side by side in a scroll area, and selects
 * the first upgrade already queued. UpdateAgentInfos, which the cards can reach because each is
 * given this screen in SetUp, either shows why an agent can't be upgraded or stores activeUpgrade
 * and nextLevelTemplate and fills the stat comparison and costs. The upgrade, instant and cancel
 * buttons act on that stored selection and then close the window. Update keeps the jewel price and
 * timer current while the selected upgrade is queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeAgentsScreen : MonoBehaviour
{
	public tk2dUILayout cardPrefab;

	public tk2dUIScrollableArea scrollableArea;

	public tk2dUIItem exitButton;

	public tk2dUIItem instantUpgradeButton;

	public tk2dUIItem upgradeButton;

	public tk2dUIItem cancelUpgradeButton;

	public tk2dSprite iconSprite;

	public GameObject statsObject;

	public GameObject whileUnitSelectedObject;

	public tk2dTextMesh hpTextLoca;

	public tk2dTextMesh DPSTextLoca;

	public tk2dTextMesh CostTextLoca;

	public tk2dTextMesh NothingActiveTextLoca;

	public tk2dTextMesh hpTextValue;

	public tk2dTextMesh DPSTextValue;

	public tk2dTextMesh CostTextValue;

	public tk2dTextMesh hpTextDiff;

	public tk2dTextMesh DPSTextDiff;

	public tk2dTextMesh CostTextDiff;

	public tk2dTextMesh DescText;

	public tk2dTextMesh titleText;

	public tk2dTextMesh timerText;

	public tk2dTextMesh instantText;

	public tk2dTextMesh upgradeText;

	public tk2dTextMesh cancelButtonText;

	public tk2dTextMesh instantAmountText;

	public tk2dTextMesh upgradeAmountText;

	public tk2dTextMesh unavailableText;

	public GameObject unavailableBox;

	public tk2dUIItem unavailableExitButton;

	public tk2dUIItem backGround;

	private AgentUpgrade activeUpgrade;

	/// <summary>
	/// Next-level template of the selected agent; OnUpgradeBtnClicked reads its upgrade resource
	/// and cost from here.
	/// </summary>
	private AgentTemplate nextLevelTemplate;

	/// <summary>
	/// Agent upgrade timer, fetched when a queued upgrade is found or one is started; Update reads
	/// its remaining seconds.
	/// </summary>
	private BuildingActivityTimer timer;

	/// <summary>
	/// Every card made by AddCard, kept so CleanCards can destroy them.
	/// </summary>
	private List<GameObject> cards = new List<GameObject>();

	/// <summary>
	/// Last computed instant-finish price, shown on the instant button and passed to the confirm
	/// screen.
	/// </summary>
	private int currentInstantJewels;

	/// <summary>
	/// Horizontal step between cards, measured once from the card prefab's layout bounds.
	/// </summary>
	private float cardWidth;

	private void Start()
	{
		// The card prefab is a template object inside this window; hiding it leaves only the
		// copies from AddCard visible.
		this.cardPrefab.gameObject.SetActive(false);
	}

	private void Awake()
	{
		this.cardWidth = this.cardPrefab.GetMaxBounds().x - this.cardPrefab.GetMinBounds().x;
	}

	private void OnEnable()
	{
		// Registers with WindowManager; OnExitBtnClicked closes the window there before destroying
		// it.
		WindowManager.openWin(base.gameObject, false);
		this.exitButton.OnClick += new Action(this.OnExitBtnClicked);
		this.instantUpgradeButton.OnClick += new Action(this.OnInstantBtnClicked);
		this.upgradeButton.OnClick += new Action(this.OnUpgradeBtnClicked);
		this.unavailableBox.SetActive(false);
		this.cancelUpgradeButton.OnClick += new Action(this.OnCancelButtonClicked);
		// A tap on the background closes the window like the exit button.
		this.backGround.OnClick += new Action(this.OnExitBtnClicked);
	}

	private void OnDisable()
	{
		this.exitButton.OnClick -= new Action(this.OnExitBtnClicked);
		this.instantUpgradeButton.OnClick -= new Action(this.OnInstantBtnClicked);
		this.upgradeButton.OnClick -= new Action(this.OnUpgradeBtnClicked);
		this.cancelUpgradeButton.OnClick -= new Action(this.OnCancelButtonClicked);
		this.backGround.OnClick -= new Action(this.OnExitBtnClicked);
	}

	private void Update()
	{
		// The live refresh runs only while the selected upgrade is queued; otherwise the labels
		// keep what UpdateAgentInfos wrote.
		if (this.activeUpgrade == null || this.activeUpgrade.Status != AgentStatus.UPGRADE_QUEUED)
		{
			return;
		}
		this.instantUpgradeButton.gameObject.SetActive(true);
		this.upgradeButton.gameObject.SetActive(false);
		if (this.timer != null && this.timer.IsCounting)
		{
			// The price follows the remaining time, converted to jewels and then discounted, so it
			// shrinks as the timer runs down.
			this.currentInstantJewels = Currencies.GetDiscountedJewels(Currencies.ConvertSecondsToJewels(this.timer.RemainingSeconds));
			this.instantAmountText.text = this.currentInstantJewels.ToString();
			this.timerText.text = MasterTimer.GetDescriptiveTimeString(this.timer.RemainingSeconds);
		}
		else
		{
			// Without a counting timer, the price shows 0 and the time label shows localized text
			// 40.
			this.instantAmountText.text = "0";
			this.timerText.text = LocalizationDB.GetStringForID(40);
		}
	}

	private void DoLocalization()
	{
		// The DPS label is left out because UpdateAgentInfos picks it by the sign of the damage
		// value.
		this.hpTextLoca.text = LocalizationDB.GetStringForID(3);
		this.CostTextLoca.text = LocalizationDB.GetStringForID(47);
		this.titleText.text = LocalizationDB.GetStringForID(45);
		this.cancelButtonText.text = LocalizationDB.GetStringForID(58);
		this.instantText.text = LocalizationDB.GetStringForID(15);
		this.upgradeText.text = LocalizationDB.GetStringForID(48);
		this.NothingActiveTextLoca.text = LocalizationDB.GetStringForID(44);
	}

	private void CleanCards()
	{
		// Destroys the card objects and empties the list so a rebuild starts with no cards.
		foreach (GameObject card in this.cards)
		{
			UnityEngine.Object.Destroy(card);
		}
		this.cards.Clear();
	}

	public void SetUpCards()
	{
		BuildModeUI.ActiveInstance.SetEnabled(false);
		this.DoLocalization();
		// The selection is cleared first, so the UpdateAgentInfos call below doesn't see a queued
		// selection and show the busy message.
		this.activeUpgrade = null;
		this.whileUnitSelectedObject.SetActive(false);
		this.NothingActiveTextLoca.gameObject.SetActive(true);
		this.upgradeAmountText.text = "0";
		this.instantAmountText.text = "0";
		this.timerText.text = MasterTimer.GetDescriptiveTimeString(0);
		UserState playerState = GameState.PlayerState;
		List<AgentTemplate> unlockedTemplates = new List<AgentTemplate>();
		List<AgentTemplate> lockedTemplates = new List<AgentTemplate>();
		List<GameObject> unlockedPortraits = new List<GameObject>();
		List<GameObject> lockedPortraits = new List<GameObject>();
		AgentUpgrade agentUpgrade = null;
		AgentTemplate agentTemplate = null;
		GameObject agentPortrait = null;
		foreach (AgentUpgrade upgrade in playerState.AgentUpgrades)
		{
			AgentTemplate template = upgrade.Template;
			AgentTemplate nextLevelAgentTemplate = TemplateDB.GetNextLevelAgentTemplate(template);
			// Agents whose next-level lookup returns the same template get no card.
			if (!(template == nextLevelAgentTemplate))
			{
				BuildingTemplate buildingTemplateByID = TemplateDB.GetBuildingTemplateByID(nextLevelAgentTemplate.BuildingTemplateID);
				// The agent is unlocked when the building its next level needs is no higher than
				// the highest level of that building type on the grid. A required level of 3 with
				// a grid maximum of 2 is locked.
				bool unlocked = template != nextLevelAgentTemplate && buildingTemplateByID.Level <= Grid.ActiveInstance.GetMaxLevelForTypeID(buildingTemplateByID.TypeID);
				if (unlocked)
				{
					Debug.Log(string.Concat(new object[]
					{
						"adding unlocked, curr: ",
						template.Name,
						"lvl. ",
						template.Level,
						" next: ",
						nextLevelAgentTemplate.Name,
						"lvl. ",
						nextLevelAgentTemplate.Level
					}));
					unlockedTemplates.Add(nextLevelAgentTemplate);
				}
				else
				{
					lockedTemplates.Add(nextLevelAgentTemplate);
				}
				Debug.Log("Agent " + nextLevelAgentTemplate.Name + " upgrade to " + nextLevelAgentTemplate.Level);
				GameObject agentPortraitPrefab = PrefabDB.ActiveInstance.GetAgentPortraitPrefab(nextLevelAgentTemplate.TypeID, nextLevelAgentTemplate.Level);
				// Portrait lists are filled in step with the template lists, so the index used
				// later in unlockedPortraits/lockedPortraits matches each template.
				if (unlocked)
				{
					unlockedPortraits.Add(agentPortraitPrefab);
				}
				else
				{
					lockedPortraits.Add(agentPortraitPrefab);
				}
				// Only the first queued upgrade found is remembered as the initial selection.
				if (agentUpgrade == null && upgrade.Status == AgentStatus.UPGRADE_QUEUED)
				{
					agentUpgrade = upgrade;
					agentTemplate = nextLevelAgentTemplate;
					agentPortrait = agentPortraitPrefab;
				}
			}
		}
		// Cards go left to right in steps of cardWidth, unlocked before locked. With a width of
		// 1.5, two unlocked cards and one locked card sit at x 0, 1.5 and 3, and the content
		// length becomes 4.5.
		float offset = 0f;
		int index = 0;
		foreach (AgentTemplate unlockedTemplate in unlockedTemplates)
		{
			this.AddCard(playerState.GetAgentUpgrade(unlockedTemplate.TypeID), unlockedTemplate, unlockedPortraits[index], offset, false);
			offset += this.cardWidth;
			index++;
		}
		index = 0;
		foreach (AgentTemplate lockedTemplate in lockedTemplates)
		{
			this.AddCard(playerState.GetAgentUpgrade(lockedTemplate.TypeID), lockedTemplate, lockedPortraits[index], offset, true);
			offset += this.cardWidth;
			index++;
		}
		this.scrollableArea.ContentLength = offset;
		if (agentUpgrade != null)
		{
			// Shows the queued upgrade at once; Update then takes over the price and timer.
			this.UpdateAgentInfos(agentUpgrade, agentTemplate, agentPortrait, false);
			this.timer = BuildingActivityTimer.GetAgentUpgradeTimer();
			// Update hides the upgrade button while an upgrade is queued, so the instant button
			// moves into its spot.
			this.instantUpgradeButton.transform.localPosition = new Vector3(this.upgradeButton.transform.localPosition.x, this.upgradeButton.transform.localPosition.y, this.upgradeButton.transform.localPosition.z);
			this.cancelUpgradeButton.gameObject.SetActive(true);
		}
	}

	private void AddCard(AgentUpgrade upgrade, AgentTemplate nextLevelTemplate, GameObject portPrefab, float offset, bool locked)
	{
		tk2dUILayout layout = UnityEngine.Object.Instantiate(this.cardPrefab) as tk2dUILayout;
		layout.transform.parent = this.scrollableArea.contentContainer.transform;
		// Only x varies per card; y comes from the prefab and z is zero.
		layout.transform.localPosition = new Vector3(offset, this.cardPrefab.transform.localPosition.y, 0f);
		// Each copy is activated explicitly, since the prefab it is cloned from is hidden in
		// Start.
		layout.gameObject.SetActive(true);
		AgentUpgradeCard upgradeCard = layout.GetComponent<AgentUpgradeCard>();
		upgradeCard.SetUp(upgrade, nextLevelTemplate, portPrefab, locked, this);
		this.cards.Add(layout.gameObject);
	}

	public void Close()
	{
		// Destroys the window without calling WindowManager.closeWin, unlike OnExitBtnClicked.
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnExitBtnClicked()
	{
		WindowManager.closeWin(base.gameObject, false);
		// Unregisters the window first, then destroys it; OnDisable then removes the button
		// handlers.
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnInstantBtnClicked()
	{
		// The confirm screen takes over the instant purchase, using the selected upgrade, its icon
		// and the last computed jewel price, and then this window closes.
		ForceConfirmScreen forceConfirmScreen = ((GameObject)UnityEngine.Object.Instantiate(PrefabLibrary.ActiveInstance.ForceConfirmWindowPrefab)).GetComponent<ForceConfirmScreen>();
		forceConfirmScreen.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		// Its world position at instantiation is reused as its local position under the GUI
		// parent.
		forceConfirmScreen.transform.localPosition = forceConfirmScreen.transform.position;
		forceConfirmScreen.SetUpAgentUpgradeWindow(this.activeUpgrade, this.iconSprite, this.currentInstantJewels);
		this.OnExitBtnClicked();
	}

	private void OnUpgradeBtnClicked()
	{
		// Nothing happens when the player can't afford the next level's upgrade cost.
		if (GameState.PlayerCanAfford(this.nextLevelTemplate.UpgradeResource, this.nextLevelTemplate.UpgradeCost, true))
		{
			BuildModeUI.ActiveInstance.UpgradeAgentType(this.activeUpgrade, false);
			this.timer = BuildingActivityTimer.GetAgentUpgradeTimer();
			this.upgradeButton.gameObject.SetActive(false);
			// Rebuilds the cards for the new state before the window closes.
			this.SetUpCards();
			this.OnExitBtnClicked();
		}
	}

	private void OnCancelButtonClicked()
	{
		AbortConfirmScreen abortConfirmScreen = ((GameObject)UnityEngine.Object.Instantiate(PrefabLibrary.ActiveInstance.AbortConfirmWindowPrefab)).GetComponent<AbortConfirmScreen>();
		abortConfirmScreen.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		abortConfirmScreen.transform.localPosition = abortConfirmScreen.transform.position;
		// Hands the selected upgrade and its icon to the abort confirmation, then closes.
		abortConfirmScreen.SetUpAgentUpgradeWindow(this.activeUpgrade, this.iconSprite);
		this.OnExitBtnClicked();
	}

	private void OnCloseUnavailableClicked()
	{
		this.unavailableBox.SetActive(false);
		// Unsubscribes itself, so the subscription added by SayLocked or SayBusy is removed once
		// the box is dismissed.
		this.unavailableExitButton.OnClick -= new Action(this.OnCloseUnavailableClicked);
	}

	private void SayLocked(AgentTemplate template)
	{
		// Subscribed each time the box is shown and removed by OnCloseUnavailableClicked.
		this.unavailableExitButton.OnClick += new Action(this.OnCloseUnavailableClicked);
		this.unavailableBox.SetActive(true);
		BuildingTemplate buildingTemplateByID = TemplateDB.GetBuildingTemplateByID(template.BuildingTemplateID);
		// Localized text 32 names the building and level that the next agent level requires,
		// filled in through the [BUILDING] and [LEVEL] placeholders.
		this.unavailableText.text = LocalizationDB.GetStringForID(32).Replace("[BUILDING]", buildingTemplateByID.Name).Replace("[LEVEL]", buildingTemplateByID.Level.ToString());
	}

	private void SayBusy()
	{
		this.unavailableExitButton.OnClick += new Action(this.OnCloseUnavailableClicked);
		this.unavailableBox.SetActive(true);
		this.unavailableText.text = LocalizationDB.GetStringForID(57);
	}

	public void UpdateAgentInfos(AgentUpgrade upgrade, AgentTemplate nextLevelTemplate, GameObject portrait, bool locked)
	{
		// Any earlier message is hidden before deciding what to show.
		this.unavailableBox.SetActive(false);
		if (locked)
		{
			this.SayLocked(nextLevelTemplate);
			// Returning here leaves the current selection and stat panel unchanged.
			return;
		}
		// A queued selection blocks switching to another agent, and the busy message shows
		// instead.
		if (this.activeUpgrade != null && this.activeUpgrade.Status == AgentStatus.UPGRADE_QUEUED)
		{
			this.SayBusy();
			return;
		}
		this.upgradeButton.gameObject.SetActive(true);
		this.instantUpgradeButton.gameObject.SetActive(true);
		this.activeUpgrade = upgrade;
		this.nextLevelTemplate = nextLevelTemplate;
		// Current values come from the upgrade's present template; each diff subtracts them from
		// the next level's values.
		AgentTemplate template = upgrade.Template;
		tk2dSprite spriteFrom = SpriteHelper.GetSpriteFrom(portrait, "RenderedAgent");
		this.iconSprite.SetSprite(spriteFrom.Collection, spriteFrom.GetCurrentSpriteDef().name);
		int health = template.Health;
		// Damage per second is ceil(1000 x damage / attack interval), so a damage of 12 with an
		// interval of 800 gives 15.
		int damagePerSecond = Mathf.CeilToInt(1000f * template.DamageAmount / template.AttackInterval);
		int trainingCost = template.TrainingCost;
		this.hpTextValue.text = health.ToString();
		this.CostTextValue.text = trainingCost.ToString();
		this.hpTextDiff.text = "+" + (nextLevelTemplate.Health - health);
		this.CostTextDiff.text = "+" + (nextLevelTemplate.TrainingCost - trainingCost);
		// A positive value uses DPS label 11. Zero or negative values use label 208 and are shown
		// negated, diff included, so current -10 and next -14 show 10 and +4.
		if (damagePerSecond > 0)
		{
			this.DPSTextValue.text = damagePerSecond.ToString();
			this.DPSTextDiff.text = "+" + (Mathf.CeilToInt(1000f * nextLevelTemplate.DamageAmount / nextLevelTemplate.AttackInterval) - damagePerSecond);
			this.DPSTextLoca.text = LocalizationDB.GetStringForID(11);
		}
		else
		{
			this.DPSTextValue.text = (-damagePerSecond).ToString();
			this.DPSTextDiff.text = "+" + -(Mathf.CeilToInt(1000f * nextLevelTemplate.DamageAmount / nextLevelTemplate.AttackInterval) - damagePerSecond);
			this.DPSTextLoca.text = LocalizationDB.GetStringForID(208);
		}
		// Health rows are hidden when the next level's health is 1 or less.
		this.hpTextValue.gameObject.SetActive(nextLevelTemplate.Health > 1);
		this.hpTextDiff.gameObject.SetActive(nextLevelTemplate.Health > 1);
		this.hpTextLoca.gameObject.SetActive(nextLevelTemplate.Health > 1);
		string description = LocalizationDB.GetStringForID(46);
		description = description.Replace("[UNITNAME]", nextLevelTemplate.Name);
		description = description.Replace("[LEVEL]", nextLevelTemplate.Level + string.Empty);
		this.DescText.text = description;
		this.upgradeAmountText.text = nextLevelTemplate.UpgradeCost.ToString();
		// The instant price converts both the upgrade cost and the upgrade duration to jewels,
		// adds them and applies the discount. Once the upgrade is queued, Update replaces it with
		// a price based on time only.
		this.currentInstantJewels = Currencies.GetDiscountedJewels(Currencies.ConvertChickenToJewels(nextLevelTemplate.UpgradeCost) + Currencies.ConvertSecondsToJewels(nextLevelTemplate.UpgradeDuration));
		this.instantAmountText.text = this.currentInstantJewels.ToString();
		this.timerText.text = MasterTimer.GetDescriptiveTimeString(nextLevelTemplate.UpgradeDuration);
		this.NothingActiveTextLoca.gameObject.SetActive(false);
		// Swaps the placeholder text for the stat panel.
		this.whileUnitSelectedObject.SetActive(true);
	}
}
