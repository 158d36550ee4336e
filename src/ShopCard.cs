using UnityEngine;

/// <summary>
/// Controller for the shopcards.
/// </summary>
public class ShopCard : MonoBehaviour {
    /// <summary>
    /// The color of the item.
    /// </summary>
    public Color itemColor = Color.black;
    /// <summary>
    /// The color of the restrict item.
    /// </summary>
    public Color itemRestrictColor = Color.black;
    /// <summary>
    /// The information button.
    /// </summary>
    public tk2dUIItem infoBtn;
    /// <summary>
    /// The buy button.
    /// </summary>
    public tk2dUIItem buyBtn;
    /// <summary>
    /// The title text.
    /// </summary>
    public tk2dTextMesh titleText;
    /// <summary>
    /// The cost text.
    /// </summary>
    public tk2dTextMesh costText;
    /// <summary>
    /// The amount text.
    /// </summary>
    public tk2dTextMesh amountText;
    /// <summary>
    /// The condition text.
    /// </summary>
    public tk2dTextMesh conditionText;
    /// <summary>
    /// The icon sprite.
    /// </summary>
    public tk2dSprite iconSprite;
    /// <summary>
    /// The resource sprite.
    /// </summary>
    public tk2dSprite resourceSprite;
    /// <summary>
    /// The un avail marker.
    /// </summary>
    public tk2dSprite unAvailMarker;
    /// <summary>
    /// The available container.
    /// </summary>
    public GameObject availableContainer;
    /// <summary>
    /// The missing resource marker.
    /// </summary>
    public GameObject missingResourceMarker;
    /// <summary>
    /// The enough resource marker.
    /// </summary>
    public GameObject enoughResourceMarker;
    /// <summary>
    /// The currency1 sprite.
    /// </summary>
    public tk2dSprite currency1Sprite;
    /// <summary>
    /// The currency2 sprite.
    /// </summary>
    public tk2dSprite currency2Sprite;
    /// <summary>
    /// The currency3 sprite.
    /// </summary>
    public tk2dSprite currency3Sprite;

    /// <summary>
    /// The buy conditions met.
    /// </summary>
    private bool buyConditionsMet = true;
    /// <summary>
    /// The template.
    /// </summary>
    private BuildingTemplate template;
    /// <summary>
    /// The prefab.
    /// </summary>
    private GameObject prefab;
    /// <summary>
    /// The at maximum amount.
    /// </summary>
    private bool atMaximumAmount;

    /// <summary>
    /// Gets a value indicating whether [at maximum amount].
    /// </summary>
    /// <value><c>true</c> if [at maximum amount]; otherwise, <c>false</c>.</value>
    public bool AtMaximumAmount {
        get { return atMaximumAmount; }
    }
    /// <summary>
    /// The shop.
    /// </summary>
    private ShopUi myShop;

    // Use this for initialization
    void Start () {
    }

    /// <summary>
    /// Called when [enable].
    /// </summary>
    void OnEnable () {
        buyBtn.OnClick += OnBuyBtnClicked;
        infoBtn.OnClick += OnInfoBtnClicked;
    }
    /// <summary>
    /// Removes callbacks.
    /// </summary>
    void OnDisable () {
        buyBtn.OnClick -= OnBuyBtnClicked;
        infoBtn.OnClick -= OnInfoBtnClicked;
    }
    /// <summary>
    /// Setup the specified template, prefab and shop.
    /// </summary>
    /// <param name="template">Template.</param>
    /// <param name="prefab">Prefab.</param>
    /// <param name="shop">Shop.</param>
    public void SetUp(BuildingTemplate template, GameObject prefab, ShopUi shop) {
        this.myShop = shop;
        titleText.text = template.Name;
        titleText.color = itemColor;
        this.template = template;
        switch(this.template.BuildResource) {            
            case GameResource.Gold:
                currency1Sprite.gameObject.SetActive(true);
                break;
            case GameResource.Chicken:
                currency2Sprite.gameObject.SetActive(true);
                break;
            case GameResource.Jewels:
                currency3Sprite.gameObject.SetActive(true);
                break;
            default:
                Debug.LogError("Cannot handle unknown resource type!");
                break;
        }
        this.prefab = prefab;

        int homeBaseLevel = GameState.PlayerState.HomeBaseState.Template.Level;
        int maxConstructionAmount = TemplateDB.GetMaxAmountForBuildingType(template.TypeID, homeBaseLevel);
        int ourConstructionAmount = Grid.ActiveInstance.GetTypeCountForTypeID(template.TypeID);
        // A type with a maximum of 0 at this home base level is always at its maximum.
        atMaximumAmount = (ourConstructionAmount >= maxConstructionAmount);
        
        bool meetsUnlockConditions = true;
        BuildingTemplate requiredBuildingTemplate = null;
        // A positive UnlockedByID requires a building whose level is no higher than the home base
        // level; a type with no unlocker is unlocked, as in ShopUi.getBuyablesCount.
        if(template.UnlockedByID > 0) {
            requiredBuildingTemplate = TemplateDB.GetBuildingTemplateByID(template.UnlockedByID);
            meetsUnlockConditions = requiredBuildingTemplate.Level <= homeBaseLevel;
        }
            
        amountText.text = string.Empty;
        conditionText.text = string.Empty;
        costText.text = string.Empty;
        
        // Counts are only shown for types that can be built at this level.
        if(maxConstructionAmount > 0) {
          amountText.text = ourConstructionAmount + "/" + maxConstructionAmount;
        }

        if(!meetsUnlockConditions || atMaximumAmount) {
          availableContainer.SetActive(false);
          unAvailMarker.gameObject.SetActive(true);
        
          // The unlock message only applies when there is an unlocker; an unlocked type with a
          // maximum of 0 is reported as a data error instead of "max reached".
          if(!meetsUnlockConditions && requiredBuildingTemplate != null) {
            conditionText.text = LocalizationDB.GetStringForID(23)
                .Replace("[BUILDING]", requiredBuildingTemplate.Name)
                .Replace("[LEVEL]", requiredBuildingTemplate.Level.ToString());
          } else if(atMaximumAmount && maxConstructionAmount <= 0) {
            conditionText.text = "Unlocking error in DB!";
            Debug.LogError("There is a discrepancy in the database: Building type ID "
                + template.TypeID + " is unlocked by building ID "
                + template.UnlockedByID 
                + ", but the maximum build amount a the unlocked level is 0!");
          } else {
            conditionText.text = LocalizationDB.GetStringForID(31);
          }
          // Blocks buying even if the button is still clicked.
          buyConditionsMet = false;
          titleText.color = itemRestrictColor;
        }
        
        
        // Unlocked cards show their cost even when at the maximum; orange marks what the player
        // cannot afford.
        if(meetsUnlockConditions) {
            costText.text = HumanReadable.StringOfInt(template.BuildCost);
            if(!GameState.PlayerCanAfford(template.BuildResource, template.BuildCost)) {
                costText.color = PrefabLibrary.ActiveInstance.ColorTextOrange;
                        
                missingResourceMarker.SetActive(true);
                enoughResourceMarker.SetActive(false);
            }
        }
        
        GameObject buildingObject = SpriteHelper.FindSprite(prefab, "BuildingSprite");
        if(buildingObject == null) { // Don't try to use a building object in the preview picture that isn't existing
            Debug.LogError("There was no sprite object in a building prefab!");
            return;
        }

        // Shooter buildings get their icon from the animated child sprite; all others use the base
        // sprite.
        if(template.Filter.Contains(BuildingFilter.SHOOTER_BIT)) {
            buildingObject = SpriteHelper.FindSprite(buildingObject, "BuildingSpriteAnim");
            tk2dSprite buildSprite = buildingObject.GetComponent<tk2dSprite>();
            iconSprite.SetSprite(buildSprite.Collection, buildSprite.GetCurrentSpriteDef().name);
        } else {
            tk2dSprite buildSprite = buildingObject.GetComponent<tk2dSprite>();
            iconSprite.SetSprite(buildSprite.Collection, buildSprite.GetCurrentSpriteDef().name);

            // is there a full storage fill sprite?
            if(template.ResourceCapacity > 0 && BuildingFactory.setResourceFillSprite(prefab, 1.0f, resourceSprite)) {
                resourceSprite.gameObject.SetActive(true);
            }
        }
    }
        
    /// <summary>
    /// Called when [buy BTN clicked].
    /// </summary>
    void OnBuyBtnClicked() {
        if(!buyConditionsMet) {
            return; // Buy button is grayed out - no building can be created
        }
        // The extra true argument is used when the purchase is really made; if the player cannot
        // afford it, that call shows the message, so no else branch is needed.
        if(GameState.PlayerCanAfford(template.BuildResource, template.BuildCost, true)) {
            // The shop is closed before build mode starts placing the building.
            myShop.OnCloseBtnClicked();
            BuildModeUI.ActiveInstance.SetEnabled(true);
            BuildModeUI.ActiveInstance.ConstructBuilding(template, prefab);
        } else {
            // message box is already shown
        }
    }
        
    /// <summary>
    /// Called when [info BTN clicked].
    /// </summary>
    void OnInfoBtnClicked() {
        GameObject infoWindow = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.InfoWindowPrefab);
        infoWindow.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        infoWindow.transform.localPosition = infoWindow.transform.position;

        InfoScreen infoScreen = infoWindow.GetComponent<InfoScreen>();
        // Reuses this card's icon sprite for the info window.
        infoScreen.SetUpWindow(template, iconSprite);
    }
}
