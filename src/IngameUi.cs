/*
 * Drives the in-game HUD: animated resource counters and storage bars, per-mode button visibility,
 * window launching, and handlers for several server responses. Awake stores the static instance,
 * registers the server callbacks and resets the bars; Start reads storage capacities and calls
 * UpdateValues; OnEnable and OnDisable attach and detach click handlers. UpdateValues recomputes
 * player resources and tweens the DisplayGold, DisplayChicken and DisplayJewels properties, whose
 * setters redraw text and bars from the cached capacities and targets. The static
 * announcedBattleIDs list is shared by every FillBattleLogEntries call, so a battle is turned into
 * a log entry once until AttackHistoryCallback clears it. The Set...Mode methods only toggle UI
 * objects, while OnTravelBtnClicked and the callbacks call GameState.SwitchMode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville;
using Holoville.HOTween.Core.Easing;
using UnityBSONClient;



public class IngameUi : MonoBehaviour {

	public tk2dUILayout shopWindowLayout;
	public tk2dUILayout achievementsWindowLayout;
	public tk2dUIItem resetBtn;
	public tk2dUIItem agbBtn;
	public tk2dUIItem fullScreenBtn;
	public tk2dUIItem AddJewelsBtn;
	public tk2dUIItem logoutBtn;
	public tk2dUIItem shopBtn;
	public tk2dSprite shopBtnGraphics;
	public tk2dSprite shopBtnGraphicsInactive;
	public tk2dUIItem attackHistoryBtn;
	public tk2dUIItem travelBtn;
	public GameObject travelBtnWorldmap;
	public GameObject travelBtnHome;
	public GameObject travelBtnBattle;
	public GameObject travelBtnScout;
	public tk2dUIItem achievementsBtn;
	public tk2dUIItem settingsBtn;
	public tk2dSprite settingsTutorial;
	public tk2dUIItem leaderboardBtn;
	public tk2dUIItem startBattleModeBtn;
	public tk2dTextMesh startBattleModeBtnDescription;
	public tk2dTextMesh startBattleModeBtnNoTroops;
	public tk2dTextMesh startBattleModeGoldAmount;
	public tk2dSprite AchievementsIdle;
	public GameObject AchievementsActive;
	
	public GameObject PlayerMenu;
	public GameObject TravelMenu;
	public GameObject StatsMenu;
	public GameObject RestartIndicator;
	public GameObject EnemyStats;
	public GameObject VisitorStats;
	public GameObject FastForwardButton;
	
	public tk2dTextMesh skullsText;
	public tk2dTextMesh coinsText;
	public tk2dTextMesh chickenText;
	public tk2dTextMesh gemsText;
	
	public tk2dTextMesh nameText;
	public tk2dTextMesh debugText;
	public tk2dTextMesh fpsText;
	public tk2dTextMesh levelText;
	
	public tk2dUIProgressBar xpProgressBar;
	public tk2dUIProgressBar xpProgressIncrementBar;
	public tk2dUIProgressBar goldProgressBar;
	public tk2dUIProgressBar chickenProgressBar;
	public tk2dUIProgressBar goldProgressBarInc;
	public tk2dUIProgressBar chickenProgressBarInc;
	
	public tk2dSprite skullsIcon;
	public tk2dSprite goldIcon;
	public tk2dSprite chickenIcon;
	public tk2dSprite jewelsIcon;
	
	public tk2dTextMesh shopItemCount;
	
    //For Visitor tutorial
    public Collider tutorialCollider;
    
	/// <summary>
	/// Static so SignalAchievementRewards can record pending rewards while no instance exists;
	/// Start shows the marker if the flag is set and then clears it.
	/// </summary>
	private static bool achievementRewardsAvailable = false;

	private tk2dCamera cam2d;
	
	/// <summary>
	/// Values currently shown on screen; HOTween animates these through the Display properties, so
	/// they lag the real player values while a tween runs.
	/// </summary>
	private int displayGold = 0;
	private int displayChicken = 0;
	private int displayJewels = 0;
	
	/// <summary>
	/// Starts at -1 so the first UpdateValues call sees a change for any non-negative amount and
	/// starts the counter tween.
	/// </summary>
	private int targetDisplayGold = -1;
	private int targetDisplayChicken = -1;
	private int targetDisplayJewels = -1;
	
	/// <summary>
	/// Starts at 1 so the ratios computed in the Display setters stay finite until Start reads the
	/// real capacity.
	/// </summary>
	private int maxGoldStorage = 1;
	private int maxChickenStorage = 1;
	
	/// <summary>
	/// Battle refs already turned into log entries. It is recreated in Awake, filled by
	/// FillBattleLogEntries and cleared only by AttackHistoryCallback.
	/// </summary>
	private static List<int> announcedBattleIDs;
	/// <summary>
	/// Tracks whether the click handlers in enableInteraction are attached, so repeated calls with
	/// the same value do not subscribe a handler twice.
	/// </summary>
	private bool interactionEnabled = false;
	
	/// <summary>
	/// Set in Awake; SignalAchievementRewards and the static AttackedCallback reach the HUD through
	/// it.
	/// </summary>
	private static IngameUi activeInstance = null;

	private static bool resetEnabled = false;

	public static bool ResetEnabled {
		get {
			return resetEnabled;
		}
	}
	
	public static IngameUi ActiveInstance {
		get {
			return IngameUi.activeInstance;
		}
	}
	
	/// <summary>
	/// Shows the restart indicator and disables the build mode UI component so building input stops
	/// while the restart is signalled.
	/// </summary>
	public void signalGameRestart() {
		RestartIndicator.SetActive(true);
        BuildModeUI.ActiveInstance.enabled = false;
	}
	
	/*
	 * DisplayValues are the variables actually displayed, they do not always
	 * match the true player resource values.
	 */
	
	public int DisplayJewels
	{
		get
		{
			return displayJewels;
		}
		set
		{
			displayJewels = value;
			gemsText.text = HumanReadable.StringOfInt(value);
		}
	}
	/// <summary>
	/// The setter relies on targetDisplayGold already holding the tween's end value, which
	/// UpdateValues sets before starting the tween.
	/// </summary>
	public int DisplayGold
	{
		get
		{
			return displayGold;
		}
		set
		{

            // Rising value: the main bar follows the animated value and the increment bar shows
            // the target. Falling value: the roles swap. Example with capacity 1000, shown 200,
            // target 500, tween step 300: main bar 0.3, increment bar 0.5.
            if (displayGold < value)
            {
                goldProgressBar.Value = (float)value / (float)maxGoldStorage;
                goldProgressBarInc.Value = (float)targetDisplayGold / (float)maxGoldStorage;
            }

            else
            {
                goldProgressBarInc.Value = (float)value / (float)maxGoldStorage;
                goldProgressBar.Value = (float)targetDisplayGold / (float)maxGoldStorage;
            }

			displayGold = value;
			coinsText.text = HumanReadable.StringOfInt(value);
		}
	}
		
	/// <summary>
	/// Opens the name change screen only when PortalID is below 1 and JakeLevel is exactly 3; in
	/// every other case it does nothing.
	/// </summary>
	public void CheckMobilePlayerRenamePoint(){
		if(GameState.PlayerState.PortalID < 1 && GameState.PlayerState.JakeLevel == 3){
			NameChangeScreen.createNameChangeScreen();
		}
	}
	
	public int DisplayChicken
	{
		get
		{
			return displayChicken;
		}
		set
		{

            // Same two-bar scheme as DisplayGold, using targetDisplayChicken and
            // maxChickenStorage.
            if (displayChicken < value)
            {
                chickenProgressBar.Value = (float)value / (float)maxChickenStorage;
                chickenProgressBarInc.Value = (float)targetDisplayChicken / (float)maxChickenStorage;
            }

            else
            {
                chickenProgressBarInc.Value = (float)value / (float)maxChickenStorage;
                chickenProgressBar.Value = (float)targetDisplayChicken / (float)maxChickenStorage;
            }

			displayChicken = value;
			chickenText.text = HumanReadable.StringOfInt(value);
		}
	}
	
	/// <summary>
	/// Only queues the gift command; the server's answer comes back through BattleGiftCallback,
	/// which updates storages and the HUD.
	/// </summary>
	public void GiftOfHonour(int giftedGold, int giftedChicken, string honourMessage, int battleID){
		CommandQueue.PushToServer(new ServerCmdBattleGift { battleRef = battleID, gold = giftedGold, chicken = giftedChicken, msg = honourMessage });
	}

	/// <summary>
	/// Awake and OnEnable read this flag, so it has to be set before the HUD is created for the
	/// reset button to appear and respond.
	/// </summary>
	public static void SetResetButtonEnabled(bool value)
	{
		IngameUi.resetEnabled = value;
	}

    /// <summary>
    /// tempID is not read; the method logs and calls Application.Quit.
    /// </summary>
    public void LogoutAndCloseApplication(string tempID = "LogoutButton")
	{
        Debug.Log("LogoutAndCloseApplication");
		Application.Quit();
	}
	
	/// <summary>
	/// Returns the HUD to home-island layout: player menu and home travel icon shown, shop active,
	/// enemy and visitor panels hidden, battle timer stopped and hidden.
	/// </summary>
	public void SetBuildMode()
	{
		FastForwardButton.SetActive(false);
	    PlayerMenu.SetActive(true);
	    EnemyStats.SetActive(false);
        VisitorStats.SetActive(false);
	    travelBtnWorldmap.SetActive(false);
    	travelBtnBattle.SetActive(false);
		travelBtnHome.SetActive(true);
		travelBtnScout.SetActive(false);
        SetShopButtonEnabled(true);
		// The tooltip id is read by TooltipInfo; each mode method sets the id that matches the
		// travel icon it shows.
		travelBtn.GetComponent<TooltipInfo>().LocalizationDbId = 270;
        BattleTimer.ActiveInstance.StopCounter();
        BattleTimer.ActiveInstance.Hide();

	}
	
	/// <summary>
	/// Only stops the battle timer; the rest of the battle layout is left as it was.
	/// </summary>
	public void SetLootMode()
	{
        BattleTimer.ActiveInstance.StopCounter();
	}
	
	public void SetScoutMode()
	{
		FastForwardButton.SetActive(false);
	    VisitorStats.SetActive(false);
	    travelBtnWorldmap.SetActive(false);
    	travelBtnBattle.SetActive(false);
		travelBtnHome.SetActive(false);
		travelBtnScout.SetActive(true);
        SetShopButtonEnabled(false);
        PlayerMenu.SetActive(false);
        
		// Opens the battle-start button and fills it with the attack cost for the scouted ring.
		startBattleModeBtn.gameObject.SetActive(true);
		startBattleModeBtnDescription.text = LocalizationDB.GetStringForID(81);
		// Cost is the per-ring gold price times the opponent's ring id, e.g. 50 per ring on ring 3
		// gives 150 shown.
		startBattleModeGoldAmount.text = (GameConfiguration.AttackCostGoldPerRing *
					GameState.OpponentSnapshotRingID).ToString();
		// Any occupied ship space counts as having troops; the no-troops label's active state is
		// later read by OnBattleModeBtnClicked to refuse starting a battle.
		bool enoughShipSpace = GameState.PlayerState.OccupiedShipSpace > 0;
		this.startBattleModeBtnNoTroops.gameObject.SetActive(!enoughShipSpace);
		this.startBattleModeBtnDescription.gameObject.SetActive(enoughShipSpace);
		travelBtn.GetComponent<TooltipInfo>().LocalizationDbId = 270;

        BattleTimer.ActiveInstance.Show();
        EnemyStats.SetActive(true);
		// Shows the full battle duration on the timer without starting it; SetBattleMode starts
		// the countdown.
		BattleTimer.ActiveInstance.DisplayCounter(GameConfiguration.BattleDuration);
	}

    /// <summary>
    /// Sums the buyable counts for categories 1, 2 and 3 and hides the badge at zero; outside build
    /// mode or without a badge it leaves the badge untouched.
    /// </summary>
    public void updateShopItemCount()
    {
        if (this.shopItemCount != null && GameState.ActiveMode == GameState.BUILDMODE)
        {
            int count = ShopUi.getBuyablesCount(1) + ShopUi.getBuyablesCount(2) + ShopUi.getBuyablesCount(3);
            this.shopItemCount.text = count.ToString();
            this.shopItemCount.gameObject.SetActive(count > 0);
        }
    }
		
	/// <summary>
	/// Shows the visitor panel and the world map travel icon, with the shop disabled.
	/// </summary>
	public void SetVisitorMode()
	{
		FastForwardButton.SetActive(false);
	    VisitorStats.SetActive(false);
	    VisitorStats.SetActive(true);
    	travelBtnWorldmap.SetActive(true);
    	travelBtnBattle.SetActive(false);
    	travelBtnHome.SetActive(false);
    	travelBtnScout.SetActive(false);
        SetShopButtonEnabled(false);
        travelBtn.GetComponent<TooltipInfo>().LocalizationDbId = 271;
	}
	
	/// <summary>
	/// Replay layout: fast forward shown, player menu hidden, timer counting from the full battle
	/// duration.
	/// </summary>
	public void SetReplayMode()
	{
		
    	// inform playOver control
        ReplayManager.OnPlaybackStop += new Action(this.ShowReplayEndScreen);
        // ShowReplayEndScreen removes itself when playback stops, and OnTravelBtnClicked removes
        // it when the replay is left early, so each replay leaves no extra subscription behind.
        // Removing a new Action for the same target and method works because delegates compare by
        // target and method.
        SetShopButtonEnabled(false);
        FastForwardButton.SetActive(true);
        PlayerMenu.SetActive(false);
        EnemyStats.SetActive(true);
        VisitorStats.SetActive(false);
        BattleTimer.ActiveInstance.Show();
		BattleTimer.ActiveInstance.StartCounter(GameConfiguration.BattleDuration);
    	travelBtnWorldmap.SetActive(false);
    	travelBtnBattle.SetActive(true);
    	travelBtnHome.SetActive(false);
    	travelBtnScout.SetActive(false);
        travelBtn.GetComponent<TooltipInfo>().LocalizationDbId = 273;
	}
	
	/// <summary>
	/// Hides the start button and starts the countdown; the rest of the scout layout, such as the
	/// enemy stats panel, stays visible.
	/// </summary>
	public void SetBattleMode()
	{
    	startBattleModeBtn.gameObject.SetActive(false);
		BattleTimer.ActiveInstance.StartCounter(GameConfiguration.BattleDuration);
        VisitorStats.SetActive(false);
    	travelBtnWorldmap.SetActive(false);
    	travelBtnBattle.SetActive(true);
    	travelBtnHome.SetActive(false);
    	travelBtnScout.SetActive(false);
    	travelBtn.GetComponent<TooltipInfo>().LocalizationDbId = 272;

	}
	
	/// <summary>
	/// World map layout: player menu shown, timer stopped and hidden, enemy stats and start button
	/// hidden, shop disabled.
	/// </summary>
	public void SetExploreMode()
	{
        FastForwardButton.SetActive(false);
        VisitorStats.SetActive(false);
    	travelBtnWorldmap.SetActive(true);
    	travelBtnBattle.SetActive(false);
    	travelBtnHome.SetActive(false);
    	travelBtnScout.SetActive(false);
        SetShopButtonEnabled(false);
        
    	PlayerMenu.SetActive(true);
        BattleTimer.ActiveInstance.StopCounter();
        BattleTimer.ActiveInstance.Hide();

    	EnemyStats.SetActive(false);
		startBattleModeBtn.gameObject.SetActive(false);
        travelBtn.GetComponent<TooltipInfo>().LocalizationDbId = 271;
	}
	
	public void SetVisitUi(bool value)
	{
	}
    
    /// <summary>
    /// Only swaps the active and inactive sprites; the shop click handler stays subscribed, and
    /// OnShopBtnClicked checks the mode by itself.
    /// </summary>
    public void SetShopButtonEnabled(bool value)
    {
        this.shopBtnGraphics.gameObject.SetActive(value);
        this.shopBtnGraphicsInactive.gameObject.SetActive(!value);
    }
    
	/// <summary>
	/// Forwards the destroyed percentage to the battle timer, which displays it.
	/// </summary>
	public void UpdateDestructionProgress(float percDestroyed)
	{
		BattleTimer.ActiveInstance.UpdateDestructionProgress(percDestroyed);
	}

    //-----------------------
    //Unity things bellow:
    //-----------------------

    private void Awake()
	{
		// Stored before anything else so code reached during setup can already use ActiveInstance.
		activeInstance = this;
		// Registers the eight server response handlers with CommandProcessor; they run whenever a
		// matching command arrives.
		NetworkSetup();
		WindowManager.Initialize();
		// Recreated on every Awake, so a freshly loaded HUD starts with no battles marked as
		// announced.
		announcedBattleIDs = new List<int>();
		
		// Bars start empty; Start and UpdateValues then animate them to the real ratios.
		xpProgressBar.Value = xpProgressIncrementBar.Value = 0.0f;
		goldProgressBar.Value = goldProgressBarInc.Value = 0.0f;
		chickenProgressBar.Value = chickenProgressBarInc.Value = 0.0f;
		
		fullScreenBtn.gameObject.SetActive(false);
		logoutBtn.gameObject.SetActive(false);
		// Matches the conditions in OnEnable and OnDisable, which attach the reset handler only
		// when resetEnabled is true.
		if(!resetEnabled)
		{
			// debug btn
			resetBtn.gameObject.SetActive(false);
		}
	}

	void Start()
	{   
		cam2d = tk2dCamera.Instance;

		// Capacities are cached before UpdateValues, so that call sees no capacity change and
		// reacts only to the -1 targets.
		maxGoldStorage = GameState.PlayerState.ComputeResourceStorageCapacity(GameResource.Gold);
		maxChickenStorage = GameState.PlayerState.ComputeResourceStorageCapacity(GameResource.Chicken);
		UpdateValues();
		
		shopWindowLayout.gameObject.SetActive(false);
		this.AchievementsActive.SetActive(false);
		// Shows a marker recorded by SignalAchievementRewards before this instance existed, then
		// clears the pending flag.
		if(achievementRewardsAvailable)
			SignalAchievementRewards();
		achievementRewardsAvailable = false;
		this.updateShopItemCount();
		
		this.startBattleModeBtnDescription.text = LocalizationDB.GetStringForID(81);
		this.startBattleModeBtnNoTroops.text = LocalizationDB.GetStringForID(94);
		
		// Runs last so the news window opens on top of an already initialised HUD.
		this.showAdminMessagesScreen();
	}


	void OnEnable()
	{
		// Handlers for settings, logout, reset and the agb button are managed here rather than in
		// enableInteraction, so they stay attached while interaction is disabled.
		enableInteraction(true);
		settingsBtn.OnClick += OnSettingsBtnClicked;
		logoutBtn.OnClick += manualLogout;
		// OnDisable unsubscribes under the same flag check.
		if(resetEnabled)
		{
			resetBtn.OnClick += OnResetBtnClicked;
		}
		agbBtn.gameObject.SetActive(true);
		agbBtn.OnClick += OnAgbInfoBtnClicked;
	}

    /// <summary>
    /// Opens the agb screen; this is attached in OnEnable.
    /// </summary>
    private void OnAgbInfoBtnClicked()
{
    AGBScreen.create();
}

    private void OnLogoutBtnClicked()
	{
	}
	
	void OnDisable()
	{
		enableInteraction(false);
		settingsBtn.OnClick -= OnSettingsBtnClicked;
		logoutBtn.OnClick -= manualLogout;
		if(resetEnabled)
		{
			resetBtn.OnClick -= OnResetBtnClicked;
		}
		agbBtn.OnClick -= OnAgbInfoBtnClicked;
	}
	
	/// <summary>
	/// The early return makes repeated calls harmless. Without it each enable would add another
	/// copy of every handler, and one click would run the handler several times.
	/// </summary>
	public void enableInteraction(bool value)
	{
		if(interactionEnabled == value)
		{
			return;
		}
		if(value)
		{
			fullScreenBtn.OnClick += OnFullScreenBtnClicked;
			shopBtn.OnClick += OnShopBtnClicked;
			travelBtn.OnClick += OnTravelBtnClicked;
			achievementsBtn.OnClick += OnAchievementsBtnClicked;
			leaderboardBtn.OnClick += OnLeaderboardBtnClicked;
			attackHistoryBtn.OnClick += OnAttackHistoryBtnClicked;
			startBattleModeBtn.OnClick += this.OnBattleModeBtnClicked;
			AddJewelsBtn.OnClick += this.OnAddJewelBtnClicked;
		}
		else
		{
			fullScreenBtn.OnClick -= OnFullScreenBtnClicked;
			shopBtn.OnClick -= OnShopBtnClicked;
			travelBtn.OnClick -= OnTravelBtnClicked;
			achievementsBtn.OnClick -= OnAchievementsBtnClicked;
			startBattleModeBtn.OnClick -= this.OnBattleModeBtnClicked;
			leaderboardBtn.OnClick -= OnLeaderboardBtnClicked;
			attackHistoryBtn.OnClick -= OnAttackHistoryBtnClicked;
			AddJewelsBtn.OnClick -= this.OnAddJewelBtnClicked;
			
		}
		this.interactionEnabled = value;
	}

    private void OnAddJewelBtnClicked()
    {
        this.openJewelBuy();
    }
	
	/// <summary>
	/// Sets the layout bounds to the visible screen in world space: camera position plus
	/// ScreenExtents, with z fixed at 1. Example: camera at x 100 with extents from -480 to 480
	/// gives bounds from -380 to 580.
	/// </summary>
	public void AdaptLayoutToCamera(tk2dUILayout layout){
		
		Vector3 camPos = cam2d.transform.position;
		
		Vector3 Botleft = new Vector3(camPos.x + cam2d.ScreenExtents.xMin,camPos.y + cam2d.ScreenExtents.yMin, 1);
		Vector3 TopRight = new Vector3(camPos.x +cam2d.ScreenExtents.xMax,camPos.y + cam2d.ScreenExtents.yMax, 1);
		
		layout.SetBounds(Botleft, TopRight);
	}

	/// <summary>
	/// Closes the connection if it is open, stops the atmosphere sound and reloads the "loader"
	/// scene.
	/// </summary>
	private void OnResetBtnClicked()
	{
		// do not save the game here as the state ajax might be outdated!
		if(NetworkConnection.IsOpen())
		{
			NetworkConnection.Disconnect();
		}
		
		AtmoSoundUtility.ActiveInstance.SetPlaying(false);
		Application.LoadLevel("loader");
	}

    private void OnFullScreenBtnClicked()
	{
	}
    /// <summary>
    /// Closes other windows, activates the shop, sends it "openJewels" and then fits its layout to
    /// the camera.
    /// </summary>
    public void openJewelBuy()
    {
        WindowManager.closeAllWindows();
        shopWindowLayout.gameObject.SetActive(true);
        shopWindowLayout.gameObject.SendMessage("openJewels");
        AdaptLayoutToCamera(shopWindowLayout);
    }
	/// <summary>
	/// Ignored outside build mode, which matches the inactive shop graphics in the other modes.
	/// </summary>
	private void OnShopBtnClicked()
	{
		if (GameState.ActiveMode == GameState.BUILDMODE)
		{
			shopWindowLayout.gameObject.SetActive(true);
			shopWindowLayout.gameObject.SendMessage("SetUpShop");
			AdaptLayoutToCamera(shopWindowLayout);
		}
	}
    
    /// <summary>
    /// Three guards in order: no troops (read from the label set in SetScoutMode), unaffordable
    /// attack cost, and wrong mode or an existing battle menu. Any of them ends the method before
    /// the battle starts.
    /// </summary>
    private void OnBattleModeBtnClicked()
    {
        Debug.Log("OnBattleModeBtnClicked");
		// zero troops available, problem
    	if(this.startBattleModeBtnNoTroops.gameObject.activeSelf)
    	{
    		Debug.Log("Player has no attack units!");
    	    return;
    	}
		if(!GameState.PlayerCanAfford(GameResource.Gold, GameConfiguration.AttackCostGoldPerRing *
					GameState.OpponentSnapshotRingID, true))
		{
			return;
		}
		if (GameState.ActiveMode != GameState.SCOUTMODE ||
				BattleMenu.ActiveInstance != null)
		{
			Debug.LogWarning("The attack units bar can only be activated in scout mode.");
			return;
		}
		// The battle starts before the battle menu prefab is created under the lower-left camera
		// anchor and fitted to the screen.
		ScoutModeUI.ActiveInstance.BeginBattle();
        GameObject battleMenuObj = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.BattleMenuPrefab);
        battleMenuObj.transform.parent = PrefabLibrary.ActiveInstance.CameraLowerLeftAnchor;
        battleMenuObj.transform.localPosition = Vector3.zero;
		this.AdaptLayoutToCamera(battleMenuObj.GetComponent<tk2dUILayout>());
        
        travelBtnWorldmap.SetActive(false);
        travelBtnBattle.SetActive(true);
        travelBtnHome.SetActive(false);
        travelBtnScout.SetActive(false);
    }
    
    /// <summary>
    /// Confirm callback from OnTravelBtnClicked in battle mode; ends the battle with 0 and shows
    /// the world map icon.
    /// </summary>
    private void endBattle()
    {
        BattleModeUI.ActiveInstance.EndBattle(0f);
        travelBtnWorldmap.SetActive(true);
        travelBtnBattle.SetActive(false);
        travelBtnHome.SetActive(false);
        travelBtnScout.SetActive(false);
        SetShopButtonEnabled(false);
    }
    
	// flip through the modes
	public void OnTravelBtnClicked()
	{
        // Disables the travel button's collider for half a second so a double click does not
        // switch modes twice.
        StartCoroutine(PauseTravelButton());
        
        if (GameState.ActiveMode == GameState.BUILDMODE ||
				GameState.ActiveMode == GameState.SCOUTMODE)
		{
		    GameState.SwitchMode(GameState.EXPLOREMODE);
        	travelBtnWorldmap.SetActive(true);
        	travelBtnBattle.SetActive(false);
        	travelBtnHome.SetActive(false);
        	travelBtnScout.SetActive(false);
            SetShopButtonEnabled(false);
		}
        
        else if (GameState.ActiveMode == GameState.BATTLEMODE)
 		{
            ConfirmScreen confirmScreen = ConfirmScreen.create();
            // The confirm screen does not switch modes by itself; the battle only ends if the
            // player confirms, through endBattle.
            confirmScreen.Setup(LocalizationDB.GetStringForID(200), 0, 0, true, false, string.Empty);
            confirmScreen.ExecuteConfirmCallback = endBattle;
		}
        
        //destroy replay
        else if (GameState.ActiveMode == GameState.REPLAYMODE)
 		{
        	// send message to inform playOver control
			ReplayManager.OnPlaybackStop -= new Action(this.ShowReplayEndScreen);
			ReplayManager.PlaybackStop();
			GameState.SwitchMode(GameState.BUILDMODE);
        	travelBtnWorldmap.SetActive(false);
        	travelBtnBattle.SetActive(false);
        	travelBtnHome.SetActive(true);
        	travelBtnScout.SetActive(false);
			SetShopButtonEnabled(true);
			Debug.Log("switching from replay to buildmode");
 		}
		
		else
		{
			GameState.SwitchMode(GameState.BUILDMODE);
        	travelBtnWorldmap.SetActive(false);
        	travelBtnBattle.SetActive(false);
        	travelBtnHome.SetActive(true);
        	travelBtnScout.SetActive(false);
			SetShopButtonEnabled(true);
		}
	}
	
    /// <summary>
    /// Runs once per replay: it unsubscribes itself and then shows the repeat button on the fast
    /// forward control.
    /// </summary>
    private void ShowReplayEndScreen()
	{
		// send message to inform playOver control
		ReplayManager.OnPlaybackStop -= new Action(this.ShowReplayEndScreen);
        FastForwardButton.GetComponent<FastForwardBtn>().showRepeatButton();
	}
	
	/// <summary>
	/// Coroutine started by OnTravelBtnClicked; it re-enables the collider after 0.5 seconds.
	/// </summary>
	IEnumerator PauseTravelButton()
    {
		travelBtn.collider.enabled = false;
		yield return new WaitForSeconds(0.5f);
		travelBtn.collider.enabled = true;
    }
		
	
	/// <summary>
	/// Reuses the existing leaderboard screen when it already has cards; otherwise creates a new
	/// window, which LeaderboardCallback fills once data arrives.
	/// </summary>
	private void OnLeaderboardBtnClicked()
	{
		if(LeaderboardScreen.ActiveInstance != null && LeaderboardScreen.Cards.Count > 0)
		{
			LeaderboardScreen.ActiveInstance.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
			LeaderboardScreen.ActiveInstance.gameObject.SetActive(true);
		}
		else
		{
	        GameObject leaderboardObj = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.LeaderboardWindowPrefab);
	        leaderboardObj.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
	        // After reparenting, the world position is kept, so this copies the spawn position
	        // into localPosition and places the window at that offset from GuiParent.
	        leaderboardObj.transform.localPosition = leaderboardObj.transform.position;
		}
	}
	
	/// <summary>
	/// Opens the news window only when no tutorial is active and at least one admin message exists.
	/// </summary>
	public void showAdminMessagesScreen()
	{
		if(Tutorial.isActive == false && MessageManager.AdminMessages != null && MessageManager.AdminMessages.Count > 0){
			GameObject newsObj = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.NewsWindowPrefab);
			newsObj.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
	        newsObj.transform.localPosition = newsObj.transform.position;
			NewsScreen tempNews = newsObj.GetComponent<NewsScreen>();
			tempNews.SetUp(MessageManager.AdminMessages);
		}
	}
	
	
	/// <summary>
	/// Clears pending battle messages and opens the log window; AttackHistoryCallback fills it only
	/// while BattleLogScreen.ActiveInstance is set.
	/// </summary>
	private void OnAttackHistoryBtnClicked()
	{
		
		BattleMessenger.ActiveInstance.clearMessages();
		
        GameObject logObj = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.BattleLogWindowPrefab);
        logObj.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        logObj.transform.localPosition = logObj.transform.position;
        Debug.Log("OnAttackHistoryBtnClicked");
	}
	
	/// <summary>
	/// Opening the window hides the reward marker and clears the pending flag, so Start will not
	/// show it again.
	/// </summary>
	private void OnAchievementsBtnClicked()
	{
		bool showExclemationMark = false;
		
		this.AchievementsActive.SetActive(showExclemationMark);

		GameObject windowObj = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.AchievementsWindowPrefab);
        windowObj.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        windowObj.transform.localPosition = windowObj.transform.position;
		achievementRewardsAvailable = false;
		
		this.AdaptLayoutToCamera(windowObj.GetComponent<tk2dUILayout>());
	}
    
	/// <summary>
	/// Creates the options window under GuiParent using the same placement as the other windows.
	/// </summary>
	private void OnSettingsBtnClicked()
	{
        GameObject windowObj = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.OpionsWindowPrefab);
        windowObj.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        windowObj.transform.localPosition = windowObj.transform.position;
        
	}
	
	private void OnKillCrewBtnClicked()
	{
        CommandQueue.PushToServer(new ServerCmdUnitShipKill());
	}

	

	/// <summary>
	/// Resynchronises the HUD with the player state. Gold and chicken are recomputed from storage
	/// first, so the comparisons below use current amounts.
	/// </summary>
	public void UpdateValues()
	{
		BuildModeUI.UpdateBuildingUpgradeMarkers();
		
		// Resets the icon scales so a From tween interrupted earlier does not leave an icon
		// enlarged.
		goldIcon.transform.localScale = chickenIcon.transform.localScale = jewelsIcon.transform.localScale = Vector3.one;
		skullsText.text = GameState.PlayerState.Skulls.ToString();
		
		GameState.PlayerState.Chicken = GameState.PlayerState.ComputeResourceStorageAmount(GameResource.Chicken);
		GameState.PlayerState.Gold = GameState.PlayerState.ComputeResourceStorageAmount(GameResource.Gold);
		
		// Despite the name, oldMaxGoldStorage holds the capacity just computed; it is compared
		// with the cached maxGoldStorage.
		int oldMaxGoldStorage = GameState.PlayerState.ComputeResourceStorageCapacity(GameResource.Gold);
		int oldMaxChickenStorage = GameState.PlayerState.ComputeResourceStorageCapacity(GameResource.Chicken);
		
		// A change in either amount or capacity restarts the tween, so the bars are redrawn
		// against the new capacity even when the amount is unchanged.
		if(targetDisplayGold != GameState.PlayerState.Gold || oldMaxGoldStorage != maxGoldStorage)
		{
			maxGoldStorage = oldMaxGoldStorage;
			targetDisplayGold = GameState.PlayerState.Gold;
			// Animates the DisplayGold property over 1.5 seconds, so its setter runs on every
			// tween step and updates text and bars.
			HOTween.To(this, 1.5f, "DisplayGold", targetDisplayGold);
			// Pulses the icon from 1.1 scale back to its current scale, five loops of 0.2 seconds.
			HOTween.From(goldIcon.transform,0.2f,new TweenParms().Prop("localScale",new Vector3(1.1f,1.1f,1)).Ease(EaseType.EaseInOutCirc).Loops(5));
		}
		
        if (targetDisplayChicken != GameState.PlayerState.Chicken || oldMaxChickenStorage != maxChickenStorage)
        {
			maxChickenStorage = oldMaxChickenStorage;
            targetDisplayChicken = GameState.PlayerState.Chicken;
            HOTween.To(this, 1.5f, "DisplayChicken", targetDisplayChicken);
            HOTween.From(chickenIcon.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.1f, 1.1f, 1)).Ease(EaseType.EaseInOutCirc).Loops(5));
        }
		
        // Jewels have no capacity and no bar, so only the amount is compared.
        if (targetDisplayJewels != GameState.PlayerState.Jewels)
        {
            targetDisplayJewels = GameState.PlayerState.Jewels;
            HOTween.To(this, 1f, "DisplayJewels", targetDisplayJewels);
            HOTween.From(jewelsIcon.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.1f, 1.1f, 1)).Ease(EaseType.EaseInOutCirc).Loops(5));
        }
        nameText.text = GameState.PlayerState.Name;

		// Level L spans experience from (L-1)^2 to L^2 times the scale. Example: scale 100, level
		// 3 spans 400 to 900, so 650 experience gives a ratio of 0.5.
		double curLevelStart = (GameState.PlayerState.Level - 1) * (GameState.PlayerState.Level - 1) * GameConfiguration.ExperienceToLevelScale;
		double curLevelEnd = GameState.PlayerState.Level * GameState.PlayerState.Level * GameConfiguration.ExperienceToLevelScale;
		levelText.text = GameState.PlayerState.Level.ToString();
		debugText.text = string.Empty;
		
		
		float progressRatio = (float)((GameState.PlayerState.ExperiencePoints - curLevelStart) / (curLevelEnd - curLevelStart));
		// The 0.0001 threshold skips re-animating when the ratio is unchanged apart from float
		// noise.
		if(Mathf.Abs(xpProgressIncrementBar.Value - progressRatio)>0.0001)
		{
			// A ratio lower than the bar's value means the level went up: the increment bar jumps
			// to full and then tweens down to the new ratio over 3.5 seconds.
			if(progressRatio<xpProgressIncrementBar.Value){
				xpProgressIncrementBar.Value = 1;
				float temp = progressRatio;
				HOTween.To(xpProgressIncrementBar,3.5f,new TweenParms().Prop("Value",temp,false));
				
			}
			else{
			xpProgressIncrementBar.Value = progressRatio;
			}
			// The level text pulses at 1.3 scale; resetLeveltextTransform restores scale one when
			// the tween completes.
			HOTween.From(levelText.transform,0.2f,new TweenParms().Prop("localScale",new Vector3(1.3f,1.3f,1)).Ease(EaseType.EaseInOutCirc).Loops(5).OnComplete(resetLeveltextTransform));
			// The main XP bar always tweens to the new ratio over 1.5 seconds, behind the
			// increment bar.
			HOTween.To(xpProgressBar,1.5f,new TweenParms().Prop("Value",progressRatio,false));
		}

		// An open shop is rebuilt so its prices and availability reflect the new resources.
		if (shopWindowLayout.gameObject.activeSelf)
		{
			shopWindowLayout.gameObject.SendMessage("SetUpShop");
		}
		
		// Only logged; the displayed values are not clamped to capacity.
		if(GameState.PlayerState.Chicken > this.maxChickenStorage)
		{
			Debug.LogWarning("The server seems to have reported amounts of chicken in storage that exceed the capacity limit!");
		}

		if(GameState.PlayerState.Gold > this.maxGoldStorage)
		{
			Debug.LogWarning("The server seems to have reported amounts of gold in storage that exceed the capacity limit!");
		}

        // update resource Timers
        BuildingResourceTimer.UpdateAll();
	}
	
	private void resetLeveltextTransform()
	{
		levelText.transform.localScale = Vector3.one;
	}
    
    /// <summary>
    /// Reports whether input should be treated as hitting the HUD. Any open window counts as
    /// inside; otherwise a ray from the tk2d camera is tested against the HUD buttons and the chat
    /// screen.
    /// </summary>
    public bool IsPointerInside()
    {
        if (!this.gameObject.activeSelf)
        {
            return false;
        }
        if (WindowManager.numOpenWindows > 0)
        {
            return true;
        }
        bool result = false;

        // Uses the tk2d camera because the HUD colliders are rendered by it, not by the world
        // camera.
        Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(ray, out hit))
        {
            if (  hit.collider.gameObject == this.resetBtn.gameObject
                || hit.collider.gameObject == this.shopBtn.gameObject // shop btn gameobject has collider
                || hit.collider.gameObject == this.travelBtn.gameObject // TravelBtn
                || hit.collider.gameObject == this.leaderboardBtn.gameObject // leaderboard gameobject has collider
                || hit.collider.gameObject == this.settingsBtn.gameObject // settings gameobject has collider
                || hit.collider.gameObject == this.attackHistoryBtn.gameObject // attack history gameobject has collider
                || ChatScreen.ActiveInstance.IsPointerInside()
                || hit.collider.gameObject == this.achievementsBtn.gameObject // achievements gameobject has collider
            )
            {
                result = true;
            }
        }
        
        // While a tutorial collider is set, any point not on that collider, including a miss where
        // hit.collider stays null, reports true.
        if (this.tutorialCollider != null && hit.collider != this.tutorialCollider)
        {
            result = true;
        }
        
        return result;
    }
	
	/// <summary>
	/// Static so it can be called with no HUD present; the flag is then picked up by Start.
	/// </summary>
	public static void SignalAchievementRewards()
	{
		achievementRewardsAvailable = true;
		if(activeInstance == null) return;
		activeInstance.AchievementsActive.SetActive(true);
	}
    
    /// <summary>
    /// Each registered handler receives the command and a null parameter.
    /// </summary>
    private void NetworkSetup()
    {
        CommandProcessor.RegisterCallback(typeof(ClientCmdLeaderBoardResp), LeaderboardCallback, null);
        CommandProcessor.RegisterCallback(typeof(ClientCmdIslandAttackHistoryResp), AttackHistoryCallback, null);
        CommandProcessor.RegisterCallback(typeof(ClientCmdIslandVisitResp), VisitCallback, null);
        CommandProcessor.RegisterCallback(typeof(ClientCmdIslandAttackInfo), AttackedCallback, null);
        CommandProcessor.RegisterCallback(typeof(ClientCmdLogout), ForceLogoutCallback, null);
        CommandProcessor.RegisterCallback(typeof(ClientCmdPayment),PaymentSuccessfullCallback,null);
        CommandProcessor.RegisterCallback(typeof(ClientCmdPaymentBonusUpdate), BonusUpdateCallback,null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdBattleGiftResp), BattleGiftCallback, null);
    }
	
	/// <summary>
	/// Calls the JavaScript function paymentShow in the page hosting the player.
	/// </summary>
	public void openBrowserPayment(){
		Application.ExternalCall("paymentShow");
	}
	
	/// <summary>
	/// A null storage list or an empty list changes nothing. Otherwise ids and storage amounts are
	/// copied into parallel arrays for UpdateStorages, and the HUD is refreshed.
	/// </summary>
	private void BattleGiftCallback(IClientCmd command, UnityEngine.Object parameter){
		ClientCmdBattleGiftResp resp = (ClientCmdBattleGiftResp)command;
		if (resp.storageBuildings == null)
        {
            //do nothing...
            Debug.Log("nothing changed!");
        }
        else if (resp.storageBuildings != null && resp.storageBuildings.Count > 0)
        {
            int[] tempIds = new int[resp.storageBuildings.Count];
            int[] tempStorages = new int[resp.storageBuildings.Count];

            for (int i = 0; i < resp.storageBuildings.Count; i++)
            {
                tempIds[i] = resp.storageBuildings[i].id;
                tempStorages[i] = resp.storageBuildings[i].storage;
            }
			
            GameState.PlayerState.UpdateStorages(tempIds, tempStorages);

			this.UpdateValues();
			
		}
	}
	
	/// <summary>
	/// Converts server battle messages into BattleLogEntry objects appended to entries. Island refs
	/// must be unique, since Dictionary.Add throws on a duplicate key.
	/// </summary>
	private static void FillBattleLogEntries(List<BattleLogEntry> entries,
			Collection<BattleMsgDAO> battleMessages, Collection<WorldMapIslandDAO> occupiedIslands)
	{
		Dictionary<int, WorldMapIslandDAO> idToIsland = new Dictionary<int, WorldMapIslandDAO>(occupiedIslands.Count);
		BattleLogEntry battleLogEntry;
		// Defaults replace missing loot so the SetLoot call below never dereferences null; every
		// message lacking loot shares these same instances.
		BattleLootDAO defaultLoot = new BattleLootDAO();
		LootDAO defaultLootData = new LootDAO();
		defaultLoot.loot = defaultLootData;
		bool invalidLootData = false;
		
		foreach(WorldMapIslandDAO island in occupiedIslands)
		{
			idToIsland.Add(island.islandRef, island);
		}
		
		foreach(BattleMsgDAO message in battleMessages)
		{
		    if (message.battleLoot == null)
		    {
				message.battleLoot = defaultLoot;
                invalidLootData = true;
		    }
		    else if (message.battleLoot.loot == null)
		    {
	            message.battleLoot.loot = defaultLootData;
	            invalidLootData = true;
		    }
            int playerRef = 0;
			int ringRef = 0;
			// Without a matching occupied island, the player and ring refs stay 0.
			if(message.occupiedVictimIslandId > 0 && idToIsland.ContainsKey(message.occupiedVictimIslandId))
			{
				WorldMapIslandDAO island = idToIsland[message.occupiedVictimIslandId];
				playerRef = island.userRef;
				ringRef = island.snapshotRef;
			}
			// Battles already in announcedBattleIDs are skipped, so the same battle is not
			// announced twice by AttackedCallback. A ref repeated within one call is also added
			// only once.
			if(IngameUi.announcedBattleIDs.IndexOf(message.battleRef) == -1)
			{
				battleLogEntry = new BattleLogEntry(message.battleRef, ringRef, message.islandRef,
						playerRef, message.defenderRef, message.attackerRef, message.winnerRef,
						message.battleLoot.winStatus, message.averageDamage, message.secondsAgo, message.defenderName,
						message.attackerName, message.attackerSkulls,
						message.attackerXp, message.isProtected);
				battleLogEntry.SetLoot(message.battleLoot.workerJewels,
						message.battleLoot.workerChicken, message.battleLoot.workerGold,
						message.battleLoot.loot.jewels, message.battleLoot.loot.chicken,
						message.battleLoot.loot.gold, message.battleLoot.loot.skulls,
						message.battleLoot.loot.xp);
				battleLogEntry.SetUpdatedCurrencies(message.creditUpdate.jewels,
						message.creditUpdate.chicken, message.creditUpdate.gold);
				entries.Add(battleLogEntry);
				IngameUi.announcedBattleIDs.Add(message.battleRef);
			}
        }
        if(invalidLootData)
        {
            Debug.LogWarning("Some invalid loot data has been encountered among the battle log entries.");
        }
	}
	
	/// <summary>
	/// Replaces the player's boni with the bonus sent by the server.
	/// </summary>
	private void BonusUpdateCallback(IClientCmd command, UnityEngine.Object parameter)
	{
		ClientCmdPaymentBonusUpdate paymentCmd = (ClientCmdPaymentBonusUpdate)command;

		GameState.PlayerState.boni = paymentCmd.bonus;
	}
	
	/// <summary>
	/// Stores the server's jewel total, shows the purchase message and animates the jewel counter
	/// directly.
	/// </summary>
	private void PaymentSuccessfullCallback(IClientCmd command, UnityEngine.Object parameter){
		ClientCmdPayment paymentCmd = (ClientCmdPayment)command;
        GameState.PlayerState.Jewels = paymentCmd.credit.jewels;
        PaymentMessenger.ActiveInstance.showMessage(paymentCmd.jewels);
        // targetDisplayJewels is not updated here, so the next UpdateValues call sees a difference
        // and plays the jewel tween and pulse again.
        Holoville.HOTween.HOTween.To(this, 1f, "DisplayJewels", GameState.PlayerState.Jewels);
        Holoville.HOTween.HOTween.From(jewelsIcon.transform, 0.2f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1.1f, 1.1f, 1)).Ease(Holoville.HOTween.EaseType.EaseInOutCirc).Loops(5));

	}
	
	/// <summary>
	/// Error code 0 means a forced logout: the connection is closed and a confirm screen without a
	/// close option is shown, whose confirm quits through manualLogout. Other codes are only
	/// logged.
	/// </summary>
	private void ForceLogoutCallback(IClientCmd command, UnityEngine.Object parameter)
	{
		ClientCmdLogout logOutCommand = (ClientCmdLogout)command;
		// the logout was forced
		if(logOutCommand.errorCode == 0)
		{
			if(NetworkConnection.IsOpen())
			{
				NetworkConnection.Disconnect();
			}
            ConfirmScreen confirmScreen = ConfirmScreen.create();
            confirmScreen.Setup(LocalizationDB.GetStringForID(207), 0, 0, false, true, string.Empty);
            confirmScreen.ExecuteConfirmCallback = manualLogout;
			confirmScreen.disableClose();
			
		}
		else
		{
			Debug.LogWarning("ClientCmdLogout with unknown errorcode: " + logOutCommand.errorCode);
		}
	}
	
    private void manualLogout()
    {
    	LogoutAndCloseApplication("logoutManual");
    }
	
    private void forcedLogout()
    {
    	LogoutAndCloseApplication("logoutForced");
    }
	
	/// <summary>
	/// Responses that arrive with no leaderboard screen open are dropped. Otherwise each user
	/// becomes an entry and the screen is set up with the page info.
	/// </summary>
	private static void LeaderboardCallback(IClientCmd command, UnityEngine.Object parameter)
	{
		if(LeaderboardScreen.ActiveInstance == null)
		{
			return;
		}
		ClientCmdLeaderBoardResp leaderBoardCommand = (ClientCmdLeaderBoardResp)command;
		List<LeaderboardEntry> leaderboardEntries = new List<LeaderboardEntry>(leaderBoardCommand.leaderboard.Count);
		foreach (LeaderBoardUserDAO leaderBoardUser in leaderBoardCommand.leaderboard)
		{
			leaderboardEntries.Add(new LeaderboardEntry(leaderBoardUser));
		}
		LeaderboardScreen.ActiveInstance.SetUp(leaderboardEntries, leaderBoardCommand.currentPage,
				leaderBoardCommand.totalPages);

		Debug.Log("Server has sent " + leaderBoardCommand.leaderboard.Count + " leaderboard entries.");
	}
	
	/// <summary>
	/// Clears announcedBattleIDs first so the full history is rebuilt, even for battles already
	/// announced by AttackedCallback.
	/// </summary>
	private static void AttackHistoryCallback(IClientCmd command, UnityEngine.Object parameter)
	{
		if(BattleLogScreen.ActiveInstance == null)
		{
			return;
		}
		IngameUi.announcedBattleIDs.Clear();
		ClientCmdIslandAttackHistoryResp attackHistoryCommand = (ClientCmdIslandAttackHistoryResp)command;
		List<BattleLogEntry> battleLogEntries = new List<BattleLogEntry>(attackHistoryCommand.battleMsgs.Count);
		FillBattleLogEntries(battleLogEntries, attackHistoryCommand.battleMsgs,
				attackHistoryCommand.occupiedIslands);
		BattleLogScreen.ActiveInstance.SetUp(battleLogEntries);
		Debug.Log("Server has sent " + attackHistoryCommand.battleMsgs.Count
				+ " battle logs.");
	}
	
	/// <summary>
	/// A null island means the server denied the request. Otherwise the opponent state is filled
	/// from the island before the mode switch, so the new mode finds its buildings.
	/// </summary>
	private static void VisitCallback(IClientCmd command, UnityEngine.Object parameter)
	{
		ClientCmdIslandVisitResp visitCommand = (ClientCmdIslandVisitResp)command;
		if(visitCommand.island == null)
		{
			Debug.Log("Server has denied the visiting / scouting of an island.");
			return;
		}
		// Keeps the current ring id and only replaces the snapshot id.
		GameState.SetOpponentSnapshotID(visitCommand.island.snapshotRef, GameState.OpponentSnapshotRingID);
		UserState opponentState = GameState.OpponentState;
		
		foreach(BuildingDAO buildingDAO in visitCommand.island.buildings)
		{
			BuildingState buildingState = BuildingState.FromDAO(buildingDAO);
			opponentState.AddBuildingState(buildingState);
			if(buildingState.Template.ResourceGenerationPerHour > 0)
			{
				// Resource timers are stopped for producing buildings on the opponent island, as
				// they apply to the player's own base.
				BuildingResourceTimer.Stop(buildingState);
			}
		}
		
		if(visitCommand.island.gorillaRef > 0)
		{
			Debug.Log("A gorilla is present on the island.");
			// The gorilla becomes a defensive agent with instance id -1, placed at the opponent's
			// home base and ready at once.
			AgentState gorilla = new AgentState();
			gorilla.InstanceID = -1;
			gorilla.Status = AgentStatus.Ready;
			gorilla.BuildingInstanceID = opponentState.HomeBaseState.InstanceID;
			gorilla.WaitSeconds = 0;
			gorilla.IsDefensive = true;
			gorilla.Template = TemplateDB.GetAgentTemplateByID(visitCommand.island.gorillaRef);
			opponentState.AddBattleAgentState(gorilla);
		}
		
		// Scouting stores the island's loot in the battle manager and enters scout mode; visiting
		// enters visit mode and unblocks further visits.
		if(visitCommand.isScout)
		{
			BattleManager.ActiveInstance.SetBattleLoot(visitCommand.loot.jewels, visitCommand.loot.chicken,
					visitCommand.loot.gold);
            Debug.Log("+++++++++ VisitCallback: gold: " + visitCommand.loot.gold);
            Debug.Log("+++++++++ VisitCallback: chicks: " + visitCommand.loot.chicken);
			GameState.SwitchMode(GameState.SCOUTMODE);
			Debug.Log("Server has accepted the scouting of the island with snapshot ID "
					+ visitCommand.island.snapshotRef + ".");
		}
		else
		{
			GameState.SwitchMode(GameState.VISITMODE);
			PlayerDetailScreen.UnblockVisiting();
			Debug.Log("Server has accepted the visiting of the island with snapshot ID "
					+ visitCommand.island.snapshotRef + ".");
		}
	}
	
	/// <summary>
	/// Handles attacks on the player: jewels are taken from the server's credit, new battles become
	/// entries, and each one is sent to BattleMessenger.
	/// </summary>
	private static void AttackedCallback(IClientCmd command, UnityEngine.Object parameter)
	{
		ClientCmdIslandAttackInfo attackedCommand = (ClientCmdIslandAttackInfo)command;
		GameState.PlayerState.Jewels=attackedCommand.credit.jewels;

        Debug.Log("...AttackedCallback");
		Debug.Log("...gold: " + attackedCommand.credit.gold);
		Debug.Log("...chicken: " + attackedCommand.credit.chicken);
		
		List<BattleLogEntry> battleLogEntries = new List<BattleLogEntry>();
		FillBattleLogEntries(battleLogEntries, attackedCommand.battleMessages,
				attackedCommand.occupiedIslands);
		
		Color colorWon = PrefabLibrary.ActiveInstance.ColorTextGreen;
		Color colorLost = PrefabLibrary.ActiveInstance.ColorTextRed;
		
		string textAttack = LocalizationDB.GetStringForID(91);
		string textOccupy = LocalizationDB.GetStringForID(92);
		string textOccupyLost = LocalizationDB.GetStringForID(93);
		string textDeadTimestamp = LocalizationDB.GetStringForID(95);
		
		bool didSomethingHappen = false;
		
		foreach(BattleLogEntry logEntry in battleLogEntries)
		{
			// Only battles the player did not start produce on-screen messages and count as
			// something happening.
			if(logEntry.AttackerUserID != GameState.PlayerState.UserID)
			{	
				didSomethingHappen = true;			
				Color color;
				string description;
				// An attacker win is a loss for the player; a protected loss decrements
				// Bonus_Diebstahlversicherung by one.
				if(logEntry.AttackerUserID == logEntry.WinnerUserID)
				{
					color = colorLost;
					if(logEntry.IsProtected) {
						GameState.PlayerState.Bonus_Diebstahlversicherung -= 1;
					}
					if(logEntry.AttackerUserID > 0 && logEntry.IslandOccupyingUserID == logEntry.AttackerUserID)
					{
						description = textAttack;
					}
					else
					{
						description = textOccupyLost;
					}
				}
				else
				{
					color = colorWon;
					description = textOccupy;
				}
				
				// The [TIME] placeholder in the localized text is replaced by a descriptive form
				// of SecondsAgo.
				string timestampPart = textDeadTimestamp.Replace("[TIME]",
						MasterTimer.GetDescriptiveTimeString((int) logEntry.SecondsAgo));
				
				OnscreenMessages.ActiveInstance.Enqueue(description + " " + timestampPart, color, false);
			}
			Debug.Log("incoming bettelmessage: "+logEntry.AttackerName+" attacked "+logEntry.DefenderName);
			BattleMessenger.ActiveInstance.addMessage(logEntry);
		}
		
		// Storages, workers and HUD values are refreshed only if some battle was started by
		// another player.
		if(didSomethingHappen)
		{
			// just for security: unchanged buildings are also part of attackedCommand.buildings!
			BuildModeUI.UpdatePlayerStorages(attackedCommand.buildings);
			BuildModeUI.UpdatePlayerWorkers(attackedCommand.buildings); // cause a user might have a worker built in and we will not get an update of his worker busy status on his interactive worker buildings!
			// Called through the static ActiveInstance because this callback is static.
			ActiveInstance.UpdateValues();
		}
		
		Debug.Log("Server has sent " + attackedCommand.battleMessages.Count
				+ " attack infos.");
	}
}
