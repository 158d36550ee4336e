/*
 * Drives a portal account window with login, registration and account deletion. Awake builds an
 * OAuth connector and fills all labels from the localization table, OnEnable attaches the button
 * handlers and OnDisable detaches the same set. Login and register first check the fields locally,
 * then call the OAuth connector, and on success send the received token, secret and device id to
 * the game server. The server reply reaches a static callback that is registered just before the
 * request is pushed. That callback either restarts the client through a coroutine on a fresh host
 * object or updates the player state in place, while deletion waits for a confirm dialog.
 */
using UnityEngine;
using System.Collections;

using System;

using UnityBSONClient;

using Alvario.OAuth;

public class MobilePortalScreen : MonoBehaviour {

    private const string ConsumerSecret = "YOUR_CONSUMER_SECRET";
    private const string ConsumerKey = "YOUR_CONSUMER_KEY";

    // Overall elements
    public tk2dUIItem CloseButton;
    public tk2dTextMesh TitleText;
    public tk2dUIItem BackGround;

    // Login
    [Header("Login")]
    public GameObject Login;

    public tk2dUITextInput LoginNameField;
    public tk2dUITextInput LoginPassField;
    public tk2dUIItem LoginButton;
    public tk2dTextMesh LoginButtonLabel;
    public tk2dTextMesh LoginDescription;
    public tk2dTextMesh LoginTabLabel;
    public GameObject LoginTab;

    // Register
    [Header("Register")]
    public tk2dUITextInput RegisterNameField;
    public tk2dUITextInput RegisterPassField;
    public tk2dUITextInput RegisterEmailField;
    public tk2dUIItem RegisterButton;
    public tk2dTextMesh RegisterButtonLabel;
    public tk2dTextMesh RegisterDescription;
    public tk2dTextMesh RegisterTabLabel;
    public GameObject RegisterTab;

    // Web Account
    [Header("Delete Account")]
    public GameObject WebAccount;
    public tk2dUIItem DeleteButton;
    public tk2dSprite AccountBG;
    public Color AccountBGColor;
    public tk2dTextMesh WACNameLabel;
    public tk2dTextMesh WACName;
    public tk2dTextMesh WACId;
    public tk2dTextMesh WACIdLabel;
    public tk2dTextMesh DelButtLabel;

    /// <summary>
    /// Created in Awake from the consumer key and secret, this component and the portal host; login
    /// and register both call it, then read its token response.
    /// </summary>
    private Connector oAuthConnector;

    private void OnCloseBtnClicked() {
        Close();
    }

    /// <summary>
    /// Reports the close to the window manager, hides the object and destroys only this component,
    /// not the GameObject.
    /// </summary>
    public void Close() {
        WindowManager.closeWin(this.gameObject, Tutorial.isActive);
        gameObject.SetActive(false);
        Destroy(this);
    }

    private void Awake() {
        // The connector must exist before any click handler runs, and handlers are only attached
        // later, in OnEnable.
        oAuthConnector = new Alvario.OAuth.Connector(ConsumerKey, ConsumerSecret, (MonoBehaviour)this, LoginScreen.GetMobilePortalHost());

        // Set localizations
        this.TitleText.text = LocalizationDB.GetStringForID(335);

        // Login
        this.LoginButtonLabel.text = LocalizationDB.GetStringForID(339);
        this.LoginDescription.text = LocalizationDB.GetStringForID(336);
        this.LoginTabLabel.text = LocalizationDB.GetStringForID(339);
        this.LoginNameField.emptyDisplayText = LocalizationDB.GetStringForID(340);
        this.LoginPassField.emptyDisplayText = LocalizationDB.GetStringForID(341);

        // Register
        this.RegisterButtonLabel.text = LocalizationDB.GetStringForID(338);
        this.RegisterDescription.text = LocalizationDB.GetStringForID(337);
        this.RegisterTabLabel.text = LocalizationDB.GetStringForID(338);
        this.RegisterNameField.emptyDisplayText = LocalizationDB.GetStringForID(340);
        this.RegisterPassField.emptyDisplayText = LocalizationDB.GetStringForID(341);
        this.RegisterEmailField.emptyDisplayText = LocalizationDB.GetStringForID(342);
    }

    private void OnEnable() {
        // The register tab is shown only while the player has no portal id, that is PortalID below
        // 1 (for example 0).
        RegisterTab.SetActive(GameState.PlayerState.PortalID < 1);

        // Every handler added here is removed in OnDisable, so enabling the window again does not
        // stack duplicate subscriptions.
        LoginButton.OnClick += OnLoginClicked;
        RegisterButton.OnClick += OnRegisterClicked;
        CloseButton.OnClick += OnCloseBtnClicked;
        BackGround.OnClick += OnCloseBtnClicked;
        DeleteButton.OnClick += OnDeleteButtonClicked;
        WindowManager.openWin(this.gameObject, Tutorial.isActive);
        WindowPopper wp = gameObject.GetComponent<WindowPopper>();
        if (wp != null)
            wp.PopWindow(gameObject);
    }

    private void OnDisable() {
        LoginButton.OnClick -= OnLoginClicked;
        RegisterButton.OnClick -= OnRegisterClicked;
        CloseButton.OnClick -= OnCloseBtnClicked;
        BackGround.OnClick -= OnCloseBtnClicked;
        DeleteButton.OnClick -= OnDeleteButtonClicked;
    }

    /// <summary>
    /// Nothing is sent here; the deletion request goes out only if the user confirms, through
    /// doDeleteAccount.
    /// </summary>
    private void OnDeleteButtonClicked() {
        ConfirmScreen cs = ConfirmScreen.create();
        cs.Setup(LocalizationDB.GetStringForID(371), 0, 0, false, true, LocalizationDB.GetStringForID(370));
        cs.ExecuteConfirmCallback = doDeleteAccount;
    }

    /// <summary>
    /// The response callback is registered before the request is pushed, so the handler is in place
    /// when the reply is processed.
    /// </summary>
    private void doDeleteAccount() {
        ScreenMuter.show();
        CommandProcessor.RegisterCallback(typeof(UnityBSONClient.ClientCmdUserDeleteResp), UserDeleteCallback, null);
        ServerCmdUserDelete request = new ServerCmdUserDelete();
        CommandQueue.PushToServer(request);
    }

    /// <summary>
    /// Deregisters itself on the first reply. Error code -1 means success and leads to logout and
    /// closing the application; any other code shows a localized alert and leaves the account
    /// untouched.
    /// </summary>
    private void UserDeleteCallback(IClientCmd command, UnityEngine.Object parameter) {
        ScreenMuter.hide();
        CommandProcessor.DeregisterCallback(typeof(UnityBSONClient.ClientCmdUserDeleteResp), UserDeleteCallback);
        ClientCmdUserDeleteResp cmd = (ClientCmdUserDeleteResp)command;
        if (cmd.errorCode == -1) {

            IngameUi.ActiveInstance.LogoutAndCloseApplication("UserDelete");
        } else {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(372), OnscreenMessages.ActiveInstance.alertColor);
        }
    }

    /// <summary>
    /// A validation failure returns before the screen muter is shown. On OAuth failure the muter is
    /// hidden and the error text is both shown and logged. On success the muter stays shown while
    /// the server request is pending.
    /// </summary>
    private void OnRegisterClicked()
    {
        if (!ValidRegisterFields())
            return;
        string username = this.RegisterNameField.Text;
        string password = this.RegisterPassField.Text;
        string email = this.RegisterEmailField.Text;
        ScreenMuter.show();
        this.oAuthConnector.OAuthRegister(username, password, email, delegate(bool success, string error)
        {
            if (!success)
            {
                ScreenMuter.hide();
                OnscreenMessages.ActiveInstance.Enqueue(error, OnscreenMessages.ActiveInstance.alertColor);
                Debug.LogWarning(error);
                return;
            }
            Debug.Log("It worked. You're registered!");
            // The token and secret from the completed OAuth exchange go into the server request
            // together with the device id.
            AccessTokenResponse accessToken = this.oAuthConnector.getAccessTokenResponse();
            CommandProcessor.RegisterCallback(typeof(UnityBSONClient.ClientCmdPortalRegisterMobile), new CommandProcessor.CommandCallback(PortalRegisterCallback), null);
            ServerCmdPortalRegisterMobile request = new ServerCmdPortalRegisterMobile(GameConfiguration.DeviceUID, accessToken.Token, accessToken.TokenSecret);
            CommandQueue.PushToServer(request);
        });
    }

    /// <summary>
    /// Follows the same flow as OnRegisterClicked without the email, but ends in
    /// PortalLoginCallback.
    /// </summary>
    private void OnLoginClicked()
    {
        if (!ValidLoginFields())
            return;
        ScreenMuter.show();
        string username = this.LoginNameField.Text;
        string password = this.LoginPassField.Text;
        this.oAuthConnector.OAuthLogin(username, password, delegate(bool success, string error)
        {
            if (!success)
            {
                ScreenMuter.hide();
                OnscreenMessages.ActiveInstance.Enqueue(error, OnscreenMessages.ActiveInstance.alertColor);
                Debug.LogWarning(error);
                return;
            }
            Debug.Log("It worked. You're logged in.");
            AccessTokenResponse accessToken = this.oAuthConnector.getAccessTokenResponse();
            Debug.Log("Access token received.");
            CommandProcessor.RegisterCallback(typeof(UnityBSONClient.ClientCmdPortalLoginMobile), new CommandProcessor.CommandCallback(PortalLoginCallback), null);
            ServerCmdPortalLoginMobile request = new ServerCmdPortalLoginMobile(GameConfiguration.DeviceUID, accessToken.Token, accessToken.TokenSecret);
            CommandQueue.PushToServer(request);
        });
    }

    private bool ValidRegisterFields() {
        string response = GeneralHelper.IsValidPortalName(this.RegisterNameField.Text);
        if (response != "YES") {
            OnscreenMessages.ActiveInstance.Enqueue(response, OnscreenMessages.ActiveInstance.alertColor);
            return false;
        }
        if (this.RegisterPassField.Text.Length < 1) {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(346), OnscreenMessages.ActiveInstance.alertColor);
            return false;
        }
        if (this.RegisterEmailField.Text.Length < 5 || this.RegisterEmailField.Text.IndexOf("@") < 1) {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(355), OnscreenMessages.ActiveInstance.alertColor);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same name and password checks as ValidRegisterFields, without the email.
    /// </summary>
    private bool ValidLoginFields() {
        string response = GeneralHelper.IsValidPortalName(this.LoginNameField.Text);
        if (response != "YES") {
            OnscreenMessages.ActiveInstance.Enqueue(response, OnscreenMessages.ActiveInstance.alertColor);
            return false;
        }
        if (this.LoginPassField.Text.Length < 1) {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(346), OnscreenMessages.ActiveInstance.alertColor);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Waits three seconds, then requests automatic login and loads the loader scene. It is started
    /// on a separate RestarterBehaviour object, so it keeps running regardless of this window's
    /// lifetime.
    /// </summary>
    private static IEnumerator RestartClient() {
        yield return new WaitForSeconds(3f);
        LoginScreen.DoAutomaticLogin();
        Application.LoadLevel("loader");
    }

    /// <summary>
    /// Concrete host for the restart coroutine.
    /// </summary>
    private class RestarterBehaviour : MonoBehaviour {
    }

    /// <summary>
    /// Deregistering with a new delegate of the same static method works because delegates to one
    /// static method compare equal. On success (-1), loginRequired triggers a restart via a new
    /// Restarter object; otherwise all windows close, the muter hides and the player's name and
    /// portal id are set from the reply. Any other code only hides the muter.
    /// </summary>
    private static void PortalLoginCallback(IClientCmd command, UnityEngine.Object parameter) {
        CommandProcessor.DeregisterCallback(typeof(UnityBSONClient.ClientCmdPortalLoginMobile), new CommandProcessor.CommandCallback(PortalLoginCallback));
        ClientCmdPortalLoginMobile cmd = (ClientCmdPortalLoginMobile)command;
        if (cmd.errorCode == -1) {
            if (cmd.loginRequired) {
                // Restart game, perform login again.
                GameObject restarter = new GameObject("Restarter", new System.Type[] { typeof(RestarterBehaviour) });
                restarter.GetComponent<RestarterBehaviour>().StartCoroutine(RestartClient());
            } else {
                WindowManager.closeAllWindows();
                ScreenMuter.hide();
                GameState.PlayerState.Name = cmd.username;
                GameState.PlayerState.PortalID = cmd.portalId;
            }
        } else {
            ScreenMuter.hide();
        }
    }

    /// <summary>
    /// Follows the same pattern as PortalLoginCallback. The restart path also shows a green message
    /// with the username put in place of [USERNAME], and the in-place path shows that text in a
    /// confirm screen. Error codes 1, 2 and 3 each log their own message, and any other code is
    /// logged by value. The muter is hidden on every non-success path.
    /// </summary>
    private static void PortalRegisterCallback(IClientCmd command, UnityEngine.Object parameter) {
        CommandProcessor.DeregisterCallback(typeof(UnityBSONClient.ClientCmdPortalRegisterMobile), new CommandProcessor.CommandCallback(PortalRegisterCallback));
        ClientCmdPortalRegisterMobile cmd = (ClientCmdPortalRegisterMobile)command;
        if (cmd.errorCode == -1) {
            if (cmd.loginRequired) {
                // Restart game, perform login again.
                OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(369).Replace("[USERNAME]", cmd.username), OnscreenMessages.ActiveInstance.greenColor);
                GameObject restarter = new GameObject("Restarter", new System.Type[] { typeof(RestarterBehaviour) });
                restarter.GetComponent<RestarterBehaviour>().StartCoroutine(RestartClient());
            } else {
                ScreenMuter.hide();
                WindowManager.closeAllWindows();
                GameState.PlayerState.Name = cmd.username;
                GameState.PlayerState.PortalID = cmd.portalId;

                ConfirmScreen cs = ConfirmScreen.create();
                cs.Setup(LocalizationDB.GetStringForID(369).Replace("[USERNAME]", cmd.username), 0, 0, false, false, string.Empty);
            }
        } else if (cmd.errorCode == 1) {
            ScreenMuter.hide();
            Debug.Log("Server has denied portal registration: Init database error.");
        } else if (cmd.errorCode == 2) {
            ScreenMuter.hide();
            Debug.Log("Server has denied portal registration: User database error.");
        } else if (cmd.errorCode == 3) {
            ScreenMuter.hide();
            Debug.Log("Server has denied portal registration: Map database error.");
        } else {
            ScreenMuter.hide();
            Debug.Log("Server has denied portal registration: Unexpected error code "+cmd.errorCode+".");
        }
    }


}
