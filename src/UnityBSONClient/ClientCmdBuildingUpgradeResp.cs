using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to starting a building upgrade: the building, the credit and the storages after the cost.
	/// </summary>
	public class ClientCmdBuildingUpgradeResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public BuildingDAO building;

		public ClientCmdBuildingUpgradeResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.building = DecodeDAO<BuildingDAO>(obj["building"]);
		}
	}
}
