using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to removing an obstacle: the credit and storages after it, and the obstacle's id.
	/// </summary>
	public class ClientCmdBuildingObstacleRemoveResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public int userBuildingId;

		public ClientCmdBuildingObstacleRemoveResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.userBuildingId = obj["userBuildingId"].int32Value;
		}
	}
}
