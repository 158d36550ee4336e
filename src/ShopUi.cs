/*
 * Runs a tabbed shop window in which tabs 1 to 3 show building cards whose template ShopID matches
 * the tab and tab 4 shows jewel packs read from PaymentController. OnEnable hooks up the click
 * handlers, registers the window with WindowManager and fills the counters on tabs 1 to 3, while
 * Start sets the localized labels, picks the payment panel and highlights tab 1. A tab click
 * stores shopTabId, rebuilds the cards through SetUpShop or PreparePayment and scrolls back to x =
 * 0. Each rebuild first destroys the cards recorded in the cards list, and the first rebuild after
 * opening plays a slide-in tween.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class ShopUi : MonoBehaviour
{
    /// <summary>
    /// Label colour of the focused tab; cInActive is used for every other tab.
    /// </summary>
    public Color cActive;
    public Color cInActive;

    public tk2dUILayout cardPrefab;
    public tk2dUIScrollableArea scrollableArea;

    public tk2dUIItem closeButton = null;
    public tk2dUIItem backGround = null;
    public tk2dUIItem tab1Btn = null;
    public tk2dUIItem tab2Btn = null;
    public tk2dUIItem tab3Btn = null;
    public tk2dUIItem tab4Btn = null;

    /// <summary>
    /// Overlay sprites that are shown on each unfocused tab and hidden on the focused one.
    /// </summary>
    public tk2dSlicedSprite tab1BtnInactive = null;
    public tk2dSlicedSprite tab2BtnInactive = null;
    public tk2dSlicedSprite tab3BtnInactive = null;
    public tk2dSlicedSprite tab4BtnInactive = null;
    
    public tk2dTextMesh tab1Text = null;
    public tk2dTextMesh tab2Text = null;
    public tk2dTextMesh tab3Text = null;
    public tk2dTextMesh tab4Text = null;
    public tk2dTextMesh titleText = null;

    /// <summary>
    /// Counters exist only for tabs 1 to 3, matching the ShopID values that getBuyablesCount is
    /// called with.
    /// </summary>
    public tk2dTextMesh tab1CountText;
    public tk2dTextMesh tab2CountText;
    public tk2dTextMesh tab3CountText;
    
    public GameObject container = null;
    
    [Header("-- No Payment")]
    [Header("PaymentTab")]
    public GameObject NoPayment;
    public tk2dTextMesh closedBetaJewels;
    
    [Header("-- Browser Payment")]
    public GameObject BrowserPayment;
    public tk2dUIItem buyJewelsButton;
    public tk2dTextMesh buyJewelsButtonLabel;
    
    [Header("-- Mobile Payment")]
    public GameObject MobilePayment;
    public tk2dUILayout jewelPackCard;
    
    /// <summary>
    /// Set in OnEnable and cleared by whichever build runs first, so the slide-in tween plays once
    /// each time the window opens.
    /// </summary>
    private bool justOpened;
    private Vector3 tweenStartpos;
    private Vector3 tweenEndpos;

    private int shopTabId = 1;
    /// <summary>
    /// Every card created by AddCardFor or AddJewelPackCardFor is recorded here so that CleanShop
    /// can destroy it. The Cards property hands out this same list.
    /// </summary>
    private List<GameObject> cards = new List<GameObject>();
    public List<GameObject> Cards{get{return cards;}}
        
    
    
    private void Awake()
    {
        tweenEndpos = container.transform.localPosition;
        // The start point lies one unit below the resting position. For a resting position of (0,
        // 2, 0) the tween runs from (0, 1, 0) back up to (0, 2, 0).
        tweenStartpos = new Vector3(container.transform.localPosition.x, container.transform.localPosition.y-1, container.transform.localPosition.z);
    }
    
    private void Start()
    {
        tab1Text.text = LocalizationDB.GetStringForID(105);
        tab2Text.text = LocalizationDB.GetStringForID(25);
        tab3Text.text = LocalizationDB.GetStringForID(26);
        tab4Text.text = LocalizationDB.GetStringForID(24);
        titleText.text = LocalizationDB.GetStringForID(67);

        // Exactly one of the three payment panels stays active. Only the Mobile case initializes
        // PaymentController, whose Items list SetUpPayment later waits for.
        switch (GameState.PaymentMethod)
        {
            case PaymentMethod.None:
                closedBetaJewels.text = LocalizationDB.GetStringForID(258);
                NoPayment.SetActive(true);
                BrowserPayment.SetActive(false);
                MobilePayment.SetActive(false);
                break;

            case PaymentMethod.Browser:
                buyJewelsButtonLabel.text = LocalizationDB.GetStringForID(327);
                NoPayment.SetActive(false);
                BrowserPayment.SetActive(true);
                MobilePayment.SetActive(false);
                break;
            
            case PaymentMethod.Mobile:
                NoPayment.SetActive(false);
                BrowserPayment.SetActive(false);
                MobilePayment.SetActive(true);
                PaymentController.Initialize();
                break;
        }

        // Only the tab highlight is set here. Because shopTabId already starts at 1, a later click
        // on tab 1 hits its guard and does not rebuild.
        focusTab(1);
    }

    /// <summary>
    /// First resets every tab to the inactive look, then brings out the one at index. Any index
    /// outside 1 to 4 leaves all four tabs inactive.
    /// </summary>
    private void focusTab(int index)
    {
        tab1Text.color = cInActive;
        tab2Text.color = cInActive;
        tab3Text.color = cInActive;
        tab4Text.color = cInActive;
        
        tab1BtnInactive.gameObject.SetActive(true);
        tab2BtnInactive.gameObject.SetActive(true);
        tab3BtnInactive.gameObject.SetActive(true);
        tab4BtnInactive.gameObject.SetActive(true);
        
        switch(index)
        {
            case 1:
                tab1Text.color = cActive;
                tab1BtnInactive.gameObject.SetActive(false);
                break;
            case 2:
                tab2Text.color = cActive;
                tab2BtnInactive.gameObject.SetActive(false);
                break;
            case 3:
                tab3Text.color = cActive;
                tab3BtnInactive.gameObject.SetActive(false);
                break;
            case 4:
                tab4Text.color = cActive;
                tab4BtnInactive.gameObject.SetActive(false);
                break;
        }
        
        
    }
    
    private void OnEnable()
    {
        closeButton.OnClick += this.OnCloseBtnClicked;
        // The background closes the window only when no tutorial is active. OnDisable removes the
        // handler in either case, and removing a handler that was never added leaves the event
        // unchanged.
        if(!Tutorial.isActive) {
            backGround.OnClick += this.OnCloseBtnClicked;
        }
        tab1Btn.OnClick += this.OnTab1BtnClicked;
        tab2Btn.OnClick += this.OnTab2BtnClicked;
        tab3Btn.OnClick += this.OnTab3BtnClicked;
        tab4Btn.OnClick += this.OnTab4BtnClicked;
        buyJewelsButton.OnClick += this.openPayment;
        
        WindowManager.openWin(gameObject);

        int countResources = getBuyablesCount(1);
        int countBuildings = getBuyablesCount(2);
        int countArmy = getBuyablesCount(3);
        
        tab1CountText.text = countResources.ToString();
        tab2CountText.text = countBuildings.ToString();
        tab3CountText.text = countArmy.ToString();
        
        // A tab's counter is hidden when its count is zero or lower.
        tab1CountText.gameObject.SetActive(countResources>0);
        tab2CountText.gameObject.SetActive(countBuildings>0);
        tab3CountText.gameObject.SetActive(countArmy>0);

        justOpened = true;
        
    }

    private void OnDisable()
    {
        this.closeButton.OnClick -= this.OnCloseBtnClicked;
        this.backGround.OnClick -= this.OnCloseBtnClicked;
        this.tab1Btn.OnClick -= this.OnTab1BtnClicked;
        this.tab2Btn.OnClick -= this.OnTab2BtnClicked;
        this.tab3Btn.OnClick -= this.OnTab3BtnClicked;
        this.tab4Btn.OnClick -= this.OnTab4BtnClicked;
        this.buyJewelsButton.OnClick -= this.openPayment;
    }

    private void openPayment()
    {
        IngameUi.ActiveInstance.openBrowserPayment();
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike Close, this also tells WindowManager that the window has closed.
    /// </summary>
    public void OnCloseBtnClicked()
    {
        gameObject.SetActive(false);
        WindowManager.closeWin(gameObject);
    }

    private void OnTab1BtnClicked()
    {	
        // Clicking the tab that is already showing does nothing, which keeps the current cards and
        // the scroll position.
        if(shopTabId == 1)
        {
            Debug.Log("not again! 1");
            return;
        }
        shopTabId = 1;
        this.SetUpShop();
        
        // Moves the scroll content back to x = 0 so the new card row starts in view.
        Vector3 pos = this.scrollableArea.contentContainer.transform.localPosition;
        pos.x = 0;
        this.scrollableArea.contentContainer.transform.localPosition = pos;
        
    }

    private void OnTab2BtnClicked()
    {
        if(shopTabId == 2)
        {
            Debug.Log("not again! 2");
            return;
        }
        shopTabId = 2;
        this.SetUpShop();
        
        Vector3 pos = this.scrollableArea.contentContainer.transform.localPosition;
        pos.x = 0;
        this.scrollableArea.contentContainer.transform.localPosition = pos;
    }

    private void OnTab3BtnClicked()
    {
        if(shopTabId == 3)
        {
            Debug.Log("not again! 3");
            return;
        }
        shopTabId = 3;
        this.SetUpShop();
        
        Vector3 pos = this.scrollableArea.contentContainer.transform.localPosition;
        pos.x = 0;
        this.scrollableArea.contentContainer.transform.localPosition = pos;
    }

    /// <summary>
    /// Has no guard for an already active tab, so every click on tab 4 rebuilds the jewel cards.
    /// openJewels adds a guard of its own.
    /// </summary>
    private void OnTab4BtnClicked()
    {
        shopTabId = 4;
        PreparePayment();
        
        Vector3 pos = this.scrollableArea.contentContainer.transform.localPosition;
        pos.x = 0;
        this.scrollableArea.contentContainer.transform.localPosition = pos;
    }
    
    private void PreparePayment()
    {
        this.CleanShop();
        // The two card templates are kept hidden, and only their instantiated copies are
        // activated.
        this.cardPrefab.gameObject.SetActive(false);
        this.jewelPackCard.gameObject.SetActive(false);

        this.focusTab(this.shopTabId);

        // Any payment method ordered before Mobile in the enum returns here, which leaves the list
        // empty with tab 4 highlighted.
        if (GameState.PaymentMethod < PaymentMethod.Mobile)
        {
            return;
        }

        StartCoroutine(this.SetUpPayment());
    }
    
    private IEnumerator SetUpPayment()
    {
        PurchasableItem[] items = PaymentController.Items;
        // Waits one frame at a time until PaymentController publishes its items, so the cards
        // appear only after the store data has arrived.
        while (items == null)
        {
            items = PaymentController.Items;
            yield return new WaitForEndOfFrame();
        }

        float cardWidth = jewelPackCard.GetMaxBounds().x - jewelPackCard.GetMinBounds().x;

        float offset = 0;
        int index = 0;
        foreach (PurchasableItem item in items)
        {
            // The jewel amount is taken as the first space-separated word of the localized title,
            // so a title of "500 Jewels" gives "500".
            this.AddJewelPackCardFor(index, item.localizedTitle.Split(' ')[0], item, offset);
            offset += cardWidth;
            index++;
        }

        // The content length is the number of cards times the card width, which is what sets how
        // far the area can scroll.
        scrollableArea.ContentLength = offset;

        if(justOpened)
        {
            container.transform.localPosition = tweenStartpos;
            HOTween.To(container.transform, 0.4F, new TweenParms().Prop("localPosition", tweenEndpos).Ease(EaseType.EaseOutBack));
            justOpened = false;
        }

    }
    
    private void AddJewelPackCardFor(int shopItemIndex, string amountJewels, PurchasableItem item, float offset)
    {
        tk2dUILayout tmpCard = Instantiate(jewelPackCard) as tk2dUILayout;
        tmpCard.transform.parent = scrollableArea.contentContainer.transform;
        // Cards are lined up along x at the offset they are given and take their y from the
        // template card.
        tmpCard.transform.localPosition = new Vector3(offset, this.jewelPackCard.transform.localPosition.y,0);
        tmpCard.gameObject.SetActive(true);

        JewelPackCard card = tmpCard.GetComponent<JewelPackCard>();
        card.SetUp(shopItemIndex, amountJewels, item);

        this.cards.Add(tmpCard.gameObject);
    }
    
    private void CleanShop()
    {
        foreach (GameObject card in this.cards)
        {
            Destroy(card);
        }
        this.cards.Clear();
    }

    public void openJewels()
    {
        if(shopTabId == 4)
        {
            Debug.Log(".already on tab 4");
            return;
        }
        // Goes through OnTab4BtnClicked, exactly as a click by the user would.
        tab4Btn.SimulateClick();
    }
    
    /// <summary>
    /// Changes only the stored id and neither rebuilds nor highlights. After this, openArmy hits
    /// tab 3's guard and does no rebuild.
    /// </summary>
    public void setTabArmy()
    {
        shopTabId = 3;
    }

    public void openArmy()
    {
        tab3Btn.SimulateClick();
    }


    public void openResource()
    {
        tab1Btn.SimulateClick();
    }


    /// <summary>
    /// Adds up, across all building types in the given shop tab that are unlocked, how many more
    /// buildings can be placed. For example, a maximum of 3 at the current home base level with 1
    /// already on the grid adds 2. The sum is not clamped, so a type placed more often than its
    /// maximum lowers the total.
    /// </summary>
    public static int getBuyablesCount(int shoptabUi)
    {
        
        int countBuyable = 0;
        int homebaseLevel = GameState.PlayerState.HomeBaseState.Template.Level;
        foreach (BuildingTypeData buildingType in PrefabDB.ActiveInstance.BuildingTypes)
        {
            BuildingTemplate template = TemplateDB.GetBuildingTemplateByType(buildingType.TypeID, 1);
            GameObject buildingPrefab = template != null ? PrefabDB.ActiveInstance.GetBuildingPrefab(template.TypeID, template.Level) : null;
            
            if(template != null && template.ShopID == shoptabUi && buildingPrefab != null)
            {
                bool unlocked = true;
                // A nonzero UnlockedByID makes the type available only once the home base level
                // reaches the Level of the unlocking template.
                if(template.UnlockedByID > 0)
                {
                    BuildingTemplate unlockedByTemplate = TemplateDB.GetBuildingTemplateByID(template.UnlockedByID);
                    unlocked = unlockedByTemplate.Level <= homebaseLevel;
                }
                if(unlocked)
                {
                    int maxAmount = (int)TemplateDB.GetMaxAmountForBuildingType(template.TypeID, homebaseLevel);
                    int currAmount = Grid.ActiveInstance.GetTypeCountForTypeID(template.TypeID);
                    countBuyable += maxAmount-currAmount;
                }
            }
        }
        return countBuyable;
    }
    
    public void SetUpShop()
    {
        // Tab 4 is built by PreparePayment, so this method builds building tabs only.
        if(this.shopTabId == 4)
        {
            return;
        }
        
        this.CleanShop();
        this.cardPrefab.gameObject.SetActive(false);
        this.jewelPackCard.gameObject.SetActive(false);
        
        this.focusTab(this.shopTabId);
        
        List<BuildingTemplate> BuildingTemplates = new List<BuildingTemplate>();
        List<GameObject> BuildingPrefabs = new List<GameObject>();
        // Templates and prefabs go into two parallel lists, and each entry gets the level-1
        // template of a type that has a prefab and a shop tab.
        foreach (BuildingTypeData buildingType in PrefabDB.ActiveInstance.BuildingTypes)
        {
            BuildingTemplate template = TemplateDB.GetBuildingTemplateByType(buildingType.TypeID, 1);
            GameObject buildingPrefab = template != null ? PrefabDB.ActiveInstance.GetBuildingPrefab(template.TypeID, template.Level) : null;
            
			if(template != null && template.ShopID > 0 && buildingPrefab != null)
			{
                BuildingTemplates.Add(template);
                BuildingPrefabs.Add(buildingPrefab);
			}
        }
        // The width of one card comes from the template layout's bounds. Each card is placed one
        // width to the right of the one before, so a width of 2 puts three matching cards at 0, 2
        // and 4.
        float cardWidth = this.cardPrefab.GetMaxBounds().x - this.cardPrefab.GetMinBounds().x;

        float offset = 0;
        int index = 0;
        foreach (BuildingTemplate template in BuildingTemplates)
        {
            if(template.ShopID == this.shopTabId)
            {
                this.AddCardFor(template, BuildingPrefabs[index], offset);
                offset += cardWidth;
            }
            // The index grows for every template, matched or not, so that BuildingPrefabs[index]
            // stays paired with its template.
            index++;
        }
        
        scrollableArea.ContentLength = offset;

        if(justOpened)
        {
            container.transform.localPosition = tweenStartpos;
            HOTween.To(container.transform, 0.4F, new TweenParms().Prop("localPosition", tweenEndpos).Ease(EaseType.EaseOutBack));
            justOpened = false;
        }
    }
    
    private void AddCardFor(BuildingTemplate template, GameObject prefab, float offset)
    {
        tk2dUILayout tmpCard = Instantiate(cardPrefab) as tk2dUILayout;
        tmpCard.transform.parent = scrollableArea.contentContainer.transform;
        tmpCard.transform.localPosition = new Vector3(offset, this.cardPrefab.transform.localPosition.y, 0);
        tmpCard.gameObject.SetActive(true);

        ShopCard card = tmpCard.GetComponent<ShopCard>();
        // Passes this window to the card so the card can reach the shop.
        card.SetUp(template, prefab, this);

        this.cards.Add(tmpCard.gameObject);
    }
    
}
