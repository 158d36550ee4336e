/*
 * One chat message card that sizes its collider to fit its text and glides downward to a target
 * height. The owning list places a new card with setPosition and pushes older cards down with
 * moveDownBy, and Update moves each card toward its target over later frames.
 */
using UnityEngine;

public class ChatMessage : MonoBehaviour
{
	public tk2dUIItem hitBox;
	public tk2dTextMesh nameTextMesh;
	public tk2dTextMesh dateTextMesh;
	public tk2dTextMesh messageTextMesh;
	public tk2dSprite onlineMarker;
	public Color playerMessageColor = Color.blue;
	public Color onlineColor = Color.green;
	public Color offlineColor = Color.grey;
	public bool isOnline;
	
	private float _messageHeight;
	
	private string authorName;
	private float contentHeight;
	private float targetY;
	private Vector3 targetPos;
	
	
	private void Awake()
	{
	}
	
	public string AuthorName
	{
		get
		{
			return authorName;
		}
	}
	
	private void Update()
	{
		// The card only moves down, at 2.5 units per second (deltaTime / 0.4), and it is clamped
		// so it never passes targetY. A card that is already below its target does not move.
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
	
	/// <summary>
	/// Snaps the card into place and makes the same point its target, so Update leaves it still
	/// until moveDownBy is called.
	/// </summary>
	public void setPosition(Vector3 pos)
	{
		targetPos = transform.localPosition = pos;
		targetY = pos.y;
	}
	
	/// <summary>
	/// Calls add up: two calls of 0.2 lower the target by 0.4, and the card then slides there.
	/// </summary>
	public void moveDownBy(float value)
	{
		targetY -= value;
	}
	
	public void Setup(string name, string date, string msg)
	{
		authorName = nameTextMesh.text = name;
		// A message whose author name equals the local player's name gets the player text color
		// and is marked online.
		if (name == GameState.PlayerState.Name) {
			messageTextMesh.color = playerMessageColor;
			setOnline(true);
		}
		else {
			setOnline(false);
		}
		
		dateTextMesh.text = date;
		messageTextMesh.text = msg;
		
		// The height is one line of name text (measured with "X") plus the measured message height
		// plus 0.03 of padding. The collider center is set to -height/2 so that the box reaches
		// down from the card's top edge.
		Bounds bounds = nameTextMesh.GetEstimatedMeshBoundsForString("X");
		float nameHeight = bounds.max.y - bounds.min.y;
		
		bounds = messageTextMesh.GetEstimatedMeshBoundsForString(msg);
		_messageHeight = nameHeight + bounds.max.y - bounds.min.y + 0.03f;
		
		BoxCollider theBoxCollider = gameObject.GetComponent<BoxCollider>();
		Vector3 temp = theBoxCollider.size;
		temp.y = _messageHeight;
		theBoxCollider.size = temp;
		temp = theBoxCollider.center;
		temp.y = -_messageHeight/2f;
		theBoxCollider.center = temp;
	}
	
	/// <summary>
	/// A debug log is written only when the card changes from offline to online.
	/// </summary>
	public void setOnline(bool value)
	{
		if (value) {
			if (!(isOnline)) {
				Debug.Log("ONLINE"+AuthorName);
			}
			onlineMarker.color = onlineColor;
		}
		else {
			onlineMarker.color = offlineColor;
		}
		isOnline = value;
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
	}
}
