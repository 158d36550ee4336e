using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a finished building timer; leftTime above 0 means the building is not done yet.
	/// </summary>
	public class ClientCmdBuildingDoneResp : BaseClientCmd
	{
		public BuildingDAO building;

		public int leftTime;

		public ClientCmdBuildingDoneResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.building = DecodeDAO<BuildingDAO>(obj["building"]);
			this.leftTime = obj["leftTime"].int32Value;
		}
	}
}
