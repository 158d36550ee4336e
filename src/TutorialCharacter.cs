/*
 * Runs a tutorial character that slides in from the left, shows a speech bubble, and only then
 * enables its hit box and continue marker. Awake records the resting position and sprite scale, so
 * it must run before show or slideOut. slideOut tweens back to the start point and deactivates the
 * object. Update makes the sprite breathe every frame.
 */
using UnityEngine;
using Holoville.HOTween;

public class TutorialCharacter : MonoBehaviour {
    public tk2dUIItem hitBox;
    public TutorialCharacterBubble bubble;
    public tk2dSprite CharSprite;
    public tk2dSprite continueMarker;
    private string bubbleText;

    private Vector3 tweenFinalpos;
    private Vector3 tweenStartpos;

    private Vector3 baseScale;
    private Vector3 breatheScale;

    void Awake() {
        // save info for sliding
        tweenFinalpos = gameObject.transform.localPosition;
        // The off-screen start point is 1.5 units left of the resting position, and both slides
        // tween between these two points.
        tweenStartpos = new Vector3(tweenFinalpos.x-1.5f,tweenFinalpos.y,tweenFinalpos.z);

        // save info for breathing
        baseScale = breatheScale = CharSprite.scale;
    }

    void Update() {
        // breathing
        float breatheScaleChange = (Mathf.PingPong(Time.time*1f,1f)-.7f)*.01f;
        breatheScale.y = baseScale.y+breatheScaleChange;
        breatheScale.x = baseScale.x-breatheScaleChange;
        CharSprite.scale = breatheScale;
    }

    public void show(string tex, int transition = 1) {
        // Input stays off until EnableCollider runs, so the player cannot continue before the
        // bubble appears.
        hitBox.collider.enabled = false;
        continueMarker.gameObject.SetActive(false);

        gameObject.SetActive(true);

        bubble.isReady = false;
        bubble.gameObject.SetActive(false);

        SoundHelper.playAgentSound(Camera.main.gameObject, 1, "yeah", false, false);

        // With transition 0 there is no slide, and input is enabled after 1 second instead of 0.5.
        if (transition == 0) {
            bubble.show(tex);
            Invoke("EnableCollider", 1f);
        } else {
            // The text is stored because the OnComplete callback takes no arguments.
            bubbleText = tex;
            gameObject.transform.localPosition = tweenStartpos;
            HOTween.To(
                gameObject.transform,.5f,
                new TweenParms().Prop("localPosition",tweenFinalpos,false).Ease(EaseType.EaseOutBack).OnComplete(showBubble)
            );
        }
    }

    public void slideOut() {
        gameObject.SetActive(true);
        bubble.gameObject.SetActive(false);
        HOTween.To(
            gameObject.transform,.3f,
            new TweenParms().Prop("localPosition",tweenStartpos,false).Ease(EaseType.EaseInCubic).OnComplete(hide)
        );
    }

    private void hide() {
        gameObject.SetActive(false);
    }

    private void showBubble() {
        bubble.show(bubbleText);
        Invoke("EnableCollider", .5f);
    }

    private void EnableCollider() {
        hitBox.collider.enabled = true;
        continueMarker.gameObject.SetActive(true);
    }
}
