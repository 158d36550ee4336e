using UnityEngine;

/// <summary>
/// Pop-up offering three gem purchases of one resource: the exact shortfall, enough to reach half
/// storage, or enough to reach full storage. Each offer keeps its own amount and gem cost so the
/// click handlers never recompute them.
/// </summary>
public class BuyResourceScreen : MonoBehaviour
{
    public tk2dUIItem exitBtn;
    public tk2dTextMesh titleText;

    public tk2dUIItem buyResBtn;
    public tk2dTextMesh btnDescText;
    public tk2dTextMesh costText;
    public tk2dTextMesh descText;
    public tk2dTextMesh resAmountText;
    public tk2dSprite res1IconSprite;
    public tk2dSprite res2IconSprite;
    public tk2dSprite res3IconSprite;

    public tk2dUIItem buyFullBtn;
    public tk2dTextMesh fullbtnDescText;        //buyAll Button Elements
    public tk2dTextMesh fullcostText;
    public tk2dTextMesh fulldescText;
    public tk2dTextMesh fullresAmountText;
    public tk2dSprite fullres1IconSprite;
    public tk2dSprite fullres2IconSprite;
    public tk2dSprite fullres3IconSprite;

    public tk2dUIItem buyHalfBtn;
    public tk2dTextMesh halfbtnDescText;        //buyHalf Button Elements
    public tk2dTextMesh halfcostText;
    public tk2dTextMesh halfdescText;
    public tk2dTextMesh halfresAmountText;
    public tk2dSprite halfres1IconSprite;
    public tk2dSprite halfres2IconSprite;
    public tk2dSprite halfres3IconSprite;

    public GameObject buyFullObject;            //OBJECTS/Boxes containing the buyButton, so in NoMoney case they can be hidden as well
    public GameObject buyHalfObject;

    [Header("unavailables")]
    public GameObject UnavFullGoldObject;
    public GameObject UnavHalfGoldObject;       //Shown in case player has enough Gold already
    public GameObject UnavFullChickObject;      
    public GameObject UnavHalfChickObject;

    /// <summary>
    /// These texts are set once in Awake and never changed per resource, so both copies of a pair
    /// always show the same string.
    /// </summary>
    public tk2dTextMesh fullFull1;              //texts in custom boxes for when buyButtons are ment with parenthesis (thus game messages dont know paranthesis, we need to set fullfull1/independent text-objects), lazy way out
    public tk2dTextMesh fullFull2;
    public tk2dTextMesh halfFull1;
    public tk2dTextMesh halfFull2;

    public GameObject unavailableBox;
    public tk2dTextMesh unavailableText;

    public tk2dUIItem backGround;

    private int resourceID;


    /// <summary>
    /// Set in SetUpWindow and read by the click handlers; a half or full amount of zero means that
    /// offer was hidden.
    /// </summary>
    private int amountRequired;                     //costs and amounts for the three buttons (BuyResBtn/BuyHalfBtn/BuyFullBtn) are set accordingly, game request is based off regular amountRequired
    private int halfamountRequired;
    private int fullamountRequired;

    private int jewelsExact;
    private int jewelsHalf;
    private int jewelsFull;

    /// <summary>
    /// Holds the amount across the confirmation dialog, since the confirm callback takes no
    /// arguments.
    /// </summary>
    private int conFirmedAmountRequired;


    /// <summary>
    /// Initialize the references.
    /// </summary>
    void Awake()
    {
        // Amounts start red; nothing in this class changes the colour later.
        resAmountText.color = PrefabLibrary.ActiveInstance.ColorTextRed;
        halfresAmountText.color = PrefabLibrary.ActiveInstance.ColorTextRed;
        fullresAmountText.color = PrefabLibrary.ActiveInstance.ColorTextRed;

        btnDescText.text = LocalizationDB.GetStringForID(66);
        descText.text = LocalizationDB.GetStringForID(65);

        halfbtnDescText.text = LocalizationDB.GetStringForID(137);
        fullbtnDescText.text = LocalizationDB.GetStringForID(136);

        fullFull1.text = LocalizationDB.GetStringForID(373);
        fullFull2.text = LocalizationDB.GetStringForID(373);

        halfFull1.text = LocalizationDB.GetStringForID(374);
        halfFull2.text = LocalizationDB.GetStringForID(374);
    }
    /// <summary>
    /// Handle the closing logic.
    /// Handle (de)activation logic.
    /// </summary>
    void OnEnable()
    {
        // Background clicks close the window just like the exit button. Handlers are removed again
        // in OnDisable so a destroyed window leaves no subscriptions.
        exitBtn.OnClick += OnExitBtnClicked;
        backGround.OnClick += OnExitBtnClicked;
        buyResBtn.OnClick += OnBuyResBtnClicked;
        buyFullBtn.OnClick += OnBuyFullBtnClicked;
        buyHalfBtn.OnClick += OnBuyHalfBtnClicked;

    }
    /// <summary>
    /// Handle activation logic.
    /// </summary>
    void OnDisable()
    {
        exitBtn.OnClick -= OnExitBtnClicked;
        backGround.OnClick -= OnExitBtnClicked;
        buyResBtn.OnClick -= OnBuyResBtnClicked;
        buyFullBtn.OnClick -= OnBuyFullBtnClicked;
        buyHalfBtn.OnClick -= OnBuyHalfBtnClicked;
    }
    /// <summary>
    /// Assigns and presets all invidiual information for amounts/quantity information for every button, sets unavailable boxes accordingly
    /// </summary>
    /// <param name="resourceID">Resource I.d.</param>
    /// <param name="amountRequired">Amount required (has to be changed for the three Buttons).</param>
    public void SetUpWindow(int resourceID, int amountRequired)
    {
        // Registered with the window manager before any branch returns, so the jewel and
        // unknown-resource paths still pass through closeWin or need it cleared elsewhere.
        WindowManager.openWin(this.gameObject);

        resAmountText.text = HumanReadable.StringOfInt(amountRequired) + " " + Currencies.GetLocalization(resourceID);

        this.resourceID = resourceID;
        this.amountRequired = amountRequired;

        int unavailableLocalization = -1; //needed to check later on wether there is enough space
        int maxAmount = GameState.PlayerState.ComputeResourceStorageCapacity(resourceID);
        // Free space is capacity minus stored amount; it decides only whether the exact-shortfall
        // offer is shown.
        int freeSpace = maxAmount - GameState.PlayerState.ComputeResourceStorageAmount(resourceID);    //calculate free space for window wide maxAmount, used to calculate fullspace btn amount

        switch (resourceID)
        {

		    case 2:			//chicken
                {
                    res2IconSprite.gameObject.SetActive(true);
                    fullres2IconSprite.gameObject.SetActive(true);
                    halfres2IconSprite.gameObject.SetActive(true);

                    //use the halfway regular one so it has correct amount stored, independent of player mat
                    jewelsExact = Currencies.GetDiscountedJewels(Currencies.ConvertChickenToJewels(amountRequired));
                    costText.text = HumanReadable.StringOfInt(jewelsExact);

                    // Half offer tops stock up to half capacity, floored. With capacity 1001 and
                    // 200 chicken: floor(500.5) - 200 = 300.
                    int halfAmount = Mathf.FloorToInt(0.5f * maxAmount) - GameState.PlayerState.Chicken;
                    // The cost is computed before the check, so a zero or negative amount still
                    // produces a cost value; only the hidden button keeps it from being used.
                    jewelsHalf = Currencies.GetDiscountedJewels(Currencies.ConvertChickenToJewels(halfAmount));
                    // Below 1 means the player already holds at least half storage; the button and
                    // its box are hidden so it cannot be clicked.
                    if (halfAmount < 1)
                    {
                        buyHalfBtn.gameObject.SetActive(false); //otherwise this button can be clicked
                        buyHalfObject.gameObject.SetActive(false);
                        this.halfamountRequired = 0;
                        UnavHalfChickObject.SetActive(true);

                    }
                    else
                    {
                      this.halfamountRequired = halfAmount;
                      halfcostText.text = HumanReadable.StringOfInt(jewelsHalf);
               
                    }
                    // Shows 0 when the half offer is unavailable, because halfamountRequired was
                    // reset above.
                    halfresAmountText.text = HumanReadable.StringOfInt(halfamountRequired) + " " + Currencies.GetLocalization(resourceID);

                    // Full offer tops stock up to capacity. With capacity 1000 and 200 chicken
                    // this is 800.
                    int fullAmount = maxAmount - GameState.PlayerState.Chicken;
                    jewelsFull = Currencies.GetDiscountedJewels(Currencies.ConvertChickenToJewels(fullAmount));
                    if (fullAmount < 1)
                    {
                        buyFullBtn.gameObject.SetActive(false); //otherwise this button can be clicked
                        buyFullObject.gameObject.SetActive(false);
                        this.fullamountRequired = 0;
                        UnavFullChickObject.SetActive(true);

                    }
                    else
                    {
                        fullresAmountText.text = fullAmount.ToString();
                        this.fullamountRequired = fullAmount;
                        fullcostText.text = HumanReadable.StringOfInt(jewelsFull);
                    }
                    // Overwrites the plain number set just above, so the shown text always carries
                    // the resource name.
                    fullresAmountText.text = HumanReadable.StringOfInt(fullamountRequired) + " " + Currencies.GetLocalization(resourceID);

                    // Message shown below if the exact shortfall does not fit into free storage.
                    unavailableLocalization = 69;
                    fulldescText.text = LocalizationDB.GetStringForID(134);
                    halfdescText.text = LocalizationDB.GetStringForID(135);
                    break;

                }
			
		    case 3:			//gold
				{
					res3IconSprite.gameObject.SetActive(true);
                    halfres3IconSprite.gameObject.SetActive(true);      // showing half and full reloading resource icons
                    fullres3IconSprite.gameObject.SetActive(true);

                    //use the halfway regular one so it has correct amount stored, independent of player mat
                    jewelsExact = Currencies.GetDiscountedJewels(Currencies.ConvertGoldToJewels(amountRequired));
                    costText.text = HumanReadable.StringOfInt(jewelsExact);

                    unavailableLocalization = 68;
                    fulldescText.text = LocalizationDB.GetStringForID(132);
                    halfdescText.text = LocalizationDB.GetStringForID(133);

                    //setup the full amounts AND half amount buttons in case basis is different then full amount
                    int halfAmount = Mathf.FloorToInt(0.5f * maxAmount) - GameState.PlayerState.Gold;
                    jewelsHalf = Currencies.GetDiscountedJewels(Currencies.ConvertGoldToJewels(halfAmount));
                    if(halfAmount < 1)
                    {
                        buyHalfBtn.gameObject.SetActive(false); //otherwise this button can be clicked
                        buyHalfObject.gameObject.SetActive(false);
                        this.halfamountRequired = 0;
                        UnavHalfGoldObject.SetActive(true);
                     
                        }
                    else
                    {
                        this.halfamountRequired = halfAmount;
                        halfcostText.text = HumanReadable.StringOfInt(jewelsHalf);
                    }
                    halfresAmountText.text = HumanReadable.StringOfInt(halfamountRequired) + " " + Currencies.GetLocalization(resourceID);

                    int fullAmount = maxAmount - GameState.PlayerState.Gold; // (gold is limited by the mat) and thus stored in PlayerState/Gui  ,whatever
                    jewelsFull = Currencies.GetDiscountedJewels(Currencies.ConvertGoldToJewels(fullAmount));

                    if (fullAmount < 1)
                    {
                        buyFullBtn.gameObject.SetActive(false); //otherwise this button can be clicked
                        buyFullObject.gameObject.SetActive(false);
                        this.fullamountRequired = 0;
                        UnavFullGoldObject.SetActive(true);

                    }
                    else
                    {
                        this.fullamountRequired = fullAmount;
                        fullcostText.text = HumanReadable.StringOfInt(jewelsFull);
                    }
                    fullresAmountText.text = HumanReadable.StringOfInt(fullamountRequired) + " " + Currencies.GetLocalization(resourceID);


                    break;

                }
			
            // Gems cannot be bought with gems, so the player is sent toward the shop instead and
            // the window closes without the rest of the setup.
            case 1:			//jewels - jewels cannot be paid with jewels
                {
                    HandleJewelLack();	
                    return;
                }
            default:
                {
                    // Unknown resources leave the window open without a title or offers.
                    Debug.LogError("Cannot handle unknown resource type!");
                    return;
                }
        }

        titleText.text = LocalizationDB.GetStringForID(64);

        //Inform player about the unavailability, via a custom dialog box/constructed string logic (nothing new really);
        if(freeSpace < amountRequired)
        {
            buyResBtn.gameObject.SetActive(false); //otherwise this button can be clicked
            unavailableBox.gameObject.SetActive(true);
            unavailableText.text = LocalizationDB.GetStringForID(unavailableLocalization);
        }

        // The pop animation is optional; windows without the component just appear.
        WindowPopper popper = this.gameObject.GetComponent<WindowPopper>();
        
        if (popper != null)
        {
            popper.PopWindow(this.gameObject);
        }
    }

	      
	
	/// <summary>
	/// Handles the jewel dialog message and exit call for Jewelshop
	/// </summary>
	private void HandleJewelLack()
	{
        // Blue dialog with no cost; confirming opens the gem shop, and this window closes right
        // away either way.
        ConfirmScreen confirmScreen = ConfirmScreen.create();
		confirmScreen.Setup(
			LocalizationDB.GetStringForID(199),
			0,
			0,
			true,
			false,
			LocalizationDB.GetStringForID(327)
		);
		
		confirmScreen.ExecuteConfirmCallback = this.openJewelShop;
		OnExitBtnClicked();
	}
	
	/// <summary>
	/// Opens the jewel shop . empty as in the general IngameUi Buy in that case
	/// </summary>
	private void openJewelShop() {
	    // The browser method buys gems on the web page, the other methods through the in-game gem
	    // purchase.
	    if(GameState.PaymentMethod == PaymentMethod.Browser) {
            IngameUi.ActiveInstance.openBrowserPayment();
        }
        else {
            IngameUi.ActiveInstance.openJewelBuy();
        }
	    
	}
	
	
	/// <summary>
	/// Calls upon BuildModeUI/GameState to finalize the purchase (with Threshold in mind)
	/// </summary>
    private void OnBuyResBtnClicked()
	{
		// Currency 1 is gems. Spends below the threshold go through directly; larger ones first
		// ask for confirmation.
		if (GameState.PlayerCanAfford(1, jewelsExact, true))
		{
			if (jewelsExact < GameSettings.ConfirmJewelSpendThreshold)
			{
				BuildModeUI.ActiveInstance.ExchangeResources(this.resourceID, this.amountRequired);
				SoundHelper.play3DSound(
					resourceID.ToString() + "_collect_resource", 
					Camera.main.transform.position);
			}
			else
			{
				ConfirmJewelspend(jewelsExact, this.amountRequired, this.resourceID);
			}
		}
		
		// Closes even when the player cannot afford it. The half handler only closes on an
		// affordable click.
		OnExitBtnClicked();
	}
	
	/// <summary>
	/// Calls upon BuildModeUI/GameState to finalize purchase HALF (with Threshold in mind)
	/// </summary>
	private void OnBuyHalfBtnClicked()
	{
		if (GameState.PlayerCanAfford(1, jewelsHalf, true))
		{
			if (jewelsHalf < GameSettings.ConfirmJewelSpendThreshold)
			{
				BuildModeUI.ActiveInstance.ExchangeResources(this.resourceID, this.halfamountRequired);
				SoundHelper.play3DSound(
					resourceID.ToString() + "_collect_resource", 
					Camera.main.transform.position);
			}
			else
			{
				ConfirmJewelspend(jewelsHalf, this.halfamountRequired, this.resourceID);
			}
	
			OnExitBtnClicked();
		}
	}
	
	/// <summary>
	/// Calls upon BuildModeUI/GameState to finalize purchase FULL (with Threshold in mind)
	/// </summary>
	private void OnBuyFullBtnClicked()
	{
		if (GameState.PlayerCanAfford(1, jewelsFull, true))
		{
			if (jewelsFull < GameSettings.ConfirmJewelSpendThreshold)
			{
				BuildModeUI.ActiveInstance.ExchangeResources(this.resourceID, this.fullamountRequired);
				SoundHelper.play3DSound(
					resourceID.ToString() + "_collect_resource", 
					Camera.main.transform.position);
				
			}
			else
			{
				ConfirmJewelspend(jewelsFull, this.fullamountRequired, this.resourceID);
			}
		}
		
		OnExitBtnClicked();
	}
	/// <summary>
	/// used for above's OnBtnClick "Buy"-calls, sets confirmed stuff and asks for confirmation; CallBack afterJewelspendConfirmed() is resource dependent - hence we need confirmedAmount and resource Id.
	/// </summary>
	private void ConfirmJewelspend(int jewels, int resAmount, int resourceId) {
		// Stored before the dialog exists, because the callback reads it later.
		this.conFirmedAmountRequired = resAmount;
		ConfirmScreen confirmScreen = ConfirmScreen.create();
		string message = LocalizationDB.GetStringForID(330)				// message tells the player
				.Replace("[AMOUNT]", resAmount.ToString())						// how much of which resource would be
				.Replace("[RESOURCE]", Currencies.GetLocalization(resourceId))	// added onto his stockpiles for how
				.Replace("[JEWELS]", jewels.ToString());						// many jewels.
		// Passing currency 1 with the gem amount makes the dialog recheck affordability when
		// confirmed.
		confirmScreen.Setup(message, 1, jewels);
		confirmScreen.setJewelButton();
		confirmScreen.ExecuteConfirmCallback = this.afterJewelspendConfirmed;		
	}
	
	private void afterJewelspendConfirmed() {
		BuildModeUI.ActiveInstance.ExchangeResources(this.resourceID, this.conFirmedAmountRequired);
		SoundHelper.play3DSound(
			resourceID.ToString() + "_collect_resource", 
			Camera.main.transform.position);
	}
	
	
	/// <summary>
	/// Handles the close operation and destroys the UI.
	/// </summary>
	public void Close()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Handles the click logic
    /// </summary>
    private void OnExitBtnClicked()
    {
        WindowManager.closeWin(this.gameObject);
        Destroy(this.gameObject);
    }
}
