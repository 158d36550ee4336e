/// <summary>
/// The ways jewels can be bought, as GameState.PaymentMethod reports them. They are ordered, so a
/// method below Mobile offers no in-game jewel packs.
/// </summary>
public static class PaymentMethod
{
	/// <summary>
	/// No purchase is possible.
	/// </summary>
	public const int None = 0;

	/// <summary>
	/// Jewels are bought on the web page hosting the game.
	/// </summary>
	public const int Browser = 1;

	/// <summary>
	/// Jewels are bought in the game and the purchase goes to the server over the network.
	/// </summary>
	public const int Mobile = 2;
}
