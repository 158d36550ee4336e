/*
 * Side panel that slides in from the screen edge to show alliance chat, inbox and outbox lists.
 * Awake measures the panel width to get the open position, registers server callbacks and fills
 * the inbox and outbox from MessageManager. Chat lines arrive through the static MessageCallback,
 * which passes them to the last ChatScreen that ran Awake. The player's own message is shown at
 * once with no date, and the server echo later fills in that date. Each new card in a list goes in
 * at y = 0 while the older cards slide down by its height. While the panel is closed, new items
 * newer than the last logout make the chat icon flash for up to 10 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityBSONClient;

public class ChatScreen : MonoBehaviour
{
	public Color iconflashColor = Color.yellow;
	public tk2dUIItem tabInbox;
	public tk2dUIItem toggleButton;
	public tk2dUIItem closeBg;
	public tk2dUIItem sendButton;
	public tk2dUILayout content;
	public tk2dTextMesh noChatAvailable;
	
	public tk2dTextMesh chatTabLabel;
	public tk2dTextMesh inboxTabLabel;
	public tk2dTextMesh outboxTabLabel;
	
	
	public tk2dUITextInput messageTextInput;
	public tk2dUIScrollableArea messageScroller;
	public GameObject msgCardPrefab;
	public GameObject inOutBoxCardPrefab;
	
	public tk2dUIScrollableArea inboxScroller;
	public tk2dUIScrollableArea outboxScroller;
	
	public tk2dSprite chatIcon;
	public tk2dSprite closerGraphic;
	
	/// <summary>
	/// Flips as soon as a toggle starts, before its tween finishes.
	/// </summary>
	private bool isOpen;
	private float contentWidth;
	private List<GameObject> messages = new List<GameObject>();
	private float messageYoffset;
	private bool iconFlashes;
	/// <summary>
	/// Length in seconds of one half of the icon's color pulse.
	/// </summary>
	private float iconFlashPhase = 0.5f;
	private float iconFlashDuration = 10f;
	
	private string lastPlayerMessageText = string.Empty;
	private ChatMessage lastPlayerMessage;
	
	private List<GameObject> inboxList = new List<GameObject>();
	private List<GameObject> outboxList = new List<GameObject>();
	private float inboxYoffset;
	private float outboxYoffset;
	
	private float iconStartFlashTime;
	
	private Vector3 tweenOpenpos;
	private Vector3 tweenClosedpos;
	
	/// <summary>
	/// Static, so the latest list of online names is shared by every ChatScreen instance.
	/// </summary>
	private static List<string> onlineMembersList = new List<string>();
	
	private static ChatScreen activeInstance = null;
	public static ChatScreen ActiveInstance { get { return activeInstance; } }
	
	
	
		
	private void Start()
	{
		noChatAvailable.text = LocalizationDB.GetStringForID(129);
		chatTabLabel.text = LocalizationDB.GetStringForID(288);
		inboxTabLabel.text = LocalizationDB.GetStringForID(289);
		outboxTabLabel.text = LocalizationDB.GetStringForID(290);
		messageTextInput.emptyDisplayText = LocalizationDB.GetStringForID(131);
		messageTextInput.emptyDisplayLabel.text = LocalizationDB.GetStringForID(131);
	}
	
	private void Update()
	{
		// The flash runs only while the content is hidden. PingPong over 0.5 s gives a value from
		// 0 to 1; for example, at Time.time 0.75 it returns 0.25, which blends the icon halfway
		// toward the flash color.
		if(iconFlashes && !content.gameObject.activeSelf)
		{
			float uiP = Mathf.PingPong(Time.time, iconFlashPhase) / iconFlashPhase;
			chatIcon.color = Color.Lerp(Color.white, iconflashColor, uiP);
			
			if(Time.time - iconStartFlashTime >= iconFlashDuration)
			{
				iconFlashes = false;
				chatIcon.color = Color.white;
			}
		}
	}
	
	private void Awake()
	{
		activeInstance = this;
		content.gameObject.SetActive(false);
		contentWidth = content.GetMaxBounds().x - content.GetMinBounds().x;
		tweenClosedpos = gameObject.transform.localPosition;
		// The open position is the closed position moved left by the full content width, so
		// opening slides the panel completely into view.
		tweenOpenpos = new Vector3(tweenClosedpos.x - contentWidth, tweenClosedpos.y, tweenClosedpos.z);
		msgCardPrefab.gameObject.SetActive(false);
		inOutBoxCardPrefab.gameObject.SetActive(false);
		
		NetworkSetup();
		addLoginMessages();
	}

	/// <summary>
	/// Does nothing if the content is already hidden, so it cannot toggle a closed panel open.
	/// </summary>
	public void close(bool instant = false)
	{
		if(content.gameObject.activeSelf)
		{
			if(instant)
			{
				ToggleInstant();
			}
			else
			{
				Toggle();
			}
		}
	}
	
	private void OnDisable()
	{
		toggleButton.OnClick -=  Toggle;
		closeBg.OnClick -= Toggle;
		sendButton.OnClick -= SendChatMessage;
	}
	
	private void OnEnable()
	{
		toggleButton.OnClick += Toggle;
		closeBg.OnClick += Toggle;
		sendButton.OnClick += SendChatMessage;
	}
	
	private void Toggle()
	{
		// Closing hides the content only when the tween completes, so it stays visible while
		// sliding out. Opening shows the content first, so it is visible while sliding in.
		if (isOpen) {
			HOTween.To(gameObject.transform,
						.15f,
						new TweenParms().Prop("localPosition", tweenClosedpos).OnComplete(HideContent)
						);
		}
		else {
			ShowContent();
			HOTween.To(gameObject.transform,
						.2f,
						new TweenParms().Prop("localPosition", tweenOpenpos).Ease(EaseType.EaseOutBack)
						);
		}
		isOpen = !isOpen;
	}
	
	private void ToggleInstant()
	{
		// Only closing is instant. Opening still uses the same 0.2 s tween as Toggle.
		if (isOpen)
		{
			gameObject.transform.localPosition = tweenClosedpos;
			HideContent();
		}
		else
		{
			ShowContent();
			HOTween.To(gameObject.transform,
						.2f,
						new TweenParms().Prop("localPosition", tweenOpenpos).Ease(EaseType.EaseOutBack)
						);
		}
		isOpen = !isOpen;
	}
	
	private void SendChatMessage()
	{
		// Players without an alliance get an on-screen notice, and nothing is sent or shown.
		if (PlayerAlliance.AllianceID == 0)
		{
			OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(129), OnscreenMessages.ActiveInstance.defaultColor, false);
			return;
		}
		
		if (!messageIsValid) 
		{
			return;
		}
		
		Debug.Log("message sent");
		// A timestamp of -1 leaves the date empty and skips the echo check in AddChatMessage, so
		// this message always gets its own card.
		AddChatMessage(GameState.PlayerState.Name, -1, messageTextInput.Text);
		lastPlayerMessageText = messageTextInput.Text;
		// The card just created is the last one in messages. It is kept so that the server echo
		// can fill in its date.
		lastPlayerMessage = messages[messages.Count-1].GetComponent<ChatMessage>();
		
		CommandQueue.PushToServer(new ServerCmdClanChatMsg(messageTextInput.Text));
		
		messageTextInput.Text = string.Empty;
	}
	
	private bool messageIsValid
	{
		get
		{
			if (messageTextInput.Text == string.Empty) 
			{
				OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(146), OnscreenMessages.ActiveInstance.alertColor, false);
				return false;
			}
			return true;
		}
	}
	
	public void AddChatMessage(string name, long timestamp, string msg)
	{ 
		string dateString = string.Empty;
		// The date string stays empty for negative timestamps.
		if (timestamp >= 0) {
			dateString = MasterTimer.TimeStringFromJavaTimestamp(timestamp, false);
		}
		
		// The server echo of your own last message only fills in the date on the card already
		// shown, instead of adding a duplicate; matching is by name and text, and only for server
		// messages, which carry a timestamp of 0 or more.
		if ((timestamp >= 0) && (lastPlayerMessageText == msg) && (name == GameState.PlayerState.Name)) {
			if (lastPlayerMessage != null) {
				lastPlayerMessage.dateTextMesh.text = dateString;
				lastPlayerMessage = null;
			}
			return;
		}
		
		GameObject messageObject = Instantiate(msgCardPrefab) as GameObject;
        ChatMessage chatMessage = messageObject.GetComponent<ChatMessage>();
		chatMessage.Setup(name, dateString, msg);
		
		// Older cards are pushed down by the new card's height before the new card is placed at y
		// = 0, which keeps the newest message at the top.
		foreach (GameObject msgObj in messages) {
			msgObj.GetComponent<ChatMessage>().moveDownBy(chatMessage.MessageHeight);
		}
		
		messageObject.transform.parent = messageScroller.contentContainer.transform;
		chatMessage.setPosition(new Vector3(msgCardPrefab.transform.localPosition.x, 0, msgCardPrefab.transform.localPosition.z));
		messageObject.SetActive(true);
		
		// messageYoffset holds the negative total height of all cards. Example: heights 0.2 and
		// 0.3 give -0.5 and a ContentLength of 0.5.
		messageYoffset -= chatMessage.MessageHeight;
		messageScroller.ContentLength = -messageYoffset;
		
		messages.Add(messageObject);
		
		// The flash starts only if it is not already running and the panel is closed.
		if (!iconFlashes && (!content.gameObject.activeSelf) && (timestamp > GameState.PlayerState.LastLogoutTimestamp)) {
			iconStartFlashTime = Time.time;
			iconFlashes = true;
		}
		
	}
	public void AddInboxMessage(MessageEntry entry)
	{
		// With no card prefab, the entry is dropped without error.
		if (inOutBoxCardPrefab == null) {
			return;
		}
		
		GameObject messageObject = Instantiate(inOutBoxCardPrefab) as GameObject;
		InOutBoxMessage messageCard = messageObject.GetComponent<InOutBoxMessage>();
		messageCard.Setup(entry);
		
		// Uses the same top-insert layout as chat, with its own offset and scroller for the inbox.
		foreach (GameObject msgObj in inboxList) {
			msgObj.GetComponent<InOutBoxMessage>().moveDownBy(messageCard.MessageHeight);
		}
		
		messageObject.transform.parent = inboxScroller.contentContainer.transform;
		messageCard.setPosition(new Vector3(inOutBoxCardPrefab.transform.localPosition.x, 0f, 0));
		messageObject.SetActive(true);
		
		inboxYoffset -= messageCard.MessageHeight;
		inboxScroller.ContentLength = -inboxYoffset;
		
		inboxList.Add(messageObject);
		
		if (!iconFlashes && (!content.gameObject.activeSelf) && (entry.Created > GameState.PlayerState.LastLogoutTimestamp)) {
			iconStartFlashTime = Time.time;
			iconFlashes = true;
		}
	}
	
	private void addLoginMessages()
	{
		Debug.Log("........addLoginMessages");
		foreach (MessageEntry entry in MessageManager.ActiveInstance.InBox) {
			AddInboxMessage(entry);
			Debug.Log(".........adding to inbox: " + entry.Msg);
		}
		
		foreach (MessageEntry entry in MessageManager.ActiveInstance.OutBox) {
			AddOutboxMessage(entry);
			Debug.Log("........adding to outbox: " + entry.Msg);
		}
	}
	
	public void AddOutboxMessage(MessageEntry entry)
	{
		if (inOutBoxCardPrefab == null) {
			return;
		}
		
		GameObject messageObject = Instantiate(inOutBoxCardPrefab) as GameObject;
		InOutBoxMessage messageCard = messageObject.GetComponent<InOutBoxMessage>();
		messageCard.Setup(entry);
		
		foreach (GameObject msgObj in outboxList) {
			msgObj.GetComponent<InOutBoxMessage>().moveDownBy(messageCard.MessageHeight);
		}
		
		messageObject.transform.parent = outboxScroller.contentContainer.transform;
		messageCard.setPosition(new Vector3(inOutBoxCardPrefab.transform.localPosition.x, 0f, 0));
		messageObject.SetActive(true);
		
		outboxYoffset -= messageCard.MessageHeight;
		outboxScroller.ContentLength = -outboxYoffset;
		
		outboxList.Add(messageObject);
		
		if (!iconFlashes && (!content.gameObject.activeSelf) && (entry.Created > GameState.PlayerState.LastLogoutTimestamp)) {
			iconStartFlashTime = Time.time;
			iconFlashes = true;
		}
	}
	
	/// <summary>
	/// Clears only the chat list and its offset. The inbox, the outbox and the online list keep
	/// their contents.
	/// </summary>
	public void clearMessages()
	{
		foreach (GameObject messageObject in messages) {
			Destroy(messageObject);
		}
		messages.Clear();
		messageYoffset = 0;
	}
	
	private void ShowContent()
	{
		content.gameObject.SetActive(true);
		// Without an alliance, the placeholder text is shown in place of the chat scroller.
		noChatAvailable.gameObject.SetActive(PlayerAlliance.AllianceID == 0);
		messageScroller.gameObject.SetActive(PlayerAlliance.AllianceID != 0);
		iconFlashes = false;
		chatIcon.color = Color.white;
		closerGraphic.gameObject.SetActive(true);
	}
	
	private void HideContent()
	{
		content.gameObject.SetActive(false);
		closerGraphic.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Returns true when the pointer's screen x is to the right of the content collider's screen
	/// position. Otherwise it returns true only if a physics raycast from the pointer hits the
	/// toggle button first.
	/// </summary>
	public bool IsPointerInside()
	{
		Vector3 mousePos = Input.mousePosition;
		
		if (tk2dCamera.Instance.ScreenCamera.WorldToScreenPoint( content.collider.transform.position ).x < mousePos.x)
		{
			return true;
		}
		
		bool toggleClicked = false;
		Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay( mousePos );
		RaycastHit hit = new RaycastHit();
		
		if( Physics.Raycast( ray, out hit ) ) 
		{
			if( hit.collider.gameObject == toggleButton.gameObject ) 
			{
				toggleClicked = true;
			}
		}
		
		return toggleClicked;
	}
	
	private void NetworkSetup()
	{
		CommandProcessor.RegisterCallback( typeof( ClientCmdClanChatMsgResp ), MessageCallback, null );
		CommandProcessor.RegisterCallback( typeof( ClientCmdClanMemberOnline ), MembersOnlineCallback, null);
	}

	/// <summary>
	/// A destroyed chat (the scene left) no longer takes the online list; the next scene's chat does.
	/// </summary>
	private void OnDestroy()
	{
		CommandProcessor.DeregisterCallback( typeof( ClientCmdClanMemberOnline ), MembersOnlineCallback );
	}
	
	private void MembersOnlineCallback(IClientCmd command, UnityEngine.Object parameter)
	{
		ClientCmdClanMemberOnline clientCommand = (ClientCmdClanMemberOnline)command;
		System.Collections.ObjectModel.Collection<ClanMemberDAO> members = clientCommand.members;
		
		// Each callback replaces the whole list, then updates the online marker of every chat card
		// by author name.
		onlineMembersList.Clear();
		
		foreach (ClanMemberDAO member in members) {
			onlineMembersList.Add(member.name);
		}
		
		foreach (GameObject messageObject in messages) {
			ChatMessage chatMessage = messageObject.GetComponent<ChatMessage>();
			chatMessage.setOnline(onlineMembersList.IndexOf(chatMessage.AuthorName) > -1);
		}
	}
	
	/// <summary>
	/// Static, so it always writes to activeInstance, which is the ChatScreen that ran Awake most
	/// recently.
	/// </summary>
	private static void MessageCallback(IClientCmd command, UnityEngine.Object parameter)
	{
		ClientCmdClanChatMsgResp clientCommand = (ClientCmdClanChatMsgResp)command;
		System.Collections.ObjectModel.Collection<ClanChatMsgDAO> messages = clientCommand.chatMsgs;
		
		foreach (ClanChatMsgDAO message in messages)
		{
			activeInstance.AddChatMessage(message.author, message.timestamp, message.msg);
		}
	}
}
