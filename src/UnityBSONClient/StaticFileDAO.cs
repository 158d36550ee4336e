using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Root of the statics file: the configuration values, the building, unit and island templates
	/// with their categories and dependencies, and the achievements.
	/// </summary>
	public class StaticFileDAO : BaseDAO
	{
		public Collection<KeyValueDAO> values;

		public Collection<StaticBuildingDAO> buildings;

		public Collection<StaticCategoryBuildingDAO> buildingCategories;

		public Collection<StaticSubCategoryBuildingDAO> buildingSubCategories;

		public Collection<StaticBuildingDependencyDAO> buildingDependencies;

		public Collection<StaticBuildingMainAmountDependencyDAO> buildingMainAmountDependencies;

		public Collection<StaticShopBuildingSubCategoryDAO> shopBuildingSubCategories;

		public Collection<StaticUnitDAO> units;

		public Collection<StaticCategoryUnitDAO> unitCategories;

		public Collection<StaticSubCategoryUnitDAO> unitSubCategories;

		public Collection<StaticIslandDAO> islands;

		public Collection<StaticAchievementDAO> achievements;

		public override void decode(BSONValue obj)
		{
			// Every collection is required: each key must hold an array, which may be empty. Its entries
			// are kept in file order.
			values = BaseClientCmd.DecodeList<KeyValueDAO>(obj["values"]);
			buildings = BaseClientCmd.DecodeList<StaticBuildingDAO>(obj["buildings"]);
			buildingCategories = BaseClientCmd.DecodeList<StaticCategoryBuildingDAO>(obj["buildingCategories"]);
			buildingSubCategories = BaseClientCmd.DecodeList<StaticSubCategoryBuildingDAO>(obj["buildingSubCategories"]);
			buildingDependencies = BaseClientCmd.DecodeList<StaticBuildingDependencyDAO>(obj["buildingDependencies"]);
			buildingMainAmountDependencies = BaseClientCmd.DecodeList<StaticBuildingMainAmountDependencyDAO>(obj["buildingMainAmountDependencies"]);
			shopBuildingSubCategories = BaseClientCmd.DecodeList<StaticShopBuildingSubCategoryDAO>(obj["shopBuildingSubCategories"]);
			units = BaseClientCmd.DecodeList<StaticUnitDAO>(obj["units"]);
			unitCategories = BaseClientCmd.DecodeList<StaticCategoryUnitDAO>(obj["unitCategories"]);
			unitSubCategories = BaseClientCmd.DecodeList<StaticSubCategoryUnitDAO>(obj["unitSubCategories"]);
			islands = BaseClientCmd.DecodeList<StaticIslandDAO>(obj["islands"]);
			achievements = BaseClientCmd.DecodeList<StaticAchievementDAO>(obj["achievements"]);
		}

		public override BSONValue encode()
		{
			return null;
		}
	}
}
