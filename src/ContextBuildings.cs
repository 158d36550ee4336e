/*
 * Drives a pop-up context menu of buttons shown over a selected building or a world-map island.
 * SetUp or SetUpIsland stores the target, sets the title, hides every button, then turns on, wires
 * and lays out the buttons that apply. A click opens a window prefab under the GUI parent and
 * hands it the stored target, or passes the action to the build-mode or explore-mode UI. OnDisable
 * removes all the click handlers at once and stops the coroutine that refreshes the force-finish
 * jewel cost. The Muted flag stops both the opening tween and the whole building setup.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class ContextBuildings : MonoBehaviour
{
	/// <summary>
	/// Bit values for the requestedButtonsMask passed to SetUp. SetUp and NeedsButton test the same
	/// numbers as literals, so changing a value here alone does not change which button it selects.
	/// </summary>
	public const int ButtonNoneMask = 0;

	public const int ButtonInfoMask = 1;

	public const int ButtonCancelUpgradeMask = 2;

	public const int ButtonForceFinishMask = 4;

	public const int ButtonHireAgentMask = 8;

	public const int ButtonUpgradeAgentMask = 16;

	public const int ButtonUpgradeBuildingMask = 32;

	public const int ButtonBuildConfirmMask = 64;

	public const int ButtonBuildCancelMask = 128;

	public const int ButtonHireWorkerMask = 256;

	public const int ButtonAllianceMask = 512;

	public const int ButtonObstacleMask = 1024;

	/// <summary>
	/// Island classifications that SetUpIsland stores in selectedIslandStatus and passes to the
	/// island info window. SetUpIsland writes them as literals too.
	/// </summary>
	private const int IslandStatusUnknownEnemy = 0;

	private const int IslandStatusSnapshotEnemy = 1;

	private const int IslandStatusUnreachableRing = 2;

	private const int IslandStatusPlayerOwned = 3;

	private const int IslandStatusOutOfRange = 4;

	public tk2dUIItem ButtonInfo;

	public tk2dUIItem ButtonInfoIsland;

	public tk2dUIItem ButtonCancelUpgrade;

	public tk2dUIItem ButtonForceFinish;

	public tk2dTextMesh ForceFinishCost;

	public tk2dUIItem ButtonHireAgent;

	public tk2dUIItem ButtonUpgradeAgent;

	public tk2dUIItem ButtonUpgradeBuilding;

	public tk2dUIItem ButtonBuildConfirm;

	public tk2dUIItem ButtonBuildCancel;

	public tk2dUIItem ButtonHireWorker;

	public tk2dUIItem ButtonAlliance;

	public tk2dUIItem ButtonScout;

	public tk2dUIItem ButtonChangeEnemy;

	public tk2dUIItem ButtonObstacle;

	public GameObject buttonCombo;

	public tk2dTextMesh titleText;

	public float buttonSpacing;

	public tk2dSprite spriteTemplate;

	public tk2dSprite upgradeInactGfx;

	public GameObject all;

	public GameObject bgOne;

	public GameObject bgTwo;

	public GameObject bgThree;

	public GameObject bgFour;

	/// <summary>
	/// Buttons turned on by the latest setup, in left-to-right order. Layout, the background choice
	/// and the IsPointerInside hit test all read this list.
	/// </summary>
	private List<tk2dUIItem> activeButtons = new List<tk2dUIItem>();

	private Vector3 tweenFinalpos = new Vector3(0f, 0f, 0f);

	/// <summary>
	/// The menu starts 0.4 units below its resting place (tweenFinalpos, the local origin) and
	/// slides up to it each time it is enabled.
	/// </summary>
	private Vector3 tweenStartpos = new Vector3(0f, -0.4f, 0f);

	/// <summary>
	/// Building the menu acts on, set by SetUp and read by every building button handler and by the
	/// cost coroutine.
	/// </summary>
	private BuildingState targetBuildingState;

	/// <summary>
	/// Template one level above the target's, looked up in SetUp. The upgrade, force-finish and
	/// cancel handlers use it for their sprite and data.
	/// </summary>
	private BuildingTemplate nextLevelTemplate;

	private IslandWorldMap islandWorldMap;

	/// <summary>
	/// One of the IslandStatus values, chosen in SetUpIsland and passed on by the island info
	/// handler.
	/// </summary>
	private int selectedIslandStatus;

	private bool Muted;

	private void Start()
	{
		// Sets up the HOTween library before OnEnable starts any tween.
		HOTween.Init(true, true, true);
	}

	private void OnEnable()
	{
		// The start position is reset even when muted, so a muted menu appears 0.4 units below its
		// resting place and does not animate.
		all.transform.localPosition = tweenStartpos;
		if (!Muted)
		{
			// Animates localPosition to the origin over 0.2 seconds with an overshooting ease.
			HOTween.To(all.transform, 0.2f, new TweenParms().Prop("localPosition", tweenFinalpos, false).Ease(EaseType.EaseOutBack));
		}
	}

	private void OnDisable()
	{
		// Stops ForceFinishCostUpdate, which would otherwise keep running against a hidden menu.
		StopAllCoroutines();
		// The setup methods add handlers, and this is the only place that removes them. The menu
		// has to be disabled between setups, or a later setup adds a second copy of a handler to
		// the same button.
		ButtonInfo.OnClick -= OnInfoBtnClicked;
		ButtonCancelUpgrade.OnClick -= OnCancelBtnClicked;
		ButtonForceFinish.OnClick -= OnForceFinishBtnClicked;
		ButtonHireAgent.OnClick -= OnHireBtnClicked;
		ButtonUpgradeAgent.OnClick -= OnUpgradeAgentBtnClicked;
		ButtonUpgradeBuilding.OnClick -= OnUpgradeBuildingBtnClicked;
		ButtonBuildConfirm.OnClick -= OnConfirmBuildBtnClicked;
		ButtonBuildCancel.OnClick -= OnCancelBuildBtnClicked;
		ButtonHireWorker.OnClick -= OnHireWorkerBtnClicked;
		ButtonAlliance.OnClick -= OnAllianceBtnClicked;
		ButtonObstacle.OnClick -= OnObstacleBtnClicked;
		ButtonInfoIsland.OnClick -= OnIslandInfoBtnClicked;
		ButtonChangeEnemy.OnClick -= OnChangeEnemyBtnClicked;
		ButtonScout.OnClick -= OnScoutBtnClicked;
	}

	private IEnumerator ForceFinishCostUpdate()
	{
		// Updates the force-finish cost every 5 seconds until the target has no construction
		// timer. Unity runs it up to the first yield as soon as it starts, so it overwrites the
		// text SetUp has just written.
		while (true)
		{
			BuildingActivityTimer buildingConstructionTimer = BuildingActivityTimer.GetBuildingConstructionTimer(targetBuildingState);
			if (buildingConstructionTimer != null)
			{
				int cost = Currencies.ConvertSecondsToJewels(buildingConstructionTimer.RemainingSeconds);
				if (targetBuildingState.HasUpgradeBonus)
				{
					// With an upgrade bonus, the jewel cost is divided by the configured time
					// factor and rounded before any discount is applied.
					cost = Mathf.RoundToInt(cost / GameConfiguration.BonusBaumeisterTimefactor);
				}
				ForceFinishCost.text = Currencies.GetDiscountedJewels(cost).ToString();
			}
			else
			{
				Debug.LogWarning("There is no timer for " + targetBuildingState.Template.Name + " Level " + targetBuildingState.Template.Level + "(" + targetBuildingState.InstanceID + ")!");
				ForceFinishCost.text = string.Empty;
				// Leaves the loop for good. Only a new SetUp starts another one.
				break;
			}
			yield return new WaitForSeconds(5f);
		}
	}

	/// <summary>
	/// Hides every button and empties activeButtons. Click handlers stay attached until OnDisable.
	/// </summary>
	private void ClearAllButtons()
	{
		ButtonInfo.gameObject.SetActive(false);
		ButtonCancelUpgrade.gameObject.SetActive(false);
		ButtonForceFinish.gameObject.SetActive(false);
		ButtonHireAgent.gameObject.SetActive(false);
		ButtonUpgradeAgent.gameObject.SetActive(false);
		ButtonUpgradeBuilding.gameObject.SetActive(false);
		ButtonBuildConfirm.gameObject.SetActive(false);
		ButtonBuildCancel.gameObject.SetActive(false);
		ButtonHireWorker.gameObject.SetActive(false);
		ButtonAlliance.gameObject.SetActive(false);
		ButtonInfoIsland.gameObject.SetActive(false);
		ButtonScout.gameObject.SetActive(false);
		ButtonChangeEnemy.gameObject.SetActive(false);
		ButtonObstacle.gameObject.SetActive(false);
		activeButtons.Clear();
	}

	public void setMuted(bool value)
	{
		Debug.Log("contextmenu muted: " + value);
		Muted = value;
	}

	/// <summary>
	/// Builds the menu for a building. Each requested bit turns on one button and adds it to
	/// activeButtons, in the order the checks appear, so that order is also the left-to-right order
	/// on screen. A muted menu keeps its previous target and buttons.
	/// </summary>
	public void SetUp(BuildingState buildingState, int requestedButtonsMask)
	{
		if (Muted)
		{
			return;
		}
		targetBuildingState = buildingState;
		SoundHelper.play3DSound("place_building", buildingState.BuildingObject.transform.position, null, null, false, 0.5f);
		BuildingTemplate template = targetBuildingState.Template;
		SpriteHelper.SetBuildingSpriteFrom(spriteTemplate, buildingState.BuildingObject, template);
		nextLevelTemplate = TemplateDB.GetNextLevelBuildingTemplate(template);
		// A building type with only one level shows its bare name. Otherwise the name is followed
		// by a localized word and the level number.
		if (TemplateDB.GetMaxLevelForBuildingType(template.TypeID) == 1)
		{
			titleText.text = template.Name;
		}
		else
		{
			titleText.text = template.Name + " " + LocalizationDB.GetStringForID(2) + " " + template.Level;
		}
		ClearAllButtons();
		// Build-cancel is left out whenever Tutorial.TutorialGuiState is not -1.
		if (NeedsButton(requestedButtonsMask, 128) && Tutorial.TutorialGuiState == -1)
		{
			activeButtons.Add(ButtonBuildCancel);
			ButtonBuildCancel.OnClick += OnCancelBuildBtnClicked;
			ButtonBuildCancel.gameObject.SetActive(true);
		}
		if (NeedsButton(requestedButtonsMask, 64))
		{
			activeButtons.Add(ButtonBuildConfirm);
			ButtonBuildConfirm.OnClick += OnConfirmBuildBtnClicked;
			ButtonBuildConfirm.gameObject.SetActive(true);
		}
		if (NeedsButton(requestedButtonsMask, 1))
		{
			activeButtons.Add(ButtonInfo);
			ButtonInfo.OnClick += OnInfoBtnClicked;
			ButtonInfo.gameObject.SetActive(true);
		}
		if (NeedsButton(requestedButtonsMask, 2))
		{
			activeButtons.Add(ButtonCancelUpgrade);
			ButtonCancelUpgrade.OnClick += OnCancelBtnClicked;
			ButtonCancelUpgrade.gameObject.SetActive(true);
		}
		if (NeedsButton(requestedButtonsMask, 4))
		{
			activeButtons.Add(ButtonForceFinish);
			ButtonForceFinish.OnClick += OnForceFinishBtnClicked;
			ButtonForceFinish.gameObject.SetActive(true);
			BuildingActivityTimer buildingConstructionTimer = BuildingActivityTimer.GetBuildingConstructionTimer(targetBuildingState);
			if (buildingConstructionTimer != null)
			{
				ForceFinishCost.text = Currencies.GetDiscountedJewels(Currencies.ConvertSecondsToJewels(buildingConstructionTimer.RemainingSeconds)).ToString();
			}
			else
			{
				Debug.LogWarning("There is no timer for " + targetBuildingState.Template.Name + " Level " + targetBuildingState.Template.Level + "(" + targetBuildingState.InstanceID + ")!");
				ForceFinishCost.text = string.Empty;
			}
			// Started for each SetUp that asks for force-finish. OnDisable is the only code that
			// stops it.
			StartCoroutine(ForceFinishCostUpdate());
		}
		if (NeedsButton(requestedButtonsMask, 32))
		{
			activeButtons.Add(ButtonUpgradeBuilding);
			// The inactive overlay covers the upgrade button when the Building component reports
			// that the building cannot be upgraded. The button stays clickable either way.
			upgradeInactGfx.gameObject.SetActive(!targetBuildingState.BuildingObject.GetComponent<Building>().isUpgradeable());
			ButtonUpgradeBuilding.OnClick += OnUpgradeBuildingBtnClicked;
			ButtonUpgradeBuilding.gameObject.SetActive(true);
		}
		if (NeedsButton(requestedButtonsMask, 8))
		{
			activeButtons.Add(ButtonHireAgent);
			AgentButtonSwitcher buttonSwitcher = ButtonHireAgent.GetComponent<AgentButtonSwitcher>();
			// The icon is changed only if the hire button has an AgentButtonSwitcher component.
			if (buttonSwitcher)
			{
				buttonSwitcher.setIcon(targetBuildingState.Template.TypeID);
			}
			ButtonHireAgent.OnClick += OnHireBtnClicked;
			ButtonHireAgent.gameObject.SetActive(true);
		}
		if (NeedsButton(requestedButtonsMask, 16))
		{
			activeButtons.Add(ButtonUpgradeAgent);
			ButtonUpgradeAgent.OnClick += OnUpgradeAgentBtnClicked;
			ButtonUpgradeAgent.gameObject.SetActive(true);
		}
		// Hire-worker appears only while the building has fewer workers than its template's slot
		// count.
		if (NeedsButton(requestedButtonsMask, 256) && buildingState.Workers < buildingState.Template.Slots)
		{
			activeButtons.Add(ButtonHireWorker);
			ButtonHireWorker.OnClick += OnHireWorkerBtnClicked;
			ButtonHireWorker.gameObject.SetActive(true);
		}
		if (NeedsButton(requestedButtonsMask, 512))
		{
			activeButtons.Add(ButtonAlliance);
			ButtonAlliance.OnClick += OnAllianceBtnClicked;
			ButtonAlliance.gameObject.SetActive(true);
		}
		if (NeedsButton(requestedButtonsMask, 1024))
		{
			activeButtons.Add(ButtonObstacle);
			ButtonObstacle.OnClick += OnObstacleBtnClicked;
			ButtonObstacle.gameObject.SetActive(true);
		}
		// Centres the row on the origin. For example, 3 buttons with spacing 0.5 start at -0.5 and
		// sit at -0.5, 0 and 0.5.
		float buttonX = (activeButtons.Count - 1) * buttonSpacing * -0.5f;
		foreach (tk2dUIItem activeButton in activeButtons)
		{
			activeButton.transform.localPosition = new Vector3(buttonX, 0f, 0f);
			buttonX += buttonSpacing;
		}
		// Turns on the one background made for this button count. With no buttons or more than
		// four, none is shown.
		bgOne.SetActive(activeButtons.Count == 1);
		bgTwo.SetActive(activeButtons.Count == 2);
		bgThree.SetActive(activeButtons.Count == 3);
		bgFour.SetActive(activeButtons.Count == 4);
	}

	/// <summary>
	/// Reports whether the mouse is over one of the menu's active buttons. A hidden menu always
	/// returns false, and tutorial GUI state 3 always returns true. Only the first collider hit by
	/// a ray from the tk2d camera is tested.
	/// </summary>
	public bool IsPointerInside()
	{
		if (!base.gameObject.activeSelf)
		{
			return false;
		}
		if (Tutorial.TutorialGuiState == 3)
		{
			return true;
		}
		Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo = default(RaycastHit);
		if (!Physics.Raycast(ray, out hitInfo))
		{
			return false;
		}
		bool result = false;
		foreach (tk2dUIItem activeButton in activeButtons)
		{
			if (hitInfo.collider.gameObject == activeButton.gameObject)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	private void OnAllianceBtnClicked()
	{
		AllianceScreen allianceScreen = ((GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.AllianceWindowPrefab)).GetComponent<AllianceScreen>();
		// Setting the parent keeps the window's world position. Copying that value into
		// localPosition then places the window at the prefab's own coordinates, measured from
		// GuiParent. The other window handlers use the same pattern.
		allianceScreen.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		allianceScreen.transform.localPosition = allianceScreen.transform.position;
		allianceScreen.SetUpWindow(targetBuildingState);
	}

	private void OnHireBtnClicked()
	{
		// Writes the building's sprite into spriteTemplate, which is then handed to the hire
		// window.
		SpriteHelper.SetBuildingSpriteFrom(spriteTemplate, targetBuildingState.BuildingObject, targetBuildingState.Template);
		HireScreen hireScreen = ((GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.HireWindowPrefab)).GetComponent<HireScreen>();
		hireScreen.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		hireScreen.transform.localPosition = hireScreen.transform.position;
		hireScreen.SetUpTroops(targetBuildingState, spriteTemplate);
		WindowPopper windowPopper = hireScreen.GetComponent<WindowPopper>();
		if (windowPopper != null)
		{
			windowPopper.PopWindow(hireScreen.gameObject);
		}
	}

	private void OnHireWorkerBtnClicked()
	{
		GameObject windowObject = (GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.HireWorkerWindowPrefab);
		windowObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		windowObject.transform.localPosition = windowObject.transform.position;
		WindowHireWorker hireWorkerWindow = windowObject.GetComponent<WindowHireWorker>();
		SpriteHelper.SetBuildingSpriteFrom(spriteTemplate, targetBuildingState.BuildingObject, targetBuildingState.Template);
		hireWorkerWindow.SetUpWindow(targetBuildingState, spriteTemplate);
	}

	private void OnUpgradeAgentBtnClicked()
	{
		UpgradeAgentsScreen upgradeAgentsScreen = ((GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.UpgradeAgentsWindowPrefab)).GetComponent<UpgradeAgentsScreen>();
		upgradeAgentsScreen.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		upgradeAgentsScreen.transform.localPosition = upgradeAgentsScreen.transform.position;
		upgradeAgentsScreen.SetUpCards();
		WindowPopper windowPopper = upgradeAgentsScreen.gameObject.GetComponent<WindowPopper>();
		if (windowPopper != null)
		{
			windowPopper.PopWindow(upgradeAgentsScreen.gameObject);
		}
	}

	private void OnUpgradeBuildingBtnClicked()
	{
		List<int> unlocks = new List<int>();
		// Both calls add to the same unlocks list. If either returns true, the window with the
		// unlock section is used. The list is passed to the window in both cases.
		bool unlocksWorker = TemplateDB.GetNextLevelBuildingUnlocks(unlocks, targetBuildingState.Template);
		bool nextLevelBuildingUnlocks = TemplateDB.GetNextLevelBuildingUnlocks(unlocks, targetBuildingState.Template);
		UpgradeBuildingScreen upgradeBuildingScreen;
		if (unlocksWorker || nextLevelBuildingUnlocks)
		{
			upgradeBuildingScreen = ((GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.UpgradeUnlockWindowPrefab)).GetComponent<UpgradeBuildingScreen>();
		}
		else
		{
			upgradeBuildingScreen = ((GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.UpgradeWindowPrefab)).GetComponent<UpgradeBuildingScreen>();
		}
		upgradeBuildingScreen.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		upgradeBuildingScreen.transform.localPosition = upgradeBuildingScreen.transform.position;
		upgradeBuildingScreen.OwnerObject = base.gameObject;
		// The upgrade window shows the next level's prefab sprite, not the current building's.
		SpriteHelper.SetBuildingSpriteFrom(spriteTemplate, PrefabDB.ActiveInstance.GetBuildingPrefab(nextLevelTemplate.TypeID, nextLevelTemplate.Level), nextLevelTemplate);
		upgradeBuildingScreen.SetUpWindow(targetBuildingState, nextLevelTemplate, spriteTemplate, unlocks);
	}

	private void OnForceFinishBtnClicked()
	{
		Debug.Log("Instantiating force confirmation (context menu)");
		ForceConfirmScreen forceConfirmScreen = ((GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.ForceConfirmWindowPrefab)).GetComponent<ForceConfirmScreen>();
		forceConfirmScreen.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		forceConfirmScreen.transform.localPosition = forceConfirmScreen.transform.position;
		SpriteHelper.SetBuildingSpriteFrom(spriteTemplate, PrefabDB.ActiveInstance.GetBuildingPrefab(nextLevelTemplate.TypeID, nextLevelTemplate.Level), nextLevelTemplate);
		// Passes the next level's build duration together with the current building state.
		forceConfirmScreen.SetUpBuildingConstructionWindow(targetBuildingState, spriteTemplate, nextLevelTemplate.BuildDuration, false);
	}

	private void OnCancelBtnClicked()
	{
		AbortConfirmScreen abortConfirmScreen = ((GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.AbortConfirmWindowPrefab)).GetComponent<AbortConfirmScreen>();
		abortConfirmScreen.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		abortConfirmScreen.transform.localPosition = abortConfirmScreen.transform.position;
		SpriteHelper.SetBuildingSpriteFrom(spriteTemplate, PrefabDB.ActiveInstance.GetBuildingPrefab(nextLevelTemplate.TypeID, nextLevelTemplate.Level), nextLevelTemplate);
		abortConfirmScreen.SetUpBuildingWindow(targetBuildingState, spriteTemplate);
	}

	private void OnInfoBtnClicked()
	{
		GameObject windowObject = (GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.InfoWindowPrefab);
		windowObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		windowObject.transform.localPosition = windowObject.transform.position;
		InfoScreen infoScreen = windowObject.GetComponent<InfoScreen>();
		SpriteHelper.SetBuildingSpriteFrom(spriteTemplate, targetBuildingState.BuildingObject, targetBuildingState.Template);
		infoScreen.SetUpWindow(targetBuildingState.Template, spriteTemplate, targetBuildingState);
	}

	private void OnConfirmBuildBtnClicked()
	{
		BuildModeUI.ActiveInstance.AcceptRaise();
	}

	private void OnCancelBuildBtnClicked()
	{
		BuildModeUI.ActiveInstance.CancelRaise();
	}

	/// <summary>
	/// Outside build mode, only masks of 0 or 1 can pass, so Info is the only button a building
	/// menu can show there. In build mode the bit test is left to BitMaskOps.AreAnySet.
	/// </summary>
	private static bool NeedsButton(int requestedButtonsMask, int buttonMask)
	{
		if (GameState.ActiveMode != GameState.BUILDMODE && buttonMask > 1)
		{
			return false;
		}
		return BitMaskOps.AreAnySet(requestedButtonsMask, buttonMask);
	}

	/// <summary>
	/// Builds the menu for a world-map island. Muted is not checked here, and this stores no
	/// building target. The island info button is always shown first.
	/// </summary>
	public void SetUpIsland(IslandWorldMap islandWorldMap)
	{
		this.islandWorldMap = islandWorldMap;
		SoundHelper.play3DSound("place_building", islandWorldMap.gameObject.transform.position, null, null, false, 0.5f);
		ClearAllButtons();
		selectedIslandStatus = 0;
		// Tested in order: out of range, then owned by the player, then the other owner's island.
		// For that last case the status comes from whether the island's ring is above the player's
		// lighthouse level, then from whether SnapshotID is -1.
		if (islandWorldMap.OutOfRange)
		{
			titleText.text = LocalizationDB.GetStringForID(154);
			selectedIslandStatus = 4;
		}
		else if (islandWorldMap.OwnerID == GameState.PlayerState.UserID)
		{
			titleText.text = LocalizationDB.GetStringForID(139);
			selectedIslandStatus = 3;
		}
		else
		{
			titleText.text = Tutorial.getTutorialNpcName(islandWorldMap.OwnerName);
			if (islandWorldMap.Template.Ring > GameState.PlayerState.LighthouseState.Template.Level)
			{
				selectedIslandStatus = 2;
			}
			else if (islandWorldMap.SnapshotID == -1)
			{
				selectedIslandStatus = 0;
			}
			else
			{
				selectedIslandStatus = 1;
			}
		}
		activeButtons.Add(ButtonInfoIsland);
		ButtonInfoIsland.OnClick += OnIslandInfoBtnClicked;
		ButtonInfoIsland.gameObject.SetActive(true);
		if (selectedIslandStatus != 4)
		{
			// Change-enemy is offered only for status 1 islands whose OwnerID is above 3.
			if (selectedIslandStatus == 1 && islandWorldMap.OwnerID > 3)
			{
				activeButtons.Add(ButtonChangeEnemy);
				ButtonChangeEnemy.OnClick += OnChangeEnemyBtnClicked;
				ButtonChangeEnemy.gameObject.SetActive(true);
			}
			// Scout is added for statuses 0, 1 and 2. An out-of-range island shows only Info.
			if (selectedIslandStatus != 3)
			{
				activeButtons.Add(ButtonScout);
				ButtonScout.OnClick += OnScoutBtnClicked;
				ButtonScout.gameObject.SetActive(true);
			}
		}
		float buttonX = (activeButtons.Count - 1) * buttonSpacing * -0.5f;
		foreach (tk2dUIItem activeButton in activeButtons)
		{
			activeButton.transform.localPosition = new Vector3(buttonX, 0f, 0f);
			buttonX += buttonSpacing;
		}
		bgOne.SetActive(activeButtons.Count == 1);
		bgTwo.SetActive(activeButtons.Count == 2);
		bgThree.SetActive(activeButtons.Count == 3);
		bgFour.SetActive(activeButtons.Count == 4);
	}

	private void OnIslandInfoBtnClicked()
	{
		Debug.Log("OnIslandInfoBtnClicked");
		InfoIslandScreen infoIslandScreen = ((GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.IslandInfoWindow)).GetComponent<InfoIslandScreen>();
		infoIslandScreen.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		infoIslandScreen.transform.localPosition = infoIslandScreen.transform.position;
		infoIslandScreen.SetUpWindow(islandWorldMap, selectedIslandStatus);
	}

	private void OnObstacleBtnClicked()
	{
		Debug.Log("OnObstacleBtnClicked");
		InfoScreenEnv infoScreenEnv = ((GameObject)Object.Instantiate(PrefabLibrary.ActiveInstance.ObstacleWindow)).GetComponent<InfoScreenEnv>();
		infoScreenEnv.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		infoScreenEnv.transform.localPosition = infoScreenEnv.transform.position;
		infoScreenEnv.SetUpWindow(targetBuildingState);
	}

	private void OnChangeEnemyBtnClicked()
	{
		Debug.Log("OnChangeEnemyBtnClicked");
		ConfirmScreen component = ConfirmScreen.create();
		// The amount shown scales with the island's ring. For example, ring 2 asks twice
		// EnemyChangeGoldPerRing. doChangeEnemy runs only if the player confirms.
		component.Setup(LocalizationDB.GetStringForID(145), 3, islandWorldMap.Template.Ring * GameConfiguration.EnemyChangeGoldPerRing, true, false, string.Empty);
		component.ExecuteConfirmCallback = doChangeEnemy;
	}

	public void doChangeEnemy()
	{
		Debug.Log("doChangeEnemy");
		ExploreModeUI.ActiveInstance.ChangeEnemy(islandWorldMap);
		// Hiding the menu runs OnDisable, which removes its handlers. Scouting does the same.
		base.gameObject.SetActive(false);
	}

	private void OnScoutBtnClicked()
	{
		Debug.Log("OnScoutBtnClicked");
		ExploreModeUI.ActiveInstance.Scout(islandWorldMap);
		base.gameObject.SetActive(false);
	}
}
