// Stands in for 2D Toolkit's tk2dUITextInput (a text field); headless, there is no keyboard: whoever drives the
// run sets Text, which raises OnTextChange and sends the text-change message to the wired target as typing would.
using System;
using UnityEngine;

/// <summary>
/// A text field with a label shown while it is empty.
/// </summary>
public class tk2dUITextInput : MonoBehaviour
{
	/// <summary>The label that shows emptyDisplayText while the field is empty.</summary>
	public tk2dTextMesh emptyDisplayLabel;

	/// <summary>The text shown while the field is empty.</summary>
	public string emptyDisplayText = string.Empty;

	/// <summary>The object that receives SendMessageOnTextChangeMethodName on a change (wired as in the inspector).</summary>
	public GameObject sendMessageTarget;

	/// <summary>The method called on sendMessageTarget on a change; empty sends nothing.</summary>
	public string SendMessageOnTextChangeMethodName = string.Empty;

	private string text = string.Empty;

	public event Action<tk2dUITextInput> OnTextChange;

	/// <summary>The field's text; a change raises OnTextChange.</summary>
	public string Text
	{
		get { return text; }
		set
		{
			string newText = value ?? string.Empty;
			if (newText == text)
				return;
			text = newText;
			if (OnTextChange != null)
				OnTextChange(this);
			if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnTextChangeMethodName))
				sendMessageTarget.SendMessage(SendMessageOnTextChangeMethodName, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Gives or takes the keyboard focus; headless there is no keyboard to direct.</summary>
	public void SetFocus(bool focus)
	{
	}
}
