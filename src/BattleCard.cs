/*
 * Shows one offensive unit type in the battle menu with its remaining count from BattleManager,
 * and hands itself to BattleMenu when tapped. The marker and crosshair show selection, and the
 * hero type keeps its crosshair when empty.
 */
using UnityEngine;

public class BattleCard : MonoBehaviour {

	public tk2dUIItem ClickTarget;
	public tk2dSprite IconSprite;
	public tk2dSprite crosshair;
	public tk2dTextMesh CountText;
	public tk2dSlicedSprite Marker;
	public Color inactiveMarkerColor;
	public Color emptyColor = Color.grey;

	int typeID;
	public int TypeID { get { return typeID; } }

	public void SetUp(int typeID, GameObject portrait)
	{
		// The type is stored before the count is read, since the count is looked up by type.
		this.typeID = typeID;
		SpriteHelper.SetSpriteFrom (IconSprite, portrait, "BuildingSprite");
		CountText.text = BattleManager.ActiveInstance.GetOffensiveAgentCount (typeID).ToString ();
	}
	
	public void UpdateCount()
	{
		int c = (int)BattleManager.ActiveInstance.GetOffensiveAgentCount (typeID);
		CountText.text = c.ToString ();
		// Zero or a negative count greys the icon. Normal types lose their mark, while the hero
		// keeps its crosshair.
		if (c <= 0) {
			IconSprite.color = emptyColor; // we don't want to let marked "empty" cards linger around.
			if (typeID != SpecialIDsTable.ActiveInstance.HeroTypeID)
				SetMarked (false);
			else
				crosshair.gameObject.SetActive (true);
		}
	}

	public void SetMarked(bool value)
	{
		// Only the hero type shows a crosshair when marked.
		if (value) {
			Marker.color = Color.white;
			if (typeID == SpecialIDsTable.ActiveInstance.HeroTypeID) {
				crosshair.gameObject.SetActive (true);
			}
		}
		else {
			Marker.color = inactiveMarkerColor;
			crosshair.gameObject.SetActive (false);
		}
	}

	void OnEnable()
	{
		ClickTarget.OnClick += OnClick;
	}

	void OnDisable()
	{
		ClickTarget.OnClick -= OnClick;
	}

	void OnClick()
	{
		BattleMenu.ActiveInstance.SetSelectedCard (this);
		// Type ID 4 also shows a localized message when clicked.
		if (TypeID == 4) {// Hacked special case!
			OnscreenMessages.ActiveInstance.Enqueue (LocalizationDB.GetStringForID (259), OnscreenMessages.ActiveInstance.greenColor);
		}
	}
}
