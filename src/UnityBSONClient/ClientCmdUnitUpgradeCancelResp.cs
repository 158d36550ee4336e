using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to cancelling a unit upgrade; a negative unitTypeId means the cancellation was denied.
	/// </summary>
	public class ClientCmdUnitUpgradeCancelResp : BaseClientCmd
	{
		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public int unitTypeId;

		public ClientCmdUnitUpgradeCancelResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.unitTypeId = obj["unitTypeId"].int32Value;
		}
	}
}
