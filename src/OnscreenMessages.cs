/*
 * Queue of stacked onscreen messages, reachable through ActiveInstance once Awake has run. Enqueue
 * places each new message below the stack, gives it a kill time and fades it in. Update removes
 * the oldest message once its time has passed, slides the rest up by its height and fades it out.
 * Each finished fade-out then destroys the oldest entry in fadingMessages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class OnscreenMessages : MonoBehaviour {

	public GameObject messagePrefab;
    Queue<OnscreenMessage> messages = new Queue<OnscreenMessage>();
    float messageDuration = 5.0f;
    TweenParms fadeInParms = new TweenParms().Prop("alpha", 1f);
	TweenParms fadeOutParms;
	
    Queue<OnscreenMessage> fadingMessages = new Queue<OnscreenMessage>();
	float totalCardHeight = -0.08f;

	public Color defaultColor	= Color.white;
	public Color alertColor		= Color.red;
	public Color greenColor		= Color.green;
	public Color goldColor		= Color.yellow;
	public Color copperColor	= Color.yellow;
	public Color jewelColor		= Color.blue;
	private string lastMessageString = string.Empty;

	private float lastKillTime = 0;

    private static OnscreenMessages activeInstance = null;
    public static OnscreenMessages ActiveInstance
    {
        get { return activeInstance; }
    }

	// Update is called once per frame
	void Update () {
        // Only the queue head is checked, at most once per frame, so kill times are handled in
        // enqueue order.
        if (messages.Count > 0 && messages.Peek().KillTime < Time.time)
        {
            OnscreenMessage killMessage = messages.Dequeue();
			Vector3 target;
			foreach (OnscreenMessage msg in this.messages) {
				target = new Vector3(0f, msg.gameObject.transform.localPosition.y + killMessage.getHeight(), 0f);
				HOTween.To (msg.gameObject.transform, 1.0f
				            , new TweenParms().
							Prop("localPosition",target)
							);
			}

			totalCardHeight += killMessage.getHeight();

            fadingMessages.Enqueue(killMessage);
            HOTween.To(killMessage, 1.0f, fadeOutParms);
        }
	}

	/// <summary>
	/// Runs when a fade-out completes and destroys the oldest message still fading.
	/// </summary>
	private void killKillMessage() {
		OnscreenMessage faded = fadingMessages.Count > 0 ? fadingMessages.Dequeue() : null;
		if(faded != null) {
			Destroy(faded.gameObject);
		}
	}

	public void Enqueue(string message, Color col, bool isDebugMsg = false)
	{
		// A repeat of the previous text is dropped only while messages are still queued; once the
		// queue empties, the same text can show again.
		if(this.messages.Count > 0 && this.lastMessageString == message) { return; }
		this.lastMessageString = message;

		GameObject go = Instantiate(messagePrefab) as GameObject;
		go.transform.parent = this.gameObject.transform; 
		go.transform.localPosition = new Vector3(0f, this.totalCardHeight, -7);
		go.gameObject.SetActive(true);
		
		
		OnscreenMessage msg = go.GetComponent<OnscreenMessage>();
		

        // Kill times are spaced: if the new one falls less than 2 s after the last, it becomes the
        // last plus 0.5 s. For example, last 10.0 and now 6.0 give 11.0; that is under 12, so it
        // becomes 10.5.
        float KillTime = Time.time + messageDuration;

        if (KillTime - this.lastKillTime < 2)
        {
			KillTime = this.lastKillTime + 0.5f;
        }

		msg.setMessage(message, KillTime, col, isDebugMsg);
		
        this.messages.Enqueue(msg);

		// totalCardHeight is the next free y below the stack. It starts at -0.08 and grows back by
		// each removed message's height in Update.
		this.totalCardHeight  -= msg.getHeight();
		this.lastKillTime = KillTime;

        HOTween.To(msg, 1.0f, this.fadeInParms);
	}

    void Awake()
    {
        activeInstance = this;
        // Built here rather than in a field initializer because its completion callback is an
        // instance method.
        fadeOutParms = new TweenParms().Prop("alpha", 0f).OnComplete(killKillMessage);
    }
}
