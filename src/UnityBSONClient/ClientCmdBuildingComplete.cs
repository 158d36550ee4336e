using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Push sent when a construction or upgrade has finished, with the experience it earned.
	/// </summary>
	public class ClientCmdBuildingComplete : BaseClientCmd
	{
		public int xp;

		public BuildingDAO building;

		public ClientCmdBuildingComplete()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.xp = obj["xp"].int32Value;
			this.building = DecodeDAO<BuildingDAO>(obj["building"]);
		}
	}
}
