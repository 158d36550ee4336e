// Stands in for Unibill's Unibiller (the in-app billing front); there is no store: the catalogue is a short list
// of jewel packs, and every purchase fails unless a test's own call has set purchases paid.
using System;
using System.Collections.Generic;
using Unibill;

/// <summary>
/// Sets up billing and buys products. Purchases are unpaid (they fail) unless SetPaidForTests(true) was called.
/// </summary>
public class Unibiller
{
	private static readonly PurchasableItem[] catalogue = new PurchasableItem[] {
		new PurchasableItem("jewels_500", "jewels_500", "500 Jewels", 4.99m, "EUR"),
		new PurchasableItem("jewels_1200", "jewels_1200", "1200 Jewels", 9.99m, "EUR"),
		new PurchasableItem("jewels_2500", "jewels_2500", "2500 Jewels", 19.99m, "EUR")
	};

	private static bool paid;
	private static int receiptCount;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;

	/// <summary>The products of the catalogue.</summary>
	public static PurchasableItem[] AllPurchasableItems
	{
		get { return (PurchasableItem[])catalogue.Clone(); }
	}

	/// <summary>For tests only: makes later purchases paid (true) or unpaid (false, the default).</summary>
	public static void SetPaidForTests(bool isPaid)
	{
		paid = isPaid;
	}

	/// <summary>Sets up billing and raises onBillerReady.</summary>
	public static void Initialise(List<ProductDefinition> runtimeProducts = null)
	{
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS);
	}

	/// <summary>
	/// Buys the product: raises onPurchaseFailed while unpaid, otherwise onPurchaseCompleteEvent with a
	/// receipt. An unknown id raises nothing.
	/// </summary>
	public static void initiatePurchase(string purchasableId, string developerPayload = "")
	{
		PurchasableItem item = Array.Find(catalogue, candidate => candidate.Id == purchasableId);
		if (item == null) {
			UnityEngine.Debug.LogError("Unibiller: unknown purchasable id " + purchasableId);
			return;
		}
		if (!paid) {
			if (onPurchaseFailed != null)
				onPurchaseFailed(item);
			return;
		}
		receiptCount++;
		string receipt = "test-receipt:" + item.LocalId + ":" + receiptCount + ":" + Guid.NewGuid().ToString("N");
		if (onPurchaseCompleteEvent != null)
			onPurchaseCompleteEvent(new PurchaseEvent(item, receipt));
	}
}
