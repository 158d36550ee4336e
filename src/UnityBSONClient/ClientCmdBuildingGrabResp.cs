using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to collecting a generator: the credit, the storages and the generator with what it still
	/// holds.
	/// </summary>
	public class ClientCmdBuildingGrabResp : BaseClientCmd
	{
		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public BuildingDAO productionBuilding;

		public ClientCmdBuildingGrabResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			if (!obj["credit"].isNone)
			{
				this.credit = new CreditDAO();
				this.credit.decode(obj["credit"]);
			}
			if (!obj["storageBuildings"].isNone)
			{
				this.storageBuildings = new Collection<BuildingDAO>();
				BSONArray storageBuildingsArray = (BSONArray)obj["storageBuildings"];
				for (int i = 0; i < storageBuildingsArray.Count; i++)
				{
					BuildingDAO dao = new BuildingDAO();
					dao.decode(storageBuildingsArray[i]);
					this.storageBuildings.Add(dao);
				}
			}
			if (!obj["productionBuilding"].isNone)
			{
				this.productionBuilding = new BuildingDAO();
				this.productionBuilding.decode(obj["productionBuilding"]);
			}
		}
	}
}
