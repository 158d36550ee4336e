using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to finishing a construction or upgrade at once for jewels.
	/// </summary>
	public class ClientCmdBuildingForceResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public BuildingDAO building;

		public ClientCmdBuildingForceResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.building = DecodeDAO<BuildingDAO>(obj["building"]);
		}
	}
}
