using Kernys.Bson;

namespace UnityBSONClient
{
	/// <summary>
	/// Reply to finishing the training of a unit at once for jewels.
	/// </summary>
	public class ClientCmdUnitBuyForceResp : BaseClientCmd
	{
		public int errorCode;

		public CreditDAO credit;

		public UnitDAO unit;

		public ClientCmdUnitBuyForceResp()
		{
		}

		public override void decode(BSONObject obj)
		{
			this.id = obj["id"].int32Value;
			this.meta = obj["meta"].stringValue;
			this.errorCode = obj["errorCode"].int32Value;
			this.credit = DecodeDAO<CreditDAO>(obj["credit"]);
			this.unit = DecodeDAO<UnitDAO>(obj["unit"]);
		}
	}
}
