using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to starting an attack: the battle's id, duration and random seed, and the credit and
	/// storages after the cost.
	/// </summary>
	public class ClientCmdIslandAttackResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public int battleRef;

		public int duration;

		public int seed;

		public ClientCmdIslandAttackResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.battleRef = obj["battleRef"].int32Value;
			this.duration = obj["duration"].int32Value;
			this.seed = obj["seed"].int32Value;
		}
	}
}
