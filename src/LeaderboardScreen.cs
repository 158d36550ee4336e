/*
 * Drives the leaderboard window, which has two tabs: individual players (tab 1) and alliances (tab
 * 2). Awake records the instance, measures card heights and registers server-response callbacks;
 * enabling the window wires its buttons and requests a player leaderboard page with both arguments
 * -1. Each response rebuilds the matching card list from scratch, stacking cloned card prefabs
 * down a scroll area, and stores the page number and page count that the top, up, player and down
 * buttons use for their next request. On tab 1, the search field switches requests between search
 * and plain leaderboard commands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityBSONClient;

public class LeaderboardScreen : MonoBehaviour
{
    public tk2dUILayout CardPrefab, AllianceCardPrefab;
    public tk2dUIScrollableArea playerListScrollableArea, allianceListScrollableArea;
    public tk2dUIItem CloseButton;
    public tk2dTextMesh TitleText, CaptionRankText, CaptionLevelText, CaptionNameText, CaptionPointsText;
    public tk2dUIItem BackGround;

    public tk2dTextMesh AlistCaptionRank, AlistCaptionName, AlistCaptionSkulls, AlistCaptionMinSkulls, loaderHint, pageCounter, tab1Label, tab2Label;

    public tk2dUITextInput SearchField;
    public Color colorAlliance, colorIndividual;
    public tk2dSprite flag;
    public tk2dUIItem scrollTopButton, scrollUpButton, scrollPlayerButton, scrollDownButton;
    public tk2dSprite scrollTopButtonIcon, scrollUpButtonIcon, scrollPlayerButtonIcon, scrollDownButtonIcon;
    public Color buttonMuteColor;
    /// <summary>
    /// Tab 1 lists players and tab 2 alliances; the paging handlers branch on this value and send
    /// nothing for any other value.
    /// </summary>
    private int currentTab = 1;
    /// <summary>
    /// Both values are overwritten by each server response and bound the page that the paging
    /// buttons ask for.
    /// </summary>
    private int currentPage = 1;
    private int totalPages = 1;

    #region Singleton
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened screen.
    /// </summary>
    static LeaderboardScreen activeInstance = null;
    static List<AllianceEntry> _alliancesList;
    /// <summary>
    /// The instantiated player cards are reachable through Cards; Awake replaces the list with an
    /// empty one.
    /// </summary>
    static List<GameObject> cards;
    public static List<GameObject> Cards
    {
        get { return cards; }
    }
    List<GameObject> alliancecards;

    public static LeaderboardScreen ActiveInstance
    {
        get { return activeInstance; }

    }
    #endregion

    float cardHeight, allianceCardHeight;


    void Awake()
    {
        activeInstance = this;
        cards = new List<GameObject>();
        alliancecards = new List<GameObject>();
        pageCounter.text = string.Empty;
        // Height is max y minus min y of the prefab layout; for example, bounds from -0.4 to 0
        // give 0.4.
        cardHeight = CardPrefab.GetMaxBounds().y - CardPrefab.GetMinBounds().y;
        allianceCardHeight = AllianceCardPrefab.GetMaxBounds().y - AllianceCardPrefab.GetMinBounds().y;

        SearchField.emptyDisplayText = LocalizationDB.GetStringForID(363);

        // Registering here, before OnEnable pushes its first request, puts the callbacks in place
        // before any reply is handled.
        NetworkSetup();
    }

    void Update()
    {
    }
    void Start()
    {
        // The templates stay hidden; each clone is activated explicitly after it is positioned.
        CardPrefab.gameObject.SetActive(false);
        AllianceCardPrefab.gameObject.SetActive(false);
        TitleText.text = LocalizationDB.GetStringForID(77);
        CaptionRankText.text = LocalizationDB.GetStringForID(79);
        CaptionNameText.text = LocalizationDB.GetStringForID(78);
        CaptionLevelText.text = LocalizationDB.GetStringForID(2);
        CaptionPointsText.text = LocalizationDB.GetStringForID(5);
        AlistCaptionRank.text = LocalizationDB.GetStringForID(79);
        AlistCaptionName.text = LocalizationDB.GetStringForID(78);
        AlistCaptionSkulls.text = LocalizationDB.GetStringForID(5);
        AlistCaptionMinSkulls.text = LocalizationDB.GetStringForID(128);
        tab1Label.text = LocalizationDB.GetStringForID(361);
        tab2Label.text = LocalizationDB.GetStringForID(362);

    }

    void NetworkSetup()
    {
        // Search responses go through LeaderboardSearchCallback into SetUp; alliance leaderboard
        // responses go through AllianceListCallback.
        CommandProcessor.RegisterCallback(typeof(ClientCmdLeaderBoardSearchResp), LeaderboardSearchCallback);
        CommandProcessor.RegisterCallback(typeof(ClientCmdClanLeaderboardResp), AllianceListCallback);

    }

    private void AllianceListCallback(IClientCmd command, UnityEngine.Object parameter)
    {
        ClientCmdClanLeaderboardResp response = (ClientCmdClanLeaderboardResp)command;
        System.Collections.ObjectModel.Collection<ClanLeaderboardDAO> leaderboard = response.leaderboard;
        // The static list is reused across responses: it is cleared if it exists, otherwise it is
        // created with room for this response's entries.
        if(_alliancesList != null) _alliancesList.Clear();
        else _alliancesList = new List<AllianceEntry>(leaderboard.Count);

        foreach(ClanLeaderboardDAO entry in leaderboard){
            _alliancesList.Add(new AllianceEntry(entry.clanId, entry.rank, entry.skulls, entry.minSkulls, entry.status, entry.clanName, entry.members));
        }

        currentPage = response.currentPage;
        totalPages = response.totalPages;

        // Icons are dimmed rather than disabled. Top and up are muted on page 1, down is muted on
        // the last page, and the player icon is muted whenever AllianceID is not above 0.
        setButtIconActive(scrollTopButtonIcon, currentPage > 1 && totalPages > 1);
        setButtIconActive(scrollUpButtonIcon, currentPage > 1 && totalPages > 1);
        setButtIconActive(scrollDownButtonIcon, currentPage < totalPages && totalPages > 1);
        setButtIconActive(scrollPlayerButtonIcon, PlayerAlliance.AllianceID > 0);
        // Shows a localized label followed by, for example, "3/12" for page 3 of 12.
        pageCounter.text = LocalizationDB.GetStringForID(309) + " " + currentPage.ToString() + "/" + totalPages.ToString();

        FillAlliancesLeaderboardList();
    }

    /// <summary>
    /// Only changes the icon tint, white when active and buttonMuteColor otherwise; the button
    /// keeps sending requests either way.
    /// </summary>
    void setButtIconActive(tk2dSprite icon, bool active){
        if(active){
            icon.color = Color.white;
        }else{
            icon.color = buttonMuteColor;
        }
    }

    void LeaderboardSearchCallback(IClientCmd command, UnityEngine.Object parameter)
    {
        ClientCmdLeaderBoardSearchResp response = (ClientCmdLeaderBoardSearchResp)command;

        // Converts each received DAO into a LeaderboardEntry; SetUp then rebuilds the cards and
        // the page state.
        List<LeaderboardEntry> resultsList = new List<LeaderboardEntry>(response.leaderboard.Count);
        foreach (LeaderBoardUserDAO entry in response.leaderboard)
        {
            resultsList.Add(new LeaderboardEntry(entry));
        }
        SetUp(resultsList, response.currentPage, response.totalPages);
        Debug.Log("Server has sent " + response.leaderboard.Count + " search leaderboard entries.");
    }

    void OnEnable()
    {
        CloseButton.OnClick += OnCloseBtnClicked;

        BackGround.OnClick += OnCloseBtnClicked;

        scrollTopButton.OnClick += OnScrollTopBtnClicked;
        scrollUpButton.OnClick += OnScrollUpBtnClicked;
        scrollPlayerButton.OnClick += OnScrollPlayerBtnClicked;
        scrollDownButton.OnClick += OnScrollDownBtnClicked;

        WindowManager.openWin(this.gameObject, false);

        // Opening the window requests the player leaderboard with page -1, the same request the
        // player button sends when the search field is empty.
        CommandQueue.PushToServer(new ServerCmdLeaderBoard(-1, -1));
    }

    void OnScrollTopBtnClicked()
    {
        if(currentTab == 1){
            // On tab 1, a non-empty search field keeps paging within the search results; otherwise
            // the plain leaderboard is paged.
            if(SearchField.Text.Length > 0){
                CommandQueue.PushToServer(new ServerCmdLeaderBoardSearch(SearchField.Text, 1));
            }else{
                CommandQueue.PushToServer(new ServerCmdLeaderBoard(1, -1));
            }

        }else if(currentTab == 2){
            CommandQueue.PushToServer(new ServerCmdClanLeaderboard(1, -1));
        }
    }

    void OnScrollUpBtnClicked()
    {
        if(currentTab == 1){
            if(SearchField.Text.Length > 0){
                // Clamped at 1, so on page 1 this re-requests page 1.
                CommandQueue.PushToServer(new ServerCmdLeaderBoardSearch(SearchField.Text, Mathf.Max(1, currentPage - 1)));
            }else{
                CommandQueue.PushToServer(new ServerCmdLeaderBoard(Mathf.Max(1, currentPage - 1), -1));
            }

        }else if(currentTab == 2){
            CommandQueue.PushToServer(new ServerCmdClanLeaderboard(Mathf.Max(1, currentPage - 1), -1));
        }
    }

    void OnScrollPlayerBtnClicked()
    {
        if(currentTab == 1){
            if(SearchField.Text.Length > 0){
                // The player button passes -1 as the page, as onSearchfieldChanged and OnEnable
                // do.
                CommandQueue.PushToServer(new ServerCmdLeaderBoardSearch(SearchField.Text, -1));
            }else{
                CommandQueue.PushToServer(new ServerCmdLeaderBoard(-1, -1));
            }
        }else if(currentTab == 2){
            CommandQueue.PushToServer(new ServerCmdClanLeaderboard(-1, -1));
        }
    }

    void OnScrollDownBtnClicked()
    {
        if(currentTab == 1){
            if(SearchField.Text.Length > 0){
                // Clamped at totalPages, so on page 12 of 12 this re-requests page 12.
                CommandQueue.PushToServer(new ServerCmdLeaderBoardSearch(SearchField.Text, Mathf.Min(totalPages, currentPage + 1)));
            }else{
                CommandQueue.PushToServer(new ServerCmdLeaderBoard(Mathf.Min(totalPages, currentPage + 1), -1));
            }

        }else if(currentTab == 2){
            CommandQueue.PushToServer(new ServerCmdClanLeaderboard(Mathf.Min(totalPages, currentPage + 1), -1));
        }
    }

    void OnDisable()
    {
        CloseButton.OnClick -= OnCloseBtnClicked;
        BackGround.OnClick -= OnCloseBtnClicked;

        scrollTopButton.OnClick -= OnScrollTopBtnClicked;
        scrollUpButton.OnClick -= OnScrollUpBtnClicked;
        scrollPlayerButton.OnClick -= OnScrollPlayerBtnClicked;
        scrollDownButton.OnClick -= OnScrollDownBtnClicked;

        // Stored in a static, so the next SetUp, even on a new instance, restores the scroll
        // position the list had when the window closed.
        leaderboardScrollValue = playerListScrollableArea.Value;

        SearchField.SetFocus(false);
        // Clearing the field makes the next tab-1 paging request go to the plain leaderboard
        // instead of repeating an old search.
        SearchField.Text = string.Empty;
    }

    /// <summary>
    /// Each change sends a fresh request: page -1 of the search for non-empty text, or page -1 of
    /// the plain leaderboard when the field is cleared.
    /// </summary>
    public void onSearchfieldChanged(){
        Debug.Log("...onSearchfieldChanged " + SearchField.Text);
        if(SearchField.Text.Length > 0){
            CommandQueue.PushToServer(new ServerCmdLeaderBoardSearch(SearchField.Text, -1));
        }else{
            CommandQueue.PushToServer(new ServerCmdLeaderBoard(-1, -1));
        }
    }

    /// <summary>
    /// Switches the tab and resets all four icons to active; no request is sent here.
    /// </summary>
    public void onTab1clicked(){
        currentTab = 1;

        setButtIconActive(scrollTopButtonIcon, true);
        setButtIconActive(scrollUpButtonIcon, true);
        setButtIconActive(scrollDownButtonIcon, true);
        setButtIconActive(scrollPlayerButtonIcon, true);        
    }

    public void onTab2clicked(){
        currentTab = 2;

        // Entering tab 2 requests the alliance leaderboard with both arguments -1;
        // AllianceListCallback fills the list when the reply arrives.
        CommandQueue.PushToServer(new ServerCmdClanLeaderboard(-1, -1));
    }

    void FillAlliancesLeaderboardList()
    {
        Debug.Log("FillAlliancesLeaderboardList length: " + PlayerAlliance.AlliancesList.Count);
        // Previous alliance cards are destroyed before rebuilding, so each response replaces the
        // list instead of appending to it.
        foreach (GameObject card in alliancecards)
        {
            Destroy(card);
        }
        alliancecards.Clear();
        float y = 0.0f;
        foreach(AllianceEntry entry in _alliancesList){
            var card = Instantiate(AllianceCardPrefab) as tk2dUILayout;
            card.transform.parent = allianceListScrollableArea.contentContainer.transform;
            // Each card sits one allianceCardHeight below the previous one. With a height of 0.5,
            // cards land at y 0, -0.5 and -1.0, and ContentLength becomes 1.5.
            card.transform.localPosition = new Vector3(AllianceCardPrefab.transform.localPosition.x,
                                                     -y, AllianceCardPrefab.transform.localPosition.z);
            card.gameObject.SetActive(true);

            var acard = card.GetComponent<AllianceCard>();
            acard.SetUp(entry);
            alliancecards.Add(card.gameObject);
            y += allianceCardHeight;
        }
        // ContentLength equals the summed card heights, which sets how far the area can scroll.
        allianceListScrollableArea.ContentLength = y;
    }
    static float leaderboardScrollValue;
    void recycle()
    {
        float y = 0.0f;
        loaderHint.gameObject.SetActive(false);
        foreach (var card in cards)
        {
            card.transform.parent = playerListScrollableArea.contentContainer.transform;
            card.transform.localPosition = new Vector3(CardPrefab.transform.localPosition.x,
                                                     -y, CardPrefab.transform.localPosition.z);
            card.SetActive(true);
            y += cardHeight;
        }
        playerListScrollableArea.ContentLength = y;
        playerListScrollableArea.Value = leaderboardScrollValue;
    }

    public void SetUp(List<LeaderboardEntry> entries, int currentPage, int totalPages)
    {
        // Page state is stored first because the paging handlers read it on the next button press.
        this.currentPage = currentPage;
        this.totalPages = totalPages;

        pageCounter.text = LocalizationDB.GetStringForID(309) + " " + currentPage.ToString() + "/" + totalPages.ToString();
        setButtIconActive(scrollTopButtonIcon, currentPage > 1 && totalPages > 1);
        setButtIconActive(scrollUpButtonIcon, currentPage > 1 && totalPages > 1);
        setButtIconActive(scrollDownButtonIcon, currentPage < totalPages && totalPages > 1);
        // Unlike in the alliance list, the player button icon is always set active here.
        setButtIconActive(scrollPlayerButtonIcon, true);

        loaderHint.gameObject.SetActive(false);

        // Paired with the SetEnabled(false) call in CloseWindow.
        PlayerAlliance.SetEnabled(true);

        // Old cards are destroyed and the shared static list is cleared before new clones are
        // made, so Cards holds only the current page.
        foreach (GameObject entry in cards)
        {
            Destroy(entry);
        }
        cards.Clear();

        // Clones of an inactive template start inactive, and each is activated only after it is
        // parented and placed.
        CardPrefab.gameObject.SetActive(false);

        float y = 0.0f;
        foreach (var entry in entries)
        {

            var card = Instantiate(CardPrefab) as tk2dUILayout;
            card.transform.parent = playerListScrollableArea.contentContainer.transform;
            card.transform.localPosition = new Vector3(CardPrefab.transform.localPosition.x,
                                                     -y, CardPrefab.transform.localPosition.z);
            card.gameObject.SetActive(true);

            var lcard = card.GetComponent<LeaderboardCard>();
            lcard.SetUp(entry);
            cards.Add(card.gameObject);
            y += cardHeight;
        }

        // Restores the scroll value saved in OnDisable; the value stays 0 until the window has
        // been closed once.
        playerListScrollableArea.ContentLength = y;
        playerListScrollableArea.Value = leaderboardScrollValue;
    }

    void OnCloseBtnClicked()
    {
        CloseWindow();
    }

    public void CloseWindow()
    {
        // Deactivating the object runs OnDisable, which unhooks the buttons, saves the scroll
        // value and clears the search field.
        WindowManager.closeWin(this.gameObject, false);
        this.gameObject.SetActive(false);
        PlayerAlliance.SetEnabled(false);
    }
}
