/*
 * A jewel-spend confirmation dialog that finishes a timed activity instantly or buys an upgrade
 * outright. A caller creates it and calls one of four SetUp methods, which stores the target in
 * fields and chooses a mode. A price under GameSettings.ConfirmJewelSpendThreshold is spent at
 * once with no dialog; for construction and training the player must also have enough jewels.
 * Otherwise the texts are filled in and the window pops up. Update reprices every frame from the
 * relevant timer. OnConfirmBtnClicked asks GameState.PlayerCanAfford, passes the target to the
 * matching BuildModeUI call, then closes the window.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForceConfirmScreen : MonoBehaviour
{
	public tk2dUIItem confirmBtn;
	public tk2dUIItem exitBtn;
	public tk2dTextMesh titleText;
	public tk2dTextMesh btnDescText;
	public tk2dTextMesh costText;
	public tk2dTextMesh descText;
	public tk2dSprite iconSprite;
	public tk2dSprite agentSprite;
	public tk2dTextMesh timerTextMesh;
	public tk2dUIItem backGround;
	public tk2dUIItem upgradeBuilderBtn;
	public tk2dTextMesh upgradeBldDesc;
	public tk2dSprite builderSprite;
	
	/// <summary>
	/// Each SetUp method, called on a fresh window, fills one of these targets. OnConfirmBtnClicked
	/// checks them in a fixed order, so which fields are set picks the action.
	/// </summary>
	private BuildingState targetBuildingState = null;
	private HireQueue targetHireQueue = null;
	private AgentUpgrade targetAgentUpgrade = null;
	/// <summary>
	/// The timer whose remaining seconds set the price of construction or training. It stays null
	/// in both insta-upgrade modes, which use the forceCost passed in by the caller.
	/// </summary>
	private BuildingActivityTimer timer = null;
	/// <summary>
	/// The jewel price charged on confirm. Update overwrites it every frame while a timer or agent
	/// upgrade is running.
	/// </summary>
	private int forceCost;
	/// <summary>
	/// These flags mark the modes that buy an upgrade outright instead of finishing a timed
	/// activity. They keep Update from disabling the confirm button when no timer is counting.
	/// </summary>
	private bool isBuildingInstaUpgradeMode = false;
	private bool isAgentInstaUpgradeMode = false;
	
	void OnEnable() {
		// The builder-upgrade offer starts hidden. Only the all-builders-busy variant of
		// SetUpBuildingConstructionWindow can show it.
		upgradeBuilderBtn.gameObject.SetActive(false);
		confirmBtn.Release();
		exitBtn.Release();
		confirmBtn.OnClick += OnConfirmBtnClicked;
		exitBtn.OnClick += OnExitBtnClicked;
		backGround.OnClick += OnExitBtnClicked;
		upgradeBuilderBtn.OnClick += OnUpgradeBuilderBtnClicked;
		WindowManager.openWin(this.gameObject, false);
	}
	
	void OnDisable() {
		confirmBtn.OnClick -= OnConfirmBtnClicked;
		exitBtn.OnClick -= OnExitBtnClicked;
		backGround.OnClick -= OnExitBtnClicked;
		upgradeBuilderBtn.OnClick -= OnUpgradeBuilderBtnClicked;
	}
	
	/// <summary>
	/// Hands the window to a WindowPopper component when one is attached. Without one, nothing more
	/// happens here.
	/// </summary>
	private void popWindow() {
		WindowPopper wp = this.gameObject.GetComponent<WindowPopper>();
		if (wp != null) {
			wp.PopWindow(this.gameObject);
		}
	}
	
	private void OnUpgradeBuilderBtnClicked()
	{
		// Closes and destroys this dialog first, then opens an UpgradeBuildingScreen for the
		// builder's next level. builderSprite is filled with that level's art and passed in as the
		// window's icon.
		this.OnExitBtnClicked();
		BuildingTemplate template = TemplateDB.GetNextLevelBuildingTemplate(GameState.PlayerState.BuilderState.Template);
		UpgradeBuildingScreen upWin = ((GameObject)Instantiate(PrefabLibrary.ActiveInstance.UpgradeWindowPrefab)).GetComponent<UpgradeBuildingScreen>();
		upWin.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		// Reparenting keeps the world position, so copying it into localPosition puts the window
		// at the prefab's own offset under GuiParent.
		upWin.transform.localPosition = upWin.transform.position;
		upWin.OwnerObject = this.gameObject;
		SpriteHelper.SetBuildingSpriteFrom(builderSprite, PrefabDB.ActiveInstance.GetBuildingPrefab(template.TypeID, template.Level), template);
		upWin.SetUpWindow(GameState.PlayerState.BuilderState, template, builderSprite, null);
	}
	
	/// <summary>
	/// Prices the full buildDuration in jewels. With allBuildersBusyNotice set, the title and
	/// description say no builder is free. The builder-upgrade button is shown only when the next
	/// builder level has more Slots, and this case never spends automatically. Without the notice,
	/// an affordable price under the threshold is confirmed immediately, and the window closes
	/// without ever popping.
	/// </summary>
	public void SetUpBuildingConstructionWindow(BuildingState state, tk2dSprite sprite, int buildDuration, bool allBuildersBusyNotice = false) {
		isBuildingInstaUpgradeMode = false;
		targetBuildingState = state;
		timer = BuildingActivityTimer.GetBuildingConstructionTimer(targetBuildingState);
		
		// Set Title Text
		string title = LocalizationDB.GetStringForID(39);
		// If the building is active and not at max level, the player will be prompted to 'upgrade' the building.
		if(state.Status == BuildingStatus.UPGRADING && TemplateDB.GetMaxLevelForBuildingType(state.Template.TypeID) > state.Template.Level) {
			title = title.Replace("[ACTION]", LocalizationDB.GetStringForID(36));
		} else {
			title = title.Replace("[ACTION]", LocalizationDB.GetStringForID(37));
		}
		titleText.text = title;
		btnDescText.text = LocalizationDB.GetStringForID(30);
		if (allBuildersBusyNotice) {
			BuildingTemplate upBldTemplate = TemplateDB.GetNextLevelBuildingTemplate(GameState.PlayerState.BuilderState.Template);
			bool canUpgrade = GameState.PlayerState.BuilderState.Template.Slots < upBldTemplate.Slots;
			
			upgradeBldDesc.text = LocalizationDB.GetStringForID(202);
			upgradeBuilderBtn.gameObject.SetActive(canUpgrade);
			titleText.text = LocalizationDB.GetStringForID(56);
			descText.text = LocalizationDB.GetStringForID(56) + "\n" + LocalizationDB.GetStringForID(29) + ":\n" + targetBuildingState.Template.Name;
		} else {
			descText.text = LocalizationDB.GetStringForID(29);
		}
		agentSprite.gameObject.SetActive(false);
		
		iconSprite.SetSprite(sprite.Collection, sprite.GetCurrentSpriteDef().name);
		int cost = Currencies.GetDiscountedJewels(Currencies.ConvertSecondsToJewels(buildDuration));
		costText.text = cost.ToString();
		Debug.Log("SetUpBuildingWindow autospend? " + cost + " / " + GameSettings.ConfirmJewelSpendThreshold);
		if (allBuildersBusyNotice == false && cost < GameSettings.ConfirmJewelSpendThreshold && GameState.PlayerState.Jewels >= cost) {
			OnConfirmBtnClicked();
			return;
		}
		popWindow();
	}
	
	/// <summary>
	/// Here the auto-spend check looks only at the threshold and runs before any text is set.
	/// Whether the player can pay is decided later by PlayerCanAfford in OnConfirmBtnClicked.
	/// </summary>
	public void SetUpBuildingUpgradeWindow(BuildingState state, tk2dSprite sprite, int forceCost, string buildTimeString) {
		isBuildingInstaUpgradeMode = true;
		targetBuildingState = state;
		this.forceCost = forceCost;
		Debug.Log("autospend? " + forceCost + " / " + GameSettings.ConfirmJewelSpendThreshold);
		if (forceCost < GameSettings.ConfirmJewelSpendThreshold) {
			OnConfirmBtnClicked();
			return;
		}
		
		// Set Title Text
		string title = LocalizationDB.GetStringForID(39);
		title = title.Replace("[ACTION]", LocalizationDB.GetStringForID(36));
		titleText.text = title;
		btnDescText.text = LocalizationDB.GetStringForID(30);
		descText.text = LocalizationDB.GetStringForID(29);
		agentSprite.gameObject.SetActive(false);
		
		iconSprite.SetSprite(sprite.Collection, sprite.GetCurrentSpriteDef().name);
		costText.text = forceCost.ToString();
		timerTextMesh.text = buildTimeString;
		popWindow();
	}
	
	/// <summary>
	/// The training price comes from the hire queue, not from a timer. The timer is fetched only
	/// after the auto-spend check, so Update can keep the shown values current while training runs.
	/// </summary>
	public void SetUpAgentTrainingWindow(HireQueue hireQueue, tk2dSprite sprite, BuildingState trainingSiteState) {
		isBuildingInstaUpgradeMode = false;
		targetHireQueue = hireQueue;
		int cost = targetHireQueue.ComputeInstantHireCost();
		if (cost < GameSettings.ConfirmJewelSpendThreshold && GameState.PlayerState.Jewels >= cost) {
			OnConfirmBtnClicked();
			return;
		}
		timer = BuildingActivityTimer.GetAgentTrainingTimer(trainingSiteState);

		// A training site of this type ID gets its own title and description strings. All other
		// sites share the generic pair.
		if (trainingSiteState.Template.TypeID == 22) {
			titleText.text = LocalizationDB.GetStringForID(210);	
			descText.text = LocalizationDB.GetStringForID(211);	
		}
		else {
			titleText.text = LocalizationDB.GetStringForID(70);	
			descText.text = LocalizationDB.GetStringForID(71);	
		}
		btnDescText.text = LocalizationDB.GetStringForID(30);	

		agentSprite.gameObject.SetActive(false);

		
		iconSprite.SetSprite(sprite.Collection, sprite.GetCurrentSpriteDef().name);
		costText.text = cost.ToString();
		popWindow();
	}
	
	/// <summary>
	/// Clears targetBuildingState so OnConfirmBtnClicked reaches the agent-upgrade branch. It also
	/// hides the building icon and puts the agent's sprite into agentSprite instead.
	/// </summary>
	public void SetUpAgentUpgradeWindow(AgentUpgrade upgrade, tk2dSprite sprite, int forceCost) {
		isBuildingInstaUpgradeMode = false;
		isAgentInstaUpgradeMode = true;
		targetAgentUpgrade = upgrade;
		targetBuildingState = null;
		this.forceCost = forceCost;
		
		// Set Title Text
		string title = LocalizationDB.GetStringForID(39);
		title = title.Replace("[ACTION]", LocalizationDB.GetStringForID(36));
		titleText.text = title;
		btnDescText.text = LocalizationDB.GetStringForID(30);
		descText.text = LocalizationDB.GetStringForID(80);
		iconSprite.gameObject.SetActive(false);
		agentSprite.SetSprite(sprite.Collection, sprite.GetCurrentSpriteDef().name);
		costText.text = forceCost.ToString();
		timerTextMesh.text = "0";
		popWindow();
	}
	
	/// <summary>
	/// Refreshes the cost every frame so the price shrinks as the timer runs; the agent upgrade
	/// takes priority over the other timers (an upgrade bought at once has no timer).
	/// </summary>
	void Update() {
		if (targetAgentUpgrade != null) {
			if (targetAgentUpgrade.Status == AgentStatus.UPGRADE_QUEUED && BuildingActivityTimer.GetAgentUpgradeTimer() != null) {
				int durationLeft = BuildingActivityTimer.GetAgentUpgradeTimer().RemainingSeconds;
				forceCost = Currencies.GetDiscountedJewels(Currencies.ConvertSecondsToJewels(durationLeft));
				timerTextMesh.text = MasterTimer.GetDescriptiveTimeString(durationLeft);
				costText.text = forceCost.ToString();
			}
		} else if (timer != null && timer.IsCounting) {
			int timerDisplay = 0;
			if (targetHireQueue == null) {
				timerDisplay = timer.RemainingSeconds;
				forceCost = Currencies.GetDiscountedJewels(Currencies.ConvertSecondsToJewels(timer.RemainingSeconds));
			} else {
				timerDisplay = targetHireQueue.ComputeTotalDuration();
				forceCost = targetHireQueue.ComputeInstantHireCost();
			}
			timerTextMesh.text = MasterTimer.GetDescriptiveTimeString(timerDisplay);
			costText.text = forceCost.ToString();
			
			// Account for upgrade bonus
			if (targetBuildingState != null && targetBuildingState.HasUpgradeBonus) {
				// The upgrade bonus divides the undiscounted jewel price by
				// BonusBaumeisterTimefactor before the discount is applied. For example, 100
				// jewels with a factor of 2 becomes 50. Only the label changes here;
				// OnConfirmBtnClicked recomputes forceCost the same way.
				int cost = Currencies.ConvertSecondsToJewels(timer.RemainingSeconds);
				int newCost = Currencies.GetDiscountedJewels(Mathf.RoundToInt(cost / GameConfiguration.BonusBaumeisterTimefactor));
				costText.text = newCost.ToString();
			}
		} else if (isBuildingInstaUpgradeMode == false && isAgentInstaUpgradeMode == false){
			confirmBtn.gameObject.SetActive(false);
			timerTextMesh.text = LocalizationDB.GetStringForID(40);
		}
	}
	
	
	/// <summary>
	/// Recomputes the bonus price so the charge matches the label Update showed. Whether or not the
	/// player can afford it, the window closes at the end.
	/// </summary>
	private void OnConfirmBtnClicked() {
		// Account for upgrade bonus
		if (timer != null && targetBuildingState != null && targetBuildingState.HasUpgradeBonus) {
			int cost = Currencies.ConvertSecondsToJewels(timer.RemainingSeconds);
			int newCost = Currencies.GetDiscountedJewels(Mathf.RoundToInt(cost / GameConfiguration.BonusBaumeisterTimefactor));
			forceCost = newCost;
		}
		if (GameState.PlayerCanAfford(1, forceCost, true)) {
			// The order matters: insta building upgrade first, then construction, then training,
			// then the agent upgrade.
			if (isBuildingInstaUpgradeMode) {
				BuildModeUI.ActiveInstance.UpgradeBuilding(targetBuildingState, true);
			} else if (targetBuildingState != null) {
				// Instant complete Building Construction
				BuildModeUI.ActiveInstance.InstantCompleteBuildingActivity(targetBuildingState);
			} else if (targetHireQueue != null) {
				// Collects the first ComputeMaxHireCount() queue entries whose InstanceID is
				// positive and finishes them as one batch. This relies on that count being no
				// larger than AgentStates.Count.
				List<AgentState> forcedAgents = new List<AgentState>();
				int maxHireCount = targetHireQueue.ComputeMaxHireCount();
				for (int idx = 0; idx < maxHireCount; idx++) {
					AgentState agentState = targetHireQueue.AgentStates[idx];
					if (agentState.InstanceID > 0) {
						forcedAgents.Add(agentState);
					}
				}
				BuildModeUI.ActiveInstance.InstantCompleteConstructAgentBatch(forcedAgents);
			} else if (targetAgentUpgrade != null) {
				// A Ready agent type has no upgrade running, so the purchase starts the upgrade
				// instantly. Otherwise, the running upgrade is completed.
				if (targetAgentUpgrade.Status == AgentStatus.Ready) {
					BuildModeUI.ActiveInstance.UpgradeAgentType(targetAgentUpgrade, true);
				} else {
					BuildModeUI.ActiveInstance.InstantCompleteUpgradeAgentType(targetAgentUpgrade);
				}
			}
		}
		OnExitBtnClicked();
	}

	public void Close() {
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Unregisters the window from WindowManager before destroying it. Unity's Destroy takes effect
	/// at the end of the frame, so code after this call in the same method still runs.
	/// </summary>
	private void OnExitBtnClicked() {
		WindowManager.closeWin(this.gameObject, false);
		Destroy(this.gameObject);
	}
}
