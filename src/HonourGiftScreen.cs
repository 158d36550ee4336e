/*
 * Shows a gift dialog that fills its labels from the localization table when created, shows the
 * loot amounts passed to Setup and records the active battle's ID. Close and confirm clicks are
 * hooked only while the object is enabled. Both end by destroying the window's game object.
 */
using UnityEngine;


public class HonourGiftScreen : MonoBehaviour
{
	public tk2dUIItem closeBtn;
	public tk2dUIItem backGround;
	public tk2dUIItem confirmGiftButton;
	
	public tk2dTextMesh titleTextMesh;
	public tk2dTextMesh confirmbuttTextMesh;
	public tk2dTextMesh labelLootTextMesh;
	public tk2dTextMesh labelGiftTextMesh;
	public tk2dUITextInput messageInput;

	[Header ("Combos")]
	public tk2dTextMesh lootGoldTextMesh;
	public tk2dTextMesh lootChickenTextMesh;
	public tk2dTextMesh giftGoldTextMesh;
	public tk2dTextMesh giftChickenTextMesh;
	
	public tk2dUIItem addGoldButton;
	public tk2dUIItem removeGoldButton;
	public tk2dUIItem addChickenButton;
	public tk2dUIItem removeChickenButton;

	private int lootGold = 0;
	private int lootChicken = 0;

    private int battleRef;



	/// <summary>
	/// Awake runs before OnEnable and before any Setup call, so the labels are filled before the
	/// window can be clicked.
	/// </summary>
	private void Awake()
	{
		titleTextMesh.text = LocalizationDB.GetStringForID(33);
		labelLootTextMesh.text = LocalizationDB.GetStringForID(33);
		labelGiftTextMesh.text = LocalizationDB.GetStringForID(33);
		confirmbuttTextMesh.text = LocalizationDB.GetStringForID(33);
		messageInput.emptyDisplayText = LocalizationDB.GetStringForID(34);

	}
	
	void OnEnable()
	{
		closeBtn.OnClick += OnCloseBtnClicked;
		confirmGiftButton.OnClick += onConfirmBtnClicked;
	}
	
	void OnDisable()
	{
		closeBtn.OnClick -= OnCloseBtnClicked;
		confirmGiftButton.OnClick -= onConfirmBtnClicked;
	}

	/// <summary>
	/// Call after instantiation. The amounts are stored on the instance for later handlers, and the
	/// battle ID is read from BattleManager.ActiveInstance, which must be set when this runs.
	/// </summary>
	public void Setup(int lootGold, int lootChicken){
		this.lootGold = lootGold;
		this.lootChicken = lootChicken;
        battleRef = BattleManager.ActiveInstance.BattleID;
		
		lootGoldTextMesh.text = lootGold.ToString();
		lootChickenTextMesh.text = lootChicken.ToString();
	}
	


	/// <summary>
	/// Confirming ends the same way as closing: the game object is destroyed.
	/// </summary>
	private void onConfirmBtnClicked()
	{
		OnCloseBtnClicked();
	}

	
	public void Close()
	{
		Destroy(gameObject);
	}
	
	private void OnCloseBtnClicked()
	{
		Destroy(gameObject);
	}

	
}
