/*
 * Builds an island information popup from an IslandWorldMap and a selection state number.
 * SetUpWindow first hides every type icon and the scout button, then picks one of three layouts.
 * State 4 shows an unknown island. An island owned by the current player shows its production rate
 * and capacity. Any other island shows its owner's name and a scout button. The window is then
 * registered with WindowManager and popped if a WindowPopper is attached; scouting closes it and
 * hands the stored map to ExploreModeUI.
 */
using System;
using UnityEngine;

public class InfoIslandScreen : MonoBehaviour
{
	
	public tk2dUIItem closeBtn;
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh productionText;
	public tk2dUIItem backGround;

	public tk2dUIItem scoutButton;
	public tk2dTextMesh scoutLabel;

	public tk2dSprite typeGoldSprite;
	public tk2dSprite typeChickenSprite;
	public tk2dSprite typeJewelSprite;
	public tk2dSprite typeUnknownSprite;
	public tk2dSprite currGoldSprite;
	public tk2dSprite currChickenSprite;
	public tk2dSprite currJewelsSprite;

	/// <summary>
	/// Kept from SetUpWindow so the scout handler knows which island to pass on.
	/// </summary>
	private IslandWorldMap IslandWorldMap;





	private void Start ( )
	{
		scoutLabel.text = LocalizationDB.GetStringForID(149);
	}


	/// <summary>
	/// Handlers are attached on each enable and removed in OnDisable, so a re-enabled window does
	/// not receive duplicate click calls.
	/// </summary>
	void OnEnable()
	{
		closeBtn.OnClick += OnCloseBtnClicked;
		backGround.OnClick += OnCloseBtnClicked;

		scoutButton.OnClick += OnScoutBtnClicked  ;
	}
	
	void OnDisable()
	{
		closeBtn.OnClick -= OnCloseBtnClicked;
		backGround.OnClick -= OnCloseBtnClicked;

		scoutButton.OnClick -= OnScoutBtnClicked;
	}
	

	
	public void SetUpWindow(IslandWorldMap islandWorldMap, int selectedIslandState){

		typeGoldSprite.gameObject.SetActive(false);
		typeChickenSprite.gameObject.SetActive(false);
		typeJewelSprite.gameObject.SetActive(false);
		typeUnknownSprite.gameObject.SetActive(false);

		scoutButton.gameObject.SetActive(false);

		IslandWorldMap = islandWorldMap;

		// State 4 is checked before ownership, so it wins even for the player's own island.
		if (selectedIslandState == 4) {
			titleText.text = LocalizationDB.GetStringForID(154);
			descriptionText.text = LocalizationDB.GetStringForID(155);
			productionText.text = "";
			typeUnknownSprite.gameObject.SetActive(true);
			
		} else if (islandWorldMap.OwnerID == GameState.PlayerState.UserID) {
			titleText.text = LocalizationDB.GetStringForID(139);
			descriptionText.text = LocalizationDB.GetStringForID(143);
			// Resource types 3, 2 and 1 select gold, chicken and jewel text and icons, and any
			// other value shows no type icon. [AMOUNT] and [CAPACITY] in the localized text are
			// replaced by the hourly rate and the capacity, for example 50 and 500. The curr
			// sprites are only switched on here, never off.
			switch(islandWorldMap.Template.ResourceType){
			case 3:
				productionText.text = LocalizationDB.GetStringForID(141).Replace("[AMOUNT]", islandWorldMap.Template.ResourceGenerationPerHour.ToString()).Replace("[CAPACITY]", islandWorldMap.Template.ResourceCapacity.ToString());


				typeGoldSprite.gameObject.SetActive(true);
				currGoldSprite.gameObject.SetActive(true);
				break;
			case 2:
				productionText.text = LocalizationDB.GetStringForID(140).Replace("[AMOUNT]", islandWorldMap.Template.ResourceGenerationPerHour.ToString()).Replace("[CAPACITY]", islandWorldMap.Template.ResourceCapacity.ToString());

				typeChickenSprite.gameObject.SetActive(true);
				currChickenSprite.gameObject.SetActive(true);
				break;
			case 1:
				productionText.text = LocalizationDB.GetStringForID(142).Replace("[AMOUNT]", islandWorldMap.Template.ResourceGenerationPerHour.ToString()).Replace("[CAPACITY]", islandWorldMap.Template.ResourceCapacity.ToString());

				typeJewelSprite.gameObject.SetActive(true);
				currJewelsSprite.gameObject.SetActive(true);
				break;
			default:
				break;
			}

		} else {
			scoutButton.gameObject.SetActive(true);
			titleText.text = LocalizationDB.GetStringForID(138).Replace("[PLAYERNAME]", Tutorial.getTutorialNpcName(islandWorldMap.OwnerName));
			// State 2 gets a fixed description. Other states name the owner and the island's
			// resource type.
			if(selectedIslandState == 2){
				descriptionText.text = LocalizationDB.GetStringForID(148);
			}else{
				descriptionText.text = LocalizationDB.GetStringForID(147).Replace("[PLAYERNAME]", Tutorial.getTutorialNpcName(islandWorldMap.OwnerName)).Replace("[RESOURCETYPE]", Currencies.GetLocalization(islandWorldMap.Template.ResourceType)); 
			}
			productionText.text = "";
			switch(islandWorldMap.Template.ResourceType){
			case 3:
				typeGoldSprite.gameObject.SetActive(true);
				break;
			case 2:
				typeChickenSprite.gameObject.SetActive(true);
				break;
			case 1:
				typeJewelSprite.gameObject.SetActive(true);
				break;
			default:
				break;
			}
		}

		WindowManager.openWin(gameObject, false);

		
		WindowPopper wp = this.gameObject.GetComponent<WindowPopper>();
		if(wp != null){
			wp.PopWindow(this.gameObject);
		}

	}

	
	/// <summary>
	/// Closing before calling Scout is fine, because Unity delays destruction until the end of the
	/// frame, so the stored map is still available.
	/// </summary>
	private void OnScoutBtnClicked()
	{
		Debug.Log ("OnScoutBtnClicked");
		OnCloseBtnClicked();
		ExploreModeUI.ActiveInstance.Scout(IslandWorldMap);

	}
	

	
	public void Close()
	{
		Destroy(gameObject);
	}
	
	private void OnCloseBtnClicked()
	{
		WindowManager.closeWin(gameObject, false);
		Destroy(gameObject);
	}
}
