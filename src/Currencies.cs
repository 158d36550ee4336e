using UnityEngine;

/// <summary>
/// Prices in jewels. Waiting time, gold and chicken are converted at the rates of GameConfiguration
/// (JewelsPerHour, GoldPerJewel, ChickenPerJewel), rounding up so that any positive amount costs at
/// least one jewel; every jewel price shown or charged then has the discount applied.
/// </summary>
public static class Currencies
{
	private const int JewelsStringID = 6;
	private const int ChickenStringID = 7;
	private const int GoldStringID = 8;

	/// <summary>
	/// Jewels for skipping the given waiting time: 30 minutes at 20 jewels per hour cost 10.
	/// </summary>
	public static int ConvertSecondsToJewels(int seconds)
	{
		if (seconds <= 0)
		{
			return 0;
		}

		return Mathf.CeilToInt(seconds * GameConfiguration.JewelsPerHour / 3600.0f);
	}

	/// <summary>
	/// Jewels for buying the given amount of gold.
	/// </summary>
	public static int ConvertGoldToJewels(int gold)
	{
		return ConvertAmountToJewels(gold, GameConfiguration.GoldPerJewel);
	}

	/// <summary>
	/// Jewels for buying the given amount of chicken.
	/// </summary>
	public static int ConvertChickenToJewels(int chicken)
	{
		return ConvertAmountToJewels(chicken, GameConfiguration.ChickenPerJewel);
	}

	/// <summary>
	/// The price after JewelDiscountPercentage is taken off, rounded up: 25 jewels at 10 % give 23.
	/// </summary>
	public static int GetDiscountedJewels(int jewels)
	{
		if (jewels <= 0)
		{
			return 0;
		}

		return Mathf.CeilToInt(jewels * (100.0f - GameConfiguration.JewelDiscountPercentage) / 100.0f);
	}

	/// <summary>
	/// The localized name of a resource (GameResource id).
	/// </summary>
	public static string GetLocalization(int resourceID)
	{
		switch (resourceID)
		{
		case GameResource.Jewels:
			return LocalizationDB.GetStringForID(JewelsStringID);
		case GameResource.Chicken:
			return LocalizationDB.GetStringForID(ChickenStringID);
		case GameResource.Gold:
			return LocalizationDB.GetStringForID(GoldStringID);
		default:
			Debug.LogWarning("Cannot name unknown resource type " + resourceID + "!");
			return resourceID.ToString();
		}
	}

	/// <summary>
	/// A zero or negative amount costs nothing; the buy screens compute prices for such amounts
	/// before hiding their buttons.
	/// </summary>
	private static int ConvertAmountToJewels(int amount, float amountPerJewel)
	{
		if (amount <= 0)
		{
			return 0;
		}

		return Mathf.CeilToInt(amount / amountPerJewel);
	}
}
