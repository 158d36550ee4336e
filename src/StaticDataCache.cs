/*
 * Stores a named entry as two ValueStore strings: its hash under the name plus "hash", and its
 * bytes as lowercase two-digit hex under the name plus "data". GetEntryData reverses the hex
 * encoding. If parsing fails, it logs a warning and returns a zeroed array of the same length.
 * ClearEntry removes both keys.
 */
using System;
using System.Text;
using System.Globalization;
using UnityEngine;

/*
 * Class to format static data into a cacheable string.
*/
internal static class StaticDataCache {
	
	private const string HashSuffix = "hash";
	private const string DataSuffix = "data";
	
	public static void UpdateEntry(string entryName, string hash, byte[] entryData) {
		StringBuilder stringBuilder = new StringBuilder(entryData.Length * 2);
		foreach(byte data in entryData) {
			stringBuilder.Append(data.ToString("x2"));
		}
		string dataString = stringBuilder.ToString();
		
		ValueStore.WriteString(entryName + HashSuffix, hash);
		ValueStore.WriteString(entryName + DataSuffix, dataString);
	}
	
	public static byte[] GetEntryData(string entryName) {
		string data = ValueStore.ReadString(entryName + DataSuffix);
		// The length is halved and the loop needs two characters per byte, so an odd-length string
		// ignores its last lone character.
		byte[] finalData = new byte[data.Length / 2];
		
		try {
			int i=0;
			int j=0;
			while(i < data.Length-1) {
				finalData[j] = byte.Parse(data.Substring(i,2), NumberStyles.AllowHexSpecifier);
				i+=2;
				j+=1;
			}
		} catch(Exception ex) {
			Debug.LogWarning(entryName + " data corrupt: " + ex);
			Array.Clear(finalData, 0, finalData.Length);
		}
		
		return finalData;
	}
	
	public static string GetEntryHash(string entryName) {
		return ValueStore.ReadString(entryName + HashSuffix);
	}
	
	public static void ClearEntry(string entryName) {
		ValueStore.Clear(entryName + HashSuffix);
		ValueStore.Clear(entryName + DataSuffix);
	}
}
