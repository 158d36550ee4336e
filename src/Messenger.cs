using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("SystemScripts/Messenger")]
public class Messenger : MonoBehaviour
{
	private static Messenger instance;
	private Dictionary<string, List<GameObject>> listeners = new Dictionary<string, List<GameObject>>();

	/// <summary>
	/// Keeps one Messenger across scene loads. Later copies destroy their own GameObject.
	/// </summary>
	private void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(this);
	}

	public static Messenger Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Registers a listener in the messenger system
	/// </summary>
	/// <param name="listenerType"> the type of message the messenger is listening for </param>
	/// <param name="go"> the gameobject who registers a listener </param>
	public void Listen(string listenerType, UnityEngine.GameObject go)
	{
		// A null entry under a key is replaced too, so the list used below is never null.
		if (!listeners.ContainsKey(listenerType) || listeners[listenerType] == null)
		{
			listeners[listenerType] = new List<GameObject>();
		}
		List<GameObject> list = listeners[listenerType];
		if (!list.Contains(go))
		{
			list.Add(go);
		}
	}

	/// <summary>
	/// stops listen to a certain kind of messages.
	/// </summary>
	/// <param name="listenerType"> type of msg the messenger ist lsitening to...</param>
	/// <param name="go"> the gameobject who registers a listener </param>
	public void StopListen(string listenerType, UnityEngine.GameObject go)
	{
		List<GameObject> list;
		listeners.TryGetValue(listenerType, out list);
		if (list != null)
		{
			list.Remove(go);
		}
	}


	/// <summary>
	/// sends a  msg from a gameobject trough the messenger to all listening gameobjects. Use this for msg based communication between the gameobjects
	/// deletes gameobjects from the listeners list who do no longer exist -> clearing the list over timek.
	/// </summary>
	/// <param name="msg"> the msg  to be sent</param>
	public void Send(MessageBase msg)
	{

		List<GameObject> list;
		listeners.TryGetValue(msg.ListenerType, out list);
		if (list == null || list.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			GameObject go = list[i];
			// Unity's overloaded bool is false for destroyed objects. Those are removed during the
			// send, and i is stepped back so the next entry is not skipped.
			if (go)
			{
				// DontRequireReceiver lets listeners without a matching method ignore the message
				// without an error.
				go.SendMessage(msg.FunctionName, msg, UnityEngine.SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				list.RemoveAt(i);
				i--;
			}
		}
	}
}
