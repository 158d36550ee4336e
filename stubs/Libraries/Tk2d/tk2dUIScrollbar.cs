// Stands in for 2D Toolkit's tk2dUIScrollbar (a scroll bar or slider); headless, it holds its value and, when the
// value changes, sends the scroll message to the wired target.
using UnityEngine;

/// <summary>
/// A scroll bar; Value is the handle position from 0 to 1.
/// </summary>
public class tk2dUIScrollbar : MonoBehaviour
{
	/// <summary>The object that receives SendMessageOnScrollMethodName when the value changes (wired as in the inspector).</summary>
	public GameObject SendMessageTarget;

	/// <summary>The method called on SendMessageTarget when the value changes; empty sends nothing.</summary>
	public string SendMessageOnScrollMethodName = string.Empty;

	private float handleValue;

	/// <summary>The handle position, kept within 0 and 1; a change sends the scroll message.</summary>
	public float Value
	{
		get { return handleValue; }
		set
		{
			float newValue = Mathf.Clamp01(value);
			if (newValue == handleValue)
				return;
			handleValue = newValue;
			if (SendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnScrollMethodName))
				SendMessageTarget.SendMessage(SendMessageOnScrollMethodName, this, SendMessageOptions.RequireReceiver);
		}
	}
}
