/*
 * Shows a building information popup for a BuildingTemplate and, optionally, its live
 * BuildingState. SetUpWindow passes ship buildings to a newly instantiated InfoScreenShip and
 * destroys itself. For other buildings it fills the title, the description and up to four stat
 * rows, scales the icon and may show a resource fill overlay. The upgrade button opens an
 * UpgradeBuildingScreen for the next level and closes this window. buildingTemplate and
 * buildingState are set by SetUpWindow and read by populateStats and the upgrade handler, so
 * SetUpWindow must run first.
 */
using UnityEngine;

public class InfoScreen : MonoBehaviour
{
	public tk2dUIItem closeBtn;
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh statvalue1Text;
	public tk2dTextMesh statvalue2Text;
	public tk2dTextMesh statvalue3Text;
	public tk2dTextMesh statvalue4Text;
	public tk2dUIItem backGround;

	public tk2dUIItem levelupBtn;
	public tk2dTextMesh levelupBtnLabel;
	public tk2dSprite upgradeInactGfx;

	public tk2dTextMesh statloca1Text;
	public tk2dTextMesh statloca2Text;
	public tk2dTextMesh statloca3Text;
	public tk2dTextMesh statloca4Text;
	public tk2dSprite iconSprite;

	public tk2dSprite resourceFillSprite;

	public tk2dSprite spriteTemplate;
	
	BuildingTemplate buildingTemplate;
	BuildingState buildingState;





	private void Start ( ){

	}


	void OnEnable()
	{
		closeBtn.OnClick += OnCloseBtnClicked;
		backGround.OnClick += OnCloseBtnClicked;

		levelupBtn.OnClick += OnUpgradeBuildingBtnClicked;

		levelupBtnLabel.text = LocalizationDB.GetStringForID(18); //Upgrade
	}
	
	void OnDisable()
	{
		closeBtn.OnClick -= OnCloseBtnClicked;
		backGround.OnClick -= OnCloseBtnClicked;

		levelupBtn.OnClick -= OnUpgradeBuildingBtnClicked;
	}
	
	/// <summary>
	/// Collects seven candidate stats, keeps, in order, only those greater than 1 and writes the
	/// first four kept pairs into the label and value rows. Rows left unused are blanked.
	/// </summary>
	public void populateStats(){

		string[] localizations = new string[7]{LocalizationDB.GetStringForID(3), LocalizationDB.GetStringForID(13), LocalizationDB.GetStringForID(9), LocalizationDB.GetStringForID(10), LocalizationDB.GetStringForID(11), LocalizationDB.GetStringForID(12), LocalizationDB.GetStringForID(72)};
		// The fifth entry is damage per second: DamageAmount times 1000 divided by AttackInterval,
		// rounded up. For example, damage 20 every 500 gives 40. An interval of zero or less gives
		// 0, so no division takes place. The seventh entry is filled only below.
		float[] amounts = new float[7]{(float)buildingTemplate.Health, (float)buildingTemplate.Slots, (float)buildingTemplate.ResourceGenerationPerHour, (float)buildingTemplate.ResourceCapacity, (buildingTemplate.AttackInterval > 0.0f ? Mathf.Ceil (1000.0f * buildingTemplate.DamageAmount / buildingTemplate.AttackInterval) : 0.0f), (float)Mathf.Floor(buildingTemplate.AttackRangeMax), 0.0f};

		// Only a placed building that generates nothing per hour but has capacity shows its stored
		// amount. Adding 0.1 lets a stored amount of exactly 1 pass the greater-than-1 test below
		// and still round to 1.
		if (buildingState != null && buildingTemplate.ResourceGenerationPerHour < 1 && buildingTemplate.ResourceCapacity > 0) {
			amounts[6] = (buildingState.ResourceAmount +0.1f);
		}


		// Label and value pairs are packed from index 0, and x advances by 2 for each kept stat,
		// so the row checks below test indexes 0, 2, 4 and 6.
		string[] descriptionTexts = new string[14];
		int x = 0;
		for(int i = 0; i < 7; i++ ){
			float value = amounts[i];
			// Values of 1 or less, including 0 for absent stats, are dropped.
			if(value > 1 ){
				descriptionTexts[x] = localizations[i];
				descriptionTexts[x+1] = Mathf.Round(value).ToString();
				x = x + 2;
			}
		}
		
		if(descriptionTexts[0] != null ){
			statloca1Text.text = descriptionTexts[0];
			statvalue1Text.text = descriptionTexts[1];
		}else{
			statloca1Text.text = "";
			statvalue1Text.text = "";
		}
		if(descriptionTexts[2] != null ){
			statloca2Text.text = descriptionTexts[2];
			statvalue2Text.text = descriptionTexts[3];
		}else{
			statloca2Text.text = "";
			statvalue2Text.text = "";
		}
		if(descriptionTexts[4] != null ){
			statloca3Text.text = descriptionTexts[4];
			statvalue3Text.text = descriptionTexts[5];
		}else{
			statloca3Text.text = "";
			statvalue3Text.text = "";
		}
		if(descriptionTexts[6] != null ){
			statloca4Text.text = descriptionTexts[6];
			statvalue4Text.text = descriptionTexts[7];
		}else{
			statloca4Text.text = "";
			statvalue4Text.text = "";
		}
	}


	private void OnUpgradeBuildingBtnClicked()
	{
		// Does nothing unless the Building component on the placed object reports that it can be
		// upgraded.
		if(!buildingState.BuildingObject.GetComponent<Building>().isUpgradeable())return;

		System.Collections.Generic.List<int> unlocksList = new System.Collections.Generic.List<int> ();
		bool existsHeadquarterUnlocks = TemplateDB.GetNextLevelBuildingUnlocks (unlocksList, buildingTemplate);
		bool buildingUnlocks = TemplateDB.GetNextLevelBuildingUnlocks (unlocksList, buildingTemplate);
		
		UpgradeBuildingScreen upgradeWindow;
		// If either check reports unlocks, the window prefab that lists them is used. unlocksList
		// is filled by those calls and passed to the new window.
		if (existsHeadquarterUnlocks || buildingUnlocks) {
			upgradeWindow = ((GameObject)Instantiate (PrefabLibrary.ActiveInstance.UpgradeUnlockWindowPrefab)).GetComponent<UpgradeBuildingScreen> ();
		} else {
			upgradeWindow = ((GameObject)Instantiate (PrefabLibrary.ActiveInstance.UpgradeWindowPrefab)).GetComponent<UpgradeBuildingScreen> ();
		}
		upgradeWindow.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
		upgradeWindow.transform.localPosition = upgradeWindow.transform.position;
		upgradeWindow.OwnerObject = this.gameObject;

		
		BuildingTemplate ntemplate = TemplateDB.GetNextLevelBuildingTemplate(buildingTemplate);
		// spriteTemplate is pointed at the next level's building sprite before it is handed to the
		// upgrade window.
		SpriteHelper.SetBuildingSpriteFrom(this.spriteTemplate, PrefabDB.ActiveInstance.GetBuildingPrefab(ntemplate.TypeID, ntemplate.Level), ntemplate);
		upgradeWindow.SetUpWindow (buildingState, ntemplate, spriteTemplate, unlocksList);
		OnCloseBtnClicked();
	}



	
	public void SetUpWindow(BuildingTemplate template,tk2dSprite _sprite, BuildingState state = null){



		buildingTemplate = template;
		buildingState = state;

		// Ships get their own window. This one is destroyed and returns before it fills any field
		// or registers with WindowManager.
		if (buildingTemplate.Filter.Contains (BuildingFilter.SHIP_BIT)) {
			GameObject o = (GameObject)Instantiate (PrefabLibrary.ActiveInstance.InfoWindowShipPrefab);
			o.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
			o.transform.localPosition = o.transform.position;
			InfoScreenShip x = o.GetComponent<InfoScreenShip> ();
			x.SetUpWindow (buildingTemplate, _sprite);
			WindowPopper pp = o.GetComponent<WindowPopper> ();
			if (pp != null) {
					pp.PopWindow (o);
			}
			Destroy(gameObject);
			return;
		}


		
		if(buildingState != null && buildingState.BuildingObject != null){
			// in Building mode and some building exists: so maybe upgradable states
			levelupBtn.gameObject.SetActive (GameState.ActiveMode == GameState.BUILDMODE);
			// The inactive overlay shows whenever the building cannot be upgraded, even while the
			// button itself is hidden outside build mode.
			upgradeInactGfx.gameObject.SetActive(!buildingState.BuildingObject.GetComponent<Building>().isUpgradeable());
		}else{
			levelupBtn.gameObject.SetActive(false);
		}


		
		titleText.text = buildingTemplate.Name + " " + LocalizationDB.GetStringForID(2) + " " + buildingTemplate.Level;
		descriptionText.text = buildingTemplate.Description;
		populateStats ();

		this.iconSprite.SetSprite(_sprite.Collection, _sprite.GetCurrentSpriteDef().name);
		// Size is clamped to the range 3 to 5 and 5 is divided by it. Sizes up to 3 scale by 5/3,
		// size 4 by 1.25 and size 5 or more by 1, each times the current x scale.
		float factor = 5.0f / Mathf.Min(5, Mathf.Max(template.Size, 3)) * this.iconSprite.scale.x;
		this.iconSprite.scale = new Vector3(factor,factor,factor);
		if(buildingTemplate.ResourceCapacity > 0){
			GameObject bp = PrefabDB.ActiveInstance.GetBuildingPrefab(template.TypeID, template.Level);
			// The overlay appears only when setResourceFillSprite returns true for a full fill of
			// 1.0, and it takes the icon's scale.
			if(BuildingFactory.setResourceFillSprite(bp, 1.0f, resourceFillSprite)){
				this.resourceFillSprite.gameObject.SetActive(true);
				this.resourceFillSprite.scale = this.iconSprite.scale;
			}
		}

		WindowManager.openWin(gameObject, false);

		
		WindowPopper wp = this.gameObject.GetComponent<WindowPopper>();
		if(wp != null){
			wp.PopWindow(this.gameObject);
		}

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
