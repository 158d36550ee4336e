/*
 * Fills one alliance row from an AllianceEntry: the text fields, one of three status icons, a
 * background tint based on rank, and a marker when the entry is the player's own alliance. The
 * entry is kept so that the details button can push a clan info request for its ID.
 */
using UnityEngine;

public class AllianceCard : MonoBehaviour {
	public tk2dTextMesh RankText;
	public tk2dTextMesh NameText;
	public tk2dTextMesh SkullsText;
	public tk2dTextMesh MinSkullsText;
	public tk2dSprite StatusIcon0;
	public tk2dSprite StatusIcon1;
	public tk2dSprite StatusIcon2;
	public tk2dSlicedSprite bgSprite;
	public tk2dUIItem DetailsButton;
	public tk2dSprite playerMarker;


	public Color goldColor;
	public Color silverColor;
	public Color bronzeColor;



	AllianceEntry entry;

	public void SetUp(AllianceEntry entry) {
		this.entry = entry;

		NameText.text = entry.Name;
		SkullsText.text = entry.Skulls + "";
		MinSkullsText.text = entry.MinSkullsToEnter + "";
		RankText.text = entry.Rank + "";

		// At most one icon shows, for status 0, 1 or 2; any other status value shows none.
		StatusIcon0.gameObject.SetActive(entry.Status == 0);
		StatusIcon1.gameObject.SetActive(entry.Status == 1);
		StatusIcon2.gameObject.SetActive(entry.Status == 2);

		// Rank below 2 gets gold, 2 and 3 get silver, and 4 to 10 get bronze. From 11 up, the
		// sprite keeps whatever color it already had.
		if (entry.Rank < 2) {
			bgSprite.color = goldColor;
		} else if (entry.Rank < 4) {
			bgSprite.color = silverColor;
		} else if (entry.Rank < 11) {
			bgSprite.color = bronzeColor;
		}


		playerMarker.gameObject.SetActive( entry.ID == PlayerAlliance.AllianceID);
	}







	void OnEnable() {
		DetailsButton.OnClick += OnDetailsBtnClicked;
	}



	void OnDisable() {
		DetailsButton.OnClick -= OnDetailsBtnClicked;
	}



	/// <summary>
	/// Reads the entry stored by SetUp, so SetUp must run before the button is pressed.
	/// </summary>
	void OnDetailsBtnClicked() {
		CommandQueue.PushToServer(new UnityBSONClient.ServerCmdClanInfo(entry.ID));
	}
}
