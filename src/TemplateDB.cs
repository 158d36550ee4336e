/*
 * Builds lookup tables of building, agent and island templates from a static data object and
 * answers game queries against them. Initialize fills the category filter maps before the
 * templates, because FillBuildingTemplate and FillAgentTemplate resolve each row's category
 * through those maps. Each setup step clears its tables first, so calling Initialize again
 * replaces earlier data. Templates are grouped by their sub category ID in input order. The
 * by-type level queries treat list position level-1 as that level, so each type's rows are
 * expected in level order starting at 1.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityBSONClient;

/*
 * This static class exists to map server IDs to local values
 * and to generally aid converting server and database data into 
 * client-side data. Having all such processing in one place should
 * simplify altering if needed.
 */
public static class TemplateDB {
	
	/// <summary>
	/// Maps a server category ID to the client filter mask built for it in SetupCategoryFilters;
	/// categories with no matching client bit map to UNKNOWN_BIT.
	/// </summary>
	private static Dictionary<int, BuildingFilter> buildingFilters = new Dictionary<int, BuildingFilter>();
	private static Dictionary<int, AgentFilter> agentFilters = new Dictionary<int, AgentFilter>();
	
	/// <summary>
	/// Keyed by sub category ID; each list holds that type's templates in the order the static data
	/// listed them.
	/// </summary>
	private static Dictionary<int, List<BuildingTemplate>> buildingTemplatesByTypeID = new Dictionary<int, List<BuildingTemplate>>();
	private static Dictionary<int, List<AgentTemplate>> agentTemplatesByTypeID = new Dictionary<int, List<AgentTemplate>>();
	/// <summary>
	/// Keyed by the building or unit row id, which becomes the template's ID.
	/// </summary>
	private static Dictionary<int, BuildingTemplate> buildingTemplatesByTemplateID = new Dictionary<int, BuildingTemplate>();
	private static Dictionary<int, AgentTemplate> agentTemplatesByTemplateID = new Dictionary<int, AgentTemplate>();
	/// <summary>
	/// Per building sub category, a flat array of alternating home base level and maximum amount,
	/// e.g. {1,1, 3,2} means amount 1 from level 1 and amount 2 from level 3.
	/// </summary>
	private static Dictionary<int, int[]> typeBaseLevelAmount = new Dictionary<int, int[]>();
	/// <summary>
	/// Holds only templates whose user level dependency is above 1; a missing key means no
	/// requirement.
	/// </summary>
	private static Dictionary<int, int> buildingTemplatesToPlayerLevel = new Dictionary<int, int>();
	private static List<IslandTemplate> islandTemplates = new List<IslandTemplate>();
	
	public static void Initialize(StaticFileDAO data) {
		SetupCategoryFilters(data);
		SetupTemplates(data);
	}
	
	/// <summary>
	/// Returns a copy of the keys, so callers can change the list without touching the tables.
	/// </summary>
	public static List<int> GetBuildingTypeIDs() {
		return new List<int>(buildingTemplatesByTypeID.Keys);
	}
	
	/*
	 * Returns a dictionary where building types registered
	 * under the filter spectrum mask key
	 * And any buildings that do not register under the
	 * requested filter are excluded. 
	 */
	public static Dictionary<int, List<int>> GetBuildingTypeIDsForFilterBits(BuildingFilter filterBits) {
		// Results are keyed by each matching template's own full mask, not by the requested bits.
		// A type ID is added once per matching template, so a type with three matching levels
		// appears three times in its list.
		Dictionary<int, List<int>> mapped = new Dictionary<int, List<int>>();
		List<BuildingTemplate> templates;
		List<int> ids;
		
		foreach(int id in buildingTemplatesByTypeID.Keys) {
			templates = buildingTemplatesByTypeID[id];
			
			foreach(BuildingTemplate template in templates) {
				if(!template.Filter.Contains(filterBits)) {
					continue;
				}
				if(!mapped.ContainsKey(template.Filter.Mask)) {
					ids = new List<int>();
					mapped.Add(template.Filter.Mask, ids);
				}
				else {
					ids = mapped[template.Filter.Mask];
				}
				ids.Add(template.TypeID);
			}
		}
		return mapped;
	}
	
	public static int GetMaxAmountForBuildingType(int typeID, int homeBaseLevel) {
		
		if(homeBaseLevel <= 0) {
			Debug.LogWarning("There is no level amount data for building type ID " + typeID + " at the invalid home base level "
						   + homeBaseLevel + "! Returning default of 0.");
			return 0;
		}
		
		if(!typeBaseLevelAmount.ContainsKey(typeID)) {
			Debug.LogWarning("There is no level amount data for building type ID " 
								+ typeID + "! Returning default of 0.");
			return 0;
		}
		
		int[] levelAmounts = typeBaseLevelAmount[typeID];
		// Walks the pairs in stored order and keeps the amount of the last threshold not above
		// homeBaseLevel. For {1,1, 3,2, 5,4}, level 4 gives 2 and level 5 gives 4. A level below
		// the first threshold gives 0.
		int max = 0;
		for(int i=0; i<levelAmounts.Length; i+=2) {
			if(levelAmounts[i] > homeBaseLevel) {
				break;
			}
			max = levelAmounts[i+1];
		}
		
		return max;
	}
	
	public static int GetMaxLevelForBuildingType(int typeID) {
		if(!buildingTemplatesByTypeID.ContainsKey(typeID)) {
			Debug.LogError("There is no building type with ID " + typeID + "!");
			return -1;
		}
		
		List<BuildingTemplate> templates = buildingTemplatesByTypeID[typeID];
		// Reports the Level field of the last template added for the type, not the list count.
		return templates[templates.Count-1].Level;
	}
	
	public static int GetMinUserLevelForBuilding(int templateID) {
		
		if(!buildingTemplatesToPlayerLevel.ContainsKey(templateID)) {
			return 0;
		}
		
		return buildingTemplatesToPlayerLevel[templateID];
	}
	
	public static BuildingTemplate GetBuildingTemplateByID(int templateID) {
		if(!buildingTemplatesByTemplateID.ContainsKey(templateID)) {
			Debug.LogError("There is no building with ID " + templateID + "!");
			return null;
		}
		
		return buildingTemplatesByTemplateID[templateID];
	}
	
	public static BuildingTemplate GetBuildingTemplateByType(int typeID, int level) {
		if(level < 1) {
			Debug.LogError("Invalid level request value " + level + "!");
			return null;
		}
		
		if(!buildingTemplatesByTypeID.ContainsKey(typeID)) {
			Debug.LogError("There is no building with type " + typeID + "!");
			return null;
		}
		
		List<BuildingTemplate> templates = buildingTemplatesByTypeID[typeID];
		// Only the list size is checked; the returned template's Level matches the requested level
		// only if the type's rows were added in level order without gaps.
		if(level > templates.Count) {
			Debug.LogError("Level " + level + " of building " + templates[0].Name + " (" + typeID + ") does not exist!");
			return null;
		}
		return templates[level-1];
	}
	
	public static BuildingTemplate GetNextLevelBuildingTemplate(BuildingTemplate currentLevelTemplate) {
		BuildingTemplate next = currentLevelTemplate;
		// An unknown type yields -1 here, which is never greater than a level, so the input
		// template comes back unchanged; the same happens at maximum level.
		if(GetMaxLevelForBuildingType(currentLevelTemplate.TypeID) > currentLevelTemplate.Level) {
			next = GetBuildingTemplateByType(currentLevelTemplate.TypeID, currentLevelTemplate.Level + 1);
		}
		return next;
	}
	
	/// <summary>
	/// Fills unlocks with flat pairs of template ID and count for what moving this home base to its
	/// next level adds, and returns whether any pair was added.
	/// </summary>
	public static bool GetNextLevelBuildingUnlocks(List<int> unlocks, BuildingTemplate currentLevelTemplate) {
		unlocks.Clear();
		
		if(!currentLevelTemplate.Filter.Contains(BuildingFilter.HOME_BASE_BIT)) {
			//No unlocks for non-home base buildings
			return false;
		}
		
		if(currentLevelTemplate.Level >= GetMaxLevelForBuildingType(currentLevelTemplate.TypeID)) {
			//No new branch level above max lvl
			return false;
		}
		
		BuildingTemplate nextLevelTemplate = GetNextLevelBuildingTemplate(currentLevelTemplate);
		
		BuildingTemplate predecessor;
		Dictionary<int, BuildingTemplate> unlockedBuildings = new Dictionary<int, BuildingTemplate>();
		// First pass: templates whose unlocker is exactly the next level of this home base type.
		foreach(BuildingTemplate next in buildingTemplatesByTemplateID.Values) {
			if(next.UnlockedByID == 0) {
				continue;
			}
			if(!buildingTemplatesByTemplateID.ContainsKey(next.UnlockedByID)) {
				Debug.LogWarning(next.Name + " (" + next.ID + ") refers to unknown unlocker ID " + next.UnlockedByID + "!");
				continue;
			}
			predecessor = buildingTemplatesByTemplateID[next.UnlockedByID];
			if(nextLevelTemplate.TypeID != predecessor.TypeID || nextLevelTemplate.Level != predecessor.Level) {
				continue;
			}
			
			// Keeps only the highest-level template per unlocked type, so each type yields one
			// pair.
			if(!unlockedBuildings.ContainsKey(next.TypeID)) {
				unlockedBuildings.Add(next.TypeID, next);
			}
			else if(unlockedBuildings[next.TypeID].Level < next.Level) {
				unlockedBuildings[next.TypeID] = next;
			}
		}
		
		foreach(BuildingTemplate unlockedBuilding in unlockedBuildings.Values) {
			unlocks.Add(unlockedBuilding.ID);
			// An amount of 0 marks a newly unlocked building, as opposed to the amount increases
			// added below.
			unlocks.Add(0);
		}
		// unlockedBuildings is not used again after this point.
		unlockedBuildings.Clear();
		
		int oldAmount;
		int newAmount;
		foreach(BuildingTemplate next in buildingTemplatesByTemplateID.Values) {
			// Second pass: only level-1 templates, which are unlocked by any level of this home
			// base type, since only TypeID is compared below.
			if(next.UnlockedByID == 0 || next.Level > 1) {
				continue;
			}
			if(!buildingTemplatesByTemplateID.ContainsKey(next.UnlockedByID)) {
				Debug.LogWarning(next.Name + " (" + next.ID + ") refers to unknown unlocker ID " + next.UnlockedByID + "!");
				continue;
			}
			predecessor = buildingTemplatesByTemplateID[next.UnlockedByID];
			
			if(nextLevelTemplate.TypeID != predecessor.TypeID) {
				continue;
			}
			
			// The home base template's own levels serve as homeBaseLevel. For example, with pairs
			// {1,1, 3,2}, going from level 2 to level 3 gives old 1 and new 2, which adds the pair
			// (ID, 1).
			oldAmount = GetMaxAmountForBuildingType(next.TypeID, currentLevelTemplate.Level);
			newAmount = GetMaxAmountForBuildingType(next.TypeID, nextLevelTemplate.Level);
			
			if(newAmount <= oldAmount) {
				continue;
			}
			else if(oldAmount <= 0) {
				continue;
			}
			
			unlocks.Add(next.ID);
			unlocks.Add(newAmount - oldAmount);
		}
		return unlocks.Count > 0;
	}
	
	private static BuildingFilter GetBuildingCategoryFilter(int category) {
		// Out-of-range or unmapped categories fall back to UNKNOWN_BIT with a warning, so template
		// creation continues.
		if(!BuildingFilter.IsValidRangeMask(category)) {
			Debug.LogWarning("An invalid building category " + category + " has been passed!");
			return BuildingFilter.UNKNOWN_BIT;
		}
		
		if(!buildingFilters.ContainsKey(category)) {
			Debug.LogWarning("An unknown building category " + category + " has been passed!");
			return BuildingFilter.UNKNOWN_BIT;
		}
		return buildingFilters[category];
	}
	
	public static List<int> GetAgentTypeIDs() {
		return new List<int>(agentTemplatesByTypeID.Keys);
	}
	
	public static int GetMaxLevelForAgentType(int typeID) {
		if(!agentTemplatesByTypeID.ContainsKey(typeID)) {
			Debug.LogError("There is no agent type with ID " + typeID + "!");
			return -1;
		}
		
		List<AgentTemplate> templates = agentTemplatesByTypeID[typeID];
		return templates[templates.Count-1].Level;
	}
	
	public static AgentTemplate GetAgentTemplateByID(int templateID) {
		if(!agentTemplatesByTemplateID.ContainsKey(templateID)) {
			Debug.LogError("There is no agent with ID " + templateID + "!");
			return null;
		}
		
		return agentTemplatesByTemplateID[templateID];
	}
	
	public static AgentTemplate GetAgentTemplateByType(int typeID, int level) {
		if(level < 1) {
			Debug.LogError("Invalid level request value " + level + "!");
			return null;
		}
		
		if(!agentTemplatesByTypeID.ContainsKey(typeID)) {
			Debug.LogError("There is no agent with type " + typeID + "!");
			return null;
		}
		
		List<AgentTemplate> templates = agentTemplatesByTypeID[typeID];
		if(level > templates.Count) {
			Debug.LogError("Level " + level + " of agent " + templates[0].Name + " (" + typeID + ") does not exist!");
			return null;
		}
		return templates[level-1];
	}
	
	public static AgentTemplate GetNextLevelAgentTemplate(AgentTemplate currentLevelTemplate) {
		AgentTemplate next = currentLevelTemplate;
		if(GetMaxLevelForAgentType(currentLevelTemplate.TypeID) > currentLevelTemplate.Level) {
			next = GetAgentTemplateByType(currentLevelTemplate.TypeID, currentLevelTemplate.Level + 1);
		}
		else {
			// Unlike the building version, this one logs when the template is already at maximum
			// level.
			Debug.Log("Level " + currentLevelTemplate.Level + " is already the maximum for agent " + currentLevelTemplate.Name + " with type ID " + currentLevelTemplate.TypeID + "! Returning current level template.");
		}
		return next;
	}
	
	public static AgentTemplate GetAgentTemplateByZombiefiedID(int zombifiedID) {
		
		// Linear scan over dictionary values. Every level of a sub category gets the same
		// ZombifiedID in SetupTemplates, so which level is returned depends on dictionary
		// enumeration order.
		foreach(AgentTemplate agent in agentTemplatesByTemplateID.Values) {
			if(agent.ZombifiedID == zombifiedID) {
				return agent;
			}
		}
		
		Debug.LogWarning("No agent template could be found for zombified ID " + zombifiedID + "! Returning null.");
		return null;
	}
	
	private static AgentFilter GetAgentCategoryFilter(int category) {
		if(!AgentFilter.IsValidRangeMask(category)) {
			Debug.LogWarning("An invalid agent category " + category + " has been passed!");
			return AgentFilter.UNKNOWN_BIT;
		}
		
		if(!agentFilters.ContainsKey(category)) {
			Debug.LogWarning("An unknown agent category " + category + " has been passed!");
			return AgentFilter.UNKNOWN_BIT;
		}
		return agentFilters[category];
	}
	
	public static List<IslandTemplate> GetIslandTemplates() {
		// Returns the stored list itself, so changes made by callers affect the table and a later
		// Initialize clears it.
		return islandTemplates;
	}
	
	private static PriorityTarget GetPriorityTarget(int globalCategoryID, int filterID, int typeID) {
		// -1 as the global category means no specific target, and the shared default is returned.
		if(globalCategoryID == -1) {
			return PriorityTarget.DefaultPriorityTargetAny;
		}
		return new PriorityTarget(globalCategoryID, filterID, typeID);
	}

	private static void SetupCategoryFilters(StaticFileDAO data) {
		buildingFilters.Clear();
		agentFilters.Clear();
		
		int category;
		int finalMask;
		foreach(StaticCategoryBuildingDAO buildingCategory in data.buildingCategories) {
			category = buildingCategory.id;
			// NONE and UNKNOWN IDs are not added to the map, so later lookups of them take the
			// unknown-category path in GetBuildingCategoryFilter.
			if(category == BuildingFilter.NONE.Mask || category == BuildingFilter.UNKNOWN_BIT.Mask) {
				//Already defined uniquely
				continue;
			}
			
			// IDs equal to ANY, below NONE's mask, or containing UNKNOWN_BIT are all stored as
			// UNKNOWN_BIT.
			if(category == BuildingFilter.ANY.Mask || category < BuildingFilter.NONE.Mask || BuildingFilter.UNKNOWN_BIT.Contains(category)) {
				//Invalid filter/category (none/unknown/any are invalid here)
				//Or this bit value has been entered in the server code but no filter bits have been mapped to it.
				//	The client may not need to distinguish it specifically.
				buildingFilters.Add(category, BuildingFilter.UNKNOWN_BIT);
				// Dictionary.Add throws on a repeated category ID, so category IDs in the input
				// must be unique.
				Debug.LogWarning("An invalid building category " + category + " has been received from the server! Setting as unknown.");
			}
			else {
				finalMask = BuildingFilter.NONE.Mask;
				// Starting from NONE, every client filter bit whose Contains accepts the category
				// is merged in with With; if no bit matches, the category maps to UNKNOWN_BIT.
				foreach(BuildingFilter bit in BuildingFilter.FilterBits) {
					if(!bit.Contains(category)) {
						continue;
					}
					finalMask = bit.With(finalMask).Mask;
				}
				if(finalMask == BuildingFilter.NONE.Mask) {
					//Unknown category.
					finalMask = BuildingFilter.UNKNOWN_BIT.Mask;
				}
				buildingFilters.Add(category, (BuildingFilter)finalMask);
			}
		}
		
		foreach(StaticCategoryUnitDAO agentCategory in data.unitCategories) {
			category = agentCategory.id;
			
			if(category == AgentFilter.NONE.Mask || category == AgentFilter.UNKNOWN_BIT.Mask) {
				//Already defined uniquely
				continue;
			}
			
			if(category == AgentFilter.ANY.Mask || category < AgentFilter.NONE.Mask || AgentFilter.UNKNOWN_BIT.Contains(category)) {
				//Invalid filter/category (none/unknown/any are invalid here)
				//Or this bit value has been entered in the server code but no filter bits have been mapped to it.
				//	The client may not need to distinguish it specifically.
				agentFilters.Add(category, AgentFilter.UNKNOWN_BIT);
				Debug.LogWarning("An invalid agent category " + category + " has been received from the server! Setting as unknown.");
			}
			else {
				finalMask = AgentFilter.NONE.Mask;
				// Same merge as for buildings, applied to the agent filter bits.
				foreach(AgentFilter bit in AgentFilter.FilterBits) {
					if(!bit.Contains(category)) {
						continue;
					}
					finalMask = (int)bit.With(finalMask);
				}
				if(finalMask == AgentFilter.NONE.Mask) {
					//Unknown category.
					finalMask = AgentFilter.UNKNOWN_BIT.Mask;
				}
				agentFilters.Add(category, (AgentFilter)finalMask);
			}
		}
	}
	
	private static void SetupTemplates(StaticFileDAO data) {
		int subCategory;
		int typeID;
		int shopID;
		int predecessorID;
		BuildingTemplate newTemplate;
		List<BuildingTemplate> newTemplatesList;
		
		// The temporary maps are built before the tables are reset, and all are discarded when the
		// method returns.
		Dictionary<int, int> subCategoryToShopData = new Dictionary<int, int>(data.shopBuildingSubCategories.Count);
		Dictionary<int, int> buildingToParentData = new Dictionary<int, int>(data.buildings.Count);
		Dictionary<int, List<int[]>> levelAmountData = new Dictionary<int, List<int[]>>(data.buildingSubCategories.Count);
		Dictionary<int, bool> countsTowardsWinData = new Dictionary<int, bool>(data.buildingSubCategories.Count);
		
		//Prepare temporary data mappers
		foreach(StaticShopBuildingSubCategoryDAO mapper in data.shopBuildingSubCategories) {
			// Add throws if two shop mappings share a sub category.
			subCategoryToShopData.Add(mapper.subCategoryRef, mapper.shopId);
		}
		
		foreach(StaticBuildingDAO building in data.buildings) {
			// Every building starts with unlocker 0, meaning none. Dependencies then overwrite it,
			// and a child listed twice keeps its last parent.
			buildingToParentData.Add(building.id, 0);
		}
		foreach(StaticBuildingDependencyDAO dependency in data.buildingDependencies) {
			buildingToParentData[dependency.child_building_id_ref] = dependency.parent_building_id_ref;
		}
		
		foreach(StaticSubCategoryBuildingDAO category in data.buildingSubCategories) {
			// A building whose sub category is missing here makes the indexer in the template loop
			// throw KeyNotFoundException.
			countsTowardsWinData.Add(category.id, category.destruction);
		}

		//Reset db
		buildingTemplatesByTypeID.Clear();
		// The filter maps filled by SetupCategoryFilters are not reset here; FillBuildingTemplate
		// and FillAgentTemplate read them below.
		agentTemplatesByTypeID.Clear();
		buildingTemplatesByTemplateID.Clear();
		agentTemplatesByTemplateID.Clear();
		typeBaseLevelAmount.Clear();
		buildingTemplatesToPlayerLevel.Clear();
		islandTemplates.Clear();
		
		//Parse all static data and turn it into our client-useful templates
		foreach(StaticBuildingDAO building in data.buildings) {
			
			subCategory = building.sub_category_ref;
			// Here typeID holds the building row ID, used as the template ID key; the type
			// grouping uses subCategory.
			typeID = building.id;
			
			//Get the child-related info from the temporary data mappers
			shopID = 0;
			predecessorID = 0;
			if(subCategoryToShopData.ContainsKey(subCategory)) {
				shopID = subCategoryToShopData[subCategory];
			}
			// Always true, since every building ID was seeded above with unlocker 0.
			if(buildingToParentData.ContainsKey(typeID)) {
				predecessorID = buildingToParentData[typeID];
			}
			
			if(!buildingTemplatesByTypeID.ContainsKey(subCategory)) {
				newTemplatesList = new List<BuildingTemplate>(1);
				buildingTemplatesByTypeID.Add(subCategory, newTemplatesList);
			}
			else {
				newTemplatesList = buildingTemplatesByTypeID[subCategory];
			}

			newTemplate = new BuildingTemplate();
			FillBuildingTemplate(newTemplate, building, shopID, predecessorID, countsTowardsWinData[subCategory]);
			
			newTemplatesList.Add(newTemplate);
			// Add throws on a repeated building ID.
			buildingTemplatesByTemplateID.Add(typeID, newTemplate);

			if(building.userLevelDep <= 1) {
				//Buildings with level dependencies of 1 or lower are not considered dependencies
				//   and we shouldn't save them.
				continue;
			}
			
			// Keyed by the building row ID, so GetMinUserLevelForBuilding takes a template ID.
			buildingTemplatesToPlayerLevel.Add(typeID, building.userLevelDep);
		}
		buildingToParentData.Clear();
		
		//Prepare type max amount data.
		//At the base base building level (1) each type has amount 1.
		foreach(StaticSubCategoryBuildingDAO category in data.buildingSubCategories) {
			levelAmountData.Add(category.id, new List<int[]>());
		}
		
		//There will at most be one dependency per level threshold for building main amount by type.
		//This query selects in order of level, so we expect and code to assume that the order is from the server.
		foreach(StaticBuildingMainAmountDependencyDAO mainDependency in data.buildingMainAmountDependencies) {
			// Resolves the referenced main building to its level. Both indexers throw if the
			// building or sub category reference is unknown.
			int mainLvl = buildingTemplatesByTemplateID[mainDependency.main_building_ref].Level;
			levelAmountData[mainDependency.sub_category_ref].Add(new int[]{mainLvl, mainDependency.amount});
		}
		
		//Map level dependencies into amount changes
		List<int[]> levelDeps;
		int[] bl;
		int k;
		foreach(StaticSubCategoryBuildingDAO category in data.buildingSubCategories) {
			levelDeps = levelAmountData[category.id];
			// Flattens the list into alternating level and amount. A sub category without
			// dependencies gets {1,1}, so it always has at least one threshold.
			if(levelDeps.Count > 0) {
				bl = new int[levelDeps.Count * 2];
				k = 0;
				foreach(int[] levelDep in levelDeps) {
					bl[k++] = levelDep[0];
					bl[k++] = levelDep[1];
				}
			}
			else {
				//If there are no dependencies, give 1-1 so there is always a valid 1-1 level-amount dep
				bl = new int[]{1, 1};
			}
			typeBaseLevelAmount.Add(category.id, bl);
		}
		
		//Sort level deps
		//Bubble will rarely iterate.
		foreach(int key in typeBaseLevelAmount.Keys) {
			bl = typeBaseLevelAmount[key];
			// Adjacent pairs are compared by level and swapped as whole pairs, stepping by 2. Each
			// outer round shrinks swapSize by one pair, and rounds run only while swapSize exceeds
			// 2.
			int swapSize = bl.Length - 2;
			int pos = 0;
			while(swapSize > 2) {
				pos = 0;
				while(pos < swapSize - 1) {
					int atLevel = bl[pos];
					int atLevelAmount = bl[pos+1];
					int nextLevel = bl[pos+2];
					int nextLevelAmount = bl[pos+3];
					
					if(atLevel > nextLevel) {
						//Swap
						bl[pos] = nextLevel;
						bl[pos+1] = nextLevelAmount;
						bl[pos+2] = atLevel;
						bl[pos+3] = atLevelAmount;
					}
					pos += 2;
				}
				swapSize -= 2;
			}
		}
		
		AgentTemplate newAgent;
		List<AgentTemplate> newAgentList;
		
		//Parse all static data and turn it into our client-useful templates
		//Client does nothing with building/agent relationships, so we skip getting subcategoryBuilding/unitReferences...
		foreach(StaticUnitDAO agent in data.units) {
			
			subCategory = agent.sub_category_ref;
			typeID = agent.id;
			
			if(!agentTemplatesByTypeID.ContainsKey(subCategory)) {
				newAgentList = new List<AgentTemplate>(1);
				agentTemplatesByTypeID.Add(subCategory, newAgentList);
			}
			else {
				newAgentList = agentTemplatesByTypeID[subCategory];
			}
			
			newAgent = new AgentTemplate();
			FillAgentTemplate(newAgent, agent);
			
			newAgentList.Add(newAgent);
			// Add throws on a repeated unit ID.
			agentTemplatesByTemplateID.Add(typeID, newAgent);
		}
		
		// Runs after every agent template exists, overriding the 0 set by FillAgentTemplate with
		// the sub category's zombie reference for all of its levels.
		foreach(StaticSubCategoryUnitDAO category in data.unitSubCategories) {
			subCategory = category.id;
			
			if(!agentTemplatesByTypeID.ContainsKey(subCategory)) {
				Debug.LogWarning("The type ID " + subCategory + "has no templated associated with it! Skipping.");
				continue;
			}
			
			newAgentList = agentTemplatesByTypeID[subCategory];
			foreach(AgentTemplate template in newAgentList) {
				template.ZombifiedID = category.zombieRef;
			}
		}
		
		IslandTemplate newIsland;
		// Islands keep input order and have no lookup by ID.
		foreach(StaticIslandDAO island in data.islands) {
			newIsland = new IslandTemplate();
			FillIslandTemplate(newIsland, island);
			islandTemplates.Add(newIsland);
		}
	}
	
	private static void FillBuildingTemplate(BuildingTemplate template, StaticBuildingDAO building, int shopID, int predecessorID, bool countsTowardsWin) {
		//Rest of database provided data
		template.ID = building.id;
		template.TypeID = building.sub_category_ref;
		template.Level = building.level;
		template.Size = building.size;
		
		template.ShopID = shopID;
		template.UnlockedByID = predecessorID;
		
		template.BuildResource = building.build_cost_currency_ref;
		template.BuildDuration = building.build_duration;
		template.BuildCost = building.build_cost;
		
		template.Health = building.hitpoints;
		
		template.CountsTowardsWin = countsTowardsWin;
		
		// Reads buildingFilters, so SetupCategoryFilters must already have run.
		template.Filter = GetBuildingCategoryFilter(building.category_ref);
		
		template.Name = building.name;
		template.Description = building.desc;

		template.Slots = building.slots;
		template.ResourceType = building.resource_type_ref;
		template.ResourceCapacity = building.resource_capacity;
		template.ResourceGenerationPerHour = building.resource_production_rate;
		
		template.DamageType = building.damage_type_ref;
		template.DamageAmount = building.damage;
		template.AttackInterval = building.attack_rate;
		// Ranges and splash radius are scaled by 0.5 from the static data; agent speed, range and
		// radius below use the same factor.
		template.AttackRangeMin = 0.5f * building.attack_range_min;
		template.AttackRangeMax = 0.5f * building.attack_range_max;
		template.AttackSplashRadius = 0.5f * building.damage_radius;

		//The default for buildings is no priority. They can't move anyway.
		template.Priority = PriorityTarget.DefaultPriorityTargetAny;
	}
	private static void FillAgentTemplate(AgentTemplate template, StaticUnitDAO agent) {
		template.ID = agent.id;
		template.TypeID = agent.sub_category_ref;
		template.Level = agent.level;
		template.Size = agent.size;
		//ZombifiedID is given by the subcategory so we don't fill it in.
		template.ZombifiedID = 0;
		
		template.BuildingTemplateID = agent.produce_building_ref;
		template.TrainingResource = agent.produce_cost_currency_ref;
		template.TrainingDuration = agent.produce_duration;
		template.TrainingCost = agent.produce_cost;
		template.UpgradeResource = agent.upgrade_cost_currency_ref;
		template.UpgradeDuration = agent.upgrade_duration;
		template.UpgradeCost = agent.upgrade_cost;
		
		template.Health = agent.hitpoints;

		template.MovementType = agent.move_type;
		template.MovementSpeed = 0.5f * agent.move_speed;
		
		// Reads agentFilters, filled earlier by SetupCategoryFilters.
		template.Filter = GetAgentCategoryFilter(agent.category_ref);
		
		template.Name = agent.name;
		template.Description = agent.desc;
		
		template.DamageType = agent.damage_type_ref;
		template.DamageAmount = agent.damage;
		template.PriorityDamageMultiplier = agent.target_damage_modifier;
		template.AttackInterval = agent.attack_rate;
		template.AttackRange = 0.5f * agent.attack_range;
		template.AttackSplashRadius = 0.5f * agent.damage_radius;
		
		//Contains multiple references instead of static reference to a specific priority target. They are static so its fine.
		template.Priority = GetPriorityTarget(agent.target_global_category_ref, agent.target_category_ref, agent.target_sub_category_ref);
	}
	
	private static void FillIslandTemplate(IslandTemplate template, StaticIslandDAO island) {
		template.InstanceID = island.id;
		template.Ring = island.ring;
		template.ResourceType = island.resource_type_ref;
		template.ResourceCapacity = island.resource_capacity;
		template.ResourceGenerationPerHour = island.resource_production_rate;
	}
}
