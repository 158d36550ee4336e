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
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.productionBuilding = DecodeDAO<BuildingDAO>(obj["productionBuilding"]);
		}
	}
}
