/*
 * Stores localized strings by numeric ID. Initialize replaces the whole table, and a repeated ID
 * makes Dictionary.Add throw.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityBSONClient;

public static class LocalizationDB {    
    private static Dictionary<int, string> stringsByID = new Dictionary<int, string>();
    
    public static void Initialize(Collection<StaticLocalizationDAO> data) {
        stringsByID.Clear();
        
        foreach (StaticLocalizationDAO entry in data)
            stringsByID.Add(entry.id, entry.value);
    }
    
    public static string GetStringForID(int stringID) {
        // An unknown ID returns a visible placeholder containing the ID instead of throwing.
        if (!stringsByID.ContainsKey(stringID)) {
            string stringForUndefinedID = "<!Unknown string ID " + stringID + "!>";
            
            Debug.LogWarning(stringForUndefinedID);
            return stringForUndefinedID;
        }
        
        return stringsByID[stringID];
    }
}
