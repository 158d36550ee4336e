using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to changing the enemy on an island: the island with its new owner, the credit and the
	/// storages after the cost.
	/// </summary>
	public class ClientCmdIslandNewEnemyResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public WorldMapIslandDAO island;

		public ClientCmdIslandNewEnemyResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.island = DecodeDAO<WorldMapIslandDAO>(obj["island"]);
		}
	}
}
