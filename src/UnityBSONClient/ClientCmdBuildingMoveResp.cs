using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to moving a building: the building at its new position.
	/// </summary>
	public class ClientCmdBuildingMoveResp : BaseClientCmd
	{
		public BuildingDAO building;

		public ClientCmdBuildingMoveResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.building = DecodeDAO<BuildingDAO>(obj["building"]);
		}
	}
}
