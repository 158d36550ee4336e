/*
 * Shows a tutorial speech bubble. show sets the text, fits the box collider and sliced background
 * to the text height, then pops the bubble in with a scale tween that sets isReady when it
 * finishes, while Update keeps the continue marker pulsing.
 */
using Holoville.HOTween;
using UnityEngine;

public class TutorialCharacterBubble : MonoBehaviour
{
	public tk2dTextMesh messageTextMesh;

	public tk2dSlicedSprite messageBg;

	public bool isReady;

	public tk2dSprite continueMarker;

	private Vector3 currentScale;

	private float baseScale;

	private float pulseSpeed = 2f;

	private void Start()
	{
		this.currentScale = this.continueMarker.scale;
		this.baseScale = this.currentScale.x;
	}

	private void Update()
	{
		// Marker scale ping-pongs between 0.8 x baseScale and 0.8 x baseScale + 0.2. With
		// baseScale 1 it runs from 0.8 to 1.0 and back once per second.
		float scale = Mathf.PingPong(Time.time * this.pulseSpeed, 1f) / 5f + 0.8f * this.baseScale;
		this.currentScale.y = (this.currentScale.x = scale);
		this.continueMarker.scale = this.currentScale;
	}

	public void show(string tex)
	{
		this.messageTextMesh.text = tex;
		Bounds estimatedMeshBoundsForString = this.messageTextMesh.GetEstimatedMeshBoundsForString(tex);
		float height = estimatedMeshBoundsForString.max.y - estimatedMeshBoundsForString.min.y + 0.08f;
		BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
		Vector3 size = boxCollider.size;
		// The ratio is taken before the collider is resized, so the background keeps its
		// proportion. A background of 2 over a collider of 1 gives 2, so a new height of 0.5
		// yields a background of 1.
		float backgroundRatio = this.messageBg.dimensions.y / boxCollider.size.y;
		size.y = height;
		boxCollider.size = size;
		Vector3 center = boxCollider.center;
		Vector2 dimensions = this.messageBg.dimensions;
		dimensions.y = boxCollider.size.y * backgroundRatio;
		this.messageBg.dimensions = dimensions;
		base.gameObject.transform.localScale = Vector3.zero;
		HOTween.To(base.gameObject.transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one, false).Ease(EaseType.EaseOutBack).OnComplete(this.signalReady));
		base.gameObject.SetActive(true);
	}

	public void signalReady()
	{
		this.isReady = true;
	}
}
