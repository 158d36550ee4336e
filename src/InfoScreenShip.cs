/*
 * Displays a ship's load: an occupied/total capacity line, a unit count and a horizontal row of
 * agent portrait cards, one per agent type present, each with its count. SetUpWindow registers the
 * window and builds the row. Update rebuilds the row whenever the player's occupied space or
 * capacity differs from the values recorded at the last rebuild. Cards are cloned from a hidden
 * template and tracked in a list, so each rebuild can destroy the previous ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoScreenShip : MonoBehaviour
{
	public tk2dUIItem closeBtn;
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh fillStateText;
	public tk2dTextMesh unitCountText;
	public tk2dUILayout smallCardPrefab;
	public tk2dUIScrollableArea scrollableAreaQueue;

	public tk2dSprite iconSprite;
	public tk2dUIItem backGround;

	private int shipOccupiedSlots = 0;
	private int shipTotalSlots = 0;


	/// <summary>
	/// Holds the cards made by the last rebuild. It is created in the constructor, so the list
	/// exists before SetUpWindow runs.
	/// </summary>
	private List<GameObject> cards;


	public InfoScreenShip() : base()
	{
		this.cards = new List<GameObject> ();
	}



	private void Start ( ){
		this.smallCardPrefab.gameObject.SetActive (false);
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
	
	void Update(){
		// Skips the rebuild while both recorded figures match the player's current ones.
		if (shipOccupiedSlots == GameState.PlayerState.OccupiedShipSpace && shipTotalSlots == GameState.PlayerState.ShipCapacity) {
			return;
		}
		FillTheScrollableArea();
	}

	private void FillTheScrollableArea ()
	{
		foreach (GameObject o in this.cards) {
			GameObject.Destroy(o);
		}
		this.cards.Clear ();

		int totalCapacity = GameState.PlayerState.ShipCapacity;
		
		this.fillStateText.text = GameState.PlayerState.OccupiedShipSpace + "/" + totalCapacity + " " + LocalizationDB.GetStringForID (49);
		// The text turns red when the ship is exactly full and green otherwise.
		if (GameState.PlayerState.OccupiedShipSpace == totalCapacity) {
			this.fillStateText.color = PrefabLibrary.ActiveInstance.ColorTextRed;
		} else {
			this.fillStateText.color = PrefabLibrary.ActiveInstance.ColorTextGreen;
		}

		this.shipTotalSlots = totalCapacity;
		this.shipOccupiedSlots = 0;

		// Every known agent type starts at 0, so that the increment below finds its key. Each
		// agent's type must appear in GetAgentTypeIDs.
		Dictionary<int, int> queueItems = new Dictionary<int, int> ();
		List<int> typeIDs = TemplateDB.GetAgentTypeIDs ();
		foreach(int typeID in typeIDs)
		{
			queueItems.Add(typeID, 0);
		}

		int unitCount = 0;
		foreach(AgentState agent in GameState.PlayerState.BattleAgentStates){
			queueItems[agent.Template.TypeID] += 1;
			this.shipOccupiedSlots += agent.Template.Size;
			
			unitCount += 1;
		}
		this.unitCountText.text = unitCount.ToString() + " " + LocalizationDB.GetStringForID (104);

		// Cards sit side by side, one template width apart. With three types and a width of 2, the
		// offsets are 0, 2 and 4, and ContentLength becomes 6.
		float incrementx = (this.smallCardPrefab.GetMaxBounds().x - this.smallCardPrefab.GetMinBounds().x);
		float x = 0.0f;
		foreach(int id in queueItems.Keys){
			int amount = queueItems[id];
			if(amount <= 0) continue;
			GameObject cardPrefab = PrefabDB.ActiveInstance.GetAgentPortraitPrefab(id, 1);
			AddCardQue (cardPrefab, x, amount);
			x+=incrementx;
		}
		this.scrollableAreaQueue.ContentLength = x;
		
	}

	private void AddCardQue (GameObject portPrefab, float offset, int amount)
	{
		// Clones the template, which Start hid, so each copy is activated explicitly and placed at
		// the template's height.
		tk2dUILayout _newRow = ((tk2dUILayout) GameObject.Instantiate (this.smallCardPrefab));
		_newRow.transform.parent = this.scrollableAreaQueue.contentContainer.transform;
		_newRow.transform.localPosition = new Vector3(offset, this.smallCardPrefab.transform.localPosition.y, 0.0f);
		_newRow.gameObject.SetActive (true);
		
		SmallAgentCard qrow = _newRow.GetComponent<SmallAgentCard> ();
		qrow.SetUpForShip (portPrefab, amount);
		
		this.cards.Add (_newRow.gameObject);
	}






	public void SetUpWindow(BuildingTemplate template, tk2dSprite _sprite){


		WindowManager.openWin(gameObject, false);


		titleText.text = template.Name + " " + LocalizationDB.GetStringForID (2) + " " + template.Level;
		descriptionText.text = template.Description;

		this.iconSprite.SetSprite(_sprite.Collection, _sprite.GetCurrentSpriteDef().name);

		this.FillTheScrollableArea ();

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
