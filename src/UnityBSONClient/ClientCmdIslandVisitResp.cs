using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to visiting or scouting an island; no island means the visit was refused, and a scout
	/// carries the loot at stake.
	/// </summary>
	public class ClientCmdIslandVisitResp : BaseClientCmd
	{
		public IslandDAO island;

		public LootDAO loot;

		public bool isScout;

		public ClientCmdIslandVisitResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.island = DecodeDAO<IslandDAO>(obj["island"]);
			this.loot = DecodeDAO<LootDAO>(obj["loot"]);
			this.isScout = obj["isScout"].boolValue;
		}
	}
}
