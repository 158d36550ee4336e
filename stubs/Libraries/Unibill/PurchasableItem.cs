// Stands in for Unibill's PurchasableItem (a product of the store catalogue).
/// <summary>
/// A product that can be bought: its ids, its shop title and its price.
/// </summary>
public class PurchasableItem
{
	private readonly string id;
	private readonly string localId;
	private readonly string title;
	private readonly decimal price;
	private readonly string currency;

	internal PurchasableItem(string id, string localId, string title, decimal price, string currency)
	{
		this.id = id;
		this.localId = localId;
		this.title = title;
		this.price = price;
		this.currency = currency;
	}

	/// <summary>The product's id in the catalogue.</summary>
	public string Id
	{
		get { return id; }
	}

	/// <summary>The product's id at the store.</summary>
	public string LocalId
	{
		get { return localId; }
	}

	public string localizedTitle
	{
		get { return title; }
	}

	public decimal priceInLocalCurrency
	{
		get { return price; }
	}

	public string isoCurrencySymbol
	{
		get { return currency; }
	}
}
