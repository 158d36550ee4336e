/*
 * Popup for one inbox message about alliance invitations and join requests. Create clones the
 * window prefab under the GUI parent, and Setup fills it by message type. For request and join
 * messages, Setup registers PlayerInfoCallback and asks the server for the author's info; the
 * reply fills the name, level and skull fields and decides whether visiting is offered. The accept
 * and deny buttons call PlayerAlliance differently for invitations and for other types. Closing
 * destroys the window, and OnDisable drops a callback that is still registered.
 */
using UnityEngine;
using UnityBSONClient;

public class MessageDetailScreen : MonoBehaviour
{
    public tk2dUIItem closeBtn, backGround;
    public tk2dTextMesh HeaderText, DescriptionText;
    public tk2dUIItem visitButton, acceptButton, denyButton;
    public tk2dTextMesh visitButtonLabel, acceptButtonLabel, denyButtonLabel;
    public tk2dTextMesh NameTextMesh;
    public tk2dTextMesh LabelNameTextMesh;
    public tk2dTextMesh LevelTextMesh;
    public tk2dTextMesh LabelLevelTextMesh;
    public tk2dTextMesh SkullsTextMesh;
    public tk2dTextMesh LabelSkullsTextMesh;

    MessageEntry entry;
    /// <summary>
    /// True while PlayerInfoCallback is registered and its reply has not been handled; OnDisable
    /// uses it to deregister exactly once.
    /// </summary>
    bool needsCallbackDeregister;
    /// <summary>
    /// Null until the author's info arrives; OnVisitBtnClicked does nothing while it is null.
    /// </summary>
    UserInfoDAO userDAO;

    void Awake()
    {
        LabelNameTextMesh.text = LocalizationDB.GetStringForID(78);
        LabelLevelTextMesh.text = LocalizationDB.GetStringForID(2);
        LabelSkullsTextMesh.text = LocalizationDB.GetStringForID(5);
        visitButtonLabel.text = LocalizationDB.GetStringForID(162);
    }

    void OnEnable()
    {
        closeBtn.OnClick += OnCloseBtnClicked;
        backGround.OnClick += OnCloseBtnClicked;
        visitButton.OnClick += OnVisitBtnClicked;
        acceptButton.OnClick += OnAcceptBtnClicked;
        denyButton.OnClick += OnDenyBtnClicked;  

        WindowPopper pop = this.gameObject.GetComponent<WindowPopper>();
        if(pop != null){
            pop.PopWindow(this.gameObject);
        }
    }

    void OnDisable()
    {
        closeBtn.OnClick -= OnCloseBtnClicked;
        backGround.OnClick -= OnCloseBtnClicked;
        visitButton.OnClick -= OnVisitBtnClicked;
        acceptButton.OnClick -= OnAcceptBtnClicked;
        denyButton.OnClick -= OnDenyBtnClicked;  
        // Covers a window that is closed before the user-info reply arrives, so the callback does
        // not outlive the object.
        if (needsCallbackDeregister)
        {
            CommandProcessor.DeregisterCallback(typeof(ClientCmdUserInfoResp), PlayerInfoCallback);
            needsCallbackDeregister = false;
        }
    }

    void OnDenyBtnClicked()
    {
        // Invitations are declined by clan reference; any other type is treated as a join request
        // and denied using the author's ids.
        if(entry.Type == (int)MessageDAO.MSG_TYPE_CLAN_INVITE){
            PlayerAlliance.DenyInviteRequest(entry.ClanRef);

        }else{
            //User wants to join your clan
            PlayerAlliance.DenyJoinRequest(entry.AuthorRef, entry.AuthorPID, entry.AuthorServerRef);
        }

        OnCloseBtnClicked();
    }

    void OnAcceptBtnClicked()
    {
        if(entry.Type == (int)MessageDAO.MSG_TYPE_CLAN_INVITE){

            //CLAN INVITATION ACCEPTED
            if(GameState.PlayerState.AllianceCaveState.Template.Level < 2){
                OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(130), OnscreenMessages.ActiveInstance.alertColor);
                return;
            }

            // While PlayerAlliance.cEntry is null, or its member count has reached ClanMaxMembers,
            // the full-alliance message is shown and the window stays open.
            if(PlayerAlliance.cEntry != null && PlayerAlliance.cEntry.Membercount < GameConfiguration.ClanMaxMembers){
                PlayerAlliance.AcceptJoinInvitation(entry.ClanRef);
                OnCloseBtnClicked();
            }else{
                // The [AMOUNT] placeholder is replaced by the limit; for example, it becomes 25
                // when ClanMaxMembers is 25.
                OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(334).Replace("[AMOUNT]", GameConfiguration.ClanMaxMembers.ToString()), OnscreenMessages.ActiveInstance.alertColor);
            }
        }else{
            //User wants to join your clan
            if(PlayerAlliance.Members.Count >= GameConfiguration.ClanMaxMembers){
                OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(334).Replace("[AMOUNT]", GameConfiguration.ClanMaxMembers.ToString()), OnscreenMessages.ActiveInstance.alertColor);
                return;
            }

            PlayerAlliance.AcceptJoinRequest(entry.AuthorRef, entry.AuthorPID, entry.AuthorServerRef);
            OnCloseBtnClicked();
        }
    }

    public static MessageDetailScreen Create()
    {
        // Instantiates the prefab held by PrefabLibrary and takes its MessageDetailScreen
        // component; Setup must be called afterwards to fill it.
        MessageDetailScreen screen = ((GameObject)Instantiate(PrefabLibrary.ActiveInstance.MessageDetailWindowPrefab)).GetComponent<MessageDetailScreen>();
        screen.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        screen.transform.localPosition = screen.transform.position;
        screen.gameObject.SetActive(true);

        return screen;
    }

    void getAllianceDetails(int clanRef){
        PlayerAlliance.clanInfoProcessType = 1; //Get Data for user
        CommandQueue.PushToServer(new ServerCmdClanInfo(clanRef));
    }


    public void Setup(MessageEntry entry)
    {
        this.entry = entry;
        HeaderText.text = entry.Header;

        // Only request and join messages have an author to look up; for every other type the visit
        // button is hidden immediately.
        if(entry.Type == (int)MessageDAO.MSG_TYPE_CLAN_REQUEST || entry.Type == (int)MessageDAO.MSG_TYPE_CLAN_JOIN){
            CommandProcessor.RegisterCallback(typeof(ClientCmdUserInfoResp), PlayerInfoCallback);
            CommandQueue.PushToServer(new ServerCmdUserInfo(entry.AuthorRef, entry.AuthorPID, entry.AuthorServerRef));
            needsCallbackDeregister = true;
        }else{

            visitButton.gameObject.SetActive(false);
        }

        switch (entry.Type)
        {
            // Invitations show the alliance name in place of a player, blank the level and skull
            // fields, and show accept only while AllianceID is 0.
            case (int)MessageDAO.MSG_TYPE_CLAN_INVITE:
                DescriptionText.text = LocalizationDB.GetStringForID(183);
                LabelNameTextMesh.text = LocalizationDB.GetStringForID(109);
                acceptButtonLabel.text = LocalizationDB.GetStringForID(188);
                NameTextMesh.text = this.entry.ClanName;
                LabelSkullsTextMesh.text = string.Empty;
                SkullsTextMesh.text = string.Empty;
                LevelTextMesh.text = string.Empty;
                LabelLevelTextMesh.text = string.Empty;
                acceptButton.gameObject.SetActive(PlayerAlliance.AllianceID == 0);
                getAllianceDetails(this.entry.ClanRef);
                break;
            case (int)MessageDAO.MSG_TYPE_CLAN_JOIN:
                DescriptionText.text = LocalizationDB.GetStringForID(181);
                break;
            case (int)MessageDAO.MSG_TYPE_CLAN_REQUEST:
                DescriptionText.text = LocalizationDB.GetStringForID(182);
                // Accept and deny for a join request appear only when the player has an alliance
                // and a PlayerRank below 3.
                acceptButton.gameObject.SetActive(PlayerAlliance.AllianceID != 0 && PlayerAlliance.PlayerRank < 3);
                denyButton.gameObject.SetActive(PlayerAlliance.AllianceID != 0 && PlayerAlliance.PlayerRank < 3);
                break;
            // Unknown types get an empty description and a warning, and their buttons keep the
            // prefab's defaults.
            default:
                DescriptionText.text = string.Empty;
                Debug.LogWarning("unhandled loca: " + entry.Type);
                break;
        }
    }

    void PlayerInfoCallback(IClientCmd command, UnityEngine.Object parameter)
    {
        // Replies are ignored while the window object is inactive.
        if (!gameObject.activeSelf) return;

        CommandProcessor.DeregisterCallback(typeof(ClientCmdUserInfoResp), PlayerInfoCallback);
        needsCallbackDeregister = false;

        ClientCmdUserInfoResp response = (ClientCmdUserInfoResp)command;
        userDAO = response.userInfo;

        NameTextMesh.text = userDAO.name;
        LevelTextMesh.text = UserState.CalculateLevel(userDAO.xp).ToString();
        SkullsTextMesh.text = userDAO.skulls.ToString();
        // Visiting is offered for any author except the local player.
        visitButton.gameObject.SetActive(userDAO.id == GameState.PlayerState.UserID ? false : true);

        // For join messages, the arrival of the author's info hides accept and deny.
        if(entry.Type == (int)MessageDAO.MSG_TYPE_CLAN_JOIN){
            acceptButton.gameObject.SetActive(false);
            denyButton.gameObject.SetActive(false);
        }
    }

    void OnVisitBtnClicked()
    {
        Debug.Log("Visiting user with ID " + entry.AuthorRef + ".");

        // Nothing happens until the user-info reply has set userDAO, although the log line above
        // still runs.
        if (userDAO == null) return;
        // The shared opponent state is cleared and refilled from the author's info before the
        // island-visit request is queued, and the request takes its ids from that state.
        UserState state = GameState.OpponentState;
        state.Clear();

        state.UserID = userDAO.id;
        state.Name = userDAO.name;
        state.ExperiencePoints = userDAO.xp;
        state.Skulls = userDAO.skulls;
        state.PortalID = entry.AuthorPID;
        state.ServerRef = entry.AuthorServerRef;
        
        GameState.SetOpponentSnapshotID(-1, -1);
        CommandQueue.PushToServer(new ServerCmdIslandVisit(false, -1, state.UserID, state.PortalID, state.ServerRef, -1));

        OnCloseBtnClicked();
        // Closes this window first, then the chat screen through its active instance.
        ChatScreen.ActiveInstance.close(true);
    }


    void OnCloseBtnClicked()
    {
        // Destroying the object runs OnDisable, which unhooks the buttons and any pending
        // callback.
        Destroy(gameObject);
    }
}
