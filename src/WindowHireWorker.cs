/*
 * Lets the player hire workers for a building. SetUpWindow stores the building state and the
 * worker template, then updateWorkerState shows filled slots, a production percentage and the hire
 * buttons that apply. The single button hires one worker and the multi button hires every missing
 * worker at once. Both re-check capacity and affordability, and on success ask BuildModeUI to
 * hire, play a sound and close the window; if the player cannot afford the cost, the window stays
 * open.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class WindowHireWorker : MonoBehaviour {
	public tk2dUIItem closeBtn;
	public tk2dUIItem addBtn;
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh fillstateText;
	public tk2dTextMesh productionText;
	public tk2dTextMesh buildingNameText;
	public tk2dTextMesh buttonDescText;
	public tk2dTextMesh buttonAmountText;
	public tk2dUIItem addMultiBtn;
	public tk2dTextMesh multibuttonDescText;
	public tk2dTextMesh multibuttonAmountText;
	public tk2dSprite iconSprite;
	public tk2dUIItem backGround;

	private BuildingState buildingState;
	private AgentTemplate worker;
	/// <summary>
	/// Free slots as of the last updateWorkerState; it is assigned only when a slot is free and is
	/// read by the multi-hire handler.
	/// </summary>
	private int workersNeeded;


	void Start() {
		titleText.color = PrefabLibrary.ActiveInstance.ColorTextLight;
		buildingNameText.color = PrefabLibrary.ActiveInstance.ColorTextDark;
		descriptionText.color = PrefabLibrary.ActiveInstance.ColorTextDark;
	}


	void OnEnable() {
		closeBtn.OnClick += OnCloseBtnClicked;
		backGround.OnClick += OnCloseBtnClicked;
		addBtn.OnClick += onAddButtonClicked;
		addMultiBtn.OnClick += onMultiAddButtonClicked;


		WindowManager.openWin(gameObject);
	}


	void OnDisable() {
		closeBtn.OnClick -= OnCloseBtnClicked;
		addBtn.OnClick -= onAddButtonClicked;
		addMultiBtn.OnClick -= onMultiAddButtonClicked;

		backGround.OnClick -= OnCloseBtnClicked;
	}


	/// <summary>
	/// Must run before the buttons are used, since the handlers and updateWorkerState read
	/// buildingState and worker.
	/// </summary>
	public void SetUpWindow(BuildingState state, tk2dSprite _sprite) {

		buildingState = state;

		titleText.text = LocalizationDB.GetStringForID(197);
		buildingNameText.text = buildingState.Template.Name + " " + LocalizationDB.GetStringForID(2) + " " + buildingState.Template.Level;
		descriptionText.text = LocalizationDB.GetStringForID(61);

		//set template icon
		iconSprite.SetSprite(_sprite.Collection, _sprite.GetCurrentSpriteDef().name);

		worker = TemplateDB.GetAgentTemplateByID(SpecialIDsTable.ActiveInstance.WorkerTemplateID);
		buttonAmountText.text = "" + worker.TrainingCost;
		buttonDescText.text = LocalizationDB.GetStringForID(59).Replace ("[X]","1");

		updateWorkerState();
		WindowPopper popper = gameObject.GetComponent<WindowPopper>();
		if (popper != null ) {
			popper.PopWindow(gameObject);
		}
	}

	/// <summary>
	/// Both buttons start hidden and come back only when workers &lt; slots. Production is workers
	/// as a rounded share of slots, so 2 of 3 gives 67%. The multi button appears only when more
	/// than one worker is missing: 2 of 5 gives workersNeeded 3 and a price of 3 times
	/// TrainingCost.
	/// </summary>
	void updateWorkerState() {
		addBtn.gameObject.SetActive(false);
		addMultiBtn.gameObject.SetActive(false);
		int workers = buildingState.Workers;
		int slots = buildingState.Template.Slots;
		fillstateText.text = workers + "/" + slots + " " + LocalizationDB.GetStringForID(60);
		productionText.text = Mathf.RoundToInt((((float)workers) * 100f) / (float)slots) + "% " + LocalizationDB.GetStringForID(9);
		if (workers < slots) {
			fillstateText.color = PrefabLibrary.ActiveInstance.ColorTextRed;
			productionText.color = PrefabLibrary.ActiveInstance.ColorTextRed;
			addBtn.gameObject.SetActive(true);
			workersNeeded = slots - workers;
			if (workersNeeded > 1) {
				addMultiBtn.gameObject.SetActive(true);
				multibuttonDescText.text = LocalizationDB.GetStringForID(59).Replace("[X]", workersNeeded.ToString());
				multibuttonAmountText.text = "" + (worker.TrainingCost * workersNeeded);
			}
		} else {
			fillstateText.color = PrefabLibrary.ActiveInstance.ColorTextGreen;
			productionText.color = PrefabLibrary.ActiveInstance.ColorTextGreen;
		}
	}



	/// <summary>
	/// Reloads the worker template and refuses, with a log line, when the building is already full.
	/// </summary>
	void onAddButtonClicked() {
		AgentTemplate worker = TemplateDB.GetAgentTemplateByID(SpecialIDsTable.ActiveInstance.WorkerTemplateID);

		if (buildingState.Workers >= buildingState.Template.Slots) {
			Debug.Log("There is no more space for additional workers in the " + buildingState.Template.Name + "!");

			return;
		}

		if ( GameState.PlayerCanAfford(worker.TrainingResource, worker.TrainingCost, true) ) {
			Debug.Log("Creating : "+ worker.Name);
			BuildModeUI.ActiveInstance.HireWorker(buildingState.InstanceID,1);

	
			// play sound
			SoundHelper.playAgentSound(Camera.main.gameObject, 3, "die", false, false);
			this.OnCloseBtnClicked();
			return;

		}

	}




	void onMultiAddButtonClicked() {
		AgentTemplate worker = TemplateDB.GetAgentTemplateByID(SpecialIDsTable.ActiveInstance.WorkerTemplateID);

		if (buildingState.Workers >= buildingState.Template.Slots) {
			UnityEngine.Debug.Log("There is no more space for additional workers in the " + buildingState.Template.Name + "!") ;

			return;
		}

		// Charges TrainingCost times the workersNeeded computed in updateWorkerState.
		if ( GameState.PlayerCanAfford(worker.TrainingResource, worker.TrainingCost * this.workersNeeded, true) ) {
			Debug.Log("multiCreating : "+ worker.Name);
			BuildModeUI.ActiveInstance.HireWorker(buildingState.InstanceID, this.workersNeeded);

			// play sound
			SoundHelper.playAgentSound(Camera.main.gameObject, 3, "die", false, false);
			this.OnCloseBtnClicked();
			return;
		}
	}




	/// <summary>
	/// Same as OnCloseBtnClicked; it is also reached through the Close broadcast in
	/// WindowManager.closeAllWindows.
	/// </summary>
	public void Close() {
		WindowManager.closeWin(gameObject);
		Destroy(gameObject);
	}

	void OnCloseBtnClicked() {
		WindowManager.closeWin(gameObject);
		Destroy(gameObject);
	}
}
