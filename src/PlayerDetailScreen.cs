using UnityEngine;

/// <summary>
/// Controller for the playerDetailScreen
/// </summary>
public class PlayerDetailScreen : MonoBehaviour {

  public tk2dUIItem closeBtn;
  public tk2dUIItem backGround;
  public tk2dUIItem visitButton;
  public tk2dTextMesh visitButtonLabel;
  public tk2dUIItem inviteButton;
  public tk2dTextMesh inviteButtonLabel;

  /// <summary>
  /// Background of the window.
  /// </summary>
  public tk2dSprite winBg;

  /// <summary>
  /// Details
  /// </summary>
  public tk2dTextMesh NameTextMesh;
  public tk2dTextMesh LabelNameTextMesh;

  public tk2dTextMesh LevelTextMesh;
  public tk2dTextMesh LabelLevelTextMesh;

  public tk2dTextMesh SkullsTextMesh;
  public tk2dTextMesh LabelSkullsTextMesh;

  public tk2dTextMesh RankTextMesh;
  public tk2dTextMesh LabelRankTextMesh;

  public tk2dTextMesh AllianceTextMesh;
  public tk2dTextMesh LabelAllianceTextMesh;

  private LeaderboardEntry entry;

  // Set while the player info reply is awaited
  private bool needsCallbackDeregister;

  // Prevent other visits until the current one ended
  private static bool blockVisiting;
  
  /// <summary>
  /// Setup the window with the contents of all buttons and all other things.
  /// </summary>
  void Start () {
        LabelNameTextMesh.text = LocalizationDB.GetStringForID(78);
        LabelLevelTextMesh.text = LocalizationDB.GetStringForID(2);
        LabelSkullsTextMesh.text = LocalizationDB.GetStringForID(5);
        LabelRankTextMesh.text = LocalizationDB.GetStringForID(79);
        LabelAllianceTextMesh.text = LocalizationDB.GetStringForID(165);
        visitButtonLabel.text = LocalizationDB.GetStringForID(162);
        inviteButtonLabel.text = LocalizationDB.GetStringForID(163);
    }

	/// <summary>
	/// Removed blockade for visiting other islands.
	/// </summary>
	public static void UnblockVisiting() {
		// Has to be called once a visit has ended; otherwise every later visit click is ignored.
		blockVisiting = false;
	}
	
	/// <summary>
	/// Addes callbacks for button clicks.
	/// </summary>
	void OnEnable() {
		closeBtn.OnClick    += OnCloseBtnClicked;
		backGround.OnClick  += OnCloseBtnClicked;
		visitButton.OnClick += OnVisitBtnClicked;
		inviteButton.OnClick += onInviteBtnClicked;

		WindowManager.openWin(gameObject, false);
		
		WindowPopper windowPopper = gameObject.GetComponent<WindowPopper>();
		if(windowPopper != null) {
			windowPopper.PopWindow(gameObject);
		}
	}
	
	/// <summary>
	/// Removes callbacks for button clicks.
	/// </summary>
	void OnDisable() {
		closeBtn.OnClick    -= OnCloseBtnClicked;
		backGround.OnClick  -= OnCloseBtnClicked;
		visitButton.OnClick -= OnVisitBtnClicked;
		inviteButton.OnClick -= onInviteBtnClicked;
	}

	/// <summary>
	/// Removes the player info callback.
	/// </summary>
	void OnDestroy() {
		if (needsCallbackDeregister) {
			CommandProcessor.DeregisterCallback(typeof(UnityBSONClient.ClientCmdUserInfoResp), PlayerInfoCallback);
		}
	}

	/// <summary>
	/// Creates an instance of this GameObject and fixes its position
	/// </summary>
	/// <returns>The PlayerDetailScreen object.</returns>
	public static PlayerDetailScreen Create() {
    PlayerDetailScreen playerDetailScreen = ((GameObject)Instantiate(PrefabLibrary.ActiveInstance.PlayerDetailWindowPrefab)).GetComponent<PlayerDetailScreen>();
    playerDetailScreen.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
    // The prefab's world position is reused as its local position under GuiParent.
    playerDetailScreen.transform.localPosition = playerDetailScreen.transform.position;
    playerDetailScreen.gameObject.SetActive(true);
    return playerDetailScreen;
  }	

	/// <summary>
	/// Write the player informations in the fields and adapt the color of the window.
	/// </summary>
	/// <param name="entry">The LeaderboardEntry to use.</param>
	/// <param name="col">Color for Window.</param>
	public void Setup(LeaderboardEntry entry, Color col) {
    this.entry = entry;

    NameTextMesh.text = entry.data.name;   
    LevelTextMesh.text = UserState.CalculateLevel(entry.data.xp).ToString();
    SkullsTextMesh.text = entry.data.skulls.ToString();
    RankTextMesh.text = entry.data.rank.ToString();

    // A player without an alliance is shown as "-".
    if(entry.data.clanName == null) {
      AllianceTextMesh.text = "-";
    } else {
      AllianceTextMesh.text = entry.data.clanName;
    }

    // only enable invite button if
    // - we don't know that player has a clan and
    // - we do have clan cache loaded
    inviteButton.gameObject.SetActive((entry.data.clanId == 0) && (PlayerAlliance.AllianceID > 0));

    // Your own entry is matched by name and gets neither invite nor visit, since you cannot invite
    // or visit yourself.
    if (entry.data.name == GameState.PlayerState.Name)
    {
        inviteButton.gameObject.SetActive(false);
        visitButton.gameObject.SetActive(false);
    }


    winBg.color = col;
    
    // The local leaderboard data is shown right away; the server reply later overwrites level,
    // skulls and alliance with fresher values.
    CommandProcessor.RegisterCallback(typeof(UnityBSONClient.ClientCmdUserInfoResp), PlayerInfoCallback);
    needsCallbackDeregister = true;
    CommandQueue.PushToServer(
      new UnityBSONClient.ServerCmdUserInfo(entry.data.id, entry.data.pid, entry.data.serverRef)
    );
  }
      
	/// <summary>
	/// Callback for player information.
	/// </summary>
	/// <param name="command">Command.</param>
	/// <param name="parameter">Parameter.</param>
	private void PlayerInfoCallback(UnityBSONClient.IClientCmd command, Object parameter)
	{
    // Deregisters first, so the callback handles only one reply even if several arrive.
    CommandProcessor.DeregisterCallback(typeof(UnityBSONClient.ClientCmdUserInfoResp), PlayerInfoCallback);
    needsCallbackDeregister = false;

    // Is game object destroyed?
    if (!this.gameObject.activeSelf)
    {
      return; // Ignore information
    }

    UnityBSONClient.ClientCmdUserInfoResp userInfoResp = (UnityBSONClient.ClientCmdUserInfoResp)command;
    UnityBSONClient.UserInfoDAO userInfo = userInfoResp.userInfo;
    LevelTextMesh.text = UserState.CalculateLevel(userInfo.xp).ToString();
    SkullsTextMesh.text = userInfo.skulls.ToString();    
    
    if(userInfo.clanName == null) {
      AllianceTextMesh.text = "-";
    } else {
      AllianceTextMesh.text = userInfo.clanName;
    }

    // only enable invite button if
    // - we don't know that player has a clan and
    // - we do have clan cache loaded
    inviteButton.gameObject.SetActive((userInfo.clanId == 0) && (PlayerAlliance.AllianceID > 0));
  }

	/// <summary>
	/// Callback for inviting a player.
	/// </summary>
	void onInviteBtnClicked()
	{
        // Invites only go out while the alliance has fewer members than ClanMaxMembers; when it is
        // full, a message with that limit is shown instead.
        if(PlayerAlliance.Members.Count < GameConfiguration.ClanMaxMembers)
        {
            PlayerAlliance.Invite(entry.data.id, entry.data.pid, entry.data.serverRef);
            OnCloseBtnClicked();
        }
        else
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(334).Replace("[AMOUNT]",GameConfiguration.ClanMaxMembers.ToString()),
                    OnscreenMessages.ActiveInstance.alertColor, false);
        }
	}

	/// <summary>
	/// Callback for clicks on visiting a player.
	/// </summary>
  private void OnVisitBtnClicked()
  {
    // Stops further visits while one already sent is still going on.
    if (blockVisiting)
    {
      return; 
    }

    Debug.Log("Visiting user with ID " + entry.data.id + ".");
    UserState ustate = GameState.OpponentState;
    // The opponent state is cleared before it is filled, so no data from an earlier opponent is
    // left over.
    ustate.Clear();
    ustate.UserID = entry.data.id;
    ustate.Name = entry.data.name;
    ustate.ExperiencePoints = entry.data.xp;
    ustate.Skulls = entry.data.skulls;

    // Both snapshot IDs are set to -1 (no snapshot) until the visit reply comes back.
    GameState.SetOpponentSnapshotID(-1,-1); // invalid snapshot
    CommandQueue.PushToServer(new UnityBSONClient.ServerCmdIslandVisit(
        false /* is attack */,
		-1,
        entry.data.id,
        entry.data.pid,
		entry.data.serverRef,
		-1 /* hall of records */
    ));
    // Set only after the request has been queued, so visits stay blocked until UnblockVisiting.
    blockVisiting = true;
    OnCloseBtnClicked();
    // The leaderboard is closed too so the visit view has the screen.
    LeaderboardScreen.ActiveInstance.CloseWindow();
  }

  /// <summary>
  /// Destroy window on close.
  /// </summary>
  public void Close() {
    Destroy(gameObject);
  }

  /// <summary>
  /// Callback for clicks on close button.
  /// </summary>
  private void OnCloseBtnClicked() {
        WindowManager.closeWin(gameObject, false);
        Destroy(gameObject);
    }

}
