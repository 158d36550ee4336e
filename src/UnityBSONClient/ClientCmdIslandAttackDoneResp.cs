using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to the end of an attack: the loot the server granted, and the credit and storages
	/// after it.
	/// </summary>
	public class ClientCmdIslandAttackDoneResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public BattleLootDAO battleLoot;

		public ClientCmdIslandAttackDoneResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.battleLoot = DecodeDAO<BattleLootDAO>(obj["battleLoot"]);
		}
	}
}
