// Stands in for Unibill's PurchaseEvent (a completed purchase).
/// <summary>
/// A completed purchase: the item bought and the store's receipt.
/// </summary>
public class PurchaseEvent
{
	private readonly PurchasableItem purchasedItem;
	private readonly string receipt;

	internal PurchaseEvent(PurchasableItem purchasedItem, string receipt)
	{
		this.purchasedItem = purchasedItem;
		this.receipt = receipt;
	}

	public PurchasableItem PurchasedItem
	{
		get { return purchasedItem; }
	}

	public string Receipt
	{
		get { return receipt; }
	}
}
