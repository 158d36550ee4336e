using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to founding a clan: the new clan and the storage buildings after the gold cost.
	/// </summary>
	public class ClientCmdClanCreateResp : BaseClientCmd
	{
		public int errorCode;

		public ClanDAO clan;

		public Collection<BuildingDAO> buildings;

		public ClientCmdClanCreateResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.clan = DecodeDAO<ClanDAO>(obj["clan"]);
			// The storages come under "buildings" here, not "storageBuildings".
			this.buildings = DecodeList<BuildingDAO>(obj["buildings"]);
		}
	}
}
