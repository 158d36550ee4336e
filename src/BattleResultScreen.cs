/*
 * Shows the outcome of a battle when enabled and lets the player move looted gold and chickens
 * into a gift before leaving. OnEnable hooks up the buttons and calls SetUpWindow with
 * BattleManager's loot and destruction figures. On a win, the amount labels are revealed one by
 * one through chained tweens, each of which shakes the window. On a loss, the shown amounts are
 * zeroed and a defeat animation jolts the window. Holding a gift button repeats transfers of up to
 * 100 at a rising rate. Both exits report through IngameUi.GiftOfHonour, the plain exit with zero
 * amounts, then close the window, destroy it and switch to explore mode.
 */
using UnityEngine;
using Holoville.HOTween;

public class BattleResultScreen : MonoBehaviour 
{
    public tk2dUIItem exitBtn;
    public tk2dUIItem okBtn;
    public tk2dUIItem honourBtn;
	public tk2dTextMesh titleText;
	public tk2dTextMesh didYouWinText;
	public tk2dTextMesh destructionText;
	public tk2dTextMesh res1AmountText;
	public tk2dTextMesh res2AmountText;
	public tk2dTextMesh res3AmountText;
    public tk2dTextMesh workerAmountText;
	public tk2dTextMesh skullsAmountText;
	public tk2dTextMesh buttonDescription;
	public GameObject   pirateWon;
	public GameObject   pirateLost;
	
	public GameObject   stats;
	
	public GameObject honourScreen;
	
	[Header("Honour")]
	public tk2dUIItem confirmGiftButton;
	public tk2dTextMesh honourtitleTextMesh;
	public tk2dTextMesh confirmbuttTextMesh;
	public tk2dTextMesh labelLootTextMesh;
	public tk2dTextMesh labelGiftTextMesh;
	public tk2dUITextInput messageInput;
	
	[Header("Combos")]
	public tk2dTextMesh lootGoldTextMesh;
	public tk2dTextMesh lootChickenTextMesh;
	
	public tk2dTextMesh giftGoldTextMesh;
	public tk2dTextMesh giftChickenTextMesh;
	
	public tk2dUIItem addGoldButton;
	public tk2dUIItem removeGoldButton;
	
	public tk2dUIItem addChickenButton;
	public tk2dUIItem removeChickenButton;
	
	public tk2dUIItem currentGiftButton;
	
	/// <summary>
	/// Each transfer moves the same amount out of one counter and into its partner, so looted plus
	/// gifted stays equal to the starting loot.
	/// </summary>
	int lootedGold = 0;
	int lootedChicken = 0;
	
	int giftedGold = 0;
	int giftedChicken = 0;
	
	bool giftBtnIsDown = false;
	
	string honourMessage = string.Empty;
	
	/// <summary>
	/// currentHoldTime builds up while a gift button is held; each time it reaches maxHoldTime, one
	/// transfer runs and maxHoldTime shrinks by 10%, giving intervals of 0.02, 0.018, 0.0162 s and
	/// so on.
	/// </summary>
	float currentHoldTime = 0f;
	
	/// <summary>
	/// maxHoldTime returns to this value whenever a gift button is pressed or released.
	/// </summary>
	float baseHoldTime = 0.02f;
	float maxHoldTime = 0.02f;
	int giftStep = 100;
	
	void Awake() 
	{
		// Labels are localized once, when the object wakes.
		honourtitleTextMesh.text = LocalizationDB.GetStringForID(364);
		labelLootTextMesh.text = LocalizationDB.GetStringForID(300);
		labelGiftTextMesh.text = LocalizationDB.GetStringForID(366);
		confirmbuttTextMesh.text = LocalizationDB.GetStringForID(365);
		messageInput.emptyDisplayText = LocalizationDB.GetStringForID(367);
	
	}
	
    void OnEnable() 
    {
        exitBtn.OnClick += OnExitBtnClicked;
        okBtn.OnClick += OnExitBtnClicked;
        honourBtn.OnClick += OnHonourBtnClicked;
        confirmGiftButton.OnClick += OnConfimGiftBtnClicked;
        
		// The down events pass the pressed item, so one handler serves all four buttons and
		// records which one is held.
		addGoldButton.OnDownUIItem += OnGiftBtnDown;
		removeGoldButton.OnDownUIItem += OnGiftBtnDown;
		
		addChickenButton.OnDownUIItem += OnGiftBtnDown;
		removeChickenButton.OnDownUIItem += OnGiftBtnDown;
		
		addGoldButton.OnUp += OnGiftBtnUp;
		removeGoldButton.OnUp += OnGiftBtnUp;
		
		addChickenButton.OnUp += OnGiftBtnUp;
		removeChickenButton.OnUp += OnGiftBtnUp;
		
		BattleManager bmgr = BattleManager.ActiveInstance;
		
		// The destruction fraction is scaled and floored, so 0.876 shows as 87.
		SetUpWindow (
			bmgr.WasBattleWon(),
			bmgr.LootSkulls,
			bmgr.LootGold,
			bmgr.LootChicken,
			bmgr.LootJewels,
			bmgr.LootWorkers,
			Mathf.FloorToInt(bmgr.CalculateDestructionPercentage() * 100f));
		
		SoundHelper.stopBattleLoop();
    }
	
    void OnDisable() 
    {
        okBtn.OnClick -= OnExitBtnClicked;
        exitBtn.OnClick -= OnExitBtnClicked;  
        honourBtn.OnClick -= OnHonourBtnClicked;
        confirmGiftButton.OnClick -= OnConfimGiftBtnClicked;     
		
		addGoldButton.OnDownUIItem -= OnGiftBtnDown;
		removeGoldButton.OnDownUIItem -= OnGiftBtnDown;
		
		addChickenButton.OnDownUIItem -= OnGiftBtnDown;
		removeChickenButton.OnDownUIItem -= OnGiftBtnDown;
		
		addGoldButton.OnUp -= OnGiftBtnUp;
		removeGoldButton.OnUp -= OnGiftBtnUp;
		
		addChickenButton.OnUp -= OnGiftBtnUp;
		removeChickenButton.OnUp -= OnGiftBtnUp;
    }
	
	void OnGiftBtnUp()
	{
		giftBtnIsDown = false;
		currentGiftButton = null;
		maxHoldTime = baseHoldTime;
	}
	
	void OnGiftBtnDown(tk2dUIItem obj)
	{
		currentGiftButton = obj;
		giftBtnIsDown = true;
		// Starting the counter at the threshold makes the first Update after a press run a
		// transfer at once.
		currentHoldTime = maxHoldTime;
		maxHoldTime = baseHoldTime;
	}
	
	void Update()
	{
		if (giftBtnIsDown)
		{
			// At most one transfer runs per frame, because the counter resets after each one, so
			// the rate stops rising once the interval drops below the frame time.
			currentHoldTime += Time.deltaTime;
			
			if (currentHoldTime >= maxHoldTime)
			{
				if (currentGiftButton == addGoldButton)
					addGold();
				
				if (currentGiftButton == removeGoldButton)
					removeGold();
					
				if (currentGiftButton == addChickenButton)
					addChickens();
					
				if (currentGiftButton == removeChickenButton)
					removeChickens();
					
				currentHoldTime = 0f;
				maxHoldTime *= 0.9f;
			}
		}
	}
	
	void addGold()
	{
		// Clamping to what remains keeps the counters from going negative: 250 gold moves as 100,
		// 100, 50, and further steps move 0.
		int deltaGold = Mathf.Min(lootedGold, giftStep);
		
		lootedGold -= deltaGold;
		
		giftedGold += deltaGold;
		
		lootGoldTextMesh.text = lootedGold.ToString();
		giftGoldTextMesh.text = giftedGold.ToString();
	}
	
	void removeGold()
	{
		// The mirror of addGold, moving gifted gold back into the loot in steps of at most
		// giftStep.
		int deltaGold = Mathf.Min(giftedGold, giftStep);
		
		lootedGold += deltaGold;
		
		giftedGold -= deltaGold;
		
		lootGoldTextMesh.text = lootedGold.ToString();
		giftGoldTextMesh.text = giftedGold.ToString();
	}
	
	void addChickens()
	{
		int deltaChickens = Mathf.Min(lootedChicken, giftStep);
		
		lootedChicken -= deltaChickens;
		
		giftedChicken += deltaChickens;
		
		lootChickenTextMesh.text = lootedChicken.ToString();
		giftChickenTextMesh.text = giftedChicken.ToString();
	}
	
	void removeChickens()
	{
		int deltaChickens = Mathf.Min(giftedChicken, giftStep);
		
		lootedChicken += deltaChickens;
		
		giftedChicken -= deltaChickens;
		
		lootChickenTextMesh.text = lootedChicken.ToString();
		giftChickenTextMesh.text = giftedChicken.ToString();
	}
	
	void OnConfimGiftBtnClicked()
	{
		// The message is read from the input only at confirm time.
		honourMessage = messageInput.Text;
		onGiftedExit();
	}
	
	void OnHonourBtnClicked()
	{
		honourScreen.SetActive(true);
	}
	
	void SetUpWindow
	(
		bool hasWon, 
		int skullAmount, 
		int goldAmount, 
		int chickenAmount, 
		int jewelAmount,
		int workerAmount,
		int destructAmount
	)
    {
		WindowManager.openWin(this.gameObject, false);

        // The gift pool and loot labels take the amounts before the loss branch below zeroes the
        // parameters.
        lootedGold = goldAmount;
        lootedChicken = chickenAmount;
        
        lootGoldTextMesh.text = goldAmount.ToString();
        lootChickenTextMesh.text = chickenAmount.ToString();
	    
		if (hasWon) 
		{
		    didYouWinText.text          = LocalizationDB.GetStringForID(83);
			didYouWinText.color 		= PrefabLibrary.ActiveInstance.ColorTextGreen;
			destructionText.color 		= PrefabLibrary.ActiveInstance.ColorTextGreen;
		} 
		else 
		{
			didYouWinText.text          = LocalizationDB.GetStringForID(84);
			didYouWinText.color 		= PrefabLibrary.ActiveInstance.ColorTextRed;
			destructionText.color 		= PrefabLibrary.ActiveInstance.ColorTextRed;
		}

        destructionText.text            = destructAmount.ToString() + "% " + LocalizationDB.GetStringForID(85);

		if (!hasWon)
		{
			// A chained assignment zeroes every shown amount on a loss.
			skullAmount 	= 
			workerAmount	=
			jewelAmount		=
			chickenAmount	=
			goldAmount		= 0;
		}
		
		pirateWon.SetActive(hasWon);
		pirateLost.SetActive(!hasWon);
		
		if (!hasWon)
				animateDefeat();
		
		stats.SetActive(hasWon);
		
        res1AmountText.text             = goldAmount.ToString();
        res2AmountText.text             = chickenAmount.ToString();
        res3AmountText.text             = jewelAmount.ToString(); 
        workerAmountText.text           = workerAmount.ToString();
        skullsAmountText.text           = skullAmount.ToString();
        buttonDescription.text          = LocalizationDB.GetStringForID(33);
		
		// All amount labels are hidden first; statAnim1 then reveals skulls, gold, chickens,
		// jewels and workers in turn, each tween's OnComplete starting the next.
		if (hasWon)
		{
			res1AmountText.gameObject.SetActive(false);
			res2AmountText.gameObject.SetActive(false);
			res3AmountText.gameObject.SetActive(false);
			workerAmountText.gameObject.SetActive(false);
			skullsAmountText.gameObject.SetActive(false);
			
			statAnim1();
			
			WindowPopper wp = this.gameObject.GetComponent<WindowPopper>();
			
			// WindowPopper is optional; without it the window simply shows.
			if (wp != null)
					wp.PopWindow(this.gameObject);
		}
		
		// The honour button is hidden in both outcomes.
		honourBtn.gameObject.SetActive(false);
    }
	
	void animateDefeat()
	{
		SoundHelper.play3DSound(string.Empty, Camera.main.transform.position, "1_die", null, false, 1f);
		
		// HOTween.From animates from 2 units above back to the current position, so the pirate
		// drops in over 0.2 s before WindowDefeatHit runs.
		Vector3 diePos = pirateLost.transform.localPosition;
		diePos.y += 2f;
		
		HOTween.From(pirateLost.transform, 0.2f,new TweenParms().Prop("localPosition", diePos, false)
			.OnComplete(WindowDefeatHit));
	}
	
	void WindowDefeatHit()
	{
		SoundHelper.play3DSound(string.Empty, Camera.main.transform.position, "3_attack", null, false, 1f);
   		
   		// The window starts 0.07 units lower and tweens back up, which reads as a jolt.
   		Vector3 hitPosition = this.gameObject.transform.localPosition;
		
		hitPosition.y -= 0.07f;
		
		HOTween.From(this.gameObject.transform,0.5f, new TweenParms().Prop("localPosition", hitPosition, false));
	}
	
	void statAnim1()
	{
		SoundHelper.play3DSound(string.Empty, Camera.main.transform.position, "7_attack", null, false, 1f);
		skullsAmountText.gameObject.SetActive(true); 
		
		Vector3 tweenFinP = skullsAmountText.gameObject.transform.localPosition;
		// Each label slides in from 2 units to its right to its placed position.
		tweenFinP.x += 2;
				
		HOTween.From(skullsAmountText.gameObject.transform,0.5f, new TweenParms().Prop("localPosition", tweenFinP, false).Ease(EaseType.EaseOutElastic)
			.OnComplete(statAnim2));
	}
	
	void statAnim2()
	{
		WindowHit();
		
		SoundHelper.play3DSound(string.Empty, Camera.main.transform.position, "7_attack", null, false, 1f);
		res1AmountText.gameObject.SetActive(true); 
		
		Vector3 tweenFinP = res1AmountText.gameObject.transform.localPosition;
		tweenFinP.x += 2;
				
		HOTween.From(res1AmountText.gameObject.transform,0.4f, new TweenParms().Prop("localPosition", tweenFinP, false).Ease(EaseType.EaseOutElastic)
			.OnComplete(statAnim3));
	}
	
	void statAnim3()
	{
		WindowHit();
		
		SoundHelper.play3DSound(string.Empty, Camera.main.transform.position, "7_attack", null, false, 1f);
		res2AmountText.gameObject.SetActive(true); 
		
		Vector3 tweenFinP = res2AmountText.gameObject.transform.localPosition;
		tweenFinP.x += 2;
				
		HOTween.From(res2AmountText.gameObject.transform,0.4f, new TweenParms().Prop("localPosition", tweenFinP, false).Ease(EaseType.EaseOutElastic)
			.OnComplete(statAnim4));
	}
	
	void statAnim4()
	{
		WindowHit();
		
		SoundHelper.play3DSound(string.Empty, Camera.main.transform.position, "7_attack", null, false, 1f);
		res3AmountText.gameObject.SetActive(true); 
		
		Vector3 tweenFinP = res3AmountText.gameObject.transform.localPosition;
		tweenFinP.x += 2;
				
		HOTween.From(res3AmountText.gameObject.transform,0.4f, new TweenParms().Prop("localPosition", tweenFinP, false).Ease(EaseType.EaseOutElastic)
			.OnComplete(statAnim5));
	}
	
	void statAnim5()
	{
		WindowHit();
		
		workerAmountText.gameObject.SetActive(true); 
		
		Vector3 tweenFinP = workerAmountText.gameObject.transform.localPosition;
		tweenFinP.x += 2;
				
		// This tween has no OnComplete, so the reveal chain ends with the worker label.
		HOTween.From(workerAmountText.gameObject.transform,0.4f, new TweenParms().Prop("localPosition", tweenFinP, false).Ease(EaseType.EaseOutElastic));
	}
	
	
	
	void WindowHit()
	{
		SoundHelper.play3DSound(string.Empty, Camera.main.transform.position, "3_attack", null, false, 1f);
		
   		Vector3 hitPosition = this.gameObject.transform.localPosition;
		
		// A 0.1 s tween from 0.01 units to the left gives a small shake for each revealed label.
		hitPosition.x -= 0.01f;
		
		HOTween.From(this.gameObject.transform,0.1f, new TweenParms().Prop("localPosition", hitPosition, false).Ease(EaseType.EaseOutElastic));
	}
	
	
    public void Close() 
    {
        GameObject.Destroy(gameObject);
    }

	void onGiftedExit()
	{
		// The result is reported with the battle ID even when both gifts are zero; the on-screen
		// notice is queued only when something was gifted, with its placeholders filled in.
		IngameUi.ActiveInstance.GiftOfHonour(
			giftedGold, 
			giftedChicken, 
			honourMessage, 
			BattleManager.ActiveInstance.BattleID); 
		
		if (giftedGold > 0 || giftedChicken > 0)
		{
			string giftMessage = LocalizationDB.GetStringForID(368).
     		Replace("[NAME]", GameState.OpponentState.Name).
 			Replace("[AMOUNTGOLD]", giftedGold.ToString()).
			Replace("[AMOUNTCHICKEN]", giftedChicken.ToString());
			
			OnscreenMessages.ActiveInstance.Enqueue(giftMessage, OnscreenMessages.ActiveInstance.greenColor, false);
		}
		
		WindowManager.closeWin(this.gameObject, false);
		
		GameObject.Destroy(gameObject);
		
		// The window is closed with WindowManager before it is destroyed and before the mode
		// changes.
		GameState.SwitchMode((int)GameState.EXPLOREMODE);
	}
	
	void OnExitBtnClicked() 
    {      
		// A plain exit still reports to GiftOfHonour, with no gift and an empty message.
		IngameUi.ActiveInstance.GiftOfHonour(0, 0, string.Empty, BattleManager.ActiveInstance.BattleID);
				
		WindowManager.closeWin(this.gameObject, false);
		
        GameObject.Destroy(gameObject);
        
        GameState.SwitchMode((int)GameState.EXPLOREMODE);
    }
}
