using UnityEngine;

/// <summary>
/// Stores values on the device.
/// </summary>
public static class ValueStore {
    /// <summary>
    /// Stores an integer on the device.
    /// </summary>
    /// <param name="key">The name of the entry to store.</param>
    /// <param name="value">The value to store.</param>
    public static void WriteInt(string key, int value) {
        PlayerPrefs.SetInt(key, value);
        // Saving after every write flushes PlayerPrefs to disk right away, at the cost of one disk
        // write per call.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns an integer from the device.
    /// </summary>
    /// <param name="key">The entry to read.</param>
    /// <param name="defaultReturnValue">The value what should be returned if the key was not existing..</param>
    /// <returns>The value for the specified key.</returns>
    public static int ReadInt(string key, int defaultReturnValue = 0) {
        // The default is returned only when the key does not exist.
        return PlayerPrefs.GetInt(key, defaultReturnValue);
    }

    /// <summary>
    /// Stores a string on the device.
    /// </summary>
    /// <param name="key">The name of the entry to store.</param>
    /// <param name="value">The value to store.</param>
    public static void WriteString(string key, string value) {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns a string from the device.
    /// </summary>
    /// <param name="key">The entry to read.</param>
    /// <returns>The value for the specified key.</returns>
    public static string ReadString(string key) {
        // A missing key and a stored empty string both read back as empty.
        return PlayerPrefs.GetString(key, string.Empty);
    }

    /// <summary>
    /// Removes the value for a given key from the device.
    /// </summary>
    /// <param name="key">The name of the entry to delete.</param>
    public static void Clear(string key) {
        // Unlike the writers, this does not call Save, so the deletion is persisted at the next
        // save, such as a later write here or application quit.
        PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// Clears all stored values from the device.
    /// </summary>
    public static void ClearAll() {
        // Removes every PlayerPrefs key of the application, not only keys written through this
        // class.
        PlayerPrefs.DeleteAll();
    }
}
