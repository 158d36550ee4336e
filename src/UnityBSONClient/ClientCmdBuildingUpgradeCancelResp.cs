using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to cancelling a construction or upgrade; no building means the cancellation was denied.
	/// </summary>
	public class ClientCmdBuildingUpgradeCancelResp : BaseClientCmd
	{
		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public BuildingDAO building;

		public ClientCmdBuildingUpgradeCancelResp()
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
			if (!obj["building"].isNone)
			{
				this.building = new BuildingDAO();
				this.building.decode(obj["building"]);
			}
		}
	}
}
