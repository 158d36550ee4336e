/*
 * Runs the alliance window, which lets a player found or configure an alliance, browse alliances
 * when not a member, and manage members once in one. Button handlers send requests through
 * PlayerAlliance and return at once. Update then reads PlayerAlliance.LastAction and LastErrorCode
 * once no response is pending, rebuilds the alliance list or redraws the panels, and clears that
 * result. The join type and minimum skulls are kept locally in CurrentJoinType and
 * CurrentMinSkulls and only sent by Modify or Create. Member and alliance rows are clones of
 * hidden prefab layouts, stacked downward inside scrollable areas.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityBSONClient;

public class AllianceScreen : MonoBehaviour {
	/// <summary>
	/// Static handle to the open window, set in Start; other code reaches the screen through
	/// ActiveInstance.
	/// </summary>
	private static AllianceScreen activeInstance = null;
	public static AllianceScreen ActiveInstance { get { return activeInstance; } }
	public tk2dUIItem closeBtn;
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dUIItem backGround;
	public tk2dUIItem tab1;
	public tk2dTextMesh tabFoundLabel;
	public tk2dTextMesh tabJoinLabel;
	public tk2dUITextInput allianceNameInput;
	public tk2dUIItem createAllianceBtn;
	public tk2dTextMesh createAllianceLabel;
	public tk2dTextMesh createAllianceAmount;
	public tk2dTextMesh allianceNameDisplay;
	public tk2dTextMesh labelNameInput;
	public tk2dTextMesh labelJoinType;
	public tk2dTextMesh labelMinSkulls;
	public tk2dTextMesh joinTypeTextMesh;
	public tk2dTextMesh minSkullsTextMesh;
	public tk2dUIItem StatusToggleControl;
	public tk2dUIItem minSkullsDownControl;
	public tk2dUIItem minSkullsUpControl;
	public tk2dUIItem btnChangeStatus;
	public tk2dTextMesh btnChangeStatusLabel;
	public tk2dSprite iconSprite;
	public tk2dUIItem btnLeaveAlliance;
	public tk2dTextMesh btnLeaveAllianceLabel;
	public tk2dUIItem btnKickMember;
	public tk2dTextMesh btnKickMemberLabel;

	public GameObject clanMemberContent;
	public GameObject NoClanMemberContent;
	public GameObject ClanDetailContent;
	public GameObject UserActions;

	public tk2dUILayout memberCardPrefab;
	public tk2dUIScrollableArea MembersScrollableArea;
	public tk2dUILayout allianceCardPrefab;
	public tk2dUIScrollableArea allianceListScrollableArea;

	public tk2dTextMesh AlistCaptionRank;
	public tk2dTextMesh AlistCaptionName;
	public tk2dTextMesh AlistCaptionSkulls;
	public tk2dTextMesh AlistCaptionMinSkulls;
	public tk2dTextMesh NoAlliancePossibleText;
	public tk2dTextMesh klickOnMemberText;
	public tk2dUIItem PromoteMemberBtn;
	public tk2dTextMesh PromoteMemberLabel;
	public tk2dUIItem DegradeMemberBtn;
	public tk2dTextMesh DegradeMemberLabel;
	public tk2dUIItem VisitMemberBtn;
	public tk2dTextMesh VisitMemberLabel;
	
	private BuildingState buildingState;
	/// <summary>
	/// Local join type being edited, cycled 0 to 2. It is compared with PlayerAlliance.Status to
	/// decide whether the change button shows.
	/// </summary>
	private int CurrentJoinType = 0;
	/// <summary>
	/// Local minimum-skulls value, kept between 0 and MaxMinSkulls by StepSkulls and changed in
	/// steps of StepMinSkulls.
	/// </summary>
	private int CurrentMinSkulls = 0;
	private int MaxMinSkulls = 5000;
	private int StepMinSkulls = 100;

	/// <summary>
	/// Zero while no skull button is held, otherwise plus or minus StepMinSkulls; Update applies it
	/// while it is non-zero.
	/// </summary>
	private int CurrentMinSkullStep = 0;
	/// <summary>
	/// Time held since the last step; StepSkulls runs each time it reaches skullStepHoldTime.
	/// </summary>
	private float currentSkullStepHoldTime = 0f;
	private float skullStepHoldTime = 0.1f;
	/// <summary>
	/// Row heights used to stack cards; both are measured from the prefab bounds in Start.
	/// </summary>
	private float memberCardHeight = 0.1f;
	private float allianceCardHeight = 0.1f;

	private List<GameObject> membercards = new List<GameObject>();
	private List<GameObject> alliancecards = new List<GameObject>();
	/// <summary>
	/// Set by ShowUserActions and cleared by kickSelectedMember; the visit, promote, demote and
	/// kick handlers read the member data through it.
	/// </summary>
	private AllianceMemberCard currentSelectedMembercard = null;


	#region unity methods
	void Start () {
		activeInstance = this;
		createAllianceLabel.text = LocalizationDB.GetStringForID(106);
		createAllianceAmount.text = GameConfiguration.AllianceFoundGold.ToString();
		labelNameInput.text = LocalizationDB.GetStringForID(109);
		labelJoinType.text = LocalizationDB.GetStringForID(113);
		labelMinSkulls.text = LocalizationDB.GetStringForID(114);
		btnChangeStatusLabel.text = LocalizationDB.GetStringForID(116);
		btnLeaveAllianceLabel.text = LocalizationDB.GetStringForID(125);
		NoAlliancePossibleText.text = LocalizationDB.GetStringForID(130);
		AlistCaptionRank.text = LocalizationDB.GetStringForID(79);
		AlistCaptionName.text = LocalizationDB.GetStringForID(78);
		AlistCaptionSkulls.text = LocalizationDB.GetStringForID(5);
		AlistCaptionMinSkulls.text = LocalizationDB.GetStringForID(128);
		klickOnMemberText.text = LocalizationDB.GetStringForID(173);
		PromoteMemberLabel.text = LocalizationDB.GetStringForID(185);
		DegradeMemberLabel.text = LocalizationDB.GetStringForID(184);
		VisitMemberLabel.text = LocalizationDB.GetStringForID(162);
		// The prefabs are hidden so that only activated clones show; their bounds still give the
		// row height, for example max y 0.5 and min y 0.3 give 0.2.
		memberCardPrefab.gameObject.SetActive(false);
		memberCardHeight = memberCardPrefab.GetMaxBounds().y - memberCardPrefab.GetMinBounds().y;
		allianceCardPrefab.gameObject.SetActive(false);
		allianceCardHeight = allianceCardPrefab.GetMaxBounds().y - allianceCardPrefab.GetMinBounds().y;
	}
	
	void OnEnable()
	{
		// Background clicks close the window, just as the close button does.
		closeBtn.OnClick += OnCloseBtnClicked;
		backGround.OnClick += OnCloseBtnClicked;
		createAllianceBtn.OnClick += OnCreateBtnClicked;
		StatusToggleControl.OnClick += OnJointypeControlClicked;
		// The skull buttons use press and release, not click, so that holding one keeps stepping
		// the value.
		minSkullsDownControl.OnDown += onMinskullsDownDown;
		minSkullsDownControl.OnUp += onStepSkullsUp;
		minSkullsUpControl.OnDown += onMinskullsUpDown;
		minSkullsUpControl.OnUp += onStepSkullsUp;
		btnChangeStatus.OnClick += OnChangeStatusClicked;
		btnLeaveAlliance.OnClick += OnLeaveAllianceClicked;
		btnKickMember.OnClick += OnKickMemberClicked;
		VisitMemberBtn.OnClick += OnVisitMemberClicked;
		PromoteMemberBtn.OnClick += OnPromoteMemberClicked;
		DegradeMemberBtn.OnClick += OnDegradeMemberClicked;
		// The change button stays hidden until checkChangeButtonVisibility finds an edit that
		// differs from the stored values.
		btnChangeStatus.gameObject.SetActive(false);
		setNoMemberSelected();
	}

	void OnDisable()
	{
		closeBtn.OnClick -= OnCloseBtnClicked;
		backGround.OnClick -= OnCloseBtnClicked;
		createAllianceBtn.OnClick -= OnCreateBtnClicked;
		StatusToggleControl.OnClick -= OnJointypeControlClicked;
		minSkullsDownControl.OnDown -= onMinskullsDownDown;
		minSkullsDownControl.OnUp -= onStepSkullsUp;
		minSkullsUpControl.OnDown -= onMinskullsUpDown;
		minSkullsUpControl.OnUp -= onStepSkullsUp;
		btnChangeStatus.OnClick -= OnChangeStatusClicked;
		btnLeaveAlliance.OnClick -= OnLeaveAllianceClicked;
		btnKickMember.OnClick -= OnKickMemberClicked;
		PromoteMemberBtn.OnClick -= OnPromoteMemberClicked;
		DegradeMemberBtn.OnClick -= OnDegradeMemberClicked;
		VisitMemberBtn.OnClick -= OnVisitMemberClicked;
	}
	
	void Update()
	{
		// The first step only comes after skullStepHoldTime of holding, not on the press. The
		// timer is not reset on release, so a leftover fraction carries into the next hold.
		if( CurrentMinSkullStep != 0 ) {
			currentSkullStepHoldTime += Time.deltaTime;
			if( currentSkullStepHoldTime >= skullStepHoldTime ) {
				StepSkulls();
				currentSkullStepHoldTime = 0f;
			}
		}
		// Results are only read once the pending request has finished.
		if (PlayerAlliance.WaitingForResponse) {
			return;
		}
		// The loop only ends once LastAction reads None after ClearLastErrorCodeAndAction is
		// called.
		while ( PlayerAlliance.LastAction != PlayerAlliance.ActionType.None ) {
			switch (PlayerAlliance.LastAction) {
				// A failed list request leaves the old cards in place.
				case PlayerAlliance.ActionType.List: {
					if (PlayerAlliance.LastErrorCode == -1)
						FillAlliancesList();
					break;
				}
				// Errors from an Update request are ignored here; on success the panels are
				// redrawn.
				case PlayerAlliance.ActionType.Update:
				{
					if (PlayerAlliance.LastErrorCode == -1)
						UpdateAllianceStatus (PlayerAlliance.LastAction, PlayerAlliance.LastErrorCode);
                    break;
                }
				// Every other action, successful or not, goes to UpdateAllianceStatus, which shows
				// the matching message or redraws the panels.
				default:
				{
					UpdateAllianceStatus (PlayerAlliance.LastAction, PlayerAlliance.LastErrorCode);
					break;
				}
			}
			PlayerAlliance.ClearLastErrorCodeAndAction ();
		}
	}
	#endregion


	#region Users visit/rank/degrade/kick
	void OnVisitMemberClicked()
	{
		// Fills the shared opponent state from the selected card before the visit command is sent.
		// The snapshot IDs are reset to -1 first.
		UserState OpponentState = GameState.OpponentState;
		OpponentState.Clear ();
		OpponentState.UserID = currentSelectedMembercard.entry.member.userRef;
		OpponentState.Name = currentSelectedMembercard.entry.member.name;
		OpponentState.ExperiencePoints = currentSelectedMembercard.entry.member.xp;
		OpponentState.Skulls = currentSelectedMembercard.entry.member.skulls;
		GameState.SetOpponentSnapshotID (-1, -1);
		CommandQueue.PushToServer (new ServerCmdIslandVisit(false,
		                                                    -1,
		                                                    currentSelectedMembercard.entry.member.userRef,
		                                                    currentSelectedMembercard.entry.member.userPid,
		                                                    currentSelectedMembercard.entry.member.userServerRef,
		                                                    -1));
		// Closing also destroys this window, so nothing runs here after the visit is queued.
		OnCloseBtnClicked ();
	}
	
	void OnPromoteMemberClicked()
	{
		// Players with a rank number above 2 can't change ranks, and they get an alert instead.
		if (PlayerAlliance.PlayerRank > 2) {
			OnscreenMessages.ActiveInstance.Enqueue (LocalizationDB.GetStringForID (186), OnscreenMessages.ActiveInstance.alertColor);
			return;
		}
		// A member above rank 2 moves one step at once, for example from 4 to 3. Moving rank 2 to
		// rank 1 is only allowed for a rank 1 player, and only after a confirm dialog. A rank 1
		// member falls through with no effect.
		if (currentSelectedMembercard.entry.member.rank > 2) {
			PlayerAlliance.Rank (currentSelectedMembercard.entry.member.userRef, 
			                     currentSelectedMembercard.entry.member.userPid,
			                     currentSelectedMembercard.entry.member.userServerRef,
			                     currentSelectedMembercard.entry.member.rank - 1);
		} else if (currentSelectedMembercard.entry.member.rank == 2 && PlayerAlliance.PlayerRank == 1) {
			ConfirmScreen cs = ConfirmScreen.create ();
			cs.Setup (LocalizationDB.GetStringForID (190), 0, 0, true, false, string.Empty);
			// Runs only if the player confirms; the request then uses the card that is still
			// selected.
			cs.ExecuteConfirmCallback = rankupVice;
		}
	}

	/// <summary>
	/// Same rank request as the direct case in OnPromoteMemberClicked, split out so that it can
	/// serve as the confirm callback.
	/// </summary>
	void rankupVice()
	{
		PlayerAlliance.Rank (currentSelectedMembercard.entry.member.userRef, 
		                     currentSelectedMembercard.entry.member.userPid,
		                     currentSelectedMembercard.entry.member.userServerRef,
		                     currentSelectedMembercard.entry.member.rank - 1);
	}
	
	void OnDegradeMemberClicked()
	{
		if (PlayerAlliance.PlayerRank > 2) {
			OnscreenMessages.ActiveInstance.Enqueue (LocalizationDB.GetStringForID (186), OnscreenMessages.ActiveInstance.alertColor);
			return;
		}
		// Rank 5 is the largest number, so it can't go one step further.
		if (currentSelectedMembercard.entry.member.rank == 5)
			return;
		// Raises the rank number by one, for example from 2 to 3. A rank 1 member is never changed
		// here.
		if (currentSelectedMembercard.entry.member.rank > 1) {
			PlayerAlliance.Rank (currentSelectedMembercard.entry.member.userRef, 
			                     currentSelectedMembercard.entry.member.userPid,
			                     currentSelectedMembercard.entry.member.userServerRef,
			                     currentSelectedMembercard.entry.member.rank + 1);
		}
	}

	/// <summary>
	/// Hides the action panel and shows the hint to pick a member again.
	/// </summary>
	void setNoMemberSelected()
	{
		klickOnMemberText.gameObject.SetActive (true);
		UserActions.SetActive (false);
	}

	void OnKickMemberClicked()
	{
		PlayerAlliance.Kick (currentSelectedMembercard.entry.member.userRef, 
		                     currentSelectedMembercard.entry.member.userPid,
		                     currentSelectedMembercard.entry.member.userServerRef);
	}
	#endregion
	
	public void ShowUserActions(AllianceMemberCard card) {
		// Your own card only offers leave; the other actions need a different member.
		bool isOwnMember = (card.entry.member.userRef == GameState.PlayerState.UserID);
		btnLeaveAlliance.gameObject.SetActive (isOwnMember);
		// Kick needs a member above rank 1 and a player rank number of 1 or 2.
		btnKickMember.gameObject.SetActive (!isOwnMember && 
		                                    card.entry.member.rank > 1 && 
		                                    PlayerAlliance.PlayerRank < 3);
		// Because && binds tighter than ||, this shows either for another member above rank 2 when
		// the player is rank 1 or 2, or for any rank-2 card when the player is rank 1.
		PromoteMemberBtn.gameObject.SetActive (!isOwnMember && 
		                                       card.entry.member.rank > 2 && 
		                                       PlayerAlliance.PlayerRank < 3 || 
		                                       card.entry.member.rank == 2 && 
		                                       PlayerAlliance.PlayerRank == 1);
		// Demote is offered for ranks 2 to 4, matching the limits in OnDegradeMemberClicked.
		DegradeMemberBtn.gameObject.SetActive (!isOwnMember && 
		                                       card.entry.member.rank > 1 && 
		                                       card.entry.member.rank < 5 &&
		                                       PlayerAlliance.PlayerRank < 3);
		VisitMemberBtn.gameObject.SetActive (!isOwnMember);
		currentSelectedMembercard = card;
		klickOnMemberText.gameObject.SetActive (false);
		UserActions.SetActive (true);
		// The kick label has the member's name put in place of [NAME].
		btnKickMemberLabel.text = LocalizationDB.GetStringForID(164).Replace("[NAME]", card.entry.member.name);

		// visually show which user is selected
		foreach (GameObject memberCardObject in membercards) {
			AllianceMemberCard memberCard = memberCardObject.GetComponent<AllianceMemberCard>();
			if (memberCard != null) {
				memberCard.setSelected(false);
			}
		}
		// Every card is cleared first, so only this card shows as selected.
		card.setSelected (true);
	}
	
	void OnChangeStatusClicked()
	{
		// If neither value differs from the stored ones, an alert shows and no request is sent.
		if (CurrentMinSkulls == PlayerAlliance.MinSkullsToEnter && CurrentJoinType == PlayerAlliance.Status) {
			OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(120), OnscreenMessages.ActiveInstance.alertColor);
			return;
		}
		// A second request is not sent while one is pending.
		if (PlayerAlliance.WaitingForResponse) {
			return;
		}
		PlayerAlliance.Modify(CurrentJoinType, CurrentMinSkulls);
	}

	void OnLeaveAllianceClicked()
	{
		ConfirmScreen cs = ConfirmScreen.create ();
		// A rank 1 player with other members left gets a dialog with no confirm callback. Leaving
		// is only wired up when they are the sole member.
		if (PlayerAlliance.PlayerRank == 1) {
			if (PlayerAlliance.Members.Count > 1) { 
				cs.Setup (LocalizationDB.GetStringForID(195), 0, 0, false, false, string.Empty);
			}
			else {
				cs.Setup (LocalizationDB.GetStringForID(196), 0, 0, false, false, string.Empty);
				cs.ExecuteConfirmCallback = doLeaveAlliance;
			}
		}
		else {
			cs.Setup (LocalizationDB.GetStringForID(127), 0, 0, false, false, string.Empty);
			cs.ExecuteConfirmCallback = doLeaveAlliance;
		}
	}

	/// <summary>
	/// Switches the view to the first tab, then sends the leave request. The result comes back
	/// through Update.
	/// </summary>
	public void doLeaveAlliance()
	{
		if (PlayerAlliance.WaitingForResponse) {
			return;
		}
		tab1.SimulateClick();
		PlayerAlliance.Leave ();
	}
	
	void onMinskullsDownDown()
	{
		if (!playerCanChangeClanStatus()) {
			return;
		}

		// Holding the down button lowers the value by StepMinSkulls on each step; players above
		// rank 2 can't change it.
		CurrentMinSkullStep = -StepMinSkulls;
	}
	
	void onMinskullsUpDown()
	{
		if (!playerCanChangeClanStatus()) {
			return;
		}
		// Holding the up button raises the value by StepMinSkulls on each step.
		CurrentMinSkullStep = StepMinSkulls;
	}
	
	/// <summary>
	/// Both skull buttons share this release handler, which stops stepping.
	/// </summary>
	void onStepSkullsUp()
	{
		CurrentMinSkullStep = 0;
	}
	
	void StepSkulls()
	{
		// The value is clamped to 0..MaxMinSkulls, for example 4950 + 100 gives 5000 and 50 - 100
		// gives 0.
		CurrentMinSkulls = Mathf.Min (MaxMinSkulls, Mathf.Max (0, CurrentMinSkulls + CurrentMinSkullStep));
		minSkullsTextMesh.text = CurrentMinSkulls.ToString ();
		checkChangeButtonVisibility();
	}

	bool playerCanChangeClanStatus()
	{
		// Rank numbers 1 and 2 may edit the settings; any higher number may not.
		if (PlayerAlliance.PlayerRank > 2) {
			return false;
		}
		return true;
	}
	
	void OnJointypeControlClicked()
	{
		if (!playerCanChangeClanStatus()) {
			return;
		}
		// Cycles 0, 1, 2 and back to 0. Each value has its own localized label.
		CurrentJoinType = (CurrentJoinType+1)%3;
		switch(CurrentJoinType) {
		case 0:
			joinTypeTextMesh.text = LocalizationDB.GetStringForID (110);
			break;
		case 1:
			joinTypeTextMesh.text = LocalizationDB.GetStringForID (111);
			break;
		case 2:
			joinTypeTextMesh.text = LocalizationDB.GetStringForID (112);
			break;
		}
		checkChangeButtonVisibility();
	}
	
	void checkChangeButtonVisibility()
	{
		// Shown only inside an alliance and only when the join type or the minimum skulls differ
		// from the stored values.
		btnChangeStatus.gameObject.SetActive(PlayerAlliance.AllianceID != 0 &&
			(CurrentJoinType != PlayerAlliance.Status || !(CurrentMinSkulls == PlayerAlliance.MinSkullsToEnter)));
	}

	void OnCreateBtnClicked()
	{
		// Too little gold ends the request silently here.
		if (!GameState.PlayerCanAfford (GameResource.Gold, GameConfiguration.AllianceFoundGold)) {
			return;
		}
		// Names shorter than five characters are refused with an alert.
		if (!NameIsValid()) {
			OnscreenMessages.ActiveInstance.Enqueue (LocalizationDB.GetStringForID (151), OnscreenMessages.ActiveInstance.alertColor);
			return;
		}
		if (PlayerAlliance.WaitingForResponse) {
			return;
		}
		// The alliance is created with the settings edited in the form.
		PlayerAlliance.Create (allianceNameInput.Text, CurrentJoinType, CurrentMinSkulls);
	}

	private bool NameIsValid()
	{
		// Four characters fail and five pass; only the length is checked.
		if (allianceNameInput.Text.Length < 5)
			return false;
		return true;
	}

	public void onTab2Clicked()
	{
		// Members see the cached member list. Others request the alliance list, which Update
		// builds once the List result arrives.
		if (PlayerAlliance.AllianceID != 0) {
			UpdateAllianceMembersList();
		} else {
			PlayerAlliance.List ();
		}
	}

	private void FillAlliancesList()
	{
		// Old cards are destroyed before rebuilding, so rows never double.
		foreach (GameObject card in alliancecards)
			Destroy (card);
		alliancecards.Clear ();
		
		float offsetY = 0f;
		foreach (AllianceEntry entry in PlayerAlliance.AlliancesList) {
			tk2dUILayout card = Instantiate (allianceCardPrefab) as tk2dUILayout;
			card.transform.parent = allianceListScrollableArea.contentContainer.transform;
			// Each row sits one card height below the last, at y = 0, -h, -2h, and so on.
			card.transform.localPosition = new Vector3(allianceCardPrefab.transform.localPosition.x, offsetY, 0f);
			card.gameObject.SetActive(true);
			
			AllianceCard cardComponent = card.GetComponent<AllianceCard>();
			cardComponent.SetUp (entry);
			alliancecards.Add (card.gameObject);
			offsetY -= allianceCardHeight;
		}
		// With three cards of height 0.2 the offset ends at -0.6, so the scroll length is 0.6.
		allianceListScrollableArea.ContentLength = -offsetY;
	}

	/// <summary>
	/// Shows the kicked member's name and clears the selection.
	/// </summary>
	public void kickSelectedMember()
	{
		if (currentSelectedMembercard != null)
			OnscreenMessages.ActiveInstance.Enqueue (LocalizationDB.GetStringForID (174).Replace ("[NAME]", currentSelectedMembercard.entry.member.name), OnscreenMessages.ActiveInstance.defaultColor);
		currentSelectedMembercard = null;
	}
	
	public void UpdateAllianceMembersList()
	{
		// The list is not rebuilt while the window is inactive.
		if (!gameObject.activeSelf) {
			return;
		}
		// The action panel is hidden because the cards it refers to are about to be destroyed.
		setNoMemberSelected ();
		foreach (GameObject card in membercards) {
			Destroy(card);
		}
		membercards.Clear();

		// Members are stacked the same way as alliance cards, starting at y = 0.
		float offsetY = 0f;
		foreach(AllianceMemberEntry entry in PlayerAlliance.Members) {
			tk2dUILayout card = Instantiate(memberCardPrefab) as tk2dUILayout;
			card.transform.parent = MembersScrollableArea.contentContainer.transform;
			card.transform.localPosition = new Vector3(memberCardPrefab.transform.localPosition.x, offsetY, 0f);
			card.gameObject.SetActive(true);
			
			AllianceMemberCard cardComponent = card.GetComponent<AllianceMemberCard>();
			cardComponent.SetUp (entry, 0);
			membercards.Add(card.gameObject);
			offsetY -= memberCardHeight;
		}
		// The scroll length equals the total height of the stacked rows.
		MembersScrollableArea.ContentLength = -offsetY;
	}

	/// <summary>
	/// Switches the detail panel between the found form for non-members and the settings view for
	/// members.
	/// </summary>
	private void SetAllianceEditMode(bool playerIsMember) {
		ClanDetailContent.SetActive (true);
		if (!playerIsMember) {
			// For non-members the form is reset, the minimum skulls go back to 0, and the create
			// button shows.
			CurrentJoinType = CurrentJoinType%3;
			tabFoundLabel.text = LocalizationDB.GetStringForID (106);
			tabJoinLabel.text = LocalizationDB.GetStringForID (107);
			joinTypeTextMesh.text = LocalizationDB.GetStringForID (110 + CurrentJoinType);
			descriptionText.text = LocalizationDB.GetStringForID (117);
			allianceNameInput.emptyDisplayText = allianceNameInput.emptyDisplayLabel.text = LocalizationDB.GetStringForID (109);
			allianceNameDisplay.gameObject.SetActive(false);
			allianceNameInput.gameObject.SetActive(true);
			createAllianceBtn.gameObject.SetActive(true);
			btnChangeStatus.gameObject.SetActive(false);
			CurrentMinSkulls = 0;
			minSkullsTextMesh.text = CurrentMinSkulls.ToString();
			
			NoClanMemberContent.SetActive(true);
			clanMemberContent.SetActive(false);
			
			// With an alliance cave below level 2, both panels are hidden and a message is shown
			// instead.
			if (GameState.PlayerState.AllianceCaveState.Template.Level < 2) {
				NoClanMemberContent.SetActive (false);
				ClanDetailContent.SetActive(false);
				NoAlliancePossibleText.gameObject.SetActive(true);
			}
		} else {
			// Members start from the stored alliance settings, so checkChangeButtonVisibility sees
			// no change until one is edited.
			CurrentJoinType = PlayerAlliance.Status;
			CurrentMinSkulls = PlayerAlliance.MinSkullsToEnter;
			minSkullsTextMesh.text = CurrentMinSkulls.ToString();
			tabFoundLabel.text = LocalizationDB.GetStringForID (115);
			tabJoinLabel.text = LocalizationDB.GetStringForID (119);
			joinTypeTextMesh.text = LocalizationDB.GetStringForID (110 + CurrentJoinType);
			descriptionText.text = LocalizationDB.GetStringForID (118);
			allianceNameInput.gameObject.SetActive (false);
			allianceNameDisplay.gameObject.SetActive (true);
			// The name display keeps its old text if no alliance name is set.
			if (!(PlayerAlliance.AllianceName == null))
				allianceNameDisplay.text = PlayerAlliance.AllianceName;
			createAllianceBtn.gameObject.SetActive (false);
			btnChangeStatus.gameObject.SetActive (false);
			NoClanMemberContent.SetActive (false);
			clanMemberContent.SetActive (true);
		}
	}
	
	public void UpdateAllianceStatus(PlayerAlliance.ActionType action, int errorCode)
	{
		// -1 means success. A Modify success only shows a message, while other successes redraw
		// for the current membership.
		if (errorCode == -1) {
			if (action == PlayerAlliance.ActionType.Modify) {
				OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(126), OnscreenMessages.ActiveInstance.defaultColor);
			} else {
				SetAllianceEditMode (PlayerAlliance.AllianceID != 0);
			}
		}
		else if (errorCode == 1) {
			OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(121), OnscreenMessages.ActiveInstance.alertColor);
		}
		else if (errorCode == 2) {
			OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(122), OnscreenMessages.ActiveInstance.alertColor);
		}
		else if (errorCode == 3) {
			OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(123), OnscreenMessages.ActiveInstance.alertColor);
		} else {
			OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(124), OnscreenMessages.ActiveInstance.alertColor);
		}
	}
	
	
	public void SetUpWindow(BuildingState state)
	{
		// The panels are drawn from the last stored result before the window opens, so it doesn't
		// show stale states.
		buildingState = state;
		SpriteHelper.SetBuildingSpriteFrom(iconSprite, state.BuildingObject, state.Template);
		titleText.text = buildingState.Template.Name;
		UpdateAllianceStatus(PlayerAlliance.LastAction, PlayerAlliance.LastErrorCode);
		
		WindowManager.openWin(gameObject, false);
		WindowPopper windowPopper = gameObject.GetComponent<WindowPopper>();
		if (windowPopper != null) {
			windowPopper.PopWindow(gameObject);
		}
		// Sets PlayerAlliance's enabled flag here and clears it on close. Update requests are sent
		// only for members.
		PlayerAlliance.SetEnabled(true);
		if (PlayerAlliance.AllianceID != 0) { // player is member of alliance
			PlayerAlliance.Update();
		}
	}
	

	public void OnCloseBtnClicked()
	{
		// Clears PlayerAlliance's enabled flag, closes the window, and destroys it; the next open
		// needs a fresh instance set up through SetUpWindow.
		PlayerAlliance.SetEnabled(false);
		WindowManager.closeWin(gameObject, false);
		Destroy(gameObject);
	}
}
