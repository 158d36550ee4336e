/*
 * Shop card for one jewel pack. SetUp shows the amount, the local price and one pack image. The
 * buy button, wired only while the card is enabled, starts a purchase of the stored item by its
 * id.
 */
using UnityEngine;

public class JewelPackCard : MonoBehaviour
{
    public tk2dUIItem buyBtn;
    public tk2dTextMesh jewelAmountText;
    public tk2dTextMesh costText;
    public GameObject[] packImages;

    PurchasableItem item;

    void Awake()
    {
        foreach (GameObject packImage in packImages)
        {
            packImage.SetActive(false);
        }
    }

    void OnEnable()
    {
        buyBtn.OnClick += OnBuyBtnClicked;
    }

    void OnDisable()
    {
        buyBtn.OnClick -= OnBuyBtnClicked;
    }


    public void SetUp(int shopItemIndex, string amountJewels, PurchasableItem item)
    {
        this.item = item;
        jewelAmountText.text = amountJewels + " " + Currencies.GetLocalization(GameResource.Jewels);
        // The price is formatted with two decimal places, followed by the item's currency symbol.
        costText.text = this.item.priceInLocalCurrency.ToString("f2") + " " + this.item.isoCurrencySymbol;

        // Clamps to the last image, so with three images any index of 2 or more shows the third
        // one; Awake hid them all first.
        int index = Mathf.Min(shopItemIndex, packImages.Length - 1);
        packImages[index].SetActive(true);
    }

    private void OnBuyBtnClicked()
    {
        PaymentController.ActiveInstance.Purchase(item.Id);
    }

}
