/*
 * Fills a card announcing an unlocked building, with a count or localized label as the title and
 * an icon copied from the building prefab's sprite. Its info button opens an info window for the
 * stored template and is subscribed only while the card is enabled.
 */
using System;
using UnityEngine;

public class UnlockCard : MonoBehaviour
{
	public tk2dTextMesh titleText;

	public tk2dSprite iconSprite;

	public tk2dUIItem infoBtn;

	private BuildingTemplate template;

	private void Start()
	{
	}

	private void OnEnable()
	{
		this.infoBtn.OnClick += new Action(this.OnInfoBtnClicked);
	}

	private void OnDisable()
	{
		this.infoBtn.OnClick -= new Action(this.OnInfoBtnClicked);
	}

	public void SetUp(BuildingTemplate template, GameObject prefab, int amount)
	{
		// An amount of zero shows localized text 17; any other amount shows a signed count, so 3
		// becomes "+3".
		if (amount == 0)
		{
			this.titleText.text = LocalizationDB.GetStringForID(17);
		}
		else
		{
			this.titleText.text = "+" + amount;
		}
		// The template is stored before the sprite lookup, so the info window still works when the
		// prefab has no sprite.
		this.template = template;
		GameObject spriteObject = SpriteHelper.FindSprite(prefab, "BuildingSprite");
		if (spriteObject == null)
		{
			Debug.LogError("There was no sprite object in a building prefab!");
			return;
		}
		// Shooter buildings keep their displayed sprite in a nested BuildingSpriteAnim child, so
		// the search goes one level deeper.
		if (template.Filter.Contains(BuildingFilter.SHOOTER_BIT))
		{
			spriteObject = SpriteHelper.FindSprite(spriteObject, "BuildingSpriteAnim");
			tk2dSprite sprite = spriteObject.GetComponent<tk2dSprite>();
			this.iconSprite.SetSprite(sprite.Collection, sprite.GetCurrentSpriteDef().name);
		}
		else
		{
			tk2dSprite sprite = spriteObject.GetComponent<tk2dSprite>();
			this.iconSprite.SetSprite(sprite.Collection, sprite.GetCurrentSpriteDef().name);
		}
	}

	private void OnInfoBtnClicked()
	{
		GameObject windowObject = UnityEngine.Object.Instantiate(PrefabLibrary.ActiveInstance.InfoWindowPrefab) as GameObject;
		windowObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		// The prefab's world position is reused as the local position under the GUI parent.
		windowObject.transform.localPosition = windowObject.transform.position;
		InfoScreen infoScreen = windowObject.GetComponent<InfoScreen>();
		infoScreen.SetUpWindow(this.template, this.iconSprite, null);
	}
}
