using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to buying a building: the new building, the credit and the storages after the cost.
	/// </summary>
	public class ClientCmdBuildingBuyResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public BuildingDAO building;

		public ClientCmdBuildingBuyResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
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
