/*
 * Shows a full alliance window: the summary fields, a scrollable list of member cards, a join
 * button and a scout button. Create activates the window, so OnEnable wires handlers before Setup
 * fills the texts, applies the member-cap rule and builds the card list. Awake hides the card
 * template and measures its height, which sets the spacing between rows. Start publishes the
 * instance as ActiveInstance so that AllianceMemberCard clicks reach ShowUserActions. That method
 * records the selected card, which the scout handler then uses to start an island visit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllianceRealDetailScreen : MonoBehaviour 
{
    public tk2dUIItem closeBtn;
    public tk2dUIItem backGround;
    public tk2dUIItem joinButton;
    public tk2dUIItem scoutButton;
    
    public tk2dTextMesh scoutButtonLabel;
    public tk2dTextMesh joinButtonLabel;
    
    public tk2dTextMesh TitleTextMesh;
    public tk2dTextMesh NameTextMesh;
    public tk2dTextMesh TypeTextMesh;
    public tk2dTextMesh minSkullsTextMesh;
    public tk2dTextMesh rankTextMesh;
    public tk2dTextMesh MembersTextMesh;

    public tk2dTextMesh NameLabelTextMesh;
    public tk2dTextMesh TypeLabelTextMesh;
    public tk2dTextMesh minSkullsLabelTextMesh;
    public tk2dTextMesh rankLabelTextMesh;
    public tk2dTextMesh MembersLabelTextMesh;
    public tk2dTextMesh MembersLabelTextMesh2;
    
    public tk2dSlicedSprite joinButtonGraphics;
    
    
    public tk2dUILayout memberCardPrefab;
    public tk2dUIScrollableArea MembersScrollableArea;
    
    public Color ClanButtonColor = Color.blue;
    public Color RequestButtonColor = Color.yellow;

    private AllianceEntry entry;
	
	/// <summary>
	/// Set only by ShowUserActions; OnVisitMemberClicked dereferences it, so scouting needs a card
	/// to have been chosen first.
	/// </summary>
	AllianceMemberCard currentSelectedMembercard;
	
    /// <summary>
    /// Assigned in Start, so it is null until the first frame after Create, and afterwards points
    /// at the most recently started window.
    /// </summary>
    static AllianceRealDetailScreen activeInstance= null;
    public static AllianceRealDetailScreen ActiveInstance
    {
        get
        {
            return activeInstance;
        }
    }
    
    float memberCardHeight = 0.1f;
    List<GameObject> membercards = new List<GameObject>(); 
    public void ShowUserActions(AllianceMemberCard card )
	{
	    // Scouting yourself is not offered: the button hides when the card's userRef equals the
	    // player's UserID.
	    bool isOwnClanMember = (card.entry.member.userRef == GameState.PlayerState.UserID);
						
		scoutButton.gameObject.SetActive(!isOwnClanMember);
						
		currentSelectedMembercard = card;
						
		// Every card built by UpdateAllianceMembersList is reset first, so exactly one card ends
		// up highlighted.
		foreach(GameObject g  in membercards)
		{
		    AllianceMemberCard cardTmp = g.GetComponent<AllianceMemberCard>();
            
		    if(cardTmp != null)
		    {
		        cardTmp.setSelected(false);
		    }
		}
		
		card.setSelected(true);
	}
	
	void Awake()
	{
	    // The template is hidden so it never shows as a row itself; clones are activated one by
	    // one in UpdateAllianceMembersList.
	    memberCardPrefab.gameObject.SetActive(false);
		// Height from the layout bounds is the vertical step between cards; if Awake never ran the
		// 0.1 default would be used.
		memberCardHeight = memberCardPrefab.GetMaxBounds().y - memberCardPrefab.GetMinBounds().y;
	}
    // Use this for initialization
	void Start () 
    {
        activeInstance = this;
        NameLabelTextMesh.text 		= LocalizationDB.GetStringForID(78);
        TypeLabelTextMesh.text 		= LocalizationDB.GetStringForID(189);
        minSkullsLabelTextMesh.text = LocalizationDB.GetStringForID(128);
        rankLabelTextMesh.text 		= LocalizationDB.GetStringForID(79);
        MembersLabelTextMesh.text  	= LocalizationDB.GetStringForID(119);
		MembersLabelTextMesh2.text  = LocalizationDB.GetStringForID(119);
		TitleTextMesh.text          = LocalizationDB.GetStringForID(169);
		scoutButtonLabel.text       = LocalizationDB.GetStringForID(162);
	}
    
    private void OnVisitMemberClicked()
    {
        // Replaces the opponent user state and information and calls
        UserState opponentState = GameState.OpponentState;

        // Clearing before filling keeps no data from a previous opponent; only ID, name, xp and
        // skulls are set from the member.
        opponentState.Clear();
        opponentState.UserID 	= currentSelectedMembercard.entry.member.userRef;
        opponentState.Name 	    = currentSelectedMembercard.entry.member.name;
        opponentState.ExperiencePoints = currentSelectedMembercard.entry.member.xp;
        opponentState.Skulls       = currentSelectedMembercard.entry.member.skulls;
        
        // Set the server state - we have no snapshots for living users.
        GameState.SetOpponentSnapshotID(-1,-1);

        // Put a visit command in the command queue for opponent user.
        CommandQueue.PushToServer(new UnityBSONClient.ServerCmdIslandVisit(false, -1, currentSelectedMembercard.entry.member.userRef, currentSelectedMembercard.entry.member.userPid, currentSelectedMembercard.entry.member.userServerRef, -1));
        // Hide all direct parent screens, to be sure the visit screen goes back to the map on close
        if (LeaderboardScreen.ActiveInstance != null && LeaderboardScreen.ActiveInstance.gameObject.activeSelf)
        {
            LeaderboardScreen.ActiveInstance.CloseWindow();
        }

        // AllianceScreen is closed only if it exists and is active, mirroring the leaderboard
        // check above.
        if (AllianceScreen.ActiveInstance != null && AllianceScreen.ActiveInstance.gameObject.activeSelf)
        {
            AllianceScreen.ActiveInstance.OnCloseBtnClicked();
        }
        
        // This window is closed last, after the visit command is queued and the parent screens are
        // closed.
        OnCloseBtnClicked();
        
    }
	
	void OnEnable() 
    {
        
          closeBtn.OnClick += OnCloseBtnClicked;
          backGround.OnClick += OnCloseBtnClicked;
          joinButton.OnClick += onConfirmBtnClicked;
          scoutButton.OnClick += OnVisitMemberClicked;
          
          // Unlike AllianceDetailScreen, no WindowPopper is used here.
          WindowManager.openWin(gameObject, false);
          
	}
    
    void OnDisable()
    {
        closeBtn.OnClick -= OnCloseBtnClicked;
        backGround.OnClick -= OnCloseBtnClicked;
        joinButton.OnClick -= onConfirmBtnClicked;
        scoutButton.OnClick -= OnVisitMemberClicked;
    }
    
    
    /// <summary>
    /// Created this one without the information popper, because it is created from another window the "popper" itself.
    /// </summary>
    static public AllianceRealDetailScreen Create()
    {
        AllianceRealDetailScreen tmp = (Instantiate(PrefabLibrary.ActiveInstance.AllianceRealDetailWindowPrefab) as GameObject).GetComponent<AllianceRealDetailScreen>();
        tmp.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        tmp.transform.localPosition = tmp.transform.position;
        tmp.gameObject.SetActive(true);
        return tmp;
    }
    
    public void UpdateAllianceMembersList(List<AllianceMemberEntry> members)
    {
        // An inactive window gets no cards; cards from earlier calls stay in the container and in
        // membercards, since this method only appends.
        if(!gameObject.activeSelf) return; // not open
        
		setNoMemberSelected();
		float y = 0;
		foreach(AllianceMemberEntry member in members)
		{
			
			tk2dUILayout tmp = Instantiate(memberCardPrefab) as tk2dUILayout;
			
			tmp.transform.parent = MembersScrollableArea.contentContainer.transform;
			
			// Rows keep the template's x and stack downward from y 0: with a card height of 0.25
			// and three members, y goes 0, -0.25, -0.5 and ends at -0.75.
			tmp.transform.localPosition = new Vector3(memberCardPrefab.transform.localPosition.x,y,0);
			
			tmp.gameObject.SetActive(true);
			
			AllianceMemberCard cardTmp = tmp.GetComponent<AllianceMemberCard>();
			
			// Type 1 makes each card route its click back to this screen's ShowUserActions.
			cardTmp.SetUp(member, 1);
			
			membercards.Add(tmp.gameObject);
			
			y -= memberCardHeight;
		}
		
		// y is negative after the loop, so its negation is the total stacked height (0.75 in the
		// example) given to the scroll area.
		MembersScrollableArea.ContentLength = -y;
    }
    
    private void setNoMemberSelected()
    {
    }
    
    public void Setup(AllianceEntry entry, List<AllianceMemberEntry> members)
    {
        this.entry 		   			= entry;
        NameTextMesh.text  			= entry.Name;
        rankTextMesh.text  			= entry.Rank.ToString();
        minSkullsTextMesh.text 		= entry.MinSkullsToEnter.ToString();
        MembersTextMesh.text		= entry.Membercount.ToString();
        
        // Same visibility rule as the summary window: status below 2 and no current alliance.
        joinButton.gameObject.SetActive((entry.Status < 2) && (PlayerAlliance.AllianceID == 0));
        
        switch(entry.Status)
        {
          case 0: 
               
               TypeTextMesh.text = LocalizationDB.GetStringForID(110);  // Open
               joinButtonLabel.text  = LocalizationDB.GetStringForID(107); // Join
               break;
          case 1: 
               TypeTextMesh.text = LocalizationDB.GetStringForID(111);  // Require confirmation
               joinButtonLabel.text  = LocalizationDB.GetStringForID(170); // Request to join
               
               joinButtonGraphics.color = RequestButtonColor;
               
               break;
          case 2: 
               TypeTextMesh.text = LocalizationDB.GetStringForID(112);  // closed
               joinButton.gameObject.SetActive(false);
               break;          
        }

		// A full alliance disables joining by removing the click handler rather than hiding the
		// button. This only sticks because Create activated the window, and so attached the
		// handler, before Setup runs. Removing a handler that is not attached, as OnDisable later
		// does, has no effect in C#.
		if(this.entry.Membercount >= GameConfiguration.ClanMaxMembers)
		{
		    joinButton.OnClick -= onConfirmBtnClicked;
			joinButtonGraphics.color = PrefabLibrary.ActiveInstance.ColorTextRed;
			
			// With ClanMaxMembers 50 and Membercount 50 the label text gets "[AMOUNT]" replaced by
			// "50" and the button turns red.
			joinButtonLabel.text = LocalizationDB.GetStringForID(334).Replace("[AMOUNT]",GameConfiguration.ClanMaxMembers.ToString());
		}
		
		// The member list is built last, after the summary texts and the join button state are
		// set.
		UpdateAllianceMembersList(members);        
    }
    
    
    private void onConfirmBtnClicked()
    {
        // Same checks in the same order as the summary window: skulls first, then cave level 2.
        if(GameState.PlayerState.Skulls < entry.MinSkullsToEnter)
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(144), OnscreenMessages.ActiveInstance.alertColor, false); // not enough skulls
            return;            
        }
            
        if(GameState.PlayerState.AllianceCaveState.Template.Level < 2)
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(130), OnscreenMessages.ActiveInstance.alertColor, false);            
            return;
        }
        
        PlayerAlliance.Join(entry.ID);

        OnCloseBtnClicked();
    }
    
    
    public void Close()
    {
        // Destroys without telling WindowManager; OnCloseBtnClicked does both.
        Destroy(this.gameObject);
    }
    
    private void OnCloseBtnClicked()
    {
        WindowManager.closeWin(this.gameObject, false);
        Destroy(this.gameObject); 
    }
}
