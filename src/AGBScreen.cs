/*
 * Shows a popup with three link buttons to legal web pages and a close control. Pressing a link
 * button opens a language-specific page in the system browser. Pressing the close button or
 * tapping the background unregisters the window and destroys it. `create` instantiates the window
 * under the GUI root, and enabling it registers the window and plays the pop animation.
 */
using System;
using UnityEngine;

public class AGBScreen : MonoBehaviour
{

   
    public tk2dUIItem closeBtn;

    public tk2dUIItem backGround;

    public tk2dUIItem agbButton;
    public tk2dUIItem privacyButton;
    public tk2dUIItem imprintButton;

    public tk2dTextMesh agbLabel;
    public tk2dTextMesh privacyLabel;
    public tk2dTextMesh imprintLabel;


    /// <summary>
    /// Awake runs before OnEnable, so the labels already hold localized text when the window first
    /// appears.
    /// </summary>
    private void Awake() {
        agbLabel.text = LocalizationDB.GetStringForID(343);
        privacyLabel.text = LocalizationDB.GetStringForID(344);
        imprintLabel.text = LocalizationDB.GetStringForID(345);
    }
    
    /// <summary>
    /// Handlers are added here and removed in OnDisable, so a disable and re-enable does not
    /// register them twice.
    /// </summary>
    private void OnEnable() {
        closeBtn.OnClick += OnCloseBtnClicked;
        backGround.OnClick += OnCloseBtnClicked;

        agbButton.OnClickUIItem += OnDetailBtnClicked;
        privacyButton.OnClickUIItem += OnDetailBtnClicked;
        imprintButton.OnClickUIItem += OnDetailBtnClicked;

        WindowManager.openWin(gameObject,false);

        WindowPopper wp = gameObject.GetComponent<WindowPopper>();
        if (wp != null) {
            wp.PopWindow(gameObject);
        }
    }

    private void OnDisable() {
        closeBtn.OnClick -= OnCloseBtnClicked;
        backGround.OnClick -= OnCloseBtnClicked;

        agbButton.OnClickUIItem -= OnDetailBtnClicked;
        privacyButton.OnClickUIItem -= OnDetailBtnClicked;
        imprintButton.OnClickUIItem -= OnDetailBtnClicked;
    }

    /// <summary>
    /// The URL is the protocol prefix, then the game language as the first host label, then a page
    /// path chosen by which button fired. Any other item gets the same path as the imprint button.
    /// </summary>
    private void OnDetailBtnClicked(tk2dUIItem obj) {

        String url = "http://" + GameConfiguration.Language;
        if (obj == agbButton) {
            url += ".alvario.com/terms";
        } else if (obj == privacyButton) {
            url += ".alvario.com/mprivacy";
        } else if (obj == imprintButton) {
            url += ".alvario.com/imprint";
        } else {
            url += ".alvario.com/imprint";
        }
        Application.OpenURL(url);
    }


    public static void create() {
        AGBScreen win = ((GameObject)Instantiate(PrefabLibrary.ActiveInstance.AGBWindowPrefab)).GetComponent<AGBScreen>();

        win.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        // After reparenting, the prefab's own position values are reused as the local offset under
        // the GUI parent.
        win.transform.localPosition = win.transform.position;
    }

    /// <summary>
    /// Helper function to close the window from external contexts
    /// </summary>
    public void Close() {
        // Destroying the object triggers OnDisable, which detaches the button handlers.
        Destroy(this.gameObject);
    }



    private void OnCloseBtnClicked() {
        WindowManager.closeWin(gameObject, false);
        Destroy(this.gameObject);
    }
}
