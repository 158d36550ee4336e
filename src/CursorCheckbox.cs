/*
 * Each click of the switcher flips currentState. The checker sprite is shown when it is true,
 * CustomCursor.setCustomCursor gets the opposite value, and 1 or 0 is stored under
 * useDefaultCursor.
 */
using UnityEngine;

/// <summary>
/// Cursor checkbox.
/// </summary>
public class CursorCheckbox : MonoBehaviour {
	
	public tk2dUIItem switcher;
	
	public tk2dSprite checker;
	
	public tk2dTextMesh textLabel;
	
	public bool currentState = false;
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable(){
		// Subscribing here and unsubscribing in OnDisable keeps a single handler attached while
		// the object is active.
		switcher.OnClick += onSwitchedClicked;
	}
	
	void OnDisable(){
		switcher.OnClick -= onSwitchedClicked;
	}
	
	private void onSwitchedClicked(){
		currentState = !currentState;
		CustomCursor.setCustomCursor(!currentState);
		checker.gameObject.SetActive(currentState);
		if(currentState){
			
			ValueStore.WriteInt("useDefaultCursor",1);
			
		}else{
			ValueStore.WriteInt("useDefaultCursor",0);
		}
	}
}
