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

		/// <summary>
		/// The collections are created up front, so none is null, even before decode.
		/// </summary>
		public StaticFileDAO() : base()
		{
			values = new Collection<KeyValueDAO>();
			buildings = new Collection<StaticBuildingDAO>();
			buildingCategories = new Collection<StaticCategoryBuildingDAO>();
			buildingSubCategories = new Collection<StaticSubCategoryBuildingDAO>();
			buildingDependencies = new Collection<StaticBuildingDependencyDAO>();
			buildingMainAmountDependencies = new Collection<StaticBuildingMainAmountDependencyDAO>();
			shopBuildingSubCategories = new Collection<StaticShopBuildingSubCategoryDAO>();
			units = new Collection<StaticUnitDAO>();
			unitCategories = new Collection<StaticCategoryUnitDAO>();
			unitSubCategories = new Collection<StaticSubCategoryUnitDAO>();
			islands = new Collection<StaticIslandDAO>();
			achievements = new Collection<StaticAchievementDAO>();
		}

		public override void decode(BSONValue obj)
		{
			// Every collection is required: each key is read without an isNone check and must hold an
			// array, which may be empty. Its entries are appended in file order.
			BSONArray valuesArray = (BSONArray)obj["values"];
			for (int i = 0; i < valuesArray.Count; i++)
			{
				KeyValueDAO dao = new KeyValueDAO();
				dao.decode(valuesArray[i]);
				values.Add(dao);
			}

			BSONArray buildingsArray = (BSONArray)obj["buildings"];
			for (int i = 0; i < buildingsArray.Count; i++)
			{
				StaticBuildingDAO dao = new StaticBuildingDAO();
				dao.decode(buildingsArray[i]);
				buildings.Add(dao);
			}

			BSONArray buildingCategoriesArray = (BSONArray)obj["buildingCategories"];
			for (int i = 0; i < buildingCategoriesArray.Count; i++)
			{
				StaticCategoryBuildingDAO dao = new StaticCategoryBuildingDAO();
				dao.decode(buildingCategoriesArray[i]);
				buildingCategories.Add(dao);
			}

			BSONArray buildingSubCategoriesArray = (BSONArray)obj["buildingSubCategories"];
			for (int i = 0; i < buildingSubCategoriesArray.Count; i++)
			{
				StaticSubCategoryBuildingDAO dao = new StaticSubCategoryBuildingDAO();
				dao.decode(buildingSubCategoriesArray[i]);
				buildingSubCategories.Add(dao);
			}

			BSONArray buildingDependenciesArray = (BSONArray)obj["buildingDependencies"];
			for (int i = 0; i < buildingDependenciesArray.Count; i++)
			{
				StaticBuildingDependencyDAO dao = new StaticBuildingDependencyDAO();
				dao.decode(buildingDependenciesArray[i]);
				buildingDependencies.Add(dao);
			}

			BSONArray buildingMainAmountDependenciesArray = (BSONArray)obj["buildingMainAmountDependencies"];
			for (int i = 0; i < buildingMainAmountDependenciesArray.Count; i++)
			{
				StaticBuildingMainAmountDependencyDAO dao = new StaticBuildingMainAmountDependencyDAO();
				dao.decode(buildingMainAmountDependenciesArray[i]);
				buildingMainAmountDependencies.Add(dao);
			}

			BSONArray shopBuildingSubCategoriesArray = (BSONArray)obj["shopBuildingSubCategories"];
			for (int i = 0; i < shopBuildingSubCategoriesArray.Count; i++)
			{
				StaticShopBuildingSubCategoryDAO dao = new StaticShopBuildingSubCategoryDAO();
				dao.decode(shopBuildingSubCategoriesArray[i]);
				shopBuildingSubCategories.Add(dao);
			}

			BSONArray unitsArray = (BSONArray)obj["units"];
			for (int i = 0; i < unitsArray.Count; i++)
			{
				StaticUnitDAO dao = new StaticUnitDAO();
				dao.decode(unitsArray[i]);
				units.Add(dao);
			}

			BSONArray unitCategoriesArray = (BSONArray)obj["unitCategories"];
			for (int i = 0; i < unitCategoriesArray.Count; i++)
			{
				StaticCategoryUnitDAO dao = new StaticCategoryUnitDAO();
				dao.decode(unitCategoriesArray[i]);
				unitCategories.Add(dao);
			}

			BSONArray unitSubCategoriesArray = (BSONArray)obj["unitSubCategories"];
			for (int i = 0; i < unitSubCategoriesArray.Count; i++)
			{
				StaticSubCategoryUnitDAO dao = new StaticSubCategoryUnitDAO();
				dao.decode(unitSubCategoriesArray[i]);
				unitSubCategories.Add(dao);
			}

			BSONArray islandsArray = (BSONArray)obj["islands"];
			for (int i = 0; i < islandsArray.Count; i++)
			{
				StaticIslandDAO dao = new StaticIslandDAO();
				dao.decode(islandsArray[i]);
				islands.Add(dao);
			}

			BSONArray achievementsArray = (BSONArray)obj["achievements"];
			for (int i = 0; i < achievementsArray.Count; i++)
			{
				StaticAchievementDAO dao = new StaticAchievementDAO();
				dao.decode(achievementsArray[i]);
				achievements.Add(dao);
			}
		}

		public override BSONValue encode()
		{
			return null;
		}
	}
}
