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
			if (!obj["island"].isNone)
			{
				this.island = new IslandDAO();
				this.island.decode(obj["island"]);
			}
			if (!obj["loot"].isNone)
			{
				this.loot = new LootDAO();
				this.loot.decode(obj["loot"]);
			}
			this.isScout = obj["isScout"].boolValue;
		}
	}
}
