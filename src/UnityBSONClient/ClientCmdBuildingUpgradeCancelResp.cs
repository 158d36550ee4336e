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
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.building = DecodeDAO<BuildingDAO>(obj["building"]);
		}
	}
}
