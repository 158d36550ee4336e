using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

/// <summary>
/// Shows a userinformation for successful Payment
/// </summary>
public class PaymentMessenger : MonoBehaviour {
	/// <summary>
	/// The active instance.
	/// </summary>
    private static PaymentMessenger activeInstance = null;
	/// <summary>
	/// Gets the active instance.
	/// </summary>
	/// <value>The active instance.</value>
    public static PaymentMessenger ActiveInstance {
        get { return activeInstance; }
    }
    /// <summary>
    /// The tweener.
    /// </summary>
    public GameObject tweener;
    /// <summary>
    /// The card background.
    /// </summary>
    public tk2dSlicedSprite cardBg;
    /// <summary>
    /// The message.
    /// </summary>
    public tk2dUIItem msg;
    /// <summary>
    /// The closebutton.
    /// </summary>
    public tk2dUIItem closebutton;
    /// <summary>
    /// The event text.
    /// </summary>
    public tk2dTextMesh EventText;
    /// <summary>
    /// The thanks text.
    /// </summary>
    public tk2dTextMesh ThanksText;	
    /// <summary>
    /// The tween finalpos.
    /// </summary>
    private Vector3 tweenFinalpos;
    /// <summary>
    /// The tween startpos.
    /// </summary>
    private Vector3 tweenStartpos;	
    /// <summary>
	/// Awake this instance.
	/// </summary>
    void Awake () {
        // The position set in the prefab is the on-screen target; the card starts 1.1 units to the
        // left of it and slides in from there.
        tweenFinalpos = tweener.transform.localPosition;
        tweenStartpos = new Vector3(tweenFinalpos.x-1.1f, tweenFinalpos.y, tweenFinalpos.z);
        tweener.transform.localPosition = tweenStartpos;
        // The latest card to Awake becomes the one ActiveInstance returns.
        activeInstance = this;
        ThanksText.text = LocalizationDB.GetStringForID(315);
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable () {
        closebutton.OnClick += hideMessage;
        msg.OnClick += hideMessage;

    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    void OnDisable () {
        closebutton.OnClick -= hideMessage;
        msg.OnClick -= hideMessage;
    }

    /// <summary>
    /// Hides the message.
    /// </summary>
    void hideMessage() {
        // Slides back to the start position first and only hides the card once the tween is done,
        // so the card is never left off-screen but still active.
        HOTween.To(tweener.transform, 0.5f, new TweenParms().Prop("localPosition", tweenStartpos, false)
                                         .Ease(EaseType.EaseInOutExpo)
                                         .OnComplete(hide));
    }

	/// <summary>
	/// Hide this instance.
	/// </summary>
    public void hide() {        
        cardBg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the message.
    /// </summary>
    /// <param name="jewels">Jewels.</param>
    public void showMessage(int jewels) {
        SoundHelper.battleResult(true);
        // The [AMOUNT] placeholder in the localized text is replaced with the number of jewels
        // bought.
        EventText.text = LocalizationDB.GetStringForID(314).Replace("[AMOUNT]",jewels.ToString());
        SoundHelper.playAgentSound(Camera.main.gameObject, 3, "die", false, false);
        // The card is activated before the slide-in tween starts so the movement is visible.
        cardBg.gameObject.SetActive(true);

        HOTween.To(tweener.transform, 0.5f, new TweenParms()
                                    .Prop("localPosition", tweenFinalpos, false)
                                    .Ease(EaseType.EaseInOutExpo));
    }
}
