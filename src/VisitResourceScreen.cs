/*
 * Shows the opponent's name, level and skulls in a panel that slides in. Awake records the layout
 * position as the tween target and a start point one unit to the right; each OnEnable refills the
 * text, snaps the panel to the start point and tweens it back over half a second.
 */
using UnityEngine;

public class VisitResourceScreen : MonoBehaviour {
	public tk2dTextMesh nameText;
	public tk2dTextMesh levelText;
	public tk2dTextMesh skullsText;
	public tk2dTextMesh visitingText;

	private Vector3 tweenFinalpos;
	private Vector3 tweenStartpos;


	void OnEnable() {
		var state = GameState.OpponentState;
		this.nameText.text = state.Name;
		this.levelText.text = state.Level + "";
		this.skullsText.text = HumanReadable.StringOfInt(state.Skulls);

		gameObject.transform.localPosition = tweenStartpos;
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition",tweenFinalpos).Ease(Holoville.HOTween.EaseType.EaseInOutExpo));
	}


	void Awake() {
		visitingText.text = LocalizationDB.GetStringForID(198);
		tweenFinalpos = gameObject.transform.localPosition;
		tweenStartpos = new Vector3(tweenFinalpos.x+1, tweenFinalpos.y, tweenFinalpos.z);
	}


	void OnDisable() {
	}


	void LateUpdate() {
	}

}
