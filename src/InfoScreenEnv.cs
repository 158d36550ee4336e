/*
 * Shows an obstacle popup for a BuildingState, with its removal cost, its resource icon and a rock
 * or tree picture. Confirming checks affordability through GameState. If the check passes, it
 * disables the obstacle's collider, asks BuildModeUI to remove the obstacle and closes the window.
 * SetUpWindow stores the state that the confirm handler reads, so it must run before any click.
 */
using UnityEngine;


public class InfoScreenEnv : MonoBehaviour
{
	public tk2dUIItem closeBtn;
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dUIItem backGround;
	public tk2dUIItem confirmButton;

	public tk2dSprite currGoldIcon;
	public tk2dSprite currChickenIcon;
	public tk2dTextMesh amountText;

	public tk2dTextMesh btnDescText;
	
	public tk2dSprite rockSprite;
	public tk2dSprite treeSprite;
	
	BuildingTemplate buildingTemplate;
	BuildingState buildingState;
	

	
	
	private void Start(){
	}
	
	void OnEnable()
	{
		closeBtn.OnClick += OnCloseBtnClicked;
		backGround.OnClick += OnCloseBtnClicked;
		confirmButton.OnClick += OnConfirmBtnClicked;
	}
	
	void OnDisable()
	{
		closeBtn.OnClick -= OnCloseBtnClicked;
		backGround.OnClick -= OnCloseBtnClicked;
		confirmButton.OnClick -= OnConfirmBtnClicked;
	}


	private void OnConfirmBtnClicked()
	{
		// The template's build resource and build cost serve as the removal price. If the player
		// cannot afford it, the window stays open.
		if (GameState.PlayerCanAfford(buildingState.Template.BuildResource, buildingState.Template.BuildCost, true)) {
			this.buildingState.BuildingObject.collider.enabled = false;
			BuildModeUI.ActiveInstance.RemoveObstacle (this.buildingState);
			OnCloseBtnClicked ();
		}
	}



	public void SetUpWindow( BuildingState state){

		this.buildingState = state;
		this.buildingTemplate = state.Template;

		amountText.text = buildingTemplate.BuildCost.ToString();

		// Resource 2 shows the chicken icon and 3 the gold icon. Any other value logs an error and
		// shows neither.
		switch(buildingTemplate.BuildResource){
		case 2:
			this.currChickenIcon.gameObject.SetActive(true);
			break;
		case 3:
			this.currGoldIcon.gameObject.SetActive(true);
			break;
		default:
			Debug.LogError("Cannot handle unknown resource type!");
			break;
		}



		titleText.text = buildingTemplate.Name;
		descriptionText.text = buildingTemplate.Description;

		// Type IDs above 29 are treated as rocks and all others as trees, which sets both the
		// picture and the button text.
		bool isRock = buildingTemplate.TypeID > 29;
		if (isRock) {
			this.rockSprite.gameObject.SetActive(true);
			this.treeSprite.gameObject.SetActive(false);
			btnDescText.text = LocalizationDB.GetStringForID( 161);
		}else{
			this.rockSprite.gameObject.SetActive(false);
			this.treeSprite.gameObject.SetActive(true);
			btnDescText.text = LocalizationDB.GetStringForID( 160);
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
