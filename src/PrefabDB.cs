using UnityEngine;

/// <summary>
/// Stores prefabs for debris, buildings, and agents in typed containers, along with the resource paths of these prefabs.
/// </summary>
public class PrefabDB : MonoBehaviour {

   // The array of all debris prefabs, indexed 0..n
   public GameObject[] DebrisPrefabs = new GameObject[0];

   // The array of all available building types and their levels of upgrades
   public BuildingTypeData[] BuildingTypes = new BuildingTypeData[0];

   // The array of all available agent types and their levels of upgrades
   public AgentTypeData[] AgentTypes = new AgentTypeData[0];

   // Resource path for debris prefabs
   public string DebrisPrefabsPath;

   // Resource path for building prefabs
   public string BuildingPrefabsPath;

   // Resource path for building models
   public string BuildingModelPrefabsPath;

   // Resource path for agent prefabs
   public string AgentPrefabsPath;

   // Resource path for zombified agent prefabs
   public string ZombifiedAgentPrefabsPath;

   // Resource path for agent portraits
   public string AgentPortraitPrefabsPath;

   // The active instance, we can only have one
   private static PrefabDB activeInstance = null;
   public static PrefabDB ActiveInstance {
      get { return activeInstance; }
   }

   // Stores the singleton reference
   private void Awake() {
      activeInstance = this;
   }

   /// <summary>
   /// Returns the debris prefab specified by the parameter, or null, if the parameter is invalid.
   /// </summary>
   public GameObject GetDebrisPrefab(int size) {
      // Sizes are 1-based, so size n maps to DebrisPrefabs[n - 1].
      if (size < 1 || size > DebrisPrefabs.Length) {
         Debug.LogWarning("Invalid debris size " + size + " passed! Returning null.");
         return null;
      }
      return DebrisPrefabs[size - 1];
   }

   /// <summary>
   /// Returns the building prefab specified by the parameters, or the highest level such prefab, if the specified level of 
   /// upgrade cannot be reached. Returns null, if the parameter is invalid.
   /// </summary>
   public GameObject GetBuildingPrefab(int typeID, int level) {
      GameObject prefab = null;
      BuildingTypeData typeData = GetBuildingTypeData(typeID);
      if (typeData != null) {
         BuildingLevelData levelData = GetBuildingLevelData(typeData, level);
         if (levelData != null) {
            prefab = levelData.BuildingPrefab;
         }
      }
      return prefab;
   }

   /// <summary>
   /// Returns the building model prefab specified by the parameters, or the highest level such prefab, if the specified level of
   /// upgrade cannot be reached. Returns null, if the parameter is invalid.
   /// </summary>
   public GameObject GetBuildingModelPrefab(int typeID, int level) {
      GameObject prefab = null;
      BuildingTypeData typeData = GetBuildingTypeData(typeID);
      if (typeData != null) {
         BuildingLevelData levelData = GetBuildingLevelData(typeData, level);
         if (levelData != null) {
            prefab = levelData.ModelPrefab;
         }
      }
      return prefab;
   }

   /// <summary>
   /// Returns the agent prefab specified by the parameters, or the highest level such prefab, if the specified level of
   /// upgrade cannot be reached. Returns null, if the parameter is invalid.
   /// </summary>
   public GameObject GetAgentPrefab(int typeID, int level) {
      GameObject prefab = null;
      AgentTypeData typeData = GetAgentTypeData(typeID);
      if (typeData != null) {
         AgentLevelData levelData = GetAgentLevelData(typeData, level);
         if (levelData != null) {
            prefab = levelData.AgentPrefab;
         }
      }
      return prefab;
   }

   /// <summary>
   /// Returns the zombified agent prefab specified by the parameters, or the highest level such prefab, if the specified level of
   /// upgrade cannot be reached. Returns the regular prefab for this type if there is no zombified one. Returns null, if the parameter is invalid.
   /// </summary>
   public GameObject GetZombifiedAgentPrefab(int typeID, int level) {
      GameObject prefab = null;
      AgentTypeData typeData = GetAgentTypeData(typeID);
      if (typeData != null) {
         AgentLevelData levelData = GetAgentLevelData(typeData, level);
         if (levelData != null) {
            prefab = levelData.ZombifiedPrefab;
            if (prefab == null) {
               Debug.LogWarning("There is no zombified agent prefab for agent type ID " + typeID + "! Returning regular agent prefab instead.");
               prefab = levelData.AgentPrefab;
            }
         }
      }
      return prefab;
   }

   /// <summary>
   /// Returns the agent portrait prefab specified by the parameters, or the highest level such prefab, if the specified level of
   /// upgrade cannot be reached. Returns null, if the parameter is invalid.
   /// </summary>
   public GameObject GetAgentPortraitPrefab(int typeID, int level) {
      GameObject prefab = null;
      AgentTypeData typeData = GetAgentTypeData(typeID);
      if (typeData != null) {
         AgentLevelData levelData = GetAgentLevelData(typeData, level);
         if (levelData != null) {
            prefab = levelData.PortraitPrefab;
         }
      }
      return prefab;
   }

   // Returns the building type data for the specified ID, or null if nonexistent
   private BuildingTypeData GetBuildingTypeData(int typeID) {
      BuildingTypeData typeData = null;
      foreach (BuildingTypeData d in BuildingTypes) {
         if (d.TypeID == typeID) {
            typeData = d;
            break;
         }
      }
      if (typeData == null) {
         Debug.LogWarning("Type data for ID " + typeID + " could not be found!");
      }
      return typeData;
   }

   // Returns the specified building level upgrade data, or null if nonexistent. Returns highest level, if there are lower ones but no higher.
   private BuildingLevelData GetBuildingLevelData(BuildingTypeData typeData, int level) {
      if (typeData == null) {
         Debug.LogError("Invalid type data passed!");
         return null;
      }
      BuildingLevelData levelData = null;
      // Levels must be sorted ascending. The loop picks the last level not above the request, or
      // the first entry if every level is higher.
      foreach (BuildingLevelData d in typeData.Levels) {
         // Example: levels 1, 2, 4 with a request for 3 returns level 2, and a request for 9
         // returns level 4.
         if (d.Level > level && levelData != null) {
            break;
         }
         levelData = d;
      }
      if (levelData == null) {
         Debug.LogError("Upgrade data not found for type ID " + typeData.TypeID + ", level " + level + "!");
      }
      return levelData;
   }

   // Returns the agent type data for the specified ID, or null if nonexistent
   private AgentTypeData GetAgentTypeData(int typeID) {
      AgentTypeData typeData = null;
      foreach (AgentTypeData d in AgentTypes) {
         if (d.TypeID == typeID) {
            typeData = d;
            break;
         }
      }
      if (typeData == null) {
         Debug.LogWarning("Type data for ID " + typeID + " could not be found!");
      }
      return typeData;
   }

   // Returns the specified agent level upgrade data, or null if nonexistent. Returns highest level, if there are lower ones but no higher.
   private AgentLevelData GetAgentLevelData(AgentTypeData typeData, int level) {
      if (typeData == null) {
         Debug.LogError("Invalid type data passed!");
         return null;
      }
      AgentLevelData levelData = null;
      foreach (AgentLevelData d in typeData.Levels) {
         if (d.Level > level && levelData != null) {
            break;
         }
         levelData = d;
      }
      if (levelData == null) {
         Debug.LogError("Upgrade data not found for type ID " + typeData.TypeID + ", level " + level + "!");
      }
      return levelData;
   }
}

/// <summary>
/// Helper classes for the PrefabDB. We can't use dictionaries because Unity's inspector doesn't allow them, and we can't use
/// interfaces because the inspector kinda supports polymorphism (the type shows up, but no fields), so we need to define a
/// structure of classes for this.
/// </summary>
[System.Serializable]
public class BuildingTypeData : System.IComparable {
   public int TypeID;
   public BuildingLevelData[] Levels = new BuildingLevelData[0];
   /// <summary>
   /// Subtracting IDs can overflow for extreme values and flip the sign of the comparison.
   /// </summary>
   public int CompareTo(object other) { return TypeID - ((BuildingTypeData)other).TypeID; }
}

[System.Serializable]
public class BuildingLevelData : System.IComparable {
   public int Level = 1;
   public GameObject BuildingPrefab;
   public GameObject ModelPrefab;
   public int CompareTo(object other) { return Level - ((BuildingLevelData)other).Level; }
}

[System.Serializable]
public class AgentTypeData : System.IComparable {
   public int TypeID;
   public AgentLevelData[] Levels = new AgentLevelData[0];
   public int CompareTo(object other) { return TypeID - ((AgentTypeData)other).TypeID; }
}

[System.Serializable]
public class AgentLevelData : System.IComparable {
   public int Level = 1;
   public GameObject AgentPrefab;
   public GameObject ZombifiedPrefab;
   public GameObject PortraitPrefab;
   public int CompareTo(object other) { return Level - ((AgentLevelData)other).Level; }
}
