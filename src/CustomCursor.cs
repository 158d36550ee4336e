using UnityEngine;

/// <summary>
/// Custom cursor.
/// </summary>
public class CustomCursor : MonoBehaviour {
	
	/// <summary>
	/// The hand cursor.
	/// </summary>
	public Texture2D handCursor;
	
	private static CustomCursor activeInstance;
	
	public static CustomCursor ActiveInstance{
		get{ return activeInstance; }	
	}
	
	// Use this for initialization
	void Start () {
		// Set in Start, so other objects' Awake calls still see null.
		activeInstance = this;
	}
	
	/// <summary>
	/// The body is empty, so calling this changes nothing.
	/// </summary>
	public static void setCustomCursor(bool value){
	}
	
}
