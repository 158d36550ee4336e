/*
 * Shows one alliance's summary in a pop-up window and lets the player join it. Create instantiates
 * the prefab and activates it, so OnEnable wires the buttons and opens the window before the
 * caller runs Setup with an AllianceEntry. Setup stores the entry and fills the texts. Start fills
 * the static labels later in the same frame. The join handler needs that stored entry. It checks
 * the player's skulls and cave level before PlayerAlliance.Join, then closes. AllianceEntry is the
 * data object passed in, with values that are fixed once it is built.
 */
using UnityEngine;
using UnityBSONClient;

public class AllianceDetailScreen : MonoBehaviour 
{
    public tk2dUIItem closeBtn;
    public tk2dUIItem backGround;
    public tk2dUIItem joinButton;
    public tk2dUIItem visitButton;
    
    public tk2dTextMesh joinButtonLabel;
    public tk2dTextMesh visitButtonLabel;
    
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
    
    public tk2dSlicedSprite joinButtonGraphics;
    
    public Color ClanButtonColor = Color.blue;
    public Color RequestButtonColor = Color.yellow;

    private AllianceEntry entry;
	
	// Use this for initialization
	void Start () 
    {
	
        NameLabelTextMesh.text 		= LocalizationDB.GetStringForID(78);
        TypeLabelTextMesh.text 		= LocalizationDB.GetStringForID(189);
        minSkullsLabelTextMesh.text = LocalizationDB.GetStringForID(128);
        rankLabelTextMesh.text 		= LocalizationDB.GetStringForID(79);
        visitButtonLabel.text      	= LocalizationDB.GetStringForID(169);
		MembersLabelTextMesh.text  	= LocalizationDB.GetStringForID(119);
		
		
	
	}
	
	void OnEnable() 
    {
        
          // Handlers are added here and removed in OnDisable, so disabling and re-enabling the
          // window does not attach a second copy of each handler.
          closeBtn.OnClick += OnCloseBtnClicked;
          backGround.OnClick += OnCloseBtnClicked;
          joinButton.OnClick += onConfirmBtnClicked;
          visitButton.OnClick += onDetailsBtnClicked;
          
          WindowManager.openWin(gameObject, false);
          // The popper is optional; without the component the window still opens, just without the
          // pop effect.
          WindowPopper  popper = gameObject.GetComponent<WindowPopper>();

          if(popper != null)
          {
              popper.PopWindow(gameObject);
          }
	}
    
    void OnDisable()
    {
        closeBtn.OnClick -= OnCloseBtnClicked;
        backGround.OnClick -= OnCloseBtnClicked;
        joinButton.OnClick -= onConfirmBtnClicked;
        visitButton.OnClick -= onDetailsBtnClicked;
    }
    
    
    private void onDetailsBtnClicked()
    { 
 		// Reads entry set by Setup, so clicking before Setup has run would hit a null entry.
 		CommandQueue.PushToServer(new ServerCmdClanInfo(entry.ID));
		
	}
    
    /// <summary>
    /// Creates this instance.
    /// </summary>
    static public AllianceDetailScreen Create()
    {
        AllianceDetailScreen tmp = (Instantiate(PrefabLibrary.ActiveInstance.AllianceDetailWindowPrefab) as GameObject).GetComponent<AllianceDetailScreen>();
        // Reparenting keeps the world position; the next line then copies those world coordinates
        // into localPosition, so the window sits at the prefab's spawn coordinates relative to
        // GuiParent.
        tmp.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        tmp.transform.localPosition = tmp.transform.position;
        // Activating runs OnEnable immediately, so handlers are attached and the window is
        // registered before Create returns and the caller calls Setup.
        tmp.gameObject.SetActive(true);
        return tmp;
    }
    
    public void Setup(AllianceEntry entry)
    {
        this.entry 		   			= entry;
        NameTextMesh.text  			= entry.Name;
        rankTextMesh.text  			= entry.Rank.ToString();
        minSkullsTextMesh.text 		= entry.MinSkullsToEnter.ToString();
        MembersTextMesh.text		= entry.Membercount.ToString();
        
        // The join button shows only for status 0 or 1 and only while the player has no alliance
        // (AllianceID 0); case 2 below hides it again regardless.
        joinButton.gameObject.SetActive((entry.Status < 2) && (PlayerAlliance.AllianceID == 0));
        
        // Status values other than 0, 1 and 2 match no case, leaving TypeTextMesh and the button
        // label at their prefab text.
        switch(entry.Status)
        {
          case 0: 
               
               TypeTextMesh.text = LocalizationDB.GetStringForID(110);  // Open
               joinButtonLabel.text  = LocalizationDB.GetStringForID(107); // Join
               break;
          case 1: 
               TypeTextMesh.text = LocalizationDB.GetStringForID(111);  // Require confirmation
               joinButtonLabel.text  = LocalizationDB.GetStringForID(170); // Request to join
               
               // Only the request case recolours the button; other cases leave the sliced sprite
               // at its prefab colour.
               joinButtonGraphics.color = RequestButtonColor;
               
               break;
          case 2: 
               TypeTextMesh.text = LocalizationDB.GetStringForID(112);  // closed
               joinButton.gameObject.SetActive(false);
               break;          
        }
    }
    
    
    private void onConfirmBtnClicked()
    {
        // Checks run in order and the first failure shows an alert and stops: with 450 skulls
        // against a minimum of 500 the skull message appears and the cave level is never checked.
        if(GameState.PlayerState.Skulls < entry.MinSkullsToEnter)
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(144), OnscreenMessages.ActiveInstance.alertColor, false); // not enough skulls
            return;            
        }
            
        // A cave template below level 2 also blocks joining, even when the skull requirement is
        // met.
        if(GameState.PlayerState.AllianceCaveState.Template.Level < 2)
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(130), OnscreenMessages.ActiveInstance.alertColor, false);            
            return;
        }
        
        PlayerAlliance.Join(entry.ID);

        // Closing right after Join removes this window whatever the server later answers.
        OnCloseBtnClicked();
    }
    
    
    public void Close()
    {
        // Destroys the window without telling WindowManager; OnCloseBtnClicked is the path that
        // does both.
        Destroy(this.gameObject);
    }
    
    private void OnCloseBtnClicked()
    {
        // WindowManager is told first so its bookkeeping is updated while the object still exists.
        WindowManager.closeWin(this.gameObject, false);
        Destroy(this.gameObject); 
    }
}


/// <summary>
/// Holds one alliance row as passed to the constructor; every field is private and exposed only
/// through getters, so an entry cannot change after it is built.
/// </summary>
public class AllianceEntry
{
    int allianceID;
    int rank;
    int skulls;
    int minSkullsToEnter;
    int status;
    /// <summary>
    /// The default is overwritten by the constructor with whatever name is passed, null included.
    /// </summary>
    string name = string.Empty;
    int membercount;

    public AllianceEntry(int allianceID, int rank, int skulls, int minSkullsToEnter, int status, string name, int membercount)
    {
        this.allianceID 		= allianceID;
        this.rank 		  		= rank;
        this.skulls 	  		= skulls;
        this.minSkullsToEnter 	= minSkullsToEnter;
        this.status 	  		= status;
        this.name 				= name;
        this.membercount  		= membercount;
    }
    
    
    public int Membercount
    {
        get
        {
            return membercount;
        }
    }
    
    public int ID
    {
        get
        {
            return allianceID;
        }
    }
    
    public int Rank
    {
        get
        {
            return rank;
        }
    }

    public int Skulls
    {
        get
        {
            return skulls;
        }
    }
    
    public int MinSkullsToEnter
    {
        get
        {
            return minSkullsToEnter;
        }
    }
    
    public int Status
    {
        get
        {
            return status;
        }
    }
    
    public string Name
    {
        get
        {
            return name;
        }
    }
    
    
}
