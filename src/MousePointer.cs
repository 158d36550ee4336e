using UnityEngine;

/// <summary>
/// Mouse pointer.
/// Custom mouse pointer that is only displayed during a button is focused.
/// DUMMY - spawn has no mouse pointer
/// </summary>
public class MousePointer : MonoBehaviour 
{
	/// <summary>
	/// The ui item.
	/// Button that has a mouse-over event.
	/// </summary>
	private tk2dUIItem uiItem;
	
	/// <summary>
	/// The hand cursor sprite.
	/// Spritte that has mouse-pointer texture.
	/// </summary>
	private static tk2dSprite handCursor;
}
