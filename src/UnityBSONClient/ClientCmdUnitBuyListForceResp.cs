using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to finishing the training of several units at once for jewels.
	/// </summary>
	public class ClientCmdUnitBuyListForceResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public Collection<UnitDAO> units;

		public ClientCmdUnitBuyListForceResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.units = DecodeList<UnitDAO>(obj["units"]);
		}
	}
}
