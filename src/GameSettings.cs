/// <summary>
/// The player's own settings, kept on the device.
/// </summary>
public static class GameSettings
{
	/// <summary>
	/// Jewel spends from this amount up ask for confirmation first. OptionsScreen and Tutorial store
	/// it; until then it is the configured default.
	/// </summary>
	public static int ConfirmJewelSpendThreshold
	{
		get { return ValueStore.ReadInt("JewelConfirmThreshold", GameConfiguration.JewelConfirmDefaultValue); }
	}
}
