using UnityEngine;


/// <summary>
/// Controller for the optionsScreen.
/// </summary>
public class OptionsScreen : MonoBehaviour {   
    /// <summary>
    /// Color for the off state of the buttons.
    /// </summary>
    public Color stateOff = Color.red;
    /// <summary>
    /// Color for the medium state of the buttons.
    /// </summary> 
    public Color stateMedium = Color.yellow;
    /// <summary>
    /// Color for the full state of the buttons.
    /// </summary>
    public Color stateFull = Color.green;
    /// <summary>
    /// The close button.
    /// </summary>
    public tk2dUIItem closeBtn;
    /// <summary>
    /// The title text.
    /// </summary>
    public tk2dTextMesh titleText;
    /// <summary>
    /// The back ground.
    /// </summary>
    public tk2dUIItem backGround;
    
    /// <summary>
    /// The sound button.
    /// </summary>
    public tk2dUIItem soundButton;
    /// <summary>
    /// The music button.
    /// </summary>
    public tk2dUIItem musicButton;
    /// <summary>
    /// The account button.
    /// </summary>
    public tk2dUIItem accountButton;
    /// <summary>
    /// The AGB info button.
    /// </summary>
    public tk2dUIItem infoAGBButton;
    /// <summary>
    /// The cursor check.
    /// </summary>
    public CursorCheckbox cursorCheck;
    /// <summary>
    /// The jewel confirm slider.
    /// </summary>
    public tk2dUIScrollbar jewelConfirmSlider;
    /// <summary>
    /// The sound button text.
    /// </summary>
    public tk2dTextMesh soundBtnText;
    /// <summary>
    /// The app portal description text.
    /// </summary>
    public tk2dTextMesh appPortalDesc;
    /// <summary>
    /// The sound button graphics.
    /// </summary>
    public tk2dSprite soundBtnGraphics;
    /// <summary>
    /// The music button text.
    /// </summary>
    public tk2dTextMesh MusicBtnText;
    /// <summary>
    /// The account button text.
    /// </summary>
    public tk2dTextMesh AccountBtnText;
    /// <summary>
    /// The music button graphics.
    /// </summary>
    public tk2dSprite musicBtnGraphics;
    /// <summary>
    /// The jewel thresh text.
    /// </summary>
    public tk2dTextMesh jewelThreshText;
    /// <summary>
    /// The jewel value text.
    /// </summary>
    public tk2dTextMesh jewelValueText;
    /// <summary>
    /// The version label.
    /// </summary>
    public tk2dTextMesh versionLabel;
    /// <summary>
    /// The user identifier label.
    /// </summary>
    public tk2dTextMesh userIdLabel;
		
    /// <summary>
    /// Number of states for the buttons.
    /// </summary>
    private int numButtonStates       = 2;
	/// <summary>
	/// The jewel confirm threshold.
	/// </summary>
	private int JewelConfirmThreshold = 1;
		
    /// <summary>
    /// Sets up the window.
    /// </summary>
    void Start () {
        // Both settings are applied on open so the mute state and the button colours match the
        // stored values before the player touches anything.
        updateSoundButtonState();
        updateMusicButtonState();
        titleText.text = LocalizationDB.GetStringForID(172);
        jewelThreshText.text = LocalizationDB.GetStringForID(177);
        AccountBtnText.text = LocalizationDB.GetStringForID(335);
    }
		
	/// <summary>
	/// Changes the jewel confirm threshold.
	/// </summary>
	public void ChangeJewelThreshold() {            
		// Maps slider 0..1 onto 1..JewelConfirmMaxValue, truncating toward zero; with a max of 11,
		// a slider at 0.55 gives (int)(0.55*10+1) = 6, and the slider at 0 still gives 1, so the
		// threshold never drops below 1.
		JewelConfirmThreshold = (int)(jewelConfirmSlider.Value*(GameConfiguration.JewelConfirmMaxValue-1.0f)+1.0f);
		// Stored at once on every slider change, so there is no separate save step when the window
		// closes.
		ValueStore.WriteInt("JewelConfirmThreshold", JewelConfirmThreshold);
		jewelValueText.text = JewelConfirmThreshold.ToString();            
	}
		
    /// <summary>
    /// Sets up the buttons
    /// </summary>
    void OnEnable () {
        // The inverse of ChangeJewelThreshold: the middle of the stored threshold's step, so that
        // its truncation reads the same threshold back (6 with a max of 11 puts the slider at 0.55).
        float sliderPos = ((float)GameSettings.ConfirmJewelSpendThreshold - 0.5f) / ((float)GameConfiguration.JewelConfirmMaxValue-1.0f);
        jewelConfirmSlider.Value = sliderPos;
        // Shows the field's value, which the slider's handler has set from the stored threshold.
        jewelValueText.text = JewelConfirmThreshold.ToString();   

        // Handlers are added here and removed in OnDisable, one each, so a window that is disabled
        // and enabled again does not fire each click twice.
        soundButton.OnClick += OnSoundBtnClicked;
        musicButton.OnClick += OnMusicBtnClicked;
        accountButton.OnClick += OnAccountBtnClicked;

        closeBtn.OnClick += OnCloseBtnClicked;
        // A click on the background closes the window just like the close button.
        backGround.OnClick += OnCloseBtnClicked;
        infoAGBButton.OnClick += OnAgbInfoBtnClicked;

        WindowManager.openWin(gameObject, Tutorial.isActive);
        
        WindowPopper windowPopper = gameObject.GetComponent<WindowPopper>();
        versionLabel.text = string.Empty;
        userIdLabel.text = string.Empty;

        appPortalDesc.text = LocalizationDB.GetStringForID(337);

        // Overwrites the empty string set just above.
        userIdLabel.text = LocalizationDB.GetStringForID(307) + ": " + GameState.PlayerState.UserID.ToString();

        if(windowPopper != null) {
            windowPopper.PopWindow(gameObject);
        }

        // During the tutorial the cursor checkbox and the jewel slider are hidden.
        if(Tutorial.isActive == true) {
            cursorCheck.gameObject.SetActive(false);
            jewelConfirmSlider.gameObject.SetActive(false);
            appPortalDesc.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called when [agb information button clicked].
    /// </summary>
    void OnAgbInfoBtnClicked() {
        AGBScreen.create();
    }
		
    /// <summary>
    /// Removes callbacks for buttons.
    /// </summary>
    void OnDisable () {
        soundButton.OnClick -= OnSoundBtnClicked;
        musicButton.OnClick -= OnMusicBtnClicked;
        closeBtn.OnClick    -= OnCloseBtnClicked;
        backGround.OnClick  -= OnCloseBtnClicked;
        accountButton.OnClick -= OnAccountBtnClicked;
        infoAGBButton.OnClick -= OnAgbInfoBtnClicked;
    }

    /// <summary>
    /// Called when [account button clicked].
    /// </summary>
    void OnAccountBtnClicked() {
        // The options window is closed and destroyed before the portal window opens, so the two
        // are never shown together.
        OnCloseBtnClicked();

        GameObject portalWindow = Instantiate(PrefabLibrary.ActiveInstance.PortalWindowPrefab) as GameObject;
        portalWindow.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        // The prefab's world position is reused as its local position under GuiParent, which keeps
        // the layout authored in the prefab.
        portalWindow.transform.localPosition = portalWindow.transform.position;
    }
		
    /// <summary>
    /// Called when [sound btn clicked].
    /// </summary>
    void OnSoundBtnClicked() {
        // Cycles the stored setting through 0..numButtonStates-1; with two states it toggles 0
        // (on) and 1 (off).
        ValueStore.WriteInt("SoundSetting", (ValueStore.ReadInt("SoundSetting",0)+1)%numButtonStates);
        updateSoundButtonState();

    }
		
    /// <summary>
    /// Called when [music btn clicked].
    /// </summary>
    void OnMusicBtnClicked() {
        ValueStore.WriteInt("MusicSetting", (ValueStore.ReadInt("MusicSetting",0)+1)%numButtonStates);
        updateMusicButtonState();

    }
		
    /// <summary>
    /// Updates the sound button state.
    /// </summary>
    void updateSoundButtonState() {
        int sound = ValueStore.ReadInt("SoundSetting",0);
        switch(sound) {
            case 0:
                // MuteSFX is only called when the current state differs from the wanted one,
                // because it is used as a toggle here.
                if(SoundManager.IsSFXMuted()) {
                    SoundManager.MuteSFX();
                }
                soundBtnGraphics.color = stateFull;
                // Ambient sound follows the SFX setting.
                AtmoSoundUtility.ActiveInstance.SetPlaying(true);
                soundBtnText.text = LocalizationDB.GetStringForID(86);
            break;
            case 1:
                if(!SoundManager.IsSFXMuted()) {
                    // Mutes only when not muted yet; calling it again would switch sound back on.
                    SoundManager.MuteSFX();
                }
                soundBtnGraphics.color = stateOff;
                AtmoSoundUtility.ActiveInstance.SetPlaying(false);
                soundBtnText.text = LocalizationDB.GetStringForID(87);
            break;
        }
    }

    /// <summary>
    /// Updates the music button state.
    /// </summary>
    void updateMusicButtonState() {
        int music = ValueStore.ReadInt("MusicSetting",0);
        switch(music) {
            case 0:
                // MuteMusic is only called when the state differs from the wanted one, because it
                // is used as a toggle, as for sound.
                if(SoundManager.IsMusicMuted()) {
                    SoundManager.MuteMusic();
                }
                musicBtnGraphics.color = stateFull;
                MusicBtnText.text = LocalizationDB.GetStringForID(88);
            break;
            case 1:
                if(!SoundManager.IsMusicMuted()) {
                    SoundManager.MuteMusic();
                }
                musicBtnGraphics.color = stateOff;
                MusicBtnText.text = LocalizationDB.GetStringForID(89);
            break;
        }
    }
    /// <summary>
    /// Destroys the window.
    /// </summary>
    public void Close() {
        Destroy(gameObject);
    }
    /// <summary>
    /// Called when [close BTN clicked].
    /// </summary>
    void OnCloseBtnClicked() {
        // Deregisters from WindowManager before the object is destroyed, with the same tutorial
        // flag that was passed to openWin.
        WindowManager.closeWin(gameObject, Tutorial.isActive);
        Destroy(gameObject);
    }
}
