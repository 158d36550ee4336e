/*
 * Runs a scripted first-session walkthrough as a chain of step methods on one component. Start
 * reads the player's level and stored tutorial level and either pushes a skip level to the server,
 * does nothing, or schedules the step matching a saved checkpoint. Each step sets up menus, camera
 * and a pointing hand, then passes control to the next step in one of three ways: a click on
 * GruntLeft's hit box, the hand's confirm callback, or a timed Invoke. Steps that depend on
 * objects that appear later poll themselves with short Invoke retries. Checkpoints are pushed to
 * the server, and the local TutorialLevel changes only when the server's reply reaches the
 * registered callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Speaking character whose hit box click advances the steps that show a speech bubble.
	/// Handlers are attached only through addGruntlistener, so at most one is live at a time.
	/// </summary>
	public TutorialCharacter GruntLeft;
	/// <summary>
	/// Pointing helper. Each step that points sets ExecuteConfirmCallback to the method that should
	/// run next, so the hand carries the chain forward.
	/// </summary>
	public TutorialMouseHand Hand;
	/// <summary>
	/// Static so other code can read it through PreventPirateSpawning without a reference to this
	/// component. It is set true in tutorialBattle2 and cleared in tutorialBattle4.
	/// </summary>
	private static bool _preventPirateSpawning = false;
	/// <summary>
	/// Set true in tutorialBattle3 while card 1 is forced as the selection, and cleared in
	/// tutorialBattle4 after card 0 is selected.
	/// </summary>
	private static bool _preventBattlecardChange = false;
	/// <summary>
	/// Takes only three values in this class: -1 when the tutorial is not holding the GUI, 0 after
	/// hideGui, and 3 while a build-confirm prompt is shown. tutorialHome2k and endTutorial set it
	/// back to -1.
	/// </summary>
	private static int _tutorialGuiState = -1;
	public static bool PreventBattlecardChange
	{
		get
		{
			return _preventBattlecardChange;
		}
		
	}
	public static bool PreventPirateSpawning
	{
		get
		{
			return _preventPirateSpawning;
		}
		
	}
	public static int TutorialGuiState
	{
		get
		{
			return _tutorialGuiState;
		}
		
	}
	/// <summary>
	/// Delegates currently attached to GruntLeft.hitBox.OnClick, kept so that they can be detached
	/// again. Because addGruntlistener clears the list first, the list holds at most one entry.
	/// </summary>
	private List<System.Action> gruntListeners = new List<System.Action>();

	/// <summary>
	/// The level checks run from highest to lowest, so a level 4 player gets 400 and not 200. For
	/// example, at Level 3 the first test (3 &gt; 3) fails and the second passes, which pushes 300.
	/// These branches never start a step.
	/// </summary>
	void Start()
	{
		Debug.LogWarning ("XXXTutoriallevel: " + GameState.PlayerState.TutorialLevel );
		// Shown before any branch is taken, so every player who loads this scene sees the
		// greeting, with [PLAYER] replaced by their name.
		OnscreenMessages.ActiveInstance.Enqueue (LocalizationDB.GetStringForID(255).Replace("[PLAYER]",GameState.PlayerState.Name), OnscreenMessages.ActiveInstance.greenColor, false);
		if(GameState.PlayerState.Level > 3){
			NetworkSetup ();
			setTutorialLevel(400);
			return;
		}
		if(GameState.PlayerState.Level > 2){
			NetworkSetup ();
			setTutorialLevel(300);
			return;
		}
		if(GameState.PlayerState.Level > 1){
			NetworkSetup ();
			setTutorialLevel(200);
			return;
		}
		// Any stored level above 50 returns here, before NetworkSetup, so no reply callback is
		// registered in that case.
		if(GameState.PlayerState.TutorialLevel > 50){
			return;
		}
		// Registration has to happen before any setTutorialLevel push; otherwise the server's
		// reply would not update the local TutorialLevel.
		NetworkSetup ();
		// The stored MusicSetting and SoundSetting are overwritten with 0, each just before the
		// matching sound helper call.
		ValueStore.WriteInt("MusicSetting", 0);
		SoundHelper.playHomeMusic();
		ValueStore.WriteInt("SoundSetting", 0);
		SoundHelper.initializeSound();
		ValueStore.WriteInt("JewelConfirmThreshold", GameConfiguration.JewelConfirmDefaultValue);
		// Resumes at the checkpoint the server last confirmed. Levels 5 to 7 and 11 to 50 match no
		// case, so for those levels only the resets above run. Invoke finds its target by name at
		// run time, so renaming a step method without updating every Invoke string means that step
		// is never called.
		switch (GameState.PlayerState.TutorialLevel) {
		case 0:
			hideGui();
			Invoke("tutorialIntro", 1f);
			break;
		case 1:
			hideGui();
			Invoke("tutorialBuildFoundry1", 1f);
			break;
		case 2:
			hideGui();
			Invoke("tutorialCannonball1", 1f);
			break;
		case 3:
			hideGui();
			Invoke ("tutorialHireGrunts1", 1f);
			break;
		case 4:
			hideGui();
			Invoke ("tutorialEmbark1", 1f);
			break;
		case 8:
			hideGui();
			Invoke("tutorialHome2a", 1f);
			break;
		case 9:
			hideGui();
			Invoke("tutorialHome2g", 1f);
			break;
		case 10:
			hideGui();
			Invoke("tutorialFinishA", 1f);
			break;
		}
	}
	/// <summary>
	/// Maps the three fixed keys to localized names. Any other value is returned unchanged, and
	/// because a null string falls through to default in a C# switch, null is returned as null.
	/// </summary>
	public static string getTutorialNpcName(string value){
		switch(value){
		case "Jake1":
			return LocalizationDB.GetStringForID (248);
		case "Jake2":
			return LocalizationDB.GetStringForID (249);
		case "Jake3":
			return LocalizationDB.GetStringForID (250);
		default:
			return value;
		}
	}
	/// <summary>
	/// True while the stored level is below 50. A stored level of exactly 50 is inactive here, yet
	/// it still passes Start's &gt; 50 test and reaches the switch, where no case matches.
	/// </summary>
	public static bool isActive{
		get{
			return GameState.PlayerState.TutorialLevel < 50;
		}
	}
	/// <summary>
	/// Detaches every tracked delegate from the hit box and then empties the list, so a later
	/// step's handler cannot fire twice.
	/// </summary>
	private void clearGruntlisteners(){
		foreach(System.Action act in gruntListeners){
			GruntLeft.hitBox.OnClick -= act;
		}
		gruntListeners.Clear ();
	}
	/// <summary>
	/// Clearing before attaching means a grunt click only ever triggers the newest step. The -= in
	/// clearGruntlisteners works because delegates built from the same method on the same instance
	/// compare equal.
	/// </summary>
	private void addGruntlistener(System.Action act){
		clearGruntlisteners ();
		GruntLeft.hitBox.OnClick += act;
		gruntListeners.Add (act);
	}
	/// <summary>
	/// Cached after the first match. Lookup compares the template's filter mask with the tavern
	/// mask. A miss is not cached, so each retrying step rescans BuildingStates until the server
	/// has added the building.
	/// </summary>
	private BuildingState tavernState = null;
	private BuildingState getTavernstate(){
		if (tavernState != null) {
			return tavernState;
		}
		foreach(BuildingState state in GameState.PlayerState.BuildingStates) {
			BuildingTemplate templ = state.Template as BuildingTemplate;
			if (templ.Filter.Mask == BuildingFilter.TAVERN.Mask){
				tavernState = state;
				break;
			}
		}
		return tavernState;
	}
	/// <summary>
	/// Same lazy lookup as the tavern one, but it matches against the foundry mask.
	/// tutorialCannonball2 and the later steps rely on this field being set once the getter returns
	/// non-null.
	/// </summary>
	private BuildingState foundryState = null;
	private BuildingState getFoundrystate(){
		if (foundryState != null) {
			return foundryState;
		}
		foreach(BuildingState state in GameState.PlayerState.BuildingStates) {
			BuildingTemplate templ = state.Template as BuildingTemplate;
			if (templ.Filter.Mask == BuildingFilter.FOUNDRY.Mask){
				foundryState = state;
				break;
			}
		}
		return foundryState;
	}
	/// <summary>
	/// Matches the first state whose template TypeID is 2 and caches it. A miss returns null
	/// without caching, so tutorialHome2f can keep polling.
	/// </summary>
	private BuildingState goldmineState = null;
	private BuildingState getGoldminestate(){
		if (goldmineState != null) {
			return goldmineState;
		}
		foreach(BuildingState state in GameState.PlayerState.BuildingStates) {
			BuildingTemplate templ = state.Template as BuildingTemplate;
			if (templ.TypeID == 2){
				goldmineState = state;
				return state;
			}
		}
		return null;
	}
	/// <summary>
	/// Matches TypeID 3 on the raw template, with no cast, and logs every candidate it inspects. A
	/// miss returns null and is not cached.
	/// </summary>
	private BuildingState roasterState = null;
	private BuildingState getRoasterstate(){
		if (roasterState != null) {
			return roasterState;
		}
		foreach(BuildingState state in GameState.PlayerState.BuildingStates) {
			Debug.Log ("looking for roaster: "+state.Template.TypeID);
			if (state.Template.TypeID == 3){
				roasterState = state;
				return state;
			}
		}
		return null;
	}
	/// <summary>
	/// Fetches the DistanceCamera on the main camera on every call and forwards the target point,
	/// zoom distance and duration.
	/// </summary>
	private void focusCamOnPos(Vector3 pos, float distance, float duration){
		DistanceCamera cam = Camera.main.GetComponent<DistanceCamera> ();
		cam.Focus (pos, distance, duration);
	}
	/// <summary>
	/// Only sends the request. PlayerState.TutorialLevel, and therefore isActive and Start, keep
	/// the old value until ChangeTutorialLevelCallback handles the reply.
	/// </summary>
	private void setTutorialLevel(int level){
		CommandQueue.PushToServer (new UnityBSONClient.ServerCmdTutorialLevel () { tutorialLevel = level } );
	}
	/// <summary>
	/// Registers the handler for tutorial-level replies. Start calls it on every path that
	/// schedules a step or pushes a skip level.
	/// </summary>
	private static void NetworkSetup(){
		CommandProcessor.RegisterCallback(typeof(UnityBSONClient.ClientCmdTutorialLevel), ChangeTutorialLevelCallback);
	}
	/// <summary>
	/// An errorCode of -1 counts as success and copies the server's level into PlayerState. Any
	/// other code leaves the local level unchanged and only logs a warning.
	/// </summary>
	private static void ChangeTutorialLevelCallback( UnityBSONClient.IClientCmd command, UnityEngine.Object parameter )
	{
		// The cast assumes this callback is registered only for ClientCmdTutorialLevel, which
		// matches NetworkSetup.
		UnityBSONClient.ClientCmdTutorialLevel cmd = (UnityBSONClient.ClientCmdTutorialLevel)command;
		if (cmd.errorCode == -1) {
			GameState.PlayerState.TutorialLevel = cmd.tutorialLevel;
			Debug.Log ("TutorialLevel successfully changed to " + GameState.PlayerState.TutorialLevel);
		} else {
			Debug.LogWarning ("change of tutoriallevel failed!");
		}
	}
	/// <summary>
	/// Hides the menus, chat and builder icon, disables build mode and the perimeter, and locks
	/// camera input. Input stays locked until tutorialHireGrunts6 or endTutorial enables it again.
	/// </summary>
	private void hideGui(){
		IngameUi.ActiveInstance.PlayerMenu.SetActive (false);
		IngameUi.ActiveInstance.StatsMenu.SetActive (false);
		IngameUi.ActiveInstance.TravelMenu.SetActive (false);
		ChatScreen.ActiveInstance.gameObject.SetActive (false);
		BuilderIcon.ActiveInstance.gameObject.SetActive (false);
		BuildModeUI.ActiveInstance.SetEnabled(false);
		Grid.ActiveInstance.Perimeter.MakeVisible (false);
		DistanceCamera cam = Camera.main.GetComponent<DistanceCamera> ();
		cam.EnableInput (false);
		_tutorialGuiState = 0;
	}
	/// <summary>
	/// First step for a fresh player. The intro bubble waits for a grunt click, which leads to
	/// tutorialBuildTavern1.
	/// </summary>
	private void tutorialIntro(){
		addGruntlistener(tutorialBuildTavern1);
		GruntLeft.show (LocalizationDB.GetStringForID(214), 1);
	}
	private void tutorialBuildTavern1(){
		// Clicks that arrive before the bubble is ready are ignored. The listener stays attached,
		// so a later click retries this step.
		if (!GruntLeft.bubble.isReady) {
			return;
		}
		DistanceCamera cam = Camera.main.GetComponent<DistanceCamera> ();
		Vector3 topos = GameState.PlayerState.HomeBaseState.BuildingObject.transform.localPosition;
		cam.Focus (topos, 160, 2f);
		addGruntlistener(tutorialBuildTavern2);
		GruntLeft.show(LocalizationDB.GetStringForID(215), 0);
		// Presets the construction cell that the shop purchase in tutorialBuildTavern4 will place
		// onto.
		BuildModeUI.ActiveInstance.TutorialSetConstructionCellID (522);
	}
	private void tutorialBuildTavern2(){
		if (!GruntLeft.bubble.isReady) {
			return;
		}
		// The next step is attached both as the grunt listener and as the hand's confirm callback,
		// so clicking the character or the shop button both advance.
		addGruntlistener(tutorialBuildTavern3);
		GruntLeft.slideOut ();
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		Hand.pointAt (IngameUi.ActiveInstance.shopBtn, 0.3f, 0.3f, LocalizationDB.GetStringForID(219), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback(tutorialBuildTavern3);
		Vector3 topos = GameState.PlayerState.HomeBaseState.BuildingObject.transform.localPosition;
		focusCamOnPos (topos, 130,3);
	}
	private void tutorialBuildTavern3(){
		Hand.FreeAndHide ();
		// SendMessage calls openArmy by name on every component of that object. Other UI is then
		// disabled so that only the hand's target can be used, and the 0.3 second delay gives the
		// cards time to be built.
		IngameUi.ActiveInstance.shopWindowLayout.gameObject.SendMessage ("openArmy");
		IngameUi.ActiveInstance.enableInteraction (false);
		Invoke("tutorialBuildTavern4", 0.3f);
	}
	/// <summary>
	/// Polls every 0.5 seconds until the shop has at least one card, then points at the first
	/// card's buy button.
	/// </summary>
	private void tutorialBuildTavern4(){
		Debug.Log ("tutorialBuildTavern4...");
		List<GameObject> cards = IngameUi.ActiveInstance.shopWindowLayout.GetComponent<ShopUi>().Cards;
		if (cards.Count > 0) {
			ShopCard card = cards [0].GetComponent<ShopCard> ();
			tk2dUIItem btn = card.buyBtn;
			Hand.pointAt (btn, 0.2207947f, 0 - 0.0561409f, LocalizationDB.GetStringForID(220), 0f, 0f);
			Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialBuildTavern5);
			BuildModeUI.ActiveInstance.TutorialSetConstructionCellID (522);
		} else {
			Debug.Log ("Waiting...");
			Invoke ("tutorialBuildTavern4", 0.5f);
		}
	}
	/// <summary>
	/// Runs after the buy click, when BuildModeUI.Selection holds the building being placed. It
	/// selects that building in the mover, sets GUI state 3, hides settings, and points at the
	/// build-confirm button with context and general sound muted.
	/// </summary>
	private void tutorialBuildTavern5(){
		Debug.Log ("tutorialBuildTavern5...");
		Vector3 topos = BuildModeUI.ActiveInstance.Selection.BuildingObject.transform.localPosition;
		focusCamOnPos (topos,40,1f);
		BuildModeUI.ActiveInstance.Mover.Select (BuildModeUI.ActiveInstance.Selection);
		_tutorialGuiState = 3;
		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (false);
		ContextBuildings tbuild = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Hand.pointAt (tbuild.ButtonBuildConfirm, 0.2166748f, 0.2226677f, LocalizationDB.GetStringForID(221), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialBuildTavern6);
		PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().setMuted(true);
		SoundHelper.setMuted(true);
	}
	private void tutorialBuildTavern6(){
		Debug.Log ("tutorialBuildTavern6...");
		Hand.FreeAndHide();
		setTutorialLevel (1);
		// Each retry calls this method again, so level 1 is pushed again on every 0.2 second pass
		// until the tavern appears in BuildingStates.
		if (getTavernstate () == null) {
			//retry
			Debug.Log("tavernstate not ready");
			Invoke ("tutorialBuildTavern6", 0.2f);
			return;
		}
		SoundHelper.setMuted(false);
		// Once the tavern state exists, construction finishes instantly and its grid cells are
		// filled. The foundry step follows two seconds later.
		BuildModeUI.ActiveInstance.InstantCompleteBuildingActivity (tavernState);
		Grid.ActiveInstance.FillCells (tavernState);
		Invoke ("tutorialBuildFoundry1", 2);
	}
	/// <summary>
	/// Also the entry point for a resumed level 1. It sets every menu explicitly instead of relying
	/// on earlier steps, so it works whether it was chained or scheduled by Start.
	/// </summary>
	private void tutorialBuildFoundry1(){
		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (true);
		Debug.Log ("tutorialBuildFoundry1...");
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		IngameUi.ActiveInstance.TravelMenu.SetActive (false);
		IngameUi.ActiveInstance.StatsMenu.SetActive (false);
		ChatScreen.ActiveInstance.gameObject.SetActive (false);
		BuilderIcon.ActiveInstance.gameObject.SetActive (false);
		BuildModeUI.ActiveInstance.SetEnabled(false);
		Hand.FreeAndHide ();
		Vector3 topos = GameState.PlayerState.HomeBaseState.BuildingObject.transform.localPosition;
		focusCamOnPos (topos,80,0.5f);
		addGruntlistener(tutorialBuildFoundry2);
		GruntLeft.show(LocalizationDB.GetStringForID(217), 1);
	}
	private void tutorialBuildFoundry2(){
		if (!GruntLeft.bubble.isReady) {
			return;
		}
		addGruntlistener(tutorialBuildFoundry3);
		GruntLeft.slideOut ();
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		Hand.pointAt (IngameUi.ActiveInstance.shopBtn, 0.3f, 0.3f, LocalizationDB.GetStringForID(222), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback(tutorialBuildFoundry3);
		// Turns interaction back on after tutorialBuildTavern3 disabled it, so the shop button can
		// be pressed.
		IngameUi.ActiveInstance.enableInteraction (true);
		Vector3 topos = GameState.PlayerState.HomeBaseState.BuildingObject.transform.localPosition;
		focusCamOnPos (topos,100,0.5f);
	}
	private void tutorialBuildFoundry3(){
		Hand.FreeAndHide ();
		IngameUi.ActiveInstance.shopWindowLayout.gameObject.SendMessage ("openArmy");
		IngameUi.ActiveInstance.enableInteraction (false);
		Invoke("tutorialBuildFoundry4", 0.3f);
	}
	/// <summary>
	/// Needs at least four cards because it uses index 3, and polls every 0.5 seconds until they
	/// exist. It also unmutes the context building that the previous confirm step muted.
	/// </summary>
	private void tutorialBuildFoundry4(){
		PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().setMuted(false);
		Debug.Log ("tutorialBuildFoundry2...");
		List<GameObject> cards = IngameUi.ActiveInstance.shopWindowLayout.GetComponent<ShopUi>().Cards;
		if (cards.Count > 3) {
			ShopCard card = cards [3].GetComponent<ShopCard> ();
			tk2dUIItem btn = card.buyBtn;
			Hand.pointAt (btn, 0.2207947f, 0 - 0.0561409f, LocalizationDB.GetStringForID(223),  0 - 0.2f, 0f);
			Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialBuildFoundry5);
			BuildModeUI.ActiveInstance.TutorialSetConstructionCellID (375);
		} else {
			Debug.Log ("Waiting...");
			Invoke ("tutorialBuildFoundry4", 0.5f);
		}
	}
	/// <summary>
	/// Same build-confirm setup as tutorialBuildTavern5, applied to the foundry just bought.
	/// </summary>
	private void tutorialBuildFoundry5(){
		Debug.Log ("tutorialBuildFoundry5...");
		Vector3 topos = BuildModeUI.ActiveInstance.Selection.BuildingObject.transform.localPosition;
	    focusCamOnPos (topos,40,1f);
		BuildModeUI.ActiveInstance.Mover.Select (BuildModeUI.ActiveInstance.Selection);
		_tutorialGuiState = 3;
		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (false);
		ContextBuildings tbuild = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Hand.pointAt (tbuild.ButtonBuildConfirm, 0.2166748f, 0.2226677f, LocalizationDB.GetStringForID(221), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialBuildFoundry6);
		PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().setMuted(true);
		SoundHelper.setMuted(true);
	}
	private void tutorialBuildFoundry6(){
		Debug.Log ("tutorialBuildFoundry6...");
		Hand.FreeAndHide();
		// Unlike the tavern step, level 2 is pushed only after the foundry state has been found.
		if (getFoundrystate () == null) {
			//retry
			Debug.Log("foundrystate not ready");
			Invoke ("tutorialBuildFoundry6", 0.2f);
			return;
		}
		setTutorialLevel (2);
		SoundHelper.setMuted(false);
		BuildModeUI.ActiveInstance.InstantCompleteBuildingActivity (foundryState);
		Grid.ActiveInstance.FillCells (foundryState);
		Invoke ("tutorialCannonball1", 2);
	}
	/// <summary>
	/// Entry point for level 2, as well as the step after the foundry. If an agent is already
	/// battle-ready it skips ahead. If one is only queued, that agent is completed instantly first,
	/// so a resumed session does not hire a second one.
	/// </summary>
	private void tutorialCannonball1(){
		Debug.Log ("tutorialCannonball1...");
		IngameUi.ActiveInstance.enableInteraction (false);
		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (true);
		if (GameState.PlayerState.BattleAgentStates.Count > 0) {
			tutorialHireGrunts1 ();
			return;
		}
		if (GameState.PlayerState.QueuedAgentStates.Count > 0) {
			BuildModeUI.ActiveInstance.InstantCompleteConstructAgent (GameState.PlayerState.QueuedAgentStates [0]);
			tutorialHireGrunts1 ();
			return;
		}
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		IngameUi.ActiveInstance.TravelMenu.SetActive (false);
		IngameUi.ActiveInstance.StatsMenu.SetActive (false);
		ChatScreen.ActiveInstance.gameObject.SetActive (false);
		BuilderIcon.ActiveInstance.gameObject.SetActive (false);
		Grid.ActiveInstance.Perimeter.MakeVisible (false);
		BuildModeUI.ActiveInstance.SetEnabled(false);
		IngameUi.ActiveInstance.enableInteraction (false);
		DistanceCamera cam = Camera.main.GetComponent<DistanceCamera> ();
		cam.EnableInput (false);
		Hand.FreeAndHide ();
		BuildModeUI.ActiveInstance.TutorialSetConstructionCellID (-1);
		// The camera moves only if the foundry is already known. The grunt bubble is shown either
		// way.
		if (getFoundrystate () != null) {
			Vector3 topos = getFoundrystate ().BuildingObject.transform.localPosition;
		    focusCamOnPos (topos,40,1f);
		}
		addGruntlistener(tutorialCannonball2);
		GruntLeft.show (LocalizationDB.GetStringForID(218), 1);
	}
	private void tutorialCannonball2(){
		// Polls every 0.2 seconds. Once this check passes, foundryState is set, so the direct
		// field reads below are non-null.
		if (getFoundrystate () == null) {
			//retry
			Debug.Log("getFoundrystate not ready");
			Invoke ("tutorialCannonball2", 0.2f);
			return;
		}
		Vector3 topos = foundryState.BuildingObject.transform.localPosition;
		focusCamOnPos (topos,40,1f);
		Debug.Log ("tutorialCannonball2...");
		GruntLeft.slideOut ();
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback(tutorialCannonball3);
		Hand.pointAt3DObject (foundryState.BuildingObject, 0.21f, 0.22f, LocalizationDB.GetStringForID(224));
		PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().setMuted(false);
	}
	/// <summary>
	/// Selects the foundry and opens its context menu from code, instead of waiting for a tap, then
	/// points at the hire-agent button.
	/// </summary>
	private void tutorialCannonball3(){
		Debug.Log ("tutorialCannonball3...");
		IngameUi.ActiveInstance.enableInteraction (false);
		BuildModeUI.ActiveInstance.SetEnabled(false);
		BuildModeUI.ActiveInstance.Selection = foundryState;
		BuildModeUI.ActiveInstance.Mover.Select (foundryState);
		BuildModeUI.ActiveInstance.ShowSelectionContextMenu ();
		ContextBuildings tbuild = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Hand.pointAt (tbuild.ButtonHireAgent, 0.2166748f, 0.2226677f, LocalizationDB.GetStringForID(225), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialCannonball4);
	}
	private void tutorialCannonball4(){
		Debug.Log ("tutorialCannonball4...");
		Hand.FreeAndHide ();
		//first hirable agent is used by tutorial
		if (HireScreen.ActiveInstance == null) {
			Invoke("tutorialCannonball4", 0.2f);
			return;
		}
		List<GameObject> cards = HireScreen.ActiveInstance.Cards;
		if (cards.Count > 0) {
			AgentCard card = cards [0].GetComponent<AgentCard> ();
			tk2dUIItem btn = card.AgentButton;
			Hand.pointAt (btn, 0.42f, 0f, LocalizationDB.GetStringForID(227));
			Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialCannonball5);
		} else {
			Debug.Log ("Waiting...");
			Invoke ("tutorialCannonball4", 0.2f);
		}
	}
	/// <summary>
	/// Besides pointing at the instant-finish button, this schedules autoForceCannonball 20 seconds
	/// later as a fallback.
	/// </summary>
	private void tutorialCannonball5(){
		Debug.Log ("tutorialCannonball5...");
		Hand.pointAt (HireScreen.ActiveInstance.instantButton, -0.07f, 0.1424156f, LocalizationDB.GetStringForID(231), 0 - 0.2f, 0f);
		Hand.setFlippedHand (true);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialCannonball6);
		Invoke ("autoForceCannonball", 20);
	}
	/// <summary>
	/// The scheduled call is never cancelled. Any existing battle agent makes it return, so it does
	/// nothing if the player has already finished the agent.
	/// </summary>
	private void autoForceCannonball(){
		if (GameState.PlayerState.BattleAgentStates.Count > 0) {
			return;
		}
		Debug.Log ("autoForce...");
		Hand.simulateClick ();
		Hand.FreeAndHide ();
	}
	/// <summary>
	/// Building selection is disabled while the camera moves to the ship. The ship uses its world
	/// position, whereas most other targets here use local positions. Level 3 is pushed and the
	/// grunt steps follow five seconds later.
	/// </summary>
	private void tutorialCannonball6(){
		Debug.Log ("tutorialCannonball6...");
		Hand.FreeAndHide ();
		BuildModeUI.ActiveInstance.SelectBuildingsDisabled = true;
		focusCamOnPos (GameState.PlayerState.ShipState.BuildingObject.transform.position, 80, 5f);
		setTutorialLevel (3);
		Invoke("tutorialHireGrunts1", 5);
	}
	/// <summary>
	/// Entry point for level 3, and also reached directly from tutorialCannonball1.
	/// </summary>
	private void tutorialHireGrunts1(){
		Debug.Log ("tutorialHireGrunts1...");
		IngameUi.ActiveInstance.enableInteraction (false);
		IngameUi.ActiveInstance.StatsMenu.SetActive (true);
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		IngameUi.ActiveInstance.TravelMenu.SetActive (false);
		IngameUi.ActiveInstance.StatsMenu.SetActive (false);
		ChatScreen.ActiveInstance.gameObject.SetActive (false);
		BuilderIcon.ActiveInstance.gameObject.SetActive (false);
		Grid.ActiveInstance.Perimeter.MakeVisible (false);
		BuildModeUI.ActiveInstance.SetEnabled (false);
		DistanceCamera cam = Camera.main.GetComponent<DistanceCamera> ();
		cam.EnableInput (false);
		Hand.FreeAndHide ();
		BuildModeUI.ActiveInstance.TutorialSetConstructionCellID (0);
		BuildModeUI.ActiveInstance.SelectBuildingsDisabled = true;
		// More than one battle agent means the grunt is already trained alongside the first agent.
		// For example, with 2 battle agents this pushes level 4 and jumps to embarking.
		if (GameState.PlayerState.BattleAgentStates.Count > 1) {
			//start already finished
			setTutorialLevel (4);
			tutorialEmbark1 ();
			return;
		}
		if(getTavernstate() != null){
			Vector3 topos = tavernState.BuildingObject.transform.localPosition;
			cam.Focus (topos,80, 1f);
		}
		addGruntlistener(tutorialHireGrunts2);
		GruntLeft.show(LocalizationDB.GetStringForID(216), 1);
	}
	/// <summary>
	/// Polls every 0.2 seconds for the tavern. Build mode is enabled again only after the check
	/// passes, so it stays off during retries.
	/// </summary>
	private void tutorialHireGrunts2(){
		IngameUi.ActiveInstance.enableInteraction (false);
		BuildModeUI.ActiveInstance.SetEnabled (false);
		if(getTavernstate() == null){
			//retry
			Debug.Log("tavernstate not ready");
			Invoke ("tutorialHireGrunts2", 0.2f);
			return;
		}
		Vector3 topos = getTavernstate().BuildingObject.transform.localPosition;
		focusCamOnPos(topos,60,1f);
		Debug.Log ("tutorialHireGrunts2...");
		GruntLeft.slideOut ();
		BuildModeUI.ActiveInstance.SetEnabled (true);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback(tutorialHireGrunts3);
		Hand.pointAt3DObject (tavernState.BuildingObject, 0.21f, 0.22f, LocalizationDB.GetStringForID(224),0f-0.2f);
	}
	private void tutorialHireGrunts3(){
		IngameUi.ActiveInstance.enableInteraction (false);
		BuildModeUI.ActiveInstance.SetEnabled(false);
		BuildModeUI.ActiveInstance.Selection = getTavernstate ();
		BuildModeUI.ActiveInstance.Mover.Select (getTavernstate ());
		// Turns building selection back on after tutorialCannonball6 disabled it, so the tavern's
		// context menu can work.
		BuildModeUI.ActiveInstance.SelectBuildingsDisabled = false;
		BuildModeUI.ActiveInstance.ShowSelectionContextMenu ();
		ContextBuildings tbuild = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Hand.pointAt (tbuild.ButtonHireAgent, 0.2166748f, 0.2226677f, LocalizationDB.GetStringForID(226), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialHireGrunts4);
	}
	private void tutorialHireGrunts4(){
		Debug.Log ("tutorialHireGrunts4...");
		Hand.FreeAndHide ();
		// Polls every 0.2 seconds until the hire screen exists, and every 0.1 seconds until it has
		// a card.
		if (HireScreen.ActiveInstance == null) {
			Invoke("tutorialHireGrunts4", 0.2f);
			return;
		}
		List<GameObject> cards = HireScreen.ActiveInstance.Cards;
		if (cards.Count > 0) {
			AgentCard card = cards [0].GetComponent<AgentCard> ();
			tk2dUIItem btn = card.AgentButton;
			Hand.pointAt (btn, 0.42f, 0f, LocalizationDB.GetStringForID(228));
			Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialHireGrunts5);
		} else {
			Debug.Log ("Waiting...");
			Invoke ("tutorialHireGrunts4", 0.1f);
		}
	}
	private void tutorialHireGrunts5(){
		//1 already finished till now and hired one grunt
		if (GameState.PlayerState.BattleAgentStates.Count + GameState.PlayerState.QueuedAgentStates.Count < 3) {
			return;
		}
		Debug.Log ("tutorialHireGrunts5...");
		Hand.pointAt (HireScreen.ActiveInstance.instantButton, 0.4443755f, 0.1624156f, string.Empty, 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialHireGrunts6);
		// Schedules the forced click two seconds before the queued grunt's training would end,
		// taking TrainingDuration in seconds: a duration of 10 fires at 8 seconds. With no grunt
		// queued there is nothing to force.
		if (GameState.PlayerState.QueuedAgentStates.Count > 0) {
			Invoke ("autoForceGrunt", GameState.PlayerState.QueuedAgentStates[0].Template.TrainingDuration-2);
		}
	}
	/// <summary>
	/// Skips when more than two battle agents exist; otherwise it clicks the instant-finish button
	/// for the player.
	/// </summary>
	private void autoForceGrunt(){
		if (GameState.PlayerState.BattleAgentStates.Count > 2) {
			return;
		}
		Debug.Log ("autoForceGrunt...");
		Hand.simulateClick ();
		Hand.FreeAndHide ();
	}
	/// <summary>
	/// Pushes level 4, restores building selection, and blocks the build-mode UI through
	/// tutorialCollider. Camera input and build mode come back here for the first time since
	/// hideGui.
	/// </summary>
	private void tutorialHireGrunts6(){
		Debug.Log ("tutorialHireGrunts6...");
		Hand.FreeAndHide ();
		focusCamOnPos (GameState.PlayerState.HomeBaseState.BuildingObject.transform.localPosition, 100, 2f);
		setTutorialLevel (4);
		BuildModeUI.ActiveInstance.SelectBuildingsDisabled = false;
		setBuildmodeUiBlocked (true);
		IngameUi.ActiveInstance.StatsMenu.SetActive (true);
		DistanceCamera cam = Camera.main.GetComponent<DistanceCamera> ();
		cam.EnableInput (true);
		BuildModeUI.ActiveInstance.SetEnabled (true);
		Invoke ("tutorialEmbark1", 3f); 

	}
	private void disableBuildmodeUi(){
	}
	/// <summary>
	/// Entry point for level 4. The embark prompt waits for a grunt click.
	/// </summary>
	private void tutorialEmbark1(){
		IngameUi.ActiveInstance.enableInteraction (false);
		IngameUi.ActiveInstance.StatsMenu.SetActive (true);
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		addGruntlistener(tutorialEmbark2);
		GruntLeft.show (LocalizationDB.GetStringForID(229), 1);
	}
	/// <summary>
	/// Interaction is enabled last, after the hand is placed on the travel button, so the button
	/// can be pressed.
	/// </summary>
	private void tutorialEmbark2(){
		IngameUi.ActiveInstance.TravelMenu.SetActive (true);
		GruntLeft.slideOut ();
		focusCamOnPos (GameState.PlayerState.ShipState.BuildingObject.transform.position, 100, 1.5f);
		IngameUi.ActiveInstance.TravelMenu.SetActive (true);
		Hand.pointAt (IngameUi.ActiveInstance.travelBtn, 0f - 0.2471297f, 0.2414652f, LocalizationDB.GetStringForID(230), 0 - 0.1f, 0f);
		Hand.setFlippedHand (true);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialEmbark3);
		IngameUi.ActiveInstance.enableInteraction (true);
	}
	private void tutorialEmbark3(){
		Hand.FreeAndHide ();
		// Disables interaction while the scene changes and starts polling for the world map half a
		// second later.
		IngameUi.ActiveInstance.enableInteraction (false);
		Invoke ("tutorialWorldmap1", 0.5f);
	}
	/// <summary>
	/// Polls every 0.2 seconds until the explore UI exists and selection is no longer blocked.
	/// </summary>
	private void tutorialWorldmap1(){
		//wait for worldmap to load
		if (ExploreModeUI.ActiveInstance == null || ExploreModeUI.selectionBlocked) {
			Invoke ("tutorialWorldmap1", 0.2f);
			return;
		}
		Invoke ("tutorialWorldmap2", 0.1f);
	}
	/// <summary>
	/// If the player already owns island 0, scouting and battle are skipped and the flow goes
	/// straight to the return sequence. Otherwise the explore UI component is disabled while the
	/// grunt speaks.
	/// </summary>
	private void tutorialWorldmap2(){
		IslandWorldMap island = WorldMap.ActiveInstance.Islands [0];
		if (island.OwnerID == GameState.PlayerState.UserID) {
			tutorialWorldmapB1 ();
			return;
		}
		focusCamOnPos (new Vector3(-80,4.510887f,16.39247f), 210, 1);
		ExploreModeUI.ActiveInstance.enabled = false;
		addGruntlistener(tutorialWorldmap3);
		GruntLeft.show (LocalizationDB.GetStringForID(232),1);
	}
	/// <summary>
	/// The hand points at island 0 itself rather than at a UI item. The explore UI stays disabled
	/// so the map cannot react to other taps.
	/// </summary>
	private void tutorialWorldmap3(){
		GruntLeft.slideOut ();
		IslandWorldMap island = WorldMap.ActiveInstance.Islands [0];
		focusCamOnPos (island.transform.position, 140, 1f);
		Hand.pointAt3DObject (island.gameObject, 0f - 0.2f, 0.2f, LocalizationDB.GetStringForID(233), 0 - 0.3f, true);
		Hand.setFlippedHand (true);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialWorldmap4);
		ExploreModeUI.ActiveInstance.enabled = false;
	}
	/// <summary>
	/// Selects island 0 from code, then points at the scout button on the context menu.
	/// </summary>
	private void tutorialWorldmap4(){
		Hand.FreeAndHide ();
		IslandWorldMap island = WorldMap.ActiveInstance.Islands [0];
		island.SetSelected (true);
		ContextBuildings tbuild = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Hand.pointAt (tbuild.ButtonScout, 0.2166748f, 0.2226677f, LocalizationDB.GetStringForID(234), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback(tutorialWorldmap5);
	}
	/// <summary>
	/// Turns the explore UI back on before moving on to the battle prompt.
	/// </summary>
	private void tutorialWorldmap5(){
		Hand.FreeAndHide();
		ExploreModeUI.ActiveInstance.enabled = true;
		tutorialBattle1 ();
	}
	/// <summary>
	/// Polls every 0.1 seconds until the start-battle button is active.
	/// </summary>
	private void tutorialBattle1(){
		if (!IngameUi.ActiveInstance.startBattleModeBtn.gameObject.activeSelf) {
			Debug.Log("tut waiting for startBattleModeBtn");
			Invoke("tutorialBattle1",0.1f);
			return;
		}
		IngameUi.ActiveInstance.enableInteraction (true);
		Hand.pointAt (IngameUi.ActiveInstance.startBattleModeBtn, 0.2166748f, 0.2226677f, LocalizationDB.GetStringForID(236), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialBattle2);
	}
	/// <summary>
	/// Uses Unity's object-to-bool test for the menu, and needs at least two cards because card 1
	/// is used. Pirate spawning is held back from this point on.
	/// </summary>
	private void tutorialBattle2(){
		Hand.FreeAndHide ();
		IngameUi.ActiveInstance.enableInteraction (false);
		if (!BattleMenu.ActiveInstance) {
			Debug.Log("tut waiting for BattleMenu");
			Invoke("tutorialBattle2",0.1f);
			return;
		}
		if(BattleMenu.ActiveInstance.Cards.Count < 2){
			Debug.Log("tut waiting for BattleMenu cards");
			Invoke("tutorialBattle2",0.1f);
			return;
		}

		BattleCard card = BattleMenu.ActiveInstance.Cards [1];
		Hand.pointAt (card.ClickTarget, 0.2166748f, 0.2226677f, LocalizationDB.GetStringForID(237), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialBattle3);
		_preventPirateSpawning = true;
	}
	private void tutorialBattle3(){
		_preventBattlecardChange = true;
		BattleCard card = BattleMenu.ActiveInstance.Cards [1];
		BattleMenu.ActiveInstance.SetSelectedCard (card);
		BuildingState tstate = null;
		// The loop does not break, so if the opponent has several buildings of TypeID 5, the last
		// one is used.
		foreach (BuildingState state in GameState.OpponentState.BuildingStates) {
			if (state.Template.TypeID == 5){
				tstate = state;
			}
		}
		// Stores the hand's replacement collider as the tutorial collider, then points the hand at
		// the opponent building and moves the camera there.
		IngameUi.ActiveInstance.tutorialCollider = Hand.replacementButton.collider;
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialBattle4);
		Hand.pointAt3DObject (tstate.BuildingObject, 0.21f, 0.22f, LocalizationDB.GetStringForID(238));
		focusCamOnPos (tstate.BuildingObject.transform.position,150, 1f);
	}
	/// <summary>
	/// True stores a new Collider in IngameUi's tutorialCollider and false clears it. This class
	/// only calls it with true.
	/// </summary>
	private void setBuildmodeUiBlocked(bool value){
		if (value) {
			IngameUi.ActiveInstance.tutorialCollider = new Collider();
		} else {
			IngameUi.ActiveInstance.tutorialCollider = null;
		}
	}
	/// <summary>
	/// Empty scene object used as a 3D pointing target. It is created in tutorialBattle4 and
	/// destroyed in tutorialBattle5.
	/// </summary>
	private GameObject positionerObject = null;
	private void tutorialBattle4(){
	  // Clears the collider before freeing the hand. It then lets cards change again, selects card
	  // 0 and allows pirate spawning before pointing at the fixed placement spot.
	  IngameUi.ActiveInstance.tutorialCollider = null;
		Hand.FreeAndHide ();
		_preventBattlecardChange = false;
		BattleCard card = BattleMenu.ActiveInstance.Cards [0];
		BattleMenu.ActiveInstance.SetSelectedCard (card);
		_preventPirateSpawning = false;
		positionerObject = new GameObject ();
		positionerObject.transform.position = new Vector3 (-19, 0, -9.6f);
		focusCamOnPos (positionerObject.transform.position,100, 1f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialBattle5);
		Hand.pointAt3DObject (positionerObject, 0f - 0.1f, 0.15f, LocalizationDB.GetStringForID(239), 0 - 0.1f);
		Hand.setFlippedHand (true);
		// Set again only after the new pointAt, so the collider belongs to the hand's latest
		// target.
		IngameUi.ActiveInstance.tutorialCollider = Hand.replacementButton.collider;
	}
	/// <summary>
	/// Clears the collider and interaction, removes the helper object, and waits one second before
	/// the world-map return sequence.
	/// </summary>
	private void tutorialBattle5(){
		IngameUi.ActiveInstance.tutorialCollider = null;
		IngameUi.ActiveInstance.enableInteraction (false);
		Hand.FreeAndHide ();
		Destroy (positionerObject);
		Invoke ("tutorialWorldmapB1", 1f);
	}
	/// <summary>
	/// Reached both after the battle and directly from tutorialWorldmap2. It polls every 0.5
	/// seconds until explore mode is active and selection is unblocked, then pushes level 8.
	/// </summary>
	private void tutorialWorldmapB1(){
		//wait for worldmap to load
		if (GameState.ActiveMode != GameState.EXPLOREMODE || ExploreModeUI.selectionBlocked) {
			Invoke ("tutorialWorldmapB1", 0.5f);
			return;
		}
		setTutorialLevel (8);
		Debug.Log ("WORLDMAP LOADED");
		Invoke ("tutorialWorldmapB2", 1f);
		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive(true);
		// Selection is blocked right after the check that waited for it to be free. Each following
		// world-map step blocks it again.
		ExploreModeUI.BlockSelection(true);
	}
	private void tutorialWorldmapB2(){
		Debug.Log ("tutorialWorldmapB2");
		focusCamOnPos (new Vector3 (-26, -3, 10.78f), 80, 3f);
		addGruntlistener(tutorialWorldmapB2b);
		GruntLeft.show (LocalizationDB.GetStringForID(240), 1);
		ExploreModeUI.BlockSelection(true);
	}
	private void tutorialWorldmapB2b(){
		Debug.Log ("tutorialWorldmapB2b");
		// Swaps the listener to tutorialWorldmapB3 and shows a second bubble on the next grunt
		// click.
		addGruntlistener(tutorialWorldmapB3);
		GruntLeft.show(LocalizationDB.GetStringForID(251), 0);
		ExploreModeUI.BlockSelection(true);
	}
	/// <summary>
	/// The travel button's confirm leads to tutorialHome2a, which is also Start's entry point for
	/// level 8.
	/// </summary>
	private void tutorialWorldmapB3(){
		GruntLeft.slideOut ();
		Hand.pointAt (IngameUi.ActiveInstance.travelBtn, 0f - 0.2471297f, 0.2414652f, LocalizationDB.GetStringForID(241), 0 - 0.1f, 0f);
		Hand.setFlippedHand (true);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialHome2a);
		IngameUi.ActiveInstance.enableInteraction (true);
		ExploreModeUI.BlockSelection(true);
	}
	/// <summary>
	/// Entry point for level 8. Interaction and build mode stay off until the grunt is clicked.
	/// </summary>
	private void tutorialHome2a(){
		Hand.FreeAndHide ();
		IngameUi.ActiveInstance.enableInteraction (false);
		BuildModeUI.ActiveInstance.SetEnabled (false);
		addGruntlistener(tutorialHome2b);
		GruntLeft.show (LocalizationDB.GetStringForID(242), 1);
	}
	/// <summary>
	/// Restores the menus, hides chat and the builder icon, keeps build mode off, and points at the
	/// shop button.
	/// </summary>
	private void tutorialHome2b(){
		GruntLeft.slideOut ();
		Hand.FreeAndHide ();
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		IngameUi.ActiveInstance.TravelMenu.SetActive (true);
		IngameUi.ActiveInstance.StatsMenu.SetActive (true);
		ChatScreen.ActiveInstance.gameObject.SetActive (false);
		BuilderIcon.ActiveInstance.gameObject.SetActive (false);
		BuildModeUI.ActiveInstance.SetEnabled (false);
		Hand.pointAt (IngameUi.ActiveInstance.shopBtn, 0.3f, 0.3f, LocalizationDB.GetStringForID(222), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialHome2c);
		IngameUi.ActiveInstance.enableInteraction (true);
	}
	/// <summary>
	/// Opens the resource tab by message and reads the cards half a second later.
	/// </summary>
	private void tutorialHome2c(){
		IngameUi.ActiveInstance.shopWindowLayout.gameObject.SendMessage ("openResource");
		Invoke ("tutorialHome2d", 0.5f);
	}
	/// <summary>
	/// If the first resource card is at its maximum amount, it goes straight to the second card.
	/// Otherwise it points at the buy button and presets construction cell 49. It polls every 0.5
	/// seconds until cards exist.
	/// </summary>
	private void tutorialHome2d(){
		IngameUi.ActiveInstance.enableInteraction (false);
		PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().setMuted(false);
		List<GameObject> cards = IngameUi.ActiveInstance.shopWindowLayout.GetComponent<ShopUi> ().Cards;
		if (cards.Count > 0) {
			ShopCard card = cards [0].GetComponent<ShopCard> ();
			if(card.AtMaximumAmount){
				tutorialHome2i();
			} else {
				tk2dUIItem btn = card.buyBtn;
				Hand.pointAt (btn, 0.2207947f, 0 - 0.0561409f, LocalizationDB.GetStringForID(243), 0 - 0.2f, 0f);
				Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialHome2e);
				BuildModeUI.ActiveInstance.TutorialSetConstructionCellID(49);
			}
		} else {
			Debug.Log ("Waiting...");
			Invoke ("tutorialHome2d", 0.5f);
		}
	}
	/// <summary>
	/// Same build-confirm setup as the earlier build steps, with a camera distance of 80.
	/// </summary>
	private void tutorialHome2e(){
		Debug.Log ("tutorialHome2e...");
		Vector3 topos = BuildModeUI.ActiveInstance.Selection.BuildingObject.transform.localPosition;
		focusCamOnPos(topos,80,1f);
		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (false);
		_tutorialGuiState = 3;
		BuildModeUI.ActiveInstance.Mover.Select (BuildModeUI.ActiveInstance.Selection);
		ContextBuildings tbuild = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Hand.pointAt (tbuild.ButtonBuildConfirm, 0.2166748f, 0.2226677f, LocalizationDB.GetStringForID(221), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialHome2f);
		PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().setMuted(true);
		SoundHelper.setMuted(true);
	}
	/// <summary>
	/// Polls every 0.2 seconds for the TypeID 2 building. It then pushes level 9, finishes
	/// construction instantly and fills its cells.
	/// </summary>
	private void tutorialHome2f(){
		if (getGoldminestate () == null) {
			Debug.Log ("getGoldminestate not ready");
			Invoke ("tutorialHome2f", 0.2f);
			return;
		}
		Debug.Log ("tutorialHome2f...");
		Hand.FreeAndHide();
		setTutorialLevel (9);
		SoundHelper.setMuted(false);
		BuildModeUI.ActiveInstance.InstantCompleteBuildingActivity (goldmineState);
		Grid.ActiveInstance.FillCells (goldmineState);
		Invoke ("tutorialHome2g", 1);
	}
	/// <summary>
	/// Entry point for level 9, and also the step after the first resource building.
	/// </summary>
	private void tutorialHome2g(){
		GruntLeft.slideOut ();
		Hand.FreeAndHide ();
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		IngameUi.ActiveInstance.TravelMenu.SetActive (true);
		IngameUi.ActiveInstance.StatsMenu.SetActive (true);
		ChatScreen.ActiveInstance.gameObject.SetActive (false);
		BuilderIcon.ActiveInstance.gameObject.SetActive (false);
		BuildModeUI.ActiveInstance.SetEnabled (false);
		Hand.pointAt (IngameUi.ActiveInstance.shopBtn, 0.3f, 0.3f, LocalizationDB.GetStringForID(244), 0, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialHome2h);
		IngameUi.ActiveInstance.enableInteraction (true);
	}
	/// <summary>
	/// Opens the resource tab without going through a confirm on the shop button, then reads the
	/// cards after half a second.
	/// </summary>
	private void tutorialHome2h(){
		IngameUi.ActiveInstance.enableInteraction (false);
		IngameUi.ActiveInstance.shopWindowLayout.gameObject.SendMessage ("openResource");
		Invoke ("tutorialHome2i", 0.5f);
	}
	/// <summary>
	/// Needs at least two cards because card 1 is used. If that card is at its maximum amount, all
	/// windows are closed and the flow jumps to tutorialFinishA. Otherwise it presets cell 53.
	/// </summary>
	private void tutorialHome2i(){
		PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().setMuted(false);
		List<GameObject> cards = IngameUi.ActiveInstance.shopWindowLayout.GetComponent<ShopUi> ().Cards;
		if (cards.Count > 1) {
			ShopCard card = cards [1].GetComponent<ShopCard> ();
			if (card.AtMaximumAmount) {
				WindowManager.closeAllWindows ();
				tutorialFinishA ();
			} else {
				tk2dUIItem btn = card.buyBtn;
				Hand.pointAt (btn, 0.2207947f, 0 - 0.0561409f, LocalizationDB.GetStringForID(245), 0 - 0.2f, 0f);
				Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialHome2j);
				BuildModeUI.ActiveInstance.TutorialSetConstructionCellID (53);
			}
		} else {
			Debug.Log ("Waiting...");
			Invoke ("tutorialHome2i", 0.5f);
		}
	}
	/// <summary>
	/// Same build-confirm setup, this time for the second resource building.
	/// </summary>
	private void tutorialHome2j(){
		Debug.Log ("tutorialHome2j...");
		Vector3 topos = BuildModeUI.ActiveInstance.Selection.BuildingObject.transform.localPosition;
		focusCamOnPos(topos,80,1f);
		_tutorialGuiState = 3;
		BuildModeUI.ActiveInstance.Mover.Select (BuildModeUI.ActiveInstance.Selection);
		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (false);
		ContextBuildings tbuild = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
		Hand.pointAt (tbuild.ButtonBuildConfirm, 0.2166748f, 0.2226677f, LocalizationDB.GetStringForID(221), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialHome2k);
		PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().setMuted(true);
		SoundHelper.setMuted(true);
	}
	/// <summary>
	/// Polls every 0.2 seconds for the TypeID 3 building, then pushes level 10 and hands the GUI
	/// back by setting state -1.
	/// </summary>
	private void tutorialHome2k(){
		if (getRoasterstate () == null) {
			Debug.Log ("getRoasterstate not ready");
			Invoke ("tutorialHome2k", 0.2f);
			return;
		}
		Debug.Log ("tutorialHome2k...");
		Hand.FreeAndHide();
		SoundHelper.setMuted(false);
		BuildModeUI.ActiveInstance.InstantCompleteBuildingActivity (roasterState);
		Grid.ActiveInstance.FillCells (roasterState);
		setTutorialLevel (10);
		Invoke ("tutorialFinishA", 1);
		_tutorialGuiState = -1;
	}
	/// <summary>
	/// Entry point for level 10. It restores menus, sound and the settings button before the
	/// closing bubbles.
	/// </summary>
	private void tutorialFinishA(){
		Debug.Log ("tutorialFinishA...");
		BuildModeUI.ActiveInstance.SetEnabled (true);
		Hand.FreeAndHide ();
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		IngameUi.ActiveInstance.StatsMenu.SetActive (true);
		IngameUi.ActiveInstance.TravelMenu.SetActive (true);
		PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().setMuted(false);
		SoundHelper.setMuted(false);
		BuildModeUI.ActiveInstance.TutorialSetConstructionCellID (-1);
		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (true);
		addGruntlistener(tutorialAchievements1);
		GruntLeft.show(LocalizationDB.GetStringForID(246), 1);
	}
	/// <summary>
	/// Repeats the restoring calls from tutorialFinishA, then shows the next bubble, which leads to
	/// the achievements prompt.
	/// </summary>
	private void tutorialAchievements1(){
		Debug.Log ("tutorialAchievements1...");
		BuildModeUI.ActiveInstance.SetEnabled (true);
		Hand.FreeAndHide ();
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		IngameUi.ActiveInstance.StatsMenu.SetActive (true);
		IngameUi.ActiveInstance.TravelMenu.SetActive (true);
		PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().setMuted(false);
		SoundHelper.setMuted(false);
		BuildModeUI.ActiveInstance.TutorialSetConstructionCellID (-1);
		addGruntlistener(tutorialAchievements2);
		GruntLeft.show(LocalizationDB.GetStringForID(247), 0);
	}
	/// <summary>
	/// Interaction is enabled so that the achievements button can be pressed under the hand.
	/// </summary>
	private void tutorialAchievements2(){
		Debug.Log ("tutorialAchievements2...");
		GruntLeft.slideOut ();
		Hand.pointAt (IngameUi.ActiveInstance.achievementsBtn,0.17f,0.17f, LocalizationDB.GetStringForID(252), 0f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialAchievements3);
		IngameUi.ActiveInstance.enableInteraction (true);
	}
	private void tutorialAchievements3(){
		//wait until the achievements screen and its cards are available
		AchievementsScreen screen = AchievementsScreen.ActiveInstance;
		if(screen == null || screen.Cards.Count < 1){
			// Polls every 0.2 seconds.
			Invoke ("tutorialAchievements3", 0.2f);
			return;
		}
		Debug.Log ("tutorialAchievements3...");
		AchievementCard card = screen.Cards [0].GetComponent<AchievementCard> ();
		Hand.pointAt (card.claimButton, 0.28f, 0.17f, LocalizationDB.GetStringForID(253), 0.2f, 0f);
		Hand.ExecuteConfirmCallback = new TutorialMouseHand.ConfirmCallback (tutorialAchievements4);
		Hand.targetItem = null;
		Hand.fullscreenCollider ();
		IngameUi.ActiveInstance.enableInteraction (true);
	}
	//end of tutorial
	private void tutorialAchievements4(){
		// Closes the achievements screen and pushes level 11. Level 99 is pushed only when the
		// final bubble is clicked, so leaving before that click leaves the stored level at 11.
		Hand.FreeAndHide ();
		AchievementsScreen.ActiveInstance.CloseWindow ();
		setTutorialLevel(11);
		addGruntlistener(endTutorial);
		GruntLeft.show(LocalizationDB.GetStringForID(254),1);
	}
	/// <summary>
	/// Pushes 99, which is above 50, so isActive is false and Start skips everything once the reply
	/// arrives. It then undoes each restriction the steps applied: listeners, GUI state, menus,
	/// chat, builder icon, perimeter, construction cell, camera input, tutorial collider,
	/// interaction, and the explore UI if one exists.
	/// </summary>
	private void endTutorial(){
		setTutorialLevel(99);
		GruntLeft.slideOut ();
		clearGruntlisteners ();
		_tutorialGuiState = -1;
		IngameUi.ActiveInstance.PlayerMenu.SetActive (true);
		IngameUi.ActiveInstance.StatsMenu.SetActive (true);
		IngameUi.ActiveInstance.TravelMenu.SetActive (true);
		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (true);
		ChatScreen.ActiveInstance.gameObject.SetActive (true);
	    BuilderIcon.ActiveInstance.gameObject.SetActive (true);
		BuildModeUI.ActiveInstance.SetEnabled(true);
		Grid.ActiveInstance.Perimeter.MakeVisible (true);
		BuildModeUI.ActiveInstance.TutorialSetConstructionCellID (-1);
		DistanceCamera cam = Camera.main.GetComponent<DistanceCamera> ();
		cam.EnableInput (true);
		IngameUi.ActiveInstance.tutorialCollider = null;
		IngameUi.ActiveInstance.enableInteraction (true);
		if (ExploreModeUI.ActiveInstance != null) {
			ExploreModeUI.ActiveInstance.enabled = true;
		}
	}
}
