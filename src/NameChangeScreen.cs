/*
 * Window for renaming the player. OnEnable attaches click and text-change handlers and registers
 * NameChangeCallback for the rename response, and OnDisable removes all of them. A rename click
 * validates the name locally, keeps it in newName and sends the request; on success the callback
 * applies that kept name. Editing the field clears any shown validation message.
 */
using UnityEngine;



using UnityBSONClient;

public class NameChangeScreen : MonoBehaviour
{

	public tk2dUIItem CloseButton;
	public tk2dTextMesh TitleText;
	public tk2dUIItem BackGround;

	public tk2dUITextInput NewNameField;
	public tk2dUIItem RenameButton;
	public tk2dTextMesh RenameButtonLabel;
	public tk2dTextMesh RenameDescription;
	public tk2dTextMesh invalidText;
	 
	/// <summary>
	/// Set only in OnRenameClicked and read by NameChangeCallback; the reply itself is not used for
	/// the new name.
	/// </summary>
	private string newName = string.Empty;
    
    void OnCloseBtnClicked()
    {
		CloseWindow();
    }
	
	public void CloseWindow(){
		WindowManager.closeWin(this.gameObject, Tutorial.isActive);
        gameObject.SetActive(false);
		Destroy (this);
	}

    void Awake()
    {
		invalidText.text = string.Empty;
        this.TitleText.text = LocalizationDB.GetStringForID(353);

        this.RenameButtonLabel.text = LocalizationDB.GetStringForID(352);
        this.RenameDescription.text = LocalizationDB.GetStringForID(354);
        this.NewNameField.emptyDisplayText = LocalizationDB.GetStringForID(340);

    }

	/// <summary>
	/// Hooked to OnTextChange so the invalid-name label empties as soon as the user edits the
	/// field.
	/// </summary>
	void clearInvalids(tk2dUITextInput obj) {
		invalidText.text = string.Empty;
	}

    void OnEnable()
    {
		RenameButton.OnClick += OnRenameClicked;
		CloseButton.OnClick += OnCloseBtnClicked;
		NewNameField.OnTextChange += clearInvalids;
        CommandProcessor.RegisterCallback(typeof(ClientCmdChangeUsername), NameChangeCallback, null);
		WindowManager.openWin(this.gameObject, Tutorial.isActive);
		WindowPopper wp = gameObject.GetComponent<WindowPopper>();
		if(wp != null)
			wp.PopWindow(gameObject);
    }

    /// <summary>
    /// Instantiates the prefab under the GUI parent, then copies the instance's world position into
    /// its local position, reapplying the spawned offset relative to that parent.
    /// </summary>
    public static void createNameChangeScreen() {
        GameObject CharacterCreatePrefab = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.NameChangePrefab);
        CharacterCreatePrefab.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        CharacterCreatePrefab.transform.localPosition = CharacterCreatePrefab.transform.position;

    }

    /// <summary>
    /// On -1 the stored newName is written to player state, the HUD label and the value store under
    /// user_name, and the window closes. Other codes show a localized alert and keep the window
    /// open for another try.
    /// </summary>
    private void NameChangeCallback(UnityBSONClient.IClientCmd command, UnityEngine.Object parameter)
    {

        ClientCmdChangeUsername cmd = (ClientCmdChangeUsername)command;

        if (cmd.errorCode == -1)
        {

			GameState.PlayerState.Name = newName;
            IngameUi.ActiveInstance.nameText.text = newName;
            ValueStore.WriteString("user_name", newName);
            this.OnCloseBtnClicked();

        }
        else
        {

            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(351), OnscreenMessages.ActiveInstance.alertColor);

        }

    }


    void OnDisable()
    {
		RenameButton.OnClick -= OnRenameClicked;
		CloseButton.OnClick -= OnCloseBtnClicked;
		NewNameField.OnTextChange -= clearInvalids;
        CommandProcessor.DeregisterCallback(typeof(ClientCmdChangeUsername), this.NameChangeCallback);
    }

	/// <summary>
	/// Nothing is sent when validation fails. newName is assigned right before the request so the
	/// callback can use it.
	/// </summary>
	void OnRenameClicked() 
	{
		if(ValidName() == false) return;
		newName = NewNameField.Text;
		ServerCmdChangeUsername request = new ServerCmdChangeUsername() { username = newName };
		CommandQueue.PushToServer(request);
	}

	/// <summary>
	/// Shows the helper's message in the inline label instead of as an onscreen alert.
	/// </summary>
	bool ValidName(){
		string result = GeneralHelper.IsValidPortalName(NewNameField.Text);
		if(result == "YES")
			return true; 

		invalidText.text = result;
		return false;

	}

}
