/*
 * A modal confirm dialog that callers build with create(), fill in with Setup and optionally
 * restyle with setJewelButton, then give an action through ExecuteConfirmCallback. Enabling it
 * subscribes the click handlers, registers it with WindowManager and pops it in. Confirming closes
 * and destroys the dialog, then checks that the player can still afford any set cost before
 * running the callback once and clearing it. The close button and background clear the callback
 * without running it.
 */
using UnityEngine;

public class ConfirmScreen : MonoBehaviour
{
    public delegate void ConfirmCallback();

    public tk2dUIItem closeBtn;

    public tk2dUIItem backGround;

    public tk2dSprite bgGreen;

    public tk2dSprite bgBlue;

    public tk2dSprite bgRed;

    public tk2dUIItem confirmButton;

    public tk2dTextMesh descTextMesh;

    public tk2dTextMesh btnNoMoneyTextMesh;

    public tk2dTextMesh btnMoneyTextMesh;

    public tk2dTextMesh amountTextMesh;
    
    public tk2dSlicedSprite confirmJewelButtonGraphics;

    public tk2dSprite currency1Icon;

    public tk2dSprite currency2Icon;

    public tk2dSprite currency3Icon;

    /// <summary>
    /// Assigned by the caller after Setup. onConfirmBtnClicked runs it and then nulls it; Close and
    /// OnCloseBtnClicked null it without running it.
    /// </summary>
    public ConfirmScreen.ConfirmCallback ExecuteConfirmCallback;

    private int currencyId;

    private int currencyAmount;
    
    
    // btn labels moved to OK only
    void Awake()
    {
    	// Both labels start with the same text. Setup may later replace the no-money label.
    	btnMoneyTextMesh.text = LocalizationDB.GetStringForID(33);
    	btnNoMoneyTextMesh.text = LocalizationDB.GetStringForID(33);
    }

    void OnEnable()
    {
        this.closeBtn.OnClick += this.OnCloseBtnClicked;
        this.backGround.OnClick += this.OnCloseBtnClicked;
        this.confirmButton.OnClick += this.onConfirmBtnClicked;

        // Registration and pop-in happen on every enable, not in Setup, so they do not wait for
        // the dialog's content.
        WindowManager.openWin(this.gameObject);
        WindowPopper popper = this.gameObject.GetComponent<WindowPopper>();
        
        if (popper != null)
        {
            popper.PopWindow(this.gameObject);
        }

    }

    void OnDisable()
    {
        closeBtn.OnClick -= this.OnCloseBtnClicked;
        backGround.OnClick -= this.OnCloseBtnClicked;
        confirmButton.OnClick -= this.onConfirmBtnClicked;
    }


	/// <summary>
	/// Hides the close button and unhooks the background, so the confirm button is the only handler
	/// left until a later enable hooks them again.
	/// </summary>
	public void disableClose()
	{			
		closeBtn.gameObject.SetActive(false);
		backGround.OnClick -= this.OnCloseBtnClicked;
	}
    public static ConfirmScreen create()
    {
        ConfirmScreen screen = ((GameObject)MonoBehaviour.Instantiate(PrefabLibrary.ActiveInstance.ConfirmWindowPrefab)).GetComponent<ConfirmScreen>();
        screen.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
        // After reparenting, the world position from instantiation becomes the offset from
        // GuiParent. A prefab spawned at (0,0,-5) ends up at (0,0,-5) relative to the GUI parent.
        screen.transform.localPosition = screen.transform.position;        

        return screen;
    }
    
	public void setJewelButton() {
	    
		confirmJewelButtonGraphics.gameObject.SetActive(true);
		amountTextMesh.color = PrefabLibrary.ActiveInstance.ColorTextJewels;
	}
	
    /// <summary>
    /// With currencyType 0 there is no cost: no icon, no amount, and the no-money label is shown.
    /// An unknown positive type logs an error but still shows the amount and the money label.
    /// </summary>
    public void Setup(string description, int currencyType = 0, int amount = 0, bool inBlue=false, bool inRed=false, string okButtonLabel = "")
    {
        this.currencyId = currencyType;
        this.currencyAmount = amount;

        this.bgBlue.gameObject.SetActive(inBlue);
        this.bgRed.gameObject.SetActive(inRed);
        this.bgGreen.gameObject.SetActive(!inBlue && !inRed);
        
        this.descTextMesh.text = description;


        if (currencyType > 0)
        {

            switch(currencyType)
            {
            case 1:			//jewels
            {
                currency1Icon.gameObject.SetActive(true);
                break;
            }
            case 2:			//chicken
            {
                currency2Icon.gameObject.SetActive(true);
                break;
            }
            case 3:			//gold
            {
                currency3Icon.gameObject.SetActive(true);
                break;
            }
			default:
			{
				Debug.LogError("Confirm Screen cannot handle unknown resource type ID "+currencyType+"!");
				break;				
			}
            }
            
            this.btnMoneyTextMesh.gameObject.SetActive(true);

            this.amountTextMesh.text = amount.ToString();
            this.amountTextMesh.gameObject.SetActive(true);
        }
        else
        {
            this.btnNoMoneyTextMesh.gameObject.SetActive(true);
        }

        // Only the no-money label is changed, so with a currency set the custom label stays
        // hidden.
        if (okButtonLabel != string.Empty)
        {
            this.btnNoMoneyTextMesh.text = okButtonLabel;
        }
    }

    private void onConfirmBtnClicked()
    {
        WindowManager.closeWin(this.gameObject);
        // Unity's Destroy is deferred, so the affordability check and callback below still run on
        // this instance.
        Destroy(this.gameObject);
        
        // The check runs only when both currencyId and currencyAmount are positive. With currency
        // 1 and 50 that the player cannot afford, the method returns and the callback never runs.
        if (currencyId > 0 && currencyAmount > 0
            && !GameState.PlayerCanAfford(currencyId, currencyAmount, true) 
           )
        {
            return;
        }
        
        if (this.ExecuteConfirmCallback != null)
        {
            this.ExecuteConfirmCallback();
            this.ExecuteConfirmCallback = null;
        }
    }


    public void Close()
    {
        ExecuteConfirmCallback = null;

        Destroy(this.gameObject);
    }

    private void OnCloseBtnClicked()
    {
        ExecuteConfirmCallback = null;

        WindowManager.closeWin(this.gameObject);
        Destroy(this.gameObject);
    }
}
