// Stands in for 2D Toolkit's tk2dUIItem (a clickable UI item); headless, nothing presses it but SimulateClick,
// which raises the events a click raises and sends the click message to the wired target.
using System;
using UnityEngine;

/// <summary>
/// A clickable UI item: raises OnDown, OnUp and OnClick, and can send a message to a target object on click.
/// </summary>
public class tk2dUIItem : MonoBehaviour
{
	/// <summary>The object that receives SendMessageOnClickMethodName on a click (wired as in the inspector).</summary>
	public GameObject sendMessageTarget;

	/// <summary>The method called on sendMessageTarget on a click; empty sends nothing.</summary>
	public string SendMessageOnClickMethodName = string.Empty;

	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;

	/// <summary>
	/// Raises, as a press and release on the item would: OnDown, OnDownUIItem, OnUp, OnClick, OnClickUIItem, then sends
	/// the click message. A handler's exception is logged as the engine logs it, and ends the click.
	/// </summary>
	public void SimulateClick()
	{
		try
		{
			Press();
			Release();
			if (OnClick != null)
				OnClick();
			if (OnClickUIItem != null)
				OnClickUIItem(this);
			if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
				sendMessageTarget.SendMessage(SendMessageOnClickMethodName, SendMessageOptions.DontRequireReceiver);
		}
		catch (Exception e)
		{
			EngineHost.LogException(e);
		}
	}

	/// <summary>Presses the item and holds it until Release: raises OnDown and OnDownUIItem.</summary>
	public void Press()
	{
		if (OnDown != null)
			OnDown();
		if (OnDownUIItem != null)
			OnDownUIItem(this);
	}

	/// <summary>Releases the item: raises OnUp.</summary>
	public void Release()
	{
		if (OnUp != null)
			OnUp();
	}
}
