/*
 * Plays a pop-in on a window: the given object's scale is set to 0.9 in x and y, then eased to 1
 * over 0.4 seconds with an elastic curve.
 */
using UnityEngine;
using Holoville.HOTween;

public class WindowPopper : MonoBehaviour {
	public GameObject popObject;

	private static Vector3 popEndScale = new Vector3(1f, 1f, 1f);
	private static Vector3 popStartScale = new Vector3(0.9f, 0.9f, 1f);


	public void PopWindow(GameObject popObject) {
		popObject.transform.localScale = popStartScale;
		Holoville.HOTween.HOTween.To(popObject.transform, 0.4f, new Holoville.HOTween.TweenParms().Prop("localScale",popEndScale).Ease(Holoville.HOTween.EaseType.EaseOutElastic));
	}
}
