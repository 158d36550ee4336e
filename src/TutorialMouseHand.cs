/*
 * Drives a pulsing tutorial pointer hand with an optional bobbing caption. pointAt parents the
 * hand to a UI item and sizes the replacementButton collider over that item, so a tap on it goes
 * through simulateClick to the real item and then to ExecuteConfirmCallback. pointAt3DObject
 * instead parks the hand under the GUI parent and gives the Follow3dObject a scene object to
 * track. Awake must run before the pointing methods, since they rely on the cached base scale,
 * follower and caption position.
 */
using System;
using UnityEngine;

public class TutorialMouseHand : MonoBehaviour
{
	public delegate void ConfirmCallback();

	public tk2dSprite HandSprite;

	public tk2dUIItem replacementButton;

	public tk2dTextMesh description;

	public TutorialMouseHand.ConfirmCallback ExecuteConfirmCallback;

	public tk2dUIItem targetItem;

	private Vector3 currentScale;

	private Vector3 descriptionPos;

	private Vector3 descriptionFinalPos;

	private float baseScale;

	private Follow3dObject follower;

	private float pulseSpeed = 2.5f;

	private void Awake()
	{
		this.currentScale = this.HandSprite.scale;
		this.baseScale = this.currentScale.x;
		this.follower = base.gameObject.GetComponent<Follow3dObject>();
		// The caption's authored position is the base to which every pointing call adds its
		// offsets.
		this.descriptionPos = this.description.transform.localPosition;
	}

	public void FreeAndHide()
	{
		base.gameObject.SetActive(false);
		// Moving it back under the GUI parent detaches it from any UI item pointAt attached it to,
		// so destroying that item no longer destroys the hand.
		base.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
	}

	private void OnEnable()
	{
		// Subscribing here and removing an equal delegate in OnDisable keeps the handler balanced
		// across enable and disable cycles.
		this.replacementButton.OnClick += new Action(this.simulateClick);
	}

	private void OnDisable()
	{
		this.replacementButton.OnClick -= new Action(this.simulateClick);
	}

	private void Update()
	{
		float scale = Mathf.PingPong(Time.time * this.pulseSpeed, 1f) / 5f + 0.9f * this.baseScale;
		this.currentScale.x = (this.currentScale.y = scale);
		this.HandSprite.scale = this.currentScale;
		// Each frame adds between -0.005 and +0.005 to the caption height. The offset builds up
		// while the slower ping-pong is above 0.5 and runs back down below it, which makes the
		// caption bob.
		this.descriptionFinalPos.y += (Mathf.PingPong(Time.time * this.pulseSpeed * 0.5f, 1f) - 0.5f) * 0.01f;
		this.description.transform.localPosition = this.descriptionFinalPos;
	}

	public void setFlippedHand(bool value)
	{
		if (value)
		{
			// A negative x scale mirrors the hand horizontally. The pulse in Update writes the
			// sprite's own scale, not this transform scale, so the flip persists.
			this.HandSprite.transform.localScale = new Vector3(-this.baseScale, this.baseScale, this.baseScale);
		}
		else
		{
			this.HandSprite.transform.localScale = new Vector3(this.baseScale, this.baseScale, this.baseScale);
		}
	}

	public void pointAt(tk2dUIItem target, float offsetX, float offsetY, string tex = "", float textXoffset = 0f, float textYoffset = 0f)
	{
		base.gameObject.SetActive(true);
		this.setFlippedHand(false);
		// The caption is shown only for non-empty text.
		this.description.gameObject.SetActive(tex != string.Empty);
		this.description.text = tex;
		this.follower.Target = null;
		SoundHelper.playAgentSound(Camera.main.gameObject, 1, "yeah", false, false);
		base.gameObject.transform.parent = target.transform;
		base.gameObject.transform.localPosition = new Vector3(0f, 0f, -3f);
		this.HandSprite.transform.localPosition = new Vector3(offsetX, offsetY, this.HandSprite.transform.localPosition.z);
		this.description.transform.localPosition = new Vector3(offsetX + this.descriptionPos.x + textXoffset, offsetY + this.descriptionPos.y + textYoffset, this.descriptionPos.z);
		this.descriptionFinalPos = this.description.transform.localPosition;
		this.targetItem = target;
		BoxCollider targetCollider = target.GetComponent<BoxCollider>();
		BoxCollider replacementCollider = this.replacementButton.GetComponent<BoxCollider>();
		// The replacement collider takes the target's x/y center and size but keeps its own depth,
		// so it covers the target's clickable area.
		replacementCollider.center = new Vector3(targetCollider.center.x, targetCollider.center.y, replacementCollider.center.z);
		replacementCollider.size = new Vector3(targetCollider.size.x, targetCollider.size.y, replacementCollider.size.z);
	}

	public void fullscreenCollider()
	{
		BoxCollider replacementCollider = this.replacementButton.GetComponent<BoxCollider>();
		// Only the size changes, so the 10 by 10 box stays centered where the last pointAt put it.
		replacementCollider.size = new Vector3(10f, 10f, 0.1f);
	}

	public void pointAt3DObject(GameObject target, float offsetX, float offsetY, string tex = "", float textXoffset = 0f, bool onWorldmap = false)
	{
		// With a null targetItem, simulateClick only runs the confirm callback.
		this.targetItem = null;
		base.gameObject.SetActive(true);
		this.setFlippedHand(false);
		this.description.gameObject.SetActive(tex != string.Empty);
		this.description.text = tex;
		SoundHelper.playAgentSound(Camera.main.gameObject, 1, "yeah", false, false);
		base.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		this.description.transform.localPosition = new Vector3(offsetX + this.descriptionPos.x + textXoffset, offsetY + this.descriptionPos.y, this.descriptionPos.z);
		this.descriptionFinalPos = this.description.transform.localPosition;
		this.follower.Target = target;
		// World-map targets use half the scale factor and a larger minimum distance than other 3D
		// targets.
		if (onWorldmap)
		{
			this.follower.scaleFactor = 0.02f;
			this.follower.stopScaleAtMinDist = 200f;
		}
		else
		{
			this.follower.scaleFactor = 0.04f;
			this.follower.stopScaleAtMinDist = 150f;
		}
		this.HandSprite.transform.localPosition = new Vector3(offsetX, offsetY, this.HandSprite.transform.localPosition.z);
	}

	/// <summary>
	/// Forwards a tap on the replacement collider to the pointed UI item first, then runs the
	/// confirm callback if one is set.
	/// </summary>
	public void simulateClick()
	{
		Debug.Log("replacementcollider callback " + this.ExecuteConfirmCallback);
		if (this.targetItem != null)
		{
			this.targetItem.SimulateClick();
		}
		if (this.ExecuteConfirmCallback != null)
		{
			this.ExecuteConfirmCallback();
		}
	}
}
