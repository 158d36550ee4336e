using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to collecting an island's resources: the island, the credit and the storages after it.
	/// </summary>
	public class ClientCmdIslandGrabResp : BaseClientCmd
	{
		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public WorldMapIslandDAO island;

		public ClientCmdIslandGrabResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.island = DecodeDAO<WorldMapIslandDAO>(obj["island"]);
		}
	}
}
