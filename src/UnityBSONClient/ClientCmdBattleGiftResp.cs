using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to a gift of honour: the giver's storage buildings after it.
	/// </summary>
	public class ClientCmdBattleGiftResp : BaseClientCmd
	{
		public Collection<BuildingDAO> storageBuildings;

		public ClientCmdBattleGiftResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
		}
	}
}
