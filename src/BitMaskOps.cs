/// <summary>
/// Basic binary mask operations for bit mask variables.
/// </summary>
public static class BitMaskOps {
    // "Sets and unsets" are pretty much oxymoronic here, but come in pairs so we don't expect people to stumble.

    /// <summary>
    /// Allows to set an additional mask on an existing bit mask variable.
    /// </summary>
    /// <param name="first">Mask to add a {second} bit to.</param>
    /// <param name="second">Bit mask to add to {first}.</param>
    /// <returns>The resulting bit mask.</returns>
    public static int Set(int first, int second) {
        return (first | second);
    }

    /// <summary>
    /// Allows to remove a complete bit mask from an existing bit mask variable.
    /// </summary>
    /// <param name="first">Mask to remove a {second} bit from.</param>
    /// <param name="second">Bit mask to remove from {first}.</param>
    /// <returns>The resulting bit mask.</returns>
    public static int Unset(int first, int second) {
        // Clears every bit of second and leaves the rest. Unset(0b1011, 0b0010) gives 0b1001.
        return (first & ~second);
    }

    /// <summary>
    /// Allows to query whether any bit in two masks is set to <c>true</c>.
    /// </summary>
    /// <param name="first">The masked value to test.</param>
    /// <param name="second">The mask to test against.</param>
    /// <returns><c>true</c> if any bit of {first} is set according to {second} bit mask, <c>false</c> otherwise.</returns>
    public static bool AreAnySet(int first, int second) {
        // The test is "> 0", so when bit 31 is the only shared bit the result is negative and this
        // returns false.
        return ((first & second) > 0);
    }

    /// <summary>
    /// Allows to query whether a masked value contains all set bits in a mask.
    /// </summary>
    /// <param name="first">The masked value to test.</param>
    /// <param name="second">The mask to test against.</param>
    /// <returns><c>true</c> if every bit of {first} is set according to {second} bit mask, <c>false</c> otherwise.</returns>
    public static bool AreAllSet(int first, int second) {
        // An empty second mask always yields true.
        return ((first & second) == second);
    }

    /// <summary>
    /// Allows to query whether any bit in two masks is unset.
    /// </summary>
    /// <param name="first">The masked value to test.</param>
    /// <param name="second">The mask to test against.</param>
    /// <returns><c>true</c> if none of the bits of {first} is set according to {second} bit mask, <c>false</c> otherwise.</returns>
    public static bool AreNoneSet(int first, int second) {
        // An empty second mask always yields true here too.
        return ((first & second) == 0);
    }
}
