using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Session dictionary handling, utility assertion intended for debugging.
/// </summary>
public class SessionStrings {
    // Dictionary members.
    private static Dictionary<string, string> dictionary = new Dictionary<string, string>();

    /// <summary>
    /// Clears out the current dictionary for a new session.
    /// </summary>
    public static void Initialize() {
        dictionary.Clear();
    }

    /// <summary>
    /// Adds a batch of session strings from a list as opposed to per key.
    /// </summary>
    /// <param name="strings">List of string pairs, supplied as 2-tuple.</param>
    public static void AddBatch(List<KeyValuePair<string, string>> strings) {
        foreach (KeyValuePair<string, string> entry in strings) {
            // Dictionary.Add throws on a duplicate or null key, including keys from an earlier
            // batch, so Initialize must run between sessions.
            dictionary.Add(entry.Key, entry.Value);
        }
    }

    /// <summary>
    /// Gets the value of a session string by ID, or a presumably hilarious undefined warning otherwise.
    /// </summary>
    /// <param name="key">Dictionary key to get the value of.</param>
    /// <returns>The value of the entry, or a warning if there is no value.</returns>
    public static string Get(string key) {
        string value;

        if (!dictionary.TryGetValue(key, out value)) {
            // Missing keys return visible marker text instead of throwing, so the gap shows up on
            // screen.
            value = "{?} UNDEFINED SESSION STRING KEY: " + key;
        }

        return value;
    }
}
