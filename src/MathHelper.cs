/// <summary>
/// Mathematical constants.
/// </summary>
public static class MathHelper
{
	/// <summary>
	/// 1 / sqrt(2), the sine and cosine of 45 degrees.
	/// </summary>
	public const float OneOverRootTwo = 0.70710677f;
}
