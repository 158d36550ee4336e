// Stands in for 2D Toolkit's tk2dUIScrollableArea (a scrolling area); headless, it holds its content length and
// scroll value.
using UnityEngine;

/// <summary>
/// A scrolling area over contentContainer; Value is the scroll position from 0 to 1.
/// </summary>
public class tk2dUIScrollableArea : MonoBehaviour
{
	/// <summary>The object that holds the scrolled content.</summary>
	public GameObject contentContainer;

	private float contentLength;
	private float scrollValue;

	public float ContentLength
	{
		get { return contentLength; }
		set { contentLength = value; }
	}

	/// <summary>The scroll position, kept within 0 and 1.</summary>
	public float Value
	{
		get { return scrollValue; }
		set { scrollValue = Mathf.Clamp01(value); }
	}
}
