/// <summary>
/// The resource ids used for prices, storages and islands (ConfirmScreen and
/// GameState.PlayerCanAfford handle the same three).
/// </summary>
public static class GameResource
{
	public const int Jewels = 1;
	public const int Chicken = 2;
	public const int Gold = 3;
}
