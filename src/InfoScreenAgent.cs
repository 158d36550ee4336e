/*
 * Fills an agent information popup from an AgentTemplate. It plays the agent's sound and sets the
 * health, cost, slot and damage-per-second values, the portrait, the localized labels and an
 * optional priority damage note. Both the close button and the background destroy the object
 * directly, without calling WindowManager.
 */
using UnityEngine;

public class InfoScreenAgent : MonoBehaviour
{
	public tk2dUIItem closeBtn;
	public tk2dSprite iconSprite;
	public tk2dTextMesh titleText;
	public tk2dTextMesh DescText;

	public tk2dTextMesh HPText;
	public tk2dTextMesh HPTextLoca;

	public tk2dTextMesh DPStext;
	public tk2dTextMesh DPStextLoca;
	

	public tk2dTextMesh costsText;
	public tk2dTextMesh costsTextLoca;
	

	public tk2dTextMesh slotsText;
	public tk2dTextMesh slotsTextLoca;
	
	
	public tk2dTextMesh damageMod;
	
	public tk2dUIItem backGround;

	private void Start ( ){

	}


	void OnEnable()
	{
		closeBtn.OnClick += OnCloseBtnClicked;
		backGround.OnClick += OnCloseBtnClicked;
	}
	
	void OnDisable()
	{
		closeBtn.OnClick -= OnCloseBtnClicked;
		backGround.OnClick -= OnCloseBtnClicked;
	}

	
	
	public void SetUpWindow(AgentTemplate agentTemplate){
		SoundHelper.playAgentSound(Camera.main.gameObject, agentTemplate.TypeID, "yeah");

		HPText.text = agentTemplate.Health.ToString();
		costsText.text = agentTemplate.TrainingCost.ToString();
		slotsText.text = agentTemplate.Size.ToString();
		

		GameObject agentPrefabPortrait =  PrefabDB.ActiveInstance.GetAgentPortraitPrefab(agentTemplate.TypeID, agentTemplate.Level);
		tk2dSprite _sprite = SpriteHelper.GetSpriteFrom (agentPrefabPortrait, "RenderedAgent");
		this.iconSprite.SetSprite(_sprite.Collection, _sprite.GetCurrentSpriteDef().name);

		// Must run before the damage block, because that block may overwrite the damage label set
		// here.
		DoLocalization(agentTemplate);



		// Damage per second is DamageAmount times 1000 divided by AttackInterval, rounded up;
		// damage 15 every 1000 gives 15. A negative result is shown as healing with a plus sign,
		// so -15 becomes +15.
		int dps = Mathf.CeilToInt( 1000f * agentTemplate.DamageAmount / agentTemplate.AttackInterval);
		if( dps < 0){
			// invert damage into "Healing"
			DPStextLoca.text = LocalizationDB.GetStringForID(208);
			DPStext.text = "+" + (-dps).ToString();
		}else{
			DPStext.text = dps.ToString();
		}
		
		// Zero health hides both the health label and its value.
		if(agentTemplate.Health==0){
			HPTextLoca.gameObject.SetActive(false);
			HPText.gameObject.SetActive(false);
		}

		// The note shows only for multipliers above 1. Filter 2056 and filter 1 select different
		// target names from the default one.
		damageMod.gameObject.SetActive(agentTemplate.PriorityDamageMultiplier > 1);
		if(agentTemplate.PriorityDamageMultiplier > 1){
			string targetType =  LocalizationDB.GetStringForID(324);
			if(agentTemplate.Priority.FilterID == 2056 ){
				targetType =  LocalizationDB.GetStringForID(323);
			}
			if(agentTemplate.Priority.FilterID == 1){
				targetType =  LocalizationDB.GetStringForID(325);
			}
			damageMod.text = LocalizationDB.GetStringForID(322).Replace("[BUILDINGTYPE]", targetType).Replace("[FACTOR]", agentTemplate.PriorityDamageMultiplier.ToString());
		}

	}


	private void DoLocalization(AgentTemplate agentTemplate){
		titleText.text = agentTemplate.Name + " " +LocalizationDB.GetStringForID(2)+" "+agentTemplate.Level;
		DescText.text = agentTemplate.Description;
		
		HPTextLoca.text = LocalizationDB.GetStringForID(3);
		DPStextLoca.text = LocalizationDB.GetStringForID(11);
		costsTextLoca.text = LocalizationDB.GetStringForID(47);
		slotsTextLoca.text = LocalizationDB.GetStringForID(14);

	}
	

	
	
	private void OnCloseBtnClicked()
	{
		Destroy(gameObject);
	}
}
