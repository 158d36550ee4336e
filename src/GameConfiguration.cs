using System.Collections.ObjectModel;
using UnityEngine;
using UnityBSONClient;

/// <summary>
/// The game's parameters. The numbers come from the "values" of the statics file, each under the
/// name of its member (Initialize); Language, DeviceUID and ConnectionTimeoutDuration are needed
/// before that file arrives and have their own defaults.
/// </summary>
public static class GameConfiguration
{
	private const string DeviceUIDKey = "DeviceUID";

	/// <summary>
	/// The language code of the static data files (loader_en.defs ...), also sent at login.
	/// </summary>
	public static string Language = "en";

	/// <summary>
	/// Seconds without any data from the server, on top of NetworkConnection's own margin, after
	/// which the connection counts as lost.
	/// </summary>
	public static float ConnectionTimeoutDuration = 30.0f;

	public static int BattleDuration;
	public static int AttackCostGoldPerRing;
	public static int EnemyChangeGoldPerRing;
	public static int AllianceFoundGold;
	public static int ClanMaxMembers;
	public static int MinimumCancelSeconds;
	public static int ProjectileCapacity;
	public static int JewelConfirmDefaultValue;
	public static int JewelConfirmMaxValue;
	public static int UnitForceCostMultiplicator;
	public static int GatherIndicatorThreshold;

	public static float ExperienceToLevelScale;
	public static float BonusBaumeisterTimefactor;
	public static float LootBasePercentage;
	public static float LootProtectedPercentage;
	public static float WinConditionPercentageThreshold;

	/// <summary>
	/// Jewels charged for one hour of waiting time (Currencies.ConvertSecondsToJewels).
	/// </summary>
	public static float JewelsPerHour;

	/// <summary>
	/// Gold bought for one jewel (Currencies.ConvertGoldToJewels).
	/// </summary>
	public static float GoldPerJewel;

	/// <summary>
	/// Chicken bought for one jewel (Currencies.ConvertChickenToJewels).
	/// </summary>
	public static float ChickenPerJewel;

	/// <summary>
	/// Percentage taken off every jewel price (Currencies.GetDiscountedJewels); 0 for none.
	/// </summary>
	public static float JewelDiscountPercentage;

	private static string deviceUID = null;

	/// <summary>
	/// The id of this device: made once and kept on the device, so every start presents the same
	/// id to the server.
	/// </summary>
	public static string DeviceUID
	{
		get
		{
			if (deviceUID == null)
			{
				deviceUID = ValueStore.ReadString(DeviceUIDKey);
				if (deviceUID.Length <= 0)
				{
					deviceUID = System.Guid.NewGuid().ToString("N");
					ValueStore.WriteString(DeviceUIDKey, deviceUID);
				}
			}

			return deviceUID;
		}
	}

	/// <summary>
	/// Takes each value whose key names a member; the values arrive as doubles and are rounded for
	/// the whole-number members. Members without a value keep theirs.
	/// </summary>
	public static void Initialize(Collection<KeyValueDAO> values)
	{
		foreach (KeyValueDAO entry in values)
		{
			switch (entry.key)
			{
			case "ConnectionTimeoutDuration": ConnectionTimeoutDuration = (float)entry.value; break;
			case "BattleDuration": BattleDuration = ToInt(entry.value); break;
			case "AttackCostGoldPerRing": AttackCostGoldPerRing = ToInt(entry.value); break;
			case "EnemyChangeGoldPerRing": EnemyChangeGoldPerRing = ToInt(entry.value); break;
			case "AllianceFoundGold": AllianceFoundGold = ToInt(entry.value); break;
			case "ClanMaxMembers": ClanMaxMembers = ToInt(entry.value); break;
			case "MinimumCancelSeconds": MinimumCancelSeconds = ToInt(entry.value); break;
			case "ProjectileCapacity": ProjectileCapacity = ToInt(entry.value); break;
			case "JewelConfirmDefaultValue": JewelConfirmDefaultValue = ToInt(entry.value); break;
			case "JewelConfirmMaxValue": JewelConfirmMaxValue = ToInt(entry.value); break;
			case "UnitForceCostMultiplicator": UnitForceCostMultiplicator = ToInt(entry.value); break;
			case "GatherIndicatorThreshold": GatherIndicatorThreshold = ToInt(entry.value); break;
			case "ExperienceToLevelScale": ExperienceToLevelScale = (float)entry.value; break;
			case "BonusBaumeisterTimefactor": BonusBaumeisterTimefactor = (float)entry.value; break;
			case "LootBasePercentage": LootBasePercentage = (float)entry.value; break;
			case "LootProtectedPercentage": LootProtectedPercentage = (float)entry.value; break;
			case "WinConditionPercentageThreshold": WinConditionPercentageThreshold = (float)entry.value; break;
			case "JewelsPerHour": JewelsPerHour = (float)entry.value; break;
			case "GoldPerJewel": GoldPerJewel = (float)entry.value; break;
			case "ChickenPerJewel": ChickenPerJewel = (float)entry.value; break;
			case "JewelDiscountPercentage": JewelDiscountPercentage = (float)entry.value; break;
			default:
				Debug.LogWarning("Unknown game configuration value " + entry.key + "! Ignoring.");
				break;
			}
		}
	}

	private static int ToInt(double value)
	{
		return (int)System.Math.Round(value);
	}
}
