/*
 * Card for one inbox or outbox entry. The entry's type decides the background color and whether
 * the card reacts to clicks. Setup sizes the collider and background to the text and reports a
 * slightly smaller height, which the owning list uses to space the cards. Clicking an interactive
 * card opens a MessageDetailScreen for its entry, and the card uses the same downward slide to its
 * target as chat cards.
 */
using System;
using UnityEngine;

public class InOutBoxMessage : MonoBehaviour
{
	/// <summary>
	/// Compared against MessageEntry.Type in Setup.
	/// </summary>
	private const int MSG_TYPE_CLAN_JOIN = 1;
	private const int MSG_TYPE_CLAN_KICK = 2;
	private const int MSG_TYPE_CLAN_INVITE = 3;
	private const int MSG_TYPE_CLAN_INVITE_DENY = 4;
	private const int MSG_TYPE_CLAN_INVITE_ACCEPT = 5;
	private const int MSG_TYPE_CLAN_REQUEST = 6;
	private const int MSG_TYPE_CLAN_REQUEST_DENY = 7;
	private const int MSG_TYPE_CLAN_REQUEST_ACCEPT = 8;
	private const int MSG_TYPE_CLAN_LEFT = 9;
	
	public tk2dUIItem hitBox;
	public tk2dSprite interactArrow;
	public tk2dTextMesh nameTextMesh;
	public tk2dTextMesh dateTextMesh;
	public tk2dTextMesh messageTextMesh;
	public tk2dSlicedSprite messageBg;
	
	public Color colorClanJoin = Color.blue;
	public Color colorClanKick = Color.red;
	public Color colorClanInvite = Color.green;
	public Color colorClanInviteDeny = Color.red;
	public Color colorClanInviteAccept = Color.green;
	public Color colorClanRequest = Color.blue;
	public Color colorClanRequestDeny = Color.red;
	public Color colorClanRequestAccept = Color.green;
	public Color colorClanLeft = Color.red;
	
	private float _messageHeight;
	
	private float contentHeight;
	private float targetY;
	private Vector3 targetPos;
	
	private MessageEntry entry;
	/// <summary>
	/// Stays false unless Setup sees a join, invite or request type.
	/// </summary>
	private bool isInteractive;
	
	private void Awake()
	{
	}
	
	
	private void Update()
	{
		// Slides down at 2.5 units per second until it reaches targetY, and never moves up.
		if (transform.localPosition.y > targetY) {
			targetPos = transform.localPosition;
			targetPos.y -= Time.deltaTime / 0.4f;
			if (targetPos.y < targetY) {
				targetPos.y = targetY;
			}
			transform.localPosition = targetPos;
		}
	}
	
	public float MessageHeight
	{
		get
		{
			return _messageHeight;
		}
	}
	
	public void setPosition(Vector3 pos)
	{
		targetPos = transform.localPosition = pos;
		targetY = pos.y;
	}
	
	public void moveDownBy(float value)
	{
		targetY -= value;
	}
	
	public void Setup(MessageEntry entry)
	{
		this.entry = entry;
		
		
		// Only types 1, 3 and 6 make the card interactive. A type outside 1 to 9 leaves the
		// background color as it was.
		switch(entry.Type)
		{
		case MSG_TYPE_CLAN_JOIN:
			messageBg.color = colorClanJoin;
			isInteractive = true;
			break;
		
		case MSG_TYPE_CLAN_KICK:
			messageBg.color = colorClanKick;
			break;
		
		case MSG_TYPE_CLAN_INVITE:
			messageBg.color = colorClanInvite;
			isInteractive = true;
			break;
		
		case MSG_TYPE_CLAN_INVITE_DENY:
			messageBg.color = colorClanInviteDeny;
			break;
		
		case MSG_TYPE_CLAN_INVITE_ACCEPT:
			messageBg.color = colorClanInviteAccept;
			break;
		
		case MSG_TYPE_CLAN_REQUEST:
			messageBg.color = colorClanRequest;
			isInteractive = true;
			break;
		
		case MSG_TYPE_CLAN_REQUEST_DENY:
			messageBg.color = colorClanRequestDeny;
			break;
		
		case MSG_TYPE_CLAN_REQUEST_ACCEPT:
			messageBg.color = colorClanRequestAccept;
			break;
			
		case MSG_TYPE_CLAN_LEFT:
			messageBg.color = colorClanLeft;
			break;
		}
		
		nameTextMesh.text = entry.Header;
		interactArrow.gameObject.SetActive(isInteractive);
		
		
		// Only interactive cards recolor the header, to white.
		if (!isInteractive) {
		}
		else {
			nameTextMesh.color = Color.white;
		}
		
		dateTextMesh.text = MasterTimer.TimeStringFromJavaTimestamp(entry.Created, true);
		messageTextMesh.text = entry.Msg;
		
		Bounds bounds = nameTextMesh.GetEstimatedMeshBoundsForString("X");
		float nameHeight = bounds.max.y - bounds.min.y;		
		
		bounds = messageTextMesh.GetEstimatedMeshBoundsForString(entry.Msg);
		_messageHeight = nameHeight + bounds.max.y - bounds.min.y + 0.03f;
		
		BoxCollider theBoxCollider = gameObject.GetComponent<BoxCollider>();
		Vector3 temp = theBoxCollider.size;
		// The ratio is taken before the collider is resized, so the background keeps its
		// proportion to the box. Example: background 1.2 over collider 1.0 gives 1.2; a new height
		// of 0.5 makes the background 0.6.
		float ratio = messageBg.dimensions.y / theBoxCollider.size.y;
		temp.y = _messageHeight;
		theBoxCollider.size = temp;
		temp = theBoxCollider.center;
		temp.y = -_messageHeight/2f;
		theBoxCollider.center = temp;
		
		Vector2 tempVec = messageBg.dimensions;
		tempVec.y = theBoxCollider.size.y * ratio;
		messageBg.dimensions = tempVec;
		
		// Cut to 90% after the collider and background have been sized, so ChatScreen spaces these
		// cards by less than their full height.
		_messageHeight *= 0.9f;
	}
	
	void OnDisable()
	{
		hitBox.OnClick -= onMessageClicked;
	}
	
	void OnEnable()
	{
		hitBox.OnClick += onMessageClicked;
	}
	
	void onMessageClicked()
	{
		// Non-interactive cards ignore clicks.
		if(isInteractive)
		{
			MessageDetailScreen messageScreen = MessageDetailScreen.Create();
			
			messageScreen.Setup(entry);
		}
	}
}
