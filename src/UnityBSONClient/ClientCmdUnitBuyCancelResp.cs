using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to cancelling the training of a unit; a negative userUnitId means the cancellation was
	/// denied.
	/// </summary>
	public class ClientCmdUnitBuyCancelResp : BaseClientCmd
	{
		public CreditDAO credit;

		public Collection<BuildingDAO> storageBuildings;

		public int userUnitId;

		public ClientCmdUnitBuyCancelResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.storageBuildings = DecodeList<BuildingDAO>(obj["storageBuildings"]);
			this.userUnitId = obj["userUnitId"].int32Value;
		}
	}
}
