// Stands in for 2D Toolkit's tk2dUIScrollbar (a scroll bar or slider); headless, it holds its value.
using UnityEngine;

/// <summary>
/// A scroll bar; Value is the handle position from 0 to 1.
/// </summary>
public class tk2dUIScrollbar : MonoBehaviour
{
	private float handleValue;

	/// <summary>The handle position, kept within 0 and 1.</summary>
	public float Value
	{
		get { return handleValue; }
		set { handleValue = Mathf.Clamp01(value); }
	}
}
